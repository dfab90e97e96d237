using UnityEngine;

/// <summary>
/// The on-screen steering wheel: a sideways drag turns it, scaled by steeringSensitivity, up to
/// maxAngle either way; position.x is the turn over maxAngle (-1..1). Releasing it centres the wheel.
/// </summary>
public class UISteering : MonoBehaviour
{
	public float maxAngle = 90f;
	public float steeringSensitivity = 0.5f;

	public Vector2 position;

	float angle;

	void OnPress(bool isPressed)
	{
		if (!isPressed)
			Turn(0f);
	}

	void OnDrag(Vector2 delta)
	{
		Turn(angle + delta.x * steeringSensitivity);
	}

	void Turn(float newAngle)
	{
		angle = Mathf.Clamp(newAngle, -maxAngle, maxAngle);
		position = new Vector2(angle / maxAngle, 0f);
		transform.localEulerAngles = new Vector3(0f, 0f, -angle);
	}
}

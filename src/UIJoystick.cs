using UnityEngine;

/// <summary>
/// The on-screen stick: a drag moves the thumb up to radius from the centre, and position is that
/// offset over radius (-1..1 on each axis). Releasing it springs back to the centre.
/// </summary>
public class UIJoystick : MonoBehaviour
{
	public float radius = 80f;
	public Transform thumb;

	public Vector2 position;

	Vector2 offset;

	void OnPress(bool isPressed)
	{
		if (!isPressed)
			Move(new Vector2(-offset.x, -offset.y));
	}

	void OnDrag(Vector2 delta)
	{
		Move(delta);
	}

	void Move(Vector2 delta)
	{
		offset = new Vector2(offset.x + delta.x, offset.y + delta.y);
		float length = offset.magnitude;
		if (length > radius)
			offset = new Vector2(offset.x * radius / length, offset.y * radius / length);
		position = new Vector2(offset.x / radius, offset.y / radius);
		if (thumb != null)
			thumb.localPosition = new Vector3(offset.x, offset.y, thumb.localPosition.z);
	}
}

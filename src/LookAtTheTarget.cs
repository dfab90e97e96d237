using UnityEngine;

/// <summary>
/// Turns the camera smoothly toward the target (the path during the fly-by, then the player's car).
/// </summary>
public class LookAtTheTarget : MonoBehaviour
{
	public Transform target;
	public float damping = 6.0f;

	void LateUpdate()
	{
		if(target == null || target.position == transform.position)
			return;
		Quaternion look = Quaternion.LookRotation(target.position - transform.position);
		transform.rotation = Quaternion.Slerp(transform.rotation, look, Mathf.Clamp01(damping * Time.deltaTime));
	}
}

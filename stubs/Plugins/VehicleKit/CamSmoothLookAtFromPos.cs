// Stand-in for the vehicle kit's CamSmoothLookAtFromPos: the camera stands at `pos` (raised by `height`) and turns smoothly toward `target`.
using UnityEngine;

public class CamSmoothLookAtFromPos : MonoBehaviour
{
	public Transform pos;
	public Transform target;
	public float height = 2f;
	public float damping = 3f;

	void LateUpdate()
	{
		if (pos != null)
			transform.position = pos.position + Vector3.up * height;
		if (target == null || target.position == transform.position)
			return;
		Quaternion look = Quaternion.LookRotation(target.position - transform.position);
		transform.rotation = Quaternion.Slerp(transform.rotation, look, Mathf.Clamp01(damping * Time.deltaTime));
	}
}

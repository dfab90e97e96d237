// Stand-in for the vehicle kit's CamMouseOrbit: the camera circles `target` at `distance`, turned by the mouse axes.
using UnityEngine;

public class CamMouseOrbit : MonoBehaviour
{
	public Transform target;
	public float distance = 10f;
	public float xSpeed = 250f;
	public float ySpeed = 120f;
	float x;
	float y = 20f;

	void LateUpdate()
	{
		if (target == null)
			return;
		x += Input.GetAxis("Mouse X") * xSpeed * Time.deltaTime;
		y = Mathf.Clamp(y - Input.GetAxis("Mouse Y") * ySpeed * Time.deltaTime, -20f, 80f);
		transform.rotation = Quaternion.Euler(y, x, 0f);
		transform.position = target.position + transform.rotation * new Vector3(0f, 0f, -distance);
	}
}

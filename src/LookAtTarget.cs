using UnityEngine;

/// <summary>
/// Keeps this object (a laser, a marker) pointed at the target.
/// </summary>
public class LookAtTarget : MonoBehaviour
{
	public Transform target;

	void Update()
	{
		if(target != null)
			transform.LookAt(target);
	}
}

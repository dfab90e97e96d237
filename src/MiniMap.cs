using UnityEngine;

/// <summary>
/// The mini-map camera: it stays `height` above its target, the player's car.
/// </summary>
public class MiniMap : MonoBehaviour
{
	public GameObject target;
	public float height = 100f;

	void LateUpdate()
	{
		if(target)
		{
			transform.position = target.transform.position + Vector3.up * height;
		}
	}
}

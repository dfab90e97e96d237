using UnityEngine;

/// <summary>
/// Passes the car's collisions on to the objects in `to` as OnGameObjectCollision(the other
/// object); the race puts the HUD there.
/// </summary>
public class ForwardOnCollision : MonoBehaviour
{
	public GameObject[] to = new GameObject[0];

	void OnCollisionEnter(Collision collision)
	{
		foreach(GameObject target in to)
		{
			if(target)
			{
				target.SendMessage("OnGameObjectCollision", collision.gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

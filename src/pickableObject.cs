using UnityEngine;

/// <summary>
/// A cone the player's car picks up: the first car to touch it hands coneValue to MAIN's
/// coneCollected, and the cone is removed.
/// </summary>
public class pickableObject : MonoBehaviour
{
	public float coneValue = 5.0f;
	private bool picked = false;

	void OnTriggerEnter(Collider other)
	{
		if(picked)
			return;
		// Colliders on the car's parts lead up to the body that carries the Rigidbody.
		GameObject g = other.gameObject;
		while(g.rigidbody == null && g.transform.parent != null)
		{
			g = g.transform.parent.gameObject;
		}
		if(g.GetComponent<CarControl>() == null)
			return;
		picked = true;
		GameObject main = GameObject.Find("MAIN");
		if(main != null)
			main.SendMessage("coneCollected", coneValue, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}

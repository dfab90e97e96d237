using UnityEngine;
using System.Collections;

/// <summary>
/// The parental gate in front of a link that leaves the game. openLockScreenWithID shows the lock
/// for an id "method_n"; only a press held for holdTime seconds opens it, and then the method is
/// sent with the number n to every object of the scene. A shorter press closes the lock and gives
/// the screen's colliders back. Either way the lock is then removed.
/// </summary>
public class ParentalLock : MonoBehaviour
{
	public float holdTime = 3f;

	string lockId = string.Empty;
	float pressedAt = -1f;

	public void openLockScreenWithID(string id)
	{
		lockId = id;
		pressedAt = -1f;
		gameObject.SetActiveRecursively(true);
		StartCoroutine(EnableOwnColliders());
	}

	// The caller switches every collider off after opening the lock: the lock's own come back a
	// frame later.
	IEnumerator EnableOwnColliders()
	{
		yield return null;
		foreach(Collider c in GetComponentsInChildren<Collider>())
			c.enabled = true;
	}

	void OnPress(bool isPressed)
	{
		if(lockId == string.Empty)
			return;
		if(isPressed)
		{
			pressedAt = Time.time;
			return;
		}
		if(pressedAt < 0f)
			return;
		if(Time.time - pressedAt >= holdTime)
		{
			int split = lockId.LastIndexOf('_');
			string method = lockId.Substring(0, split);
			int value = int.Parse(lockId.Substring(split + 1));
			foreach(GameObject go in FindObjectsOfType(typeof(GameObject)))
				go.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			foreach(Collider c in FindObjectsOfType(typeof(Collider)))
				c.enabled = true;
		}
		lockId = string.Empty;
		Destroy(gameObject);
	}
}

using UnityEngine;

/// <summary>
/// Passes a click on this object (OnMouseDown) to the objects in to, as OnGameObjectMouseDown.
/// </summary>
public class ForwardOnMouseDown : MonoBehaviour
{
	public GameObject[] to = new GameObject[0];

	void OnMouseDown()
	{
		foreach (GameObject target in to)
		{
			if (target)
				target.SendMessage("OnGameObjectMouseDown");
		}
	}
}

/*
 * Marks a car as AI by setting the UILabel on its child named Label to AI, and logs when a
 * RacingSystem exists and Manager reports a non-release build.
 */
using UnityEngine;

public class SetupAICar : MonoBehaviour
{
	RacingSystem system;
	// Use this for initialization
	void Start ()
	{
		system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
	
		if (system != null && Manager.Instance != null && !Manager.Instance.Release) {

						
						Debug.Log("AiCarIsAdded");
		}

		// Searches direct children only; the child found must carry a UILabel.
		Transform child = transform.FindChild ("Label");
		if (child != null) {
						UILabel label = child.gameObject.GetComponent<UILabel>();
						label.text = "AI";
				}

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}

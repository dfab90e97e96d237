/*
 * Holds one story step's timing, zoom and audio settings with its speech bubbles. Start records
 * each bubble's original scale. HideAllBubbles and ShowAllBubbles set every bubble's scale to 1 or
 * 100.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class StoryInfo : MonoBehaviour {
	public string name;
	public bool autoScroll = false;
	public bool changeScene = false;
	
	public AudioClip audioClip = null;
	
	public GameObject[] bubbles = null;
	public int bubbleIndex = 0;
	
	public float waitTime = 2f;
	public float reachTime = 1f;
	public float waitBetweenBubbles = 2f;
	
	public float requireZoom = 1f;
	public float zoomTime = 1f;
	
	List<Vector3> origBubbleScale = null;

	// Use this for initialization
	void Start () {
		// Overrides the inspector value, so autoScroll is always true after Start.
		autoScroll = true;
		
		if(name == string.Empty) {
			name = gameObject.name;
		}
		
		origBubbleScale = new List<Vector3>();
		
		// A null bubbles array makes this loop throw.
		foreach(GameObject bubble in bubbles) {
			origBubbleScale.Add(bubble.transform.localScale);
		}
	}
	
	public void HideAllBubbles() {
		foreach(GameObject bubble in bubbles) {
			bubble.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}
	
	public void ShowAllBubbles() {
		foreach(GameObject bubble in bubbles) {
			bubble.transform.localScale = new Vector3(100f, 100f, 100f);
		}
	}

}

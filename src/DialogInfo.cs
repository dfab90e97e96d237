/*
 * Holds one dialog entry's text, speaker, image, voice and follow-up ids, and uses the
 * GameObject's name as its id when none is set.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class DialogInfo : MonoBehaviour {
	public string name;
	public string desc;
	public string player;
	public string image;
	public AudioClip voice = null;
	public string nextDialogID;
	public string nextScene;
	
	// Use this for initialization
	void Start () {	
		if(name == string.Empty) {
			name = gameObject.name;
		}
	}
	

}

/*
 * Posts a shout form from the hosting peer to the server stored under ServerUrl. On each enable it
 * waits for a connection, then stays enabled only on the server.
 */
using UnityEngine;
using System.Collections;

public class ButtonMultiplayerShout : MonoBehaviour {
	
	void OnEnable()
	{
		StartCoroutine(init());	
	}
	
	IEnumerator init()
	{
		while(!Network.isServer && !Network.isClient)
		{
			yield return new WaitForSeconds(0.1f);
		}
		this.enabled = Network.isServer;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	private void OnPress(bool isPressed)
	{
		if(isPressed && Network.isServer)
		{
			StartCoroutine(Shout());
		}
	}
	
	IEnumerator Shout()
	{
		// Waits 1.1 seconds, then posts fixed name and level fields to ServerUrl plus /shout.
		yield return new WaitForSeconds(1.1f);
		this.enabled = Network.isServer;
		WWWForm form = new WWWForm();
		form.AddField("name", "User name");
		form.AddField("level", "The Level");
		string ServerUrl = PlayerPrefsWrapper.GetString("ServerUrl");
		WWW www = new WWW(ServerUrl+"/shout",form);
		yield return www;
	}
}

/*
 * Starts hosting a multiplayer game when pressed, then fills the lobby's race settings from saved
 * preferences. The server name comes from serverLabel, which OnEnable preloads with the saved
 * name, and create saves it back.
 */
using UnityEngine;
using System.Collections;

public class ButtonMultiplayerCreate : MonoBehaviour {

	public UILabel serverLabel;
	// Use this for initialization
	void Start () {
		Prime31.FlurryAnalytics.logEvent("Multiplayer-Create");
		AppEngineUtility.logEvent("Multiplayer-Create");
	}
	
	void OnEnable()
	{
		if(serverLabel)
		{
			serverLabel.text = PlayerPrefsWrapper.GetString("serverName", "enter server name");
		}
	}
	
	IEnumerator create()
	{
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby)
		{
			if(serverLabel != null)
			{
				lobby.serverName = serverLabel.text;
			}
			if(serverLabel != null)
			{
				PlayerPrefsWrapper.SetString("serverName", serverLabel.text);
			}
			
			lobby.NextState("CreateHostState");
			
			// Settings are written only once this peer is the server, which is polled every 0.2
			// seconds after the CreateHostState request.
			while(!Network.isServer)
			{
				yield return new WaitForSeconds(0.2f);
			}
			
			lobby.LevelToLoad = PlayerPrefsWrapper.GetString("selected_track", lobby.LevelToLoad);
			lobby.Difficulty = PlayerPrefsWrapper.GetString("difficulty");
			
			// Difficulty sets the lap count: hard gives 1, medium 2 and easy 3, and any other
			// value leaves Lapes as it was.
			if(lobby.Difficulty == "hard")
			{
				lobby.Lapes = 1;	
			}
			else if(lobby.Difficulty == "medium")
			{
				lobby.Lapes = 2;
			}
			else if(lobby.Difficulty == "easy")
			{
				lobby.Lapes = 3;
			}
			
			lobby.Mode = PlayerPrefsWrapper.GetString("selected_gameType");
			lobby.MaxPlayers = PlayerPrefsWrapper.GetInt("multiplayerMaxPlayers");
			lobby.SetPlayerInfo(Network.player, "server created");
		}
	}
		
	
	
	private void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			StartCoroutine(create());
		}
	}
}

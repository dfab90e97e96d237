/*
 * Join button that connects to the lobby's chosen host and then opens the players menu through a
 * LoadMenuCommand. Each physics step it greys out its texture and disables its collider while the
 * lobby has no hosts listed.
 */
using UnityEngine;

public class ButtonMultiplayerDoConnect : MonoBehaviour {

	NetworkLobby lobby;
	UITexture texture;
	
	public string players_scene = "multiplayer_players";
	void Start () {
		lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		texture = utiles.findChildByName<UITexture>(this.gameObject, "texture");
		Prime31.FlurryAnalytics.logEvent("Multiplayer-Join");
		AppEngineUtility.logEvent("Multiplayer-Join");
	}
	
	void FixedUpdate()
	{
		if(lobby == null || lobby.hostList == null || lobby.hostList.Count == 0)
		{
			texture.color = Color.black;
			this.collider.enabled = false;
		}
		else
		{
			texture.color = Color.white;
			this.collider.enabled = true;
		}
	}
	
	private void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			if(lobby)
			{
				// With no host chosen, the button sends DeActivate to itself instead of
				// connecting.
				if(lobby.currentHost == null)
				{
					this.gameObject.SendMessage("DeActivate");
					return;
				}
				
				lobby.NextState ("DoConnect");
				
				
				
				LoadMenuCommand com = this.gameObject.GetComponent<LoadMenuCommand>();
				if(com == null)
				{
					com = this.gameObject.AddComponent<LoadMenuCommand>();
				}
				// The command's Start runs before menuScene is set to players_scene.
				com.Start();
				com.menuScene = players_scene;
			}
		}
	}
}

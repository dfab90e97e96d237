/*
 * Drives the lobby state from Activate and DeActivate messages, moving it to InitState or
 * EndState. After a disconnect or a failed connection, it resends Activate if its UIRadioButton is
 * still active, which restarts the lobby from InitState. The selection and settings handlers copy
 * the chosen level, mode, lap count and player limit from scene widgets into the lobby. The three
 * settings coroutines first wait until this peer is a server or client.
 */
using UnityEngine;
using System.Collections;

public class ButtonMultiplayerInit : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void OnClick()
	{
	}
	
	void DeActivate()
	{
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby)
		{
			lobby.NextState("EndState");
		}
	}
	
	void Activate()
	{
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby)
		{
			lobby.NextState("InitState");
		}
	}
	
	public void OnDisconnectedFromServer()
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("ButtonMultiplayerInit OnDisconnectedFromServer");
		}
		// Assumes a UIRadioButton on the same object.
		UIRadioButton rb = this.gameObject.GetComponent<UIRadioButton>();
		if(rb.isActive)
		{
			this.gameObject.SendMessage("Activate");
		}
	}
	
	void OnFailedToConnect(NetworkConnectionError info)
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("ButtonMultiplayerInit : Failed To Connect info: " + info);
		}
		UIRadioButton rb = this.gameObject.GetComponent<UIRadioButton>();
		if(rb.isActive)
		{
			this.gameObject.SendMessage("Activate");
		}
	}
	
	void OnSelectItem()
	{
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby)
		{
			// Only the grid named NetworkLevelSelection is used; its selected item must carry
			// LevelInformation, and the search stops at the first match.
			UIGridSelected[] grids = FindObjectsOfType(typeof(UIGridSelected)) as UIGridSelected[];
			foreach(UIGridSelected grid in grids)
			{
				if(grid.name == "NetworkLevelSelection")
				{
					LevelInformation info = grid.Selected.GetComponent<LevelInformation>();
					lobby.LevelToLoad = info.data.name;
					lobby.MaxPlayers = info.data.maxPlayers;
					if(Manager.Instance != null && !Manager.Instance.Release)
					{
						Debug.Log("ButtonMultiplayerStart level changed to "+info.name);
					}
					// The max-players label is updated only if an object named
					// NetWorkMaxPlayersLabel exists in the scene.
					GameObject obj = GameObject.Find("NetWorkMaxPlayersLabel");
					if(obj)
					{
						UILabel label = obj.GetComponent<UILabel>();
						label.text = info.data.maxPlayers.ToString();
					}
					
					break;
				}
			}
		}
	}
	
	IEnumerator OnModeChanged()
	{
		// Polls every 0.1 seconds until this peer is a server or client, so the value reaches the
		// lobby only once a connection exists.
		while(!Network.isServer && !Network.isClient)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		multiplayer_changeModeButton changeMode = FindObjectOfType(typeof(multiplayer_changeModeButton)) as multiplayer_changeModeButton;
		if(changeMode)
		{
			UILabel label = changeMode.transform.FindChild("Label").GetComponent<UILabel>();
			NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			if(lobby)
			{
				lobby.Mode = label.text;
			}
		}
	}
	
	IEnumerator OnLapesChanged()
	{
		while(!Network.isServer && !Network.isClient)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		multiplayer_changeLap changeLaps = FindObjectOfType(typeof(multiplayer_changeLap)) as multiplayer_changeLap;
		if(changeLaps)
		{
			UILabel label = changeLaps.transform.FindChild("Label").GetComponent<UILabel>();
			NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			if(lobby)
			{
				// The label text must parse as an integer, for example "3" gives 3 laps; int.Parse
				// throws FormatException on other text.
				lobby.Lapes = int.Parse(label.text);
			}
		}
	}
	
	IEnumerator OnMaxPlayerChanged()
	{
		while(!Network.isServer && !Network.isClient)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		multiplayer_changeMaxPlayers changePlayers = FindObjectOfType(typeof(multiplayer_changeMaxPlayers)) as multiplayer_changeMaxPlayers;
		if(changePlayers)
		{
			UILabel label = changePlayers.transform.FindChild("Label").GetComponent<UILabel>();
			NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			if(lobby)
			{
				lobby.MaxPlayers = int.Parse(label.text);
			}
		}
	}
	
}

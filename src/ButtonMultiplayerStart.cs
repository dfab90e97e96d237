/*
 * Start button of the multiplayer lobby: the server sees Start and clients see Ready, and a press
 * loads the lobby's level once players are present. Update keeps it enabled only while the lobby
 * has players, and hides the whole root hierarchy once the lobby begins loading.
 */
using UnityEngine;
using System.Collections;

public class ButtonMultiplayerStart : MonoBehaviour {
	
	NetworkLobby lobby;
	Manager m;
	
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
		
		if(Network.isClient)
		{
			UILocalize2 loc = transform.FindChild("Label").GetComponent<UILocalize2>();
			if(loc)
			{
				loc.key = "Ready";
				loc.OnLocalize(true);
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby == null)
		{
			this.enabled = false;
		}
		
		m = FindObjectOfType(typeof(Manager)) as Manager;
		if(m)
		{
			// Drops the manager's commands recorded after the current scene.
			m.RemoveAllCommandsAfterScene(Application.loadedLevelName);
		}
		UILabelDynamic dl = GetComponentInChildren<UILabelDynamic>();
		if(dl)
		{
			if(Network.isServer)
			{
				dl.TextKey = "Start";	
			}
			else
			{
				dl.TextKey = "Ready";	
			}
		}
	}
	
	void Update()
	{
		if(lobby.isLoading)
		{
			this.enabled = false;
			gameObject.transform.root.gameObject.SetActiveRecursively(false);
		}
		else
		{
			this.enabled = lobby.hasPlayers;
		}
	}
	
	private void OnPress(bool isPressed)
	{
		// The press checks hasPlayers itself, since messages such as OnPress still reach a
		// disabled component.
		if(isPressed && lobby && lobby.hasPlayers)
		{
			// The track is the one chosen in the lobby's level grid.
			LoadMultiplayerLevelCommand.Load(lobby.LevelToLoad);
			
			GameObject garage = GameObject.Find("garageButton");
			if(garage)
			{
				garage.SetActiveRecursively(false);
			}
			this.gameObject.SetActiveRecursively(false);
		}
	}
}

/*
 * Moves the lobby into JointHostState on press, when a NetworkLobby exists in the scene.
 */
using UnityEngine;

public class ButtonMultiplayerPrepareConnect : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	private void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			if(lobby)
			{
				lobby.NextState("JointHostState");
			}
		}
	}
}

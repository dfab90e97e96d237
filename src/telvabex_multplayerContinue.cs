/*
 * Shows the saved serverName on enable. On click it copies the label to the first NetworkLobby
 * found, saves it, and moves the lobby to CreateHostState. Without a lobby, nothing happens.
 */
using UnityEngine;

public class telvabex_multplayerContinue : MonoBehaviour
{
	public UILabel serverLabel;
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	void OnEnable()
	{
		serverLabel.text = PlayerPrefsWrapper.GetString( "serverName", "enter server name" );
	}

	void OnClick()
	{
		NetworkLobby lobby = FindObjectOfType( typeof( NetworkLobby ) ) as NetworkLobby;
		if( lobby )
		{
			lobby.serverName = serverLabel.text;
			
			PlayerPrefsWrapper.SetString( "serverName", serverLabel.text );
			
			lobby.NextState( "CreateHostState" );
		}
	}

}

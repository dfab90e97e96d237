/*
 * Opens the garage menu additively and reports the player's car selection progress to the lobby
 * while connected. When the garage command is undone, a SendMessageCommand calls onSelectCarDone
 * on this object, which deactivates the button and reports the selection as done.
 */
using UnityEngine;

public class ButtonMultiplayerGarage : MonoBehaviour {
	
	public string menuToLoad = "garage_menu";
	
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
				if(Network.isServer || Network.isClient)
				{
					lobby.SetPlayerInfo(Network.player, "selecting car");
				}
				
				
				LoadMenuCommand com = this.GetComponent<LoadMenuCommand>();
				if(com == null)
				{
					com = this.gameObject.AddComponent<LoadMenuCommand>();
				}
				com.enableOnPress = false;
				com.menuScene = menuToLoad;
				com.loadAdditive = true;
				com.additiveDestroy = new string[1] { menuToLoad};
				com.disableOldCameras = true ;
				CommandsRoot comRoot = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
				if(comRoot == null)
				{
					GameObject comRootObj = new GameObject();
					comRootObj.name = "commandsRoot";
					comRoot = comRootObj.AddComponent<CommandsRoot>();
				}
				
				// The callback command lives under the shared commandsRoot object, created here on
				// first use, and finds this button by its GameObject name.
				GameObject go = new GameObject();
				go.name = "commandClone";
				go.transform.parent = comRoot.transform;
				SendMessageCommand sendMsgCom = go.AddComponent<SendMessageCommand>();
				sendMsgCom.ObjectName = this.gameObject.name;
				sendMsgCom.Function = "onSelectCarDone";
				com.onUnDoneCommands.Add(sendMsgCom);
				com.Do();
				
				
			}
		}
	}
	
	private void onSelectCarDone()
	{
		this.gameObject.SendMessage("DeActivate");
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby)
		{
			// Player info is sent only when a server or client connection exists.
			if(Network.isServer || Network.isClient)
			{			
				lobby.SetPlayerInfo(Network.player, "selecting done");
			}
		}
	}
}

/*
 * Leaves a multiplayer session on press, and handles connection failures by moving the lobby to
 * EndState and undoing the last command kept by Manager. isPressedByUser marks a disconnect the
 * user asked for, so the next OnDisconnectedFromServer returns without undoing anything.
 */
using UnityEngine;

public class ButtonMultiplayerEnd : MonoBehaviour {

	NetworkLobby lobby;
	
	private bool isPressedByUser = false;
	// Use this for initialization
	void Start () {
		lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		
	}
	
	private void OnPress(bool isPressed)
	{
		if(isPressed && lobby)
		{
			isPressedByUser = true;
			lobby.NextState("EndState");
		}
	}
	private void OnFailedToConnect(NetworkConnectionError info)
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("ButtonMultiplayerEnd : OnFailedToConnect ");
		}
		if(lobby)
		{
			lobby.NextState("EndState");
			Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
			if(manager)
			{
				// The popped command is removed from the manager's history before its UnDo runs.
				Command lastCommand = manager.PopLastCommand();
				lastCommand.UnDo();
			}
		}
	}	
	
	private void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("ButtonMultiplayerEnd : OnFailedToConnectToMasterServer ");
		}
		if(lobby)
		{
			lobby.NextState("EndState");
			Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
			if(manager)
			{
				Command lastCommand = manager.PopLastCommand();
				lastCommand.UnDo();
			}
		}
	}
	
	private void OnDisconnectedFromServer(NetworkDisconnection info)
	{	
		// The flag is reset here, so only the first disconnect after a press is ignored.
		if(isPressedByUser){ isPressedByUser = false; return; }
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("ButtonMultiplayerEnd : OnDisconnectedFromServer ");
		}
		// Unlike the failure handlers, a disconnect leaves the lobby state unchanged and only
		// undoes the last command.
		if(lobby)
		{
			Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
			if(manager)
			{
				Command lastCommand = manager.PopLastCommand();
				lastCommand.UnDo();
			}
		}
	}
	
}

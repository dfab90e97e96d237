/*
 * Multiplayer entry button that opens the hosts menu and reports master server failures. Start
 * deactivates the object's hierarchy if it is active. A press is ignored while IsChecking is set.
 * Otherwise it records pressed, caches the lobby, Manager and GuiManager, saves the game mode as
 * multiplayer and loads multiplayer_hosts2. The failure handlers show the master server address
 * for seven seconds, hide the Testing MasterServer loading screen and, one second later, send
 * DeActivate.
 */
using UnityEngine;
using System.Collections;


public class ButtonMultiplayerTestMasterServer : MonoBehaviour {


	
	NetworkLobby lobby;
	UITexture texture;
	Manager m;
	GuiManager gui;
	bool pressed = false;
	public bool IsChecking;
	
	// Use this for initialization
	void Start () {
		lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		texture = utiles.findChildByName<UITexture>(this.gameObject, "texture");
		
		if(this.gameObject.active) 
		{
			this.gameObject.SetActiveRecursively(false);
		}
		
		Prime31.FlurryAnalytics.logEvent("Multiplayer-Join");
		AppEngineUtility.logEvent("Multiplayer-Join");
	}
	
	private void OnPress(bool isPressed)
	{
		if(IsChecking)
			return;
		
		if(isPressed)
		{
			pressed = true;
			lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			m = FindObjectOfType(typeof(Manager)) as Manager;
			gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
			
			if(lobby)
			{
				PlayerPrefsWrapper.SetString("selected_gameMode", "multiplayer");
				LoadMenuCommand.Load ("multiplayer_hosts2");
				
			}
		}
	}
	
	/// <summary>
	/// Shows the Testing MasterServer loading screen, which the event and failure handlers hide.
	/// </summary>
	IEnumerator checking()
	{
		m.ShowLoading ("Testing MasterServer", true, false, false);
		yield return null;
	}
	
	IEnumerator deactivate()
	{
		yield return new WaitForSeconds(1);
		this.gameObject.SendMessage("DeActivate");	
	}
	
	/// <summary>
	/// Only the first master server event after a press is handled, and clearing pressed makes
	/// later events return early. A received host list loads the hosts menu; any other event shows
	/// an error and deactivates the button.
	/// </summary>
	void OnMasterServerEvent(MasterServerEvent msEvent)
	{
		if(!pressed)
			return;
		
		pressed = false;
	
		StopCoroutine("checking");
		if(msEvent == MasterServerEvent.HostListReceived)
		{
			PlayerPrefsWrapper.SetString("selected_gameMode", "multiplayer");
			LoadMenuCommand.Load ("multiplayer_hosts2");
		}
		else
		{
			gui.ShowMessage("OnMasterServerEvent : "+msEvent.ToString() + " " + lobby.MasterServerIP+" \n "+lobby.MasterServerPort, 7f, Color.red);
			StartCoroutine("deactivate");
		}
		m.HideLoading ("Testing MasterServer");
	}
	void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		
		// Clears IsChecking so presses are accepted again.
		IsChecking = false;
		
		StopCoroutine("checking");
		StartCoroutine("deactivate");
		
		if(gui == null)
		{
			gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		}
		gui.ShowMessage("failed to connect masterserver "+lobby.MasterServerIP+" \n "+lobby.MasterServerPort, 7f, Color.red);
	
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("OnFailedToConnectToMasterServer"+lobby.MasterServerIP+" \n "+lobby.MasterServerPort);
		}
		if(m == null)
		{
			m = FindObjectOfType(typeof(Manager)) as Manager;
		}
		m.HideLoading ("Testing MasterServer");
	}
	/// <summary>
	/// Reports a missing master server reply the same way as a connection failure, except that
	/// IsChecking is left as it is.
	/// </summary>
	void NoResponse()
	{
		StartCoroutine("deactivate");
		if(gui == null)
		{
			gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		}
		gui.ShowMessage("No Response \n "+lobby.MasterServerIP+" \n "+lobby.MasterServerPort, 7f, Color.red);
		
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("NoResponse"+lobby.MasterServerIP+" \n "+lobby.MasterServerPort);
		}
		if(m == null)
		{
			m = FindObjectOfType(typeof(Manager)) as Manager;
		}
		m.HideLoading ("Testing MasterServer");
	}
	
	/// <summary>
	/// Goes through Manager.Instance rather than the cached m.
	/// </summary>
	void OnDestroy()
	{
		Manager.Instance.HideLoading ("Testing MasterServer");
	}
}

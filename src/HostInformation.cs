/*
 * Holds one lobby host entry. Assigning hostData parses its comment into started, level, mode and
 * difficulty, and starts a ping to its first IP. Pressing or selecting the entry makes it the
 * NetworkLobby's current host only while the host has a free player slot.
 */
using UnityEngine;

public class HostInformation : MonoBehaviour
{

	private HostData _hostData;
	
	public Ping ping;

	public bool started = false;
	private int missCount = 0;
	
	
	
	void Start() {
	}
	void Awake() {
	}
		
	public HostData hostData {
		get { return _hostData;} 
		set {
			_hostData = value;
			string[] tokens = _hostData.comment.Split(' ');
			// The comment needs at least four space-separated tokens; with fewer, the fields keep
			// their old values. A first token that bool.Parse rejects throws.
			if(tokens!=null && tokens.Length>= 4) {
				started = bool.Parse(tokens[0]);
				level = tokens[1];
				if(mode==string.Empty) {
					// if we don't overriden the mode in the inspector make sure we take it from the server name
					mode = tokens[2];
				}
				difficulty=tokens[3];
			}
			
			
			string IPs = string.Empty;
			for (int j=0; j<_hostData.ip.Length; j++)
				IPs = _hostData.ip[j] + " ";
			
			ping = new Ping(_hostData.ip[0]);
			
		}
	}
	
	void OnPress (bool isPressed) {
		if (isPressed && hostData!=null) {
			NetworkLobby lob = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			// A full host is ignored, for example one with 4 of 4 players.
			if (lob && hostData.connectedPlayers<hostData.playerLimit) {	
				lob.currentHost = hostData;
				if (grid!=null)
					grid.ForceSelected(this.gameObject);
			}
		}
	}
	
	public int MissCount {
		get { return missCount; }
		set {missCount = value; }
	}
	public string level = "";
	public string mode = "";
	public string difficulty = "";	
	public UIGridSelected grid;
	
	void OnSelectItem () {
		if (hostData!=null) {
			NetworkLobby lob = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			if (lob && hostData.connectedPlayers < hostData.playerLimit) {
				lob.currentHost = hostData;
			}
		}
	}
}

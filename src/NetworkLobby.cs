/*
 * Runs a multiplayer lobby on Unity's legacy networking: it hosts or joins games through the
 * master server, keeps a replicated player list, and loads the chosen level on every peer. Control
 * moves through a string-named state machine in which NextState calls an optional "<state>_OnExit"
 * method, stops the current coroutine and starts the coroutine with the new state's name. Player
 * records, lobby settings and the session profile change mostly through buffered RPCs, so peers
 * that join later replay them. Static profile accessors reach the live component through the
 * static instance set in Awake. A host advertises itself with a space-separated comment whose
 * first word is its started flag.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


public class NetworkLobby : MonoBehaviour
{
	/// <summary>
	/// Start sets this only on a copy that is alone in the scene, and destroys every copy without
	/// it, so the flag marks the copy that survives level loads.
	/// </summary>
	private bool dontDestroy;
	/// <summary>
	/// Only the Unity value reaches the Network.Disconnect, InitializeServer and Connect calls in
	/// the states below; any other value skips those calls.
	/// </summary>
	public enum NetworkSystem
	{
		Unity,
		Photon
	}
	public NetworkSystem networkSystem;
	/// <summary>
	/// Backing fields for the properties below, whose setters also push each value into Unity's
	/// static network settings.
	/// </summary>
	private int masterServerPort;
	private int facilitatorPort;
	public string serverName;
	/// <summary>
	/// When true, JointHostState hides hosts whose comment says they have started, and the server
	/// closes any connection that arrives after the race has begun.
	/// </summary>
	public bool stopLobbyWhenServerStart;
	private string masterServerIP = string.Empty;
	private string facilitatorIP = string.Empty;
	private int sendRate = 30;
	public string comment = "this is galvatix police game open";
	public string gameType = "galvatixPolice_Racing";
	/// <summary>
	/// Counts the host too: the server is started with maxPlayers - 1 connections, so 32 allows 31
	/// remote players.
	/// </summary>
	private int maxPlayers = 32;
	private int lapes = 1;
	private string levelToLoad = "track1";
	private string mode 	= "lap";
	private string difficulty = string.Empty;
	public string disconnectedLevel = "mainMenu";
	/// <summary>
	/// Set back to -1 on connect, on disconnect and on a failed connection.
	/// </summary>
	public int clientTimer = -1;
	
	/// <summary>
	/// Name of the running state coroutine; NextState passes it to StopCoroutine and
	/// StartCoroutine, so it must match a non-public instance method that returns IEnumerator.
	/// </summary>
	public  string state;
	public  string[] forwardOnDisconnect;
	private string playerName;
	public bool serverStarted;
	public bool isLoading;
	/// <summary>
	/// Slots of players who left are set to PlayerInfo.Null rather than removed, so indexes from
	/// GetPlayerId stay stable and addPlayer reuses the first such slot; every reader skips these
	/// entries.
	/// </summary>
	public List<PlayerInfo> playerList;
	public List<HostData> hostList;
	/// <summary>
	/// Send rate applied when the server starts and when the changeSendRate RPC arrives; readPref
	/// also applies it when the preference file is not valid.
	/// </summary>
	public float netSendRate 	= 30;
	public HostData currentHost;
	/// <summary>
	/// Stays -1 until LoadLevel stores the server's Network.time that was sent with the RPC.
	/// </summary>
	public float timeAtServerStart = -1;

	/// <summary>
	/// Nothing here assigns this, so it stays 0 and DoStartGame always sends level prefix 1.
	/// </summary>
	private int lastLevelPrefix;
	
	/// <summary>
	/// The chat window spans the screen width and starts 175 pixels above the bottom edge, so its
	/// last 5 pixels fall below the screen.
	/// </summary>
	private int width = 500, height = 180;
	private Vector2 scrollPosition;
	private Rect window;
	private bool oldShowChat;
	private bool showChat;
	private string inputField = string.Empty;
	private float lastUnfocusTime;

	
	/// <summary>
	/// ApplyGlobalChatText drops the oldest entry once there are more than 8.
	/// </summary>
	public List<ChatEntry> globalChatEntries;
	
	/// <summary>
	/// Set by each Awake, so the copy that wakes last wins; the static SetInt and GetServer need it
	/// to be non-null.
	/// </summary>
	private static NetworkLobby instance;
	
	public class ChatEntry
	{
		public string name;
		public string text;
	}


	
	public int port;
	
	private GuiManager gui;
	
	/// <summary>
	/// Static, so both profiles outlive any one component and any level load. Outside a server
	/// session values go to offlineProfile; when this machine starts hosting, that data is copied
	/// into onlineProfile, which all getters read.
	/// </summary>
	private static DataChunk offlineProfile = new DataChunk ("offlineProfile",DataChunk.SaveType.SaveMemory);
	private static DataChunk onlineProfile  = new DataChunk ("serverProfile",    DataChunk.SaveType.SaveMemory);
	
	/// <summary>
	/// On the server the value is stored in the session profile and, only when DataChanged reports
	/// a change, is sent as a buffered RPC so current and later clients store it too. Anywhere else
	/// it lands only in offlineProfile, which GetInt does not read until this machine hosts.
	/// </summary>
	public static void SetInt(string key , int value)
	{
		if(Network.isServer)
		{
			onlineProfile.SetInt(key,value);
			
			if(onlineProfile.DataChanged){
				instance.networkView.RPC ("SetIntRPC",RPCMode.AllBuffered,key,value);
			}
		}
		else{
			offlineProfile.SetInt(key,value);
		}
	}
	
	
	/// <summary>
	/// Receiving side of SetInt; it writes straight to the session profile.
	/// </summary>
	[RPC]
	private void SetIntRPC(string key , int value)
	{
		onlineProfile.SetInt(key,value);
	}

	/// <summary>
	/// Reads the session profile whatever the network role, so a client sees the server's values
	/// once SetDataRPC and SetIntRPC have arrived.
	/// </summary>
	public static int GetInt(string key , int defaultValue)
	{
		return onlineProfile.GetInt(key,defaultValue);
	}


	public static void SetDefaultInt(string key , int value)
	{
		onlineProfile.SetDefaultInt(key,value);
	}

	public static int GetInt(string key)
	{
		return onlineProfile.GetInt(key);
	}
	
	
	/// <summary>
	/// Unlike SetInt, this and the setters below change only the local session profile and send
	/// nothing to other peers.
	/// </summary>
	public static void SetFloat(string key,float value)
	{
		onlineProfile.SetFloat(key,value);
	}
	
	public static float GetFloat(string key)
	{
		return onlineProfile.GetFloat(key);
	}
	
	public static float GetFloat(string key,float defaultValue)
	{
		return onlineProfile.GetFloat(key,defaultValue);
	}
	
	public static void SetString(string key , string value)
	{
		onlineProfile.SetString(key,value);
	}
	
	public static string GetString(string key)
	{
		return onlineProfile.GetString(key);
	}
	
	public static string GetString(string key , string defaultValue)
	{
		return onlineProfile.GetString(key,defaultValue);
	}
	
	public static bool HasKey(string key)
	{
		return onlineProfile.HasKey(key);
	}
	
	
	public static void DeleteKey(string key)
	{
		onlineProfile.DeleteKey(key);
	}
	
	public static void DeleteAll()
	{
		onlineProfile.DeleteAll();
	}
	
	public static void Save()
	{
		onlineProfile.Save();
	}
	
	public static string Dump()
	{
		return onlineProfile.Dump();
	}
	
	public static bool Validate(string data)
	{
		return onlineProfile.Validate(data);
	}
	
	/// <summary>
	/// Replaces the session profile with data in the format produced by Dump.
	/// </summary>
	public static void Set(string data)
	{
		onlineProfile.Set(data);
	}
	
	/// <summary>
	/// Receives the host's full profile from OnServerInitializedProfile and replaces the local
	/// session profile with it.
	/// </summary>
	[RPC]
	private void SetDataRPC(string data)
	{
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log (Network.isServer);
		}
		
		onlineProfile.Set (data);
	}
	public static void Merge(string data)
	{
		onlineProfile.Merge (data);
	}
	
	/// <summary>
	/// Copies the host's offline profile into the session profile, then sends it as a buffered RPC,
	/// so every client, including later joiners, replaces its own copy. The lookup covers the case
	/// where Awake has not yet set instance.
	/// </summary>
	private void OnServerInitializedProfile()
	{
		//the server was initialized.
		//onlineProfile is reset... and will be set according to the host computer's profile
		string data = offlineProfile.Dump();
		
		onlineProfile.Set(data);
		
		if (instance == null) {
			instance = FindObjectOfType (typeof(NetworkLobby)) as NetworkLobby;
		}

		instance.networkView.RPC ("SetDataRPC",RPCMode.AllBuffered,data);
	}
	
	private void OnDisconnectedFromServerProfile()
	{
	}
	
	/// <summary>
	/// Null is never assigned here, so it holds null and every comparison with it is a null check
	/// on a list slot.
	/// </summary>
	[System.Serializable]
	public class PlayerInfo
	{
		public static NetworkLobby.PlayerInfo Null;
		public string username;
		public string state = string.Empty;
		public NetworkPlayer player;
		public int score;
		public GameObject playerObject;
		public bool readyToStart;
		public bool levelIsLoaded;
		public bool disconnected;
		public bool isServer;
	};
	
	/// <summary>
	/// Runs before Start, so instance is set before the duplicate check in Start can destroy any
	/// copies.
	/// </summary>
	void Awake ()
	{
		instance = this;
		playerList = new List<PlayerInfo> ();
		hostList = new List<HostData> ();
		window = new Rect(0, Screen.height - height + 5, Screen.width, height); 
		globalChatEntries = new List<ChatEntry> ();
		
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("lobby awake ");
		}
		
		showChat = false;
		
		
	}
	
	/// <summary>
	/// Each setter in this group writes the backing field and the matching Unity network setting at
	/// once, so readPref takes effect without further calls.
	/// </summary>
	public string MasterServerIP {
		get {
			return masterServerIP;
		}
		set {
			this.masterServerIP = value;
			MasterServer.ipAddress = value;
		}
	}
	
	public int MasterServerPort {
		get {
			return masterServerPort;
		}
		set {
			masterServerPort = value;
			MasterServer.port = value;
		}
	}
	
	public string FacilitatorIP {
		get {
			return facilitatorIP;
		}
		set {
			facilitatorIP = value;
			Network.natFacilitatorIP = value;
		}
	}
	
	public int FacilitatorPort {
		get {
			return facilitatorPort;
		}
		set {
			facilitatorPort = value;
			Network.natFacilitatorPort = value;
		}
	}
	public int SendRate {
		get {
			return sendRate;
		}
		set {
			sendRate = value;
			Network.sendRate = value;
		}
	}
	
	/// <summary>
	/// Besides the local settings, sends a buffered SetMaxPlayers RPC; setting 8 gives
	/// Network.maxConnections 7.
	/// </summary>
	public int MaxPlayers {
		get {
			return maxPlayers;
		}
		set {
			maxPlayers = value; 
			Network.maxConnections = value - 1;
			networkView.RPC("SetMaxPlayers", RPCMode.AllBuffered, maxPlayers);
		}
	}
	
	
	public int Lapes {
		get {
			return lapes;
		}
		set {
			lapes = value; 
			networkView.RPC("SetLapes", RPCMode.AllBuffered, lapes);
		}
	}
	
	/// <summary>
	/// Only the server broadcasts this, while Mode, Difficulty and Lapes send their RPCs whatever
	/// the role.
	/// </summary>
	public string LevelToLoad {
		get {
			return levelToLoad;
		}
		set {
			levelToLoad = value;
			if (Network.isServer)
			{
				networkView.RPC("SetLevelInfo" , RPCMode.AllBuffered , levelToLoad);
			}
		}
	}
	
	public string Mode {
		get {
			return mode;
		}
		set {
			mode = value; 
			networkView.RPC("SetLevelMode", RPCMode.AllBuffered, mode);
		}
	}
	
	public string Difficulty {
		get {
			return difficulty;
		}
		set {
			difficulty = value; 
			networkView.RPC("SetDifficulty", RPCMode.AllBuffered, difficulty);
		}
	}
	
	
	/// <summary>
	/// Returns a filtered copy sorted by ascending score, so with scores 5 and 2 the player with 2
	/// comes first.
	/// </summary>
	public List<PlayerInfo> GetRanking()
	{
		List<PlayerInfo> lst = new List<PlayerInfo>();
		
		foreach (PlayerInfo info in playerList)
		{
			if (info != PlayerInfo.Null){
				lst.Add(info);
			}
		}
		lst.Sort((x,y) => x.score.CompareTo(y.score));
		return lst;
	}
	
	
	/// <summary>
	/// Returns null when no live slot holds the player.
	/// </summary>
	public PlayerInfo GetPlayerInfo(NetworkPlayer player)
	{
		foreach (var info in playerList)
		{
			if(info == PlayerInfo.Null)
				continue;
			if (info.player == player)
			{
				return info;
			}
		}
		return null;
	}
	
	public string GetPlayerName(NetworkPlayer player)
	{
		foreach (var info in playerList)
		{
			if(info == PlayerInfo.Null)
				continue;
			if (info.player == player)
			{
				return info.username;
			}
		}
		return "not found";
	}
	
	/// <summary>
	/// Compares string forms, so the number 3 matches a NetworkPlayer whose ToString gives "3".
	/// </summary>
	public string GetPlayerName(int player)
	{
		foreach (var info in playerList)
		{
			if(info == PlayerInfo.Null)
				continue;
			if (info.player.ToString() == player.ToString())
			{
				return info.username;
			}
		}
		return "not found";
	}
	
	/// <summary>
	/// Returns the first live entry added with isServer set, which is the entry OnServerInitialized
	/// creates, or null.
	/// </summary>
	public static PlayerInfo GetServer()
	{
		foreach (var info in instance.playerList)
		{
			if(info == PlayerInfo.Null)
				continue;
			if (info.isServer)
			{
				return info;
			}
		}
		return null;
	}
	
	public static bool IsMultiplayer()
	{
		return Network.isClient || Network.isServer; 
	}
	
	/// <summary>
	/// Updates every live entry for the player, then notifies an object named "MAIN", which must
	/// exist in the loaded scene.
	/// </summary>
	[RPC]
	void updateScore(NetworkPlayer player, int score)
	{
		for (int i = 0; i < playerList.Count;i++)
		{
			if(playerList[i] == PlayerInfo.Null)
				continue;
			if(playerList[i].player == player)
			{
				playerList[i].score = score;
			}
		}
		
		GameObject.Find("MAIN").SendMessage("updateRankLabel",SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Returns -1 when the player is not found.
	/// </summary>
	public int GetPlayerScore(NetworkPlayer player)
	{
		foreach (var info in playerList)
		{
			if(info == PlayerInfo.Null)
				continue;
			if (info.player == player)
			{
				return info.score;
			}
		}
		return -1;
	}
	
	public int GetPlayerScore(int player)
	{
		foreach (var info in playerList)
		{
			if(info == PlayerInfo.Null)
				continue;
			if (info.player.ToString() == player.ToString())
			{
				return info.score;
			}
		}
		return -1;
	}	
	
	/// <summary>
	/// The index counts Null slots too, so it stays valid after other players leave.
	/// </summary>
	public int GetPlayerId(NetworkPlayer player)
	{
		for (int i = 0; i < playerList.Count; i++)
		{
			if(playerList[i] == PlayerInfo.Null)
				continue;
			if (playerList[i].player == player)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	// Change to a specific state
	public void NextState(string stateName)
	{
		if(state == stateName)
		{
			Debug.LogWarning("Object " + gameObject.name + " is already in " + state + " state ");
		}
		
		// The exit hook is found by reflection while state still holds the old name, so it runs
		// before that coroutine is stopped; only InitState has a hook here.
		string stateExit = state + "_OnExit"; 
		MethodInfo myMethod = this.GetType().GetMethod(stateExit,BindingFlags.NonPublic | BindingFlags.Instance);
		if(myMethod != null)
		{
			myMethod.Invoke(this,null);
		}
		
		// StopCoroutine by name stops only coroutines started by name, which matches how the
		// StartCoroutine call below starts each state.
		StopCoroutine(state);
		state = stateName;
		
		
		// The lookup only finds non-public instance methods, so a public state method would
		// produce the warning instead of running.
		myMethod = this.GetType().GetMethod(state,BindingFlags.NonPublic | BindingFlags.Instance);
		if(myMethod != null)
		{
			StartCoroutine(state);
		}
		else
		{
			Debug.LogWarning("state " + state + " for object " + gameObject.name + " is not found ");
		}
	}
	
	/// <summary>
	/// On the first scene the lone copy is flagged and kept. When a scene that holds another copy
	/// loads, two copies exist, only the kept one is flagged, and the new copy is destroyed.
	/// </summary>
	void Start ()
	{
		NetworkLobby[] objs = FindObjectsOfType (typeof(NetworkLobby)) as NetworkLobby[];
		if (objs.Length == 1) 
		{
			objs [0].dontDestroy = true;
		}
		
		for (int i = 0; i < objs.Length; i++) 
		{
			if (!objs [i].dontDestroy) 
			{
				Destroy (objs [i].gameObject);
			}
		}
		
		if (!dontDestroy)
			return;
		
		// From here on only the kept copy runs: it persists across loads, keeps running in the
		// background, enters InitState and reads the network preferences after one second.
		DontDestroyOnLoad (this);
		networkView.group = 0;
		Application.runInBackground = true;
		NextState ("InitState");
		this.Invoke ("doReadPref",1);
		
		gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
	}
	
	private void doReadPref ()
	{
		StartCoroutine ("readPref");
	}
	
	/// <summary>
	/// Loads network_pref.txt from StreamingAssets. The file must split on '\n' into exactly 5
	/// lines, and the first space-separated word of each is taken: master server IP, master port,
	/// facilitator IP, facilitator port, send rate. A trailing newline after the fifth line makes 6
	/// entries and takes the default branch.
	/// </summary>
	IEnumerator readPref()
	{
		string prefFile = "network_pref.txt";
		string url = prefFile;
		if (prefFile.IndexOf("://") == -1) 
		{
			string streamingAssetsPath = Application.streamingAssetsPath;
			if (streamingAssetsPath == string.Empty) 
			{
				streamingAssetsPath = Application.dataPath + "/StreamingAssets/";
			}	
			url = Path.Combine (streamingAssetsPath, prefFile);
		}
		
		if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer && !url.Contains ("://")) {
			url = "file://" + url;
		}
		
		
		float startTime = Time.realtimeSinceStartup;
		WWW www = new WWW (url);
	
		yield return www;
		
		if (Manager.Instance != null && !Manager.Instance.Release) 
		{
			Debug.Log("network pref is : " + www.text);
		}
		string [] lines = www.text.Split('\n');
		
		if (lines != null  && lines.Length == 5) 
		{
			string mastertest = lines[0].Split(' ')[0];
			if(mastertest != string.Empty)
			{
				// Polls the ping once a second for about 10 seconds and applies the file's
				// settings only if the ping completes; otherwise the current values stay.
				Ping tester = new Ping(mastertest);
				float oldTime = Time.realtimeSinceStartup;
				while (tester.isDone == false ) 
				{
					float t = Time.realtimeSinceStartup;
					
					if (t - oldTime > 10 ) 
					{
						break;
					}
					yield return new WaitForSeconds(1);
				}
				
				if (tester.isDone == true ) 
				{
					MasterServerIP = lines [0].Split (' ') [0];
					// int.Parse throws on a non-numeric word, which ends the coroutine after the
					// fields before it have already been applied.
					MasterServerPort = int.Parse (lines [1].Split (' ') [0]);
					FacilitatorIP = lines [2].Split (' ') [0];
					FacilitatorPort = int.Parse (lines [3].Split (' ') [0]);
					SendRate = int.Parse(lines[4].Split(' ')[0]);
				}
			}
			else
			{
				Debug.LogError("no ip specified in network pref");
			}
		} else {
			//netsp text is invalid using default
			Network.sendRate = netSendRate;
		}
		
		if (Manager.Instance != null && !Manager.Instance.Release) 
		{
			Debug.Log("lobby Start ");
		}
	}
	
	/// <summary>
	/// Resets session flags, waits half a second, then drops any connection and master server
	/// registration and clears both lists. Without a saved name it moves to EnterYourNameState. The
	/// endless loop keeps the coroutine alive until NextState stops it.
	/// </summary>
	IEnumerator InitState ()
	{
		serverStarted = false;
		isLoading = false;
		timeAtServerStart = -1;
		showChat = false;
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log("InitState");
		}
		yield return new WaitForSeconds(0.5f);
		
		if(networkSystem == NetworkSystem.Unity)
		{
			Network.Disconnect();
			MasterServer.UnregisterHost();
		}
		
		hostList.Clear();
		playerList.Clear();
		playerName = PlayerPrefsWrapper.GetString("playerName","none");
		if (playerName == "none") 
		{
			NextState("EnterYourNameState");
		}
		
		
		while (true)
		{
			yield return new WaitForSeconds (5);
		}  
	}
	
	/// <summary>
	/// Clears lobby data before disconnecting and unregistering from the master server after a
	/// short wait.
	/// </summary>
	IEnumerator EndState ()
	{
		hostList.Clear();
		currentHost = null;
		playerList.Clear();
		
		yield return new WaitForSeconds (0.1f);
		serverStarted = false;
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log("EndState");
		}
		
		Network.Disconnect();
		MasterServer.UnregisterHost();
	}
	
	void InitState_OnExit ()
	{
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log("InitState_onExit");
		}
	}
	
	IEnumerator EnterYourNameState ()
	{
		yield return null;
	}
	
	
	/// <summary>
	/// Input that starts with the placeholder "type here" is ignored; any other text is saved as
	/// the player name and returns to InitState.
	/// </summary>
	IEnumerator DoEnterYourName (string text)
	{
		if(text.StartsWith("type here"))
		{
			yield return null;
		}
		else
		{
			playerName = text;
			
			PlayerPrefsWrapper.SetString("playerName",text);
			PlayerPrefsWrapper.Save();
		
			NextState("InitState");
		}
		yield return null;
	}
	
	/// <summary>
	/// Deleting the key makes the lookup in InitState fall back to "none", which sends the player
	/// to EnterYourNameState.
	/// </summary>
	IEnumerator DoChangeYourName ()
	{
		PlayerPrefsWrapper.DeleteKey("playerName");
		NextState("InitState");
		yield return null;
	}
	
	/// <summary>
	/// Writes the field directly, bypassing the LevelToLoad setter, so no SetLevelInfo RPC is sent.
	/// </summary>
	void OnTrackSelectionChange (string track)
	{
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log ("OnTrackSelectionChange " + track);
		}
		levelToLoad = track;
	}
	
	/// <summary>
	/// Runs on every peer through a buffered RPC, so later joiners also get the latest rate.
	/// </summary>
	[RPC]
	void changeSendRate(float sendRate)
	{
		netSendRate = sendRate;
		Network.sendRate = sendRate;
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log ("send rate changed to : " + sendRate);
		}
		ApplyGlobalChatText(playerName,"your send rate is seted to " + sendRate);
	}
	
	/// <summary>
	/// Flips sendVel on each NetworkRigidbody and reports the last one's new value, or false when
	/// none exist.
	/// </summary>
	[RPC]
	void changeSendingVel()
	{
		bool val  = false;
		NetworkRigidbody [] nets = FindObjectsOfType(typeof(NetworkRigidbody)) as NetworkRigidbody[];
		foreach (var net in nets)
		{
			net.sendVel = !net.sendVel;
			val = net.sendVel;
		}
		ApplyGlobalChatText(playerName,"sending vel set to  " + val.ToString() );
	}
	
	/// <summary>
	/// Drops the first 10 characters and parses the rest as a float; a shorter string throws, and
	/// only the server broadcasts the result.
	/// </summary>
	void OnSendRateChanged (string sendrate)
	{
		string s = sendrate.Substring(10);
		if(Network.isServer)
		{
			networkView.RPC("changeSendRate", RPCMode.AllBuffered, float.Parse(s));
		}
	}
	
	/// <summary>
	/// Tries random ports from 11111 to 65535 up to 10 times, using NAT when the machine has no
	/// public address, and shows the error on the tenth failure. On success it registers with the
	/// master server, then re-registers every 2 seconds so the advertised comment stays current.
	/// </summary>
	IEnumerator CreateHostState ()
	{
		ReadyToStart = 0;
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log("CreateHostState: Enter");
		}
		if(networkSystem == NetworkSystem.Unity)
		{
			Network.InitializeSecurity();
			bool useNat = !Network.HavePublicAddress();
			
			int tries = 0;
			NetworkConnectionError error = NetworkConnectionError.ConnectionFailed; 
			while(error != NetworkConnectionError.NoError )
			{
				port = UnityEngine.Random.Range(11111 , 65536);
				error = Network.InitializeServer(maxPlayers - 1 , port,useNat);
			
				if(error != NetworkConnectionError.NoError )
				{
					tries++;
					if(tries >= 10)
					{
						gui.ShowMessage(error.ToString(),3,Color.red);
						Debug.LogError(error);
						yield break;
					}
				}
			}
			Network.sendRate = netSendRate;
			
			if (serverName == string.Empty) 
			{
				// Used only when no player name is saved, for example "server42".
				string defaultServerName = "server" + UnityEngine.Random.Range(0, 100);
				serverName = PlayerPrefsWrapper.GetString("playerName", defaultServerName);
			}
			// Comment format is "<serverStarted> <level> <mode> <difficulty>", for example "False
			// track1 lap " while difficulty is empty; JointHostState parses the first word back as
			// a bool. This local hides the public comment field.
			string comment = serverStarted + " " +  levelToLoad + " " + mode + " " + difficulty;
			if(Manager.Instance != null   && !Manager.Instance.Release)
			{
				Debug.Log("update host state : comment is " +  comment);
			}
			try{
				MasterServer.RegisterHost(gameType, serverName, comment);
				if(Manager.Instance != null   && !Manager.Instance.Release)
				{
					Debug.Log("Register Host");
				}
			}
			catch(Exception e)
			{
				gui.ShowMessage(e.Message,3,Color.red);
			}
		}
		
		// ReadyToStart, reset to 0 on entry, counts these 2-second re-registrations.
		int i = 0;
		while (true)
		{
			yield return new WaitForSeconds (2);
			string comment = serverStarted + " " +  levelToLoad + " " + mode + " " + difficulty;
			if(Manager.Instance != null   && !Manager.Instance.Release)
			{
				Debug.Log ( ReadyToStart + " update host state : comment is " +  comment);
			}
			MasterServer.RegisterHost(gameType,serverName,comment);
			ReadyToStart++;
			i++;
		}
	}
	
	IEnumerator DoHostState()
	{
		yield return null;
	}
	
	/// <summary>
	/// Each round requests the host list and waits a second, then keeps re-requesting every 2
	/// seconds while the list is empty. After that it rebuilds hostList, leaving out started hosts
	/// when stopLobbyWhenServerStart is set.
	/// </summary>
	IEnumerator JointHostState ()
	{
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log("Join Host Enter");
		}
		while (true)
		{
			MasterServer.ClearHostList();
			MasterServer.RequestHostList(gameType);
			
			yield return new WaitForSeconds (1);
			
			while (MasterServer.PollHostList().Length == 0) 
			{	
				hostList.Clear();
				MasterServer.ClearHostList();
				MasterServer.RequestHostList(gameType);
				if(Manager.Instance != null   && !Manager.Instance.Release)
				{
					Debug.Log("waiting to find host");
				}
				yield return new WaitForSeconds (2);
			}
			
			
			HostData[] hostData = MasterServer.PollHostList();
			int i = 0;
			int y = 550 ;
			hostList.Clear();
			if(Manager.Instance != null   && !Manager.Instance.Release)
			{
				Debug.Log ("founded hosts comments------------------------------");
			}
			while (i < hostData.Length) 
			{
				if(Manager.Instance != null   && !Manager.Instance.Release)
				{
					Debug.Log ("host comment is : " + hostData [i].comment);
				}
				
				string [] comment = hostData [i].comment.Split (' ');
				// bool.Parse accepts "True" or "true" but throws on anything else, which ends this
				// coroutine.
				bool hostStarted = bool.Parse(comment [0]);
				
				if(stopLobbyWhenServerStart && hostStarted == true)
				{
					++i;
					continue;
				}
				
				hostList.Add (hostData [i]);
				++i;
			}
			yield return new WaitForSeconds (1);
		}
	}
	
	/// <summary>
	/// Leaves currentHost unchanged when the object has no HostInformation.
	/// </summary>
	private void SetCurrentHost(GameObject obj)
	{
		HostInformation hinfo = obj.GetComponent<HostInformation>();
		if(hinfo != null)
		{
			 currentHost = hinfo.hostData;
		}
		else if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log("host info is null ");
		}
	}
	
	/// <summary>
	/// Starts the connection and then just waits; OnConnectedToServer or OnFailedToConnect handles
	/// the outcome.
	/// </summary>
	IEnumerator DoConnect ()
	{
		playerList.Clear();
		if(currentHost != null)
		{
			if(Manager.Instance != null   && !Manager.Instance.Release)
			{
				Debug.Log ("connecting to " + currentHost.ip.ToString() + " port is " + currentHost.port);
			}
			if(networkSystem == NetworkSystem.Unity)
			{
				Network.Connect(currentHost);
			}
			while(true)
			{
				yield return new WaitForSeconds(1);
				
				yield return new WaitForSeconds(2);
			}
		}
		else
		{
			Debug.LogWarning("current host is null");
		}
		yield return null;
	}
	
	[RPC]
	void ServerCountToStart(int count)
	{
		ServerCountStart serverCount = FindObjectOfType(typeof(ServerCountStart)) as ServerCountStart;
		if(serverCount != null)
		{
			serverCount.Count(count);
		}
	}
	
	/// <summary>
	/// Counter for CreateHostState's re-registration ticks; nothing here reads it for starting the
	/// game.
	/// </summary>
	public int ReadyToStart;
	
	/// <summary>
	/// Marks this peer ready through a buffered RPC. On the server it loops once a second: when all
	/// players are ready, or when the countdown reaches 0, it sends LoadLevel. Clients skip the
	/// loop because it requires Network.isServer.
	/// </summary>
	IEnumerator DoStartGame ()
	{
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log("DoStartGame");
		}
		networkView.RPC("playerIsReadyToStart", RPCMode.AllBuffered,Network.player);
		
		bool gameStarted = false;
		// Traced: the server sends 15, 14, ..., 1, one per second, and on the sixteenth pass, with
		// the counter at 0, it sends LoadLevel and then a final count of 0.
		int serverCounter = 15;
		while ( (!gameStarted && Network.isServer))
		{
			if(gameStarted == false)
			{
				if(allPlayersAreReadyToStart())
				{
					gameStarted = true;
					networkView.RPC("LoadLevel",RPCMode.AllBuffered,levelToLoad,lastLevelPrefix + 1 , (float)Network.time);
				}
				else
				{
					if(serverCounter <= 0)
					{
						gameStarted = true;
						networkView.RPC("LoadLevel",RPCMode.AllBuffered,levelToLoad,lastLevelPrefix + 1 , (float)Network.time);
					}
					networkView.RPC("ServerCountToStart",RPCMode.AllBuffered,serverCounter);
					serverCounter --;
				}
			}
			
			if(!stopLobbyWhenServerStart)
			{
				string comment = "true" + " " +  levelToLoad + " " + mode + " " + difficulty;
				if(Manager.Instance != null   && !Manager.Instance.Release)
				{
					Debug.Log("update host state : comment is " +  comment);
				}
				MasterServer.RegisterHost(gameType,serverName,comment);
			}
			yield return new WaitForSeconds(1);
		}
		
		// For 20 more seconds, a server that closes its lobby on start keeps advertising its
		// started state, which LoadLevel has set by then.
		int i = 0;
		while (i < 20)
		{
			if(Network.isServer && stopLobbyWhenServerStart == true)
			{
				string comment = serverStarted + " " +  levelToLoad + " " + mode + " " + difficulty;
				if(Manager.Instance != null   && !Manager.Instance.Release)
				{
					Debug.Log("update host state : comment is " +  comment);
				}
				MasterServer.RegisterHost(gameType,serverName,comment);
			}
			i++;
			yield return new WaitForSeconds(1);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Advertises the session as started, so joiners that filter started hosts stop listing it.
	/// </summary>
	public  void closeServerSession()
	{
		string comment = "True" + " " +  levelToLoad + " " + mode + " " + difficulty;
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log("update host state : comment is " +  comment);
		}
		MasterServer.RegisterHost(gameType,serverName,comment);
	}
	
	/// <summary>
	/// On clients, selects the child of the "NetworkLevelSelection" grid whose LevelInformation
	/// data has this name; every child there must carry LevelInformation.
	/// </summary>
	[RPC]void SetLevelInfo(string levelName)
	{
		levelToLoad = levelName;
		if (Network.isClient) 
		{
			UIGridSelected [] grids = FindObjectsOfType(typeof(UIGridSelected)) as UIGridSelected[];
			foreach(UIGridSelected grid in grids)
			{
				if(grid.name == "NetworkLevelSelection")
				{
					GameObject parent = grid.nodesParent;
					if(parent == null)
					{
						parent = grid.gameObject;
					}
					
					for(int i =0 ; i < parent.transform.childCount; i++)
					{
						GameObject obj = parent.transform.GetChild(i).gameObject;
						LevelInformation info = obj.GetComponent<LevelInformation>();
						
						if(levelName == info.data.name)
						{
							grid.ForceSelected(obj);break;
						}
					}
					
					break;
				}
			}
			
		}
	}
	
	/// <summary>
	/// This and the setters below store the value on every peer and, on clients only, update the
	/// matching lobby control if one is in the scene.
	/// </summary>
	[RPC]void SetLevelMode(string mode)
	{
		this.mode = mode;
		if (Network.isClient) 
		{
			multiplayer_changeModeButton modeButton = FindObjectOfType(typeof(multiplayer_changeModeButton)) as multiplayer_changeModeButton;
			if(modeButton)
			{
				modeButton.SelectMode(mode);
			}
		}
	}
	
	[RPC]void SetDifficulty(string difficulty)
	{
		this.difficulty = difficulty;
		if (Network.isClient) 
		{
			multiplayer_changeDifficultyButton difficultyButton = FindObjectOfType(typeof(multiplayer_changeDifficultyButton)) as multiplayer_changeDifficultyButton;
			if(difficultyButton)
			{
				difficultyButton.SelectDifficulty(difficulty);
			}
		}
	}
	
	[RPC]void SetMaxPlayers(int maxPlayers)
	{
		this.maxPlayers = maxPlayers;
		if (Network.isClient) 
		{
			multiplayer_changeMaxPlayers maxPlayersButton = FindObjectOfType(typeof(multiplayer_changeMaxPlayers)) as multiplayer_changeMaxPlayers;
			if(maxPlayersButton)
			{
				(maxPlayersButton.transform.FindChild("Label")).GetComponent<UILabel>().text = maxPlayers.ToString();
			}
		}
	}
	
	[RPC]void SetLapes(int lapes)
	{
		this.lapes = lapes;
		if (Network.isClient)
		{
			multiplayer_changeLap lapButton = FindObjectOfType(typeof(multiplayer_changeLap)) as multiplayer_changeLap;
			if(lapButton)
			{
				(lapButton.transform.FindChild("Label")).GetComponent<UILabel>().text = lapes.ToString();
			}
		}
	}
	
	/// <summary>
	/// Sent unbuffered to everyone, so peers that join later do not replay the restart.
	/// </summary>
	public void RestartLevel()
	{
		networkView.RPC("RestartLevelRPC",RPCMode.All);
	}
	
	[RPC]
	void RestartLevelRPC()
	{
		Application.LoadLevel(Application.loadedLevel);
	}	
	
	/// <summary>
	/// Started as a coroutine by RPC on every peer. Pausing the message queue holds incoming RPCs
	/// until the new scene exists, and the level prefix marks messages from the old level so they
	/// can be dropped. A saved "SD" theme loads the level's SD variant when it can be loaded.
	/// </summary>
	[RPC]
	IEnumerator LoadLevel (string level , int levelPrefix,float serverStartTime)
	{
		serverStarted = true;
		timeAtServerStart = serverStartTime;
		Network.isMessageQueueRunning = false;
		
		if(Network.isServer && stopLobbyWhenServerStart == true)
		{
			string comment = serverStarted + " " +  levelToLoad + " " + mode + " " + difficulty;
			if(Manager.Instance != null   && !Manager.Instance.Release)
			{
				Debug.Log("update host state : comment is " +  comment);
			}
			MasterServer.RegisterHost(gameType,serverName,comment);
		}
		
		isLoading = true;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log("network player is " + Network.player.ToString());
		}
		Network.SetLevelPrefix (levelPrefix);
		string resolution = PlayerPrefs.GetString("gui_theme_reselution", "HD");
		if (resolution == "SD" && Application.CanStreamedLevelBeLoaded(level + "SD"))
		{
			level += "SD";
		}
		UnityEngine.Application.LoadLevel(level);
		// Application.LoadLevel completes on the next frame, so the queue resumes and objects are
		// notified only after the new scene is in place.
		yield return null;
		yield return null;
		
		Network.isMessageQueueRunning = true;
		foreach (GameObject go in FindObjectsOfType(typeof(GameObject))) 
		{
			go.SendMessage ("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	/// <summary>
	/// The profile is shared first, then the host adds itself flagged as server and sends the
	/// session settings, all buffered for later joiners.
	/// </summary>
	void OnServerInitialized() {
		OnServerInitializedProfile();
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log ("OnServerInitialized");
		}
		
		playerName = PlayerPrefsWrapper.GetString("playerName");
		networkView.RPC("addPlayer", RPCMode.AllBuffered, Network.player, playerName, true);
		networkView.RPC("setSettings", RPCMode.AllBuffered, serverName, maxPlayers);
	}
	
	/// <summary>
	/// Each client adds itself through a buffered RPC, so peers that join later replay its entry.
	/// </summary>
	void OnConnectedToServer() {
		clientTimer = -1;
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log ("you are connected to the server");
		}
		
		playerName = PlayerPrefsWrapper.GetString("playerName");
		
		networkView.RPC("addPlayer", RPCMode.AllBuffered, Network.player, playerName, false);
	}
	
	/// <summary>
	/// On a race level, or its SD variant, the player is sent to disconnectedLevel; already there,
	/// the state machine restarts at InitState; on any other scene nothing more happens.
	/// </summary>
	void OnDisconnectedFromServer(NetworkDisconnection info) {
		
		OnDisconnectedFromServerProfile();
		
		if(Manager.Instance != null)
		{
			if(!Manager.Instance.Release)
			{
				Debug.Log("OnDisconnectedFromServer : " + info.ToString());
			}
			Manager.Instance.HideLoading ("Wait Other Players");
			Manager.Instance.HideLoading ("Testing MasterServer");
		}
		gui.ShowMessage("server left the game",5,Color.red);	
			
		if (Network.isClient || Network.isServer)  
		{
			clientTimer = -1;
			Network.SetLevelPrefix(0);
			
			if(Manager.Instance != null   && !Manager.Instance.Release)
			{
				Debug.Log ("you were disconnected from the server");
			}
			
			if (Application.loadedLevelName.ToLower() == levelToLoad.ToLower() || Application.loadedLevelName.ToLower() == (levelToLoad + "SD").ToLower()) 
			{
				Application.LoadLevel(disconnectedLevel);
			}
			else if(Application.loadedLevelName.ToLower() == disconnectedLevel.ToLower())
			{
				this.StopAllCoroutines();
				NextState("InitState");
			}
		}
		else
		{
			if(Manager.Instance != null   && !Manager.Instance.Release)
			{
				Debug.Log ("OnDisconnectedFromServer : is server , Therre is problem in connection");
			}
		}
	}
	
	public void SetPlayerInfo (NetworkPlayer player , string state)
	{
		networkView.RPC("setPlayerInfo", RPCMode.AllBuffered, player, state);
	}
	
	[RPC]
	void setSettings(string serverName, int maxPlayers) {
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log ("setSettings server name is :" + serverName + " max player is : " + maxPlayers);
		}
		this.serverName = serverName;
		this.maxPlayers = maxPlayers;
	}
	
	/// <summary>
	/// Fills the first Null slot if there is one, otherwise appends; the same player is not checked
	/// for duplicates.
	/// </summary>
	[RPC]	
	void addPlayer(NetworkPlayer player, string username, bool isServer) {
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log ("got addplayer " + username);
		}
		
		PlayerInfo pl = new PlayerInfo();
		pl.player = player;
		pl.username = username;
		pl.isServer = isServer;
		pl.levelIsLoaded = false;
		pl.state = string.Empty;
		pl.readyToStart = false;
		for(int i = 0;i < playerList.Count;i++)
		{
			if(playerList[i] == PlayerInfo.Null)
			{
				playerList[i] = pl;
				return;
			}
		}
		playerList.Add (pl);
		
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log ("player is added");
		}
	}
	
	
	[RPC]
	void setPlayerName(NetworkPlayer player, string username) {
		for(int i = 0;i < playerList.Count;i++)
		{
			if(playerList[i] == PlayerInfo.Null)
				continue;
			if(playerList[i].player == player)
			{
				playerList[i].username = username;
			}	
		}
	}
	
	[RPC]
	void setPlayerInfo(NetworkPlayer player,string state )
	{
		for(int i = 0;i < playerList.Count;i++)
		{
			if(playerList[i] == PlayerInfo.Null)
				continue;
			if(playerList[i].player == player)
			{
				
				playerList[i].state = state;
			}	
		}
	}
	
	/// <summary>
	/// Server callback; it tells every peer, buffered, that the player left.
	/// </summary>
	void OnPlayerDisconnected(NetworkPlayer player) {
		networkView.RPC("playerLeft", RPCMode.AllBuffered, player);
	}
	
	/// <summary>
	/// Blanks the first matching slot. Removing the leaver's buffered RPCs also drops its own
	/// addPlayer call, so peers joining later never list that player, and the server destroys the
	/// player's network objects.
	/// </summary>
	[RPC]
	void playerLeft(NetworkPlayer player) {
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log ("playerLeft " + playerName);
		}
		string leaverName = string.Empty;
		for(int i = 0;i < playerList.Count;i++)
		{
			if(playerList[i] == PlayerInfo.Null)
				continue;
			if (player == playerList[i].player) 
			{
				leaverName =playerList[i].username;
				playerList[i] = PlayerInfo.Null;	
				
				if(Manager.Instance != null   && !Manager.Instance.Release)
				{
					Debug.Log (leaverName + " has left");
				}
				break;
			}
		}
		
		Network.RemoveRPCs (player);
		if (Network.isServer) 
		{
			Network.DestroyPlayerObjects(player);
		}
	}
	
	/// <summary>
	/// Returns true for an empty list or one holding only Null slots.
	/// </summary>
	public bool allPlayersAreReadyToStart()
	{
		for (int i = 0; i< playerList.Count;i++ )
		{
			if(playerList[i] == PlayerInfo.Null)
				continue;
			if(playerList[i].readyToStart == false)
			{
				return false;
			}
		}
		return true;
	}
	
	public bool allPlayersLevelAreLoaded()
	{
		for (int i = 0; i < playerList.Count;i++ )
		{
			if(playerList[i] == PlayerInfo.Null)
				continue;
			if (playerList [i].levelIsLoaded == false) 
			{
				return false;
			}
		}
		return true;
	}
	
	public bool hasPlayers
	{
		get
		{
			for (int i =0; i < playerList.Count;i++)
			{
				if(playerList[i] == PlayerInfo.Null)
					continue;
				return true;
			}
			return false;
		}
	}
	
	[RPC]
	void playerIsReadyToStart(NetworkPlayer player)
	{
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log ("player is ready " + playerName);
		}
		foreach (PlayerInfo info in playerList) 
		{
			if(info == PlayerInfo.Null)
				continue;
			if (player == info.player)
			{
				info.readyToStart = true;
			}
		}
	}
	
	/// <summary>
	/// Buffered, so peers that join later also learn that this player has loaded.
	/// </summary>
	public void LevelIsLoadedFor(NetworkPlayer player)
	{
		networkView.RPC("playerLevelIsLoaded",RPCMode.AllBuffered,player);
	}
	
	[RPC]
	void playerLevelIsLoaded(NetworkPlayer player)
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log ("player is ready " + playerName);
		}
		foreach (PlayerInfo info in playerList) 
		{
			if(info == PlayerInfo.Null)
				continue;
			if (player == info.player)
			{
				info.levelIsLoaded = true;
			}
		}
	}	
	
	/// <summary>
	/// Reads this peer's own ready flag, or false when it has no entry.
	/// </summary>
	bool AmIReady()
	{
		foreach (PlayerInfo info in playerList) 
		{
			if (info == PlayerInfo.Null)
				continue;
			
			if (Network.player == info.player)
			{
				return info.readyToStart;
			}
		}
		return false;
	}
	
	void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log ("OnFailedToConnectToMasterServer");
		}
	}
	
	/// <summary>
	/// Runs the same recovery as a disconnect: hides loading messages, resets the level prefix and
	/// either returns to disconnectedLevel or restarts InitState.
	/// </summary>
	void OnFailedToConnect(NetworkConnectionError info) {
		
		if (Manager.Instance != null)
		{
			if (!Manager.Instance.Release)
			{
				Debug.Log ("Failed To Connect info: " + info);
			}
			Manager.Instance.HideLoading ("Wait Other Players");
			Manager.Instance.HideLoading ("Testing MasterServer");
		}
		
		gui.ShowMessage("server left the game",5,Color.red);
		clientTimer = -1;
		Network.SetLevelPrefix(0);
		
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log ("you were disconnected from the server");
		}
		
		if (Application.loadedLevelName.ToLower() == levelToLoad.ToLower() || Application.loadedLevelName.ToLower() == (levelToLoad + "SD").ToLower()) 
		{
			Application.LoadLevel(disconnectedLevel);
		}
		else if(Application.loadedLevelName.ToLower() == disconnectedLevel.ToLower())
		{
			this.StopAllCoroutines();
			NextState("InitState");
		}
	}
	
	void OnPlayerCreated()
	{
		if(Manager.Instance != null   && !Manager.Instance.Release)
		{
			Debug.Log("OnPlayerCreated");
		}
	}
	
	
	/// <summary>
	/// Keeps only the last 8 messages; the very large scroll value pins the view to the bottom.
	/// </summary>
	[RPC]void ApplyGlobalChatText (string name, string msg)
	{
		ChatEntry entry = new ChatEntry();
		entry.name = name;
		entry.text = msg;
		globalChatEntries.Add(entry);

		if (globalChatEntries.Count > 8) 
			globalChatEntries.RemoveAt (0);
		
		scrollPosition.y = 1000000;
	}
	
	/// <summary>
	/// Applies locally first and sends only to Others, so the sender does not see the message
	/// twice.
	/// </summary>
	void addGameChatMessage(string str)
	{
		ApplyGlobalChatText(string.Empty, str);
		
		if (Network.connections.Length > 0) 
		{
			networkView.RPC ("ApplyGlobalChatText", RPCMode.Others, string.Empty, str);
		}
	}
	
	
	
	/// <summary>
	/// Draws the log and a named input field; Enter sends the field only when it is not empty.
	/// </summary>
	void GlobalChatWindow (int id)
	{
		GUILayout.BeginVertical();
		GUILayout.Space (10);
		GUILayout.EndVertical();
		
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		foreach (ChatEntry entry in globalChatEntries) 
		{
			GUILayout.BeginHorizontal();
			if (entry.name == string.Empty)
			{
				GUILayout.Label(entry.text);
			}
			else 
			{
				GUILayout.Label(entry.name + ": " + entry.text);
			}
			GUILayout.EndHorizontal();
			GUILayout.Space(3);
		}
		GUILayout.EndScrollView();
		
		// Check if we pressed the enter key
		if (Event.current.type == EventType.KeyDown && Event.current.character == '\n' && inputField.Length > 0) 
		{
			HitEnter(inputField);
		}
		
		// Next component should get named control, so we can keep focus on it
		GUI.SetNextControlName("Chat input field");
		inputField = GUILayout.TextField(inputField);
	}
	
	/// <summary>
	/// Sends to All, the sender included. On the server, a message starting with "vel" toggles
	/// velocity sending, and a message that parses as a number, such as "15", sets everyone's send
	/// rate; other text throws and the error is ignored.
	/// </summary>
	void HitEnter(string msg)
	{
		msg = msg.Replace("\n",string.Empty);
		networkView.RPC ("ApplyGlobalChatText", RPCMode.All, playerName, msg);
		inputField = string.Empty;
		
		GUI.UnfocusWindow();
		lastUnfocusTime = Time.time;
		showChat = false;

		if (Network.isServer)
		{
			if (msg.StartsWith("vel"))
			{
				networkView.RPC("changeSendingVel",RPCMode.AllBuffered);
			}
			
			try{
				float t = float.Parse(msg);
			
				networkView.RPC("changeSendRate",RPCMode.AllBuffered,t);
			
			}
			catch (Exception)
			{
				
			}

		}

	}
	
	
	/// <summary>
	/// After the race has started on a server that closes its lobby, the host re-advertises its
	/// started state and closes the new connection with notification.
	/// </summary>
	void OnPlayerConnected (NetworkPlayer player)
	{

		if(Network.isServer && stopLobbyWhenServerStart == true && serverStarted == true)
		{
			string comment = "True" + " " +  levelToLoad + " " + mode + " " + difficulty;
			if(Manager.Instance != null   && !Manager.Instance.Release)
			{
				Debug.Log("update host state : comment is " +  comment);
			}
			MasterServer.RegisterHost(gameType,serverName,comment);
			for(int i =0 ;i < Network.connections.Length;i++)
			{
				if (player == Network.connections[i])
				{
					Network.CloseConnection(Network.connections[i],true);
				}
			}
		}
	}
	
	/// <summary>
	/// Reports this peer as loaded only when the loaded scene is the chosen level or its SD variant
	/// during a network session.
	/// </summary>
	protected void OnLevelWasLoaded() {
		//send RPC if you've loaded the same level as the host
		if((levelToLoad.ToLower() == Application.loadedLevelName.ToLower() || (levelToLoad + "SD").ToLower() == Application.loadedLevelName.ToLower()) && IsMultiplayer())
		{
			
			networkView.RPC("playerLevelIsLoaded",RPCMode.AllBuffered,Network.player);
		}
	}
}

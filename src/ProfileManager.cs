/*
 * Coordinates login, registration and sync for the profile slot in profileViewIndex, using PRMGR
 * for profile state and server calls and SDNet for registration. Start reads the current slot and
 * schedules DoProfileSync, which dumps local prefs, rejects payloads over 0.8 MB, hands them to
 * PRMGR and calls ProfilesSync; its callbacks replace local data on success or report failure. On
 * conflict the UserChoice is kept, the server's SQLite copy is downloaded and summarised, and the
 * Upload or Download button is routed back to that choice. Command lists let callers chain actions
 * after each outcome, and PlayerPrefsWrapper.Lock stays set from upload until a sync handler runs.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.IO;
using System;
using System.Collections.Generic;

public class ProfileManager : MonoBehaviour {
	
	/// <summary>
	/// Receives OnLogInSucceed and OnError messages; callers such as RegisterButton assign it.
	/// </summary>
	public GameObject forwardTo;
	public List<Command> OnLogInSucceedCommand = new List<Command>();
	public List<Command> OnLogInFailedCommand = new List<Command>();
	
	public List<Command> OnSyncSucceedCommand = new List<Command>();
	public List<Command> OnSyncFaildCommand = new List<Command>();
	
	/// <summary>
	/// Found once in Awake; OnSyncSucceed and the conflict handlers use the Manager on this
	/// GameObject instead.
	/// </summary>
	Manager m;
	GuiManager gui;
	void Awake()
	{
		m = FindObjectOfType(typeof(Manager)) as Manager;
		gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
	}
	
	int profileViewIndex;
	/// <summary>
	/// Values outside 0 to 2 are logged by indexIsValid and dropped, e.g. -1 leaves the old slot in
	/// place.
	/// </summary>
	public int ProfileViewIndex
	{
		set
		{
			if(indexIsValid(value))
			{
				profileViewIndex = value;
			}
		}
		get
		{
			return profileViewIndex;
		}
	}
	
	// Use this for initialization
	void Start () {
		// Assigned to the field directly, bypassing the setter's check; DoProfileSync checks the
		// range itself.
		profileViewIndex = PlayerPrefsWrapper.GetCurrentProfileIndex();
		// Emptied before the automatic sync, so that sync runs no success commands unless
		// something adds them within the next 0.1 s.
		OnSyncSucceedCommand.Clear();
		Invoke("DoProfileSync",0.1f);
	}
	
	public void CheckForLogIn()
	{
		// A slot PRMGR holds empty is created with the global playerName and seeded with the local
		// prefs dump.
		if(PRMGR.Instance.IsProfileEmpty(profileViewIndex))
		{
			string playerName = PlayerPrefsWrapper.GetString("playerName");
			PRMGR.Instance.CreateProfile(profileViewIndex,playerName);
			PRMGR.Instance.SetProfilePrefs(profileViewIndex,PlayerPrefsWrapper.Dump(profileViewIndex));
		}
		
		// Already logged: success handling runs at once; otherwise the login dialog opens and
		// DoLogIn continues from there.
		if(PRMGR.Instance.IsProfileLogged(profileViewIndex))
		{
			string name = PRMGR.Instance.GetProfileName(profileViewIndex);
			if(forwardTo)
			{
				forwardTo.SendMessage("OnLogInSucceed",name,SendMessageOptions.DontRequireReceiver);
			}
			foreach(Command c in OnLogInSucceedCommand)
			{
				c.Do();
			}
		}
		else
		{
			GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
			if(gui)
			{
				gui.ShowLogIn();
			}
		}
	}
	
	public void CheckForLogInAndSync()
	{
		// The sync an earlier call added is replaced, so one login runs one sync.
		OnLogInSucceedCommand.RemoveAll(c => c is SyncProfileCommand);
		OnLogInSucceedCommand.Add(new SyncProfileCommand());
		CheckForLogIn();
	}
	
	private bool indexIsValid(int index)
	{
		// Three slots, 0, 1 and 2, inclusive.
		if(index >= 0 && index <= 2)
		{
			return true;
		}
		else
		{
			Debug.LogError("index is not valid : " + index);
			return false;
		}
	}
	
	//=====================
	//Login
	//======================
	public void DoLogIn(string name,string password)
	{
		if(!indexIsValid(profileViewIndex))
			return;
		// The "LogIn" key must match the HideLoading calls in both login callbacks.
		m.ShowLoading("LogIn",true);
		
		PRMGR.Instance.LoginProfile(profileViewIndex,name,password,
						new PRMGR.CallbackParam(OnLogInSucceed),
						new PRMGR.CallbackParam(OnLogInFailed));
	}
	
	private void OnLogInSucceed(string res)
	{
			
		// The result is read as "name,id", e.g. "alpha,42" gives playerName "alpha" and id "42";
		// any further fields are ignored.
		string[] info = res.Split(new char[]{','});
		string playerName = info[0];
		string id = info[1];
		
		if(Manager.Instance != null)
			if(!Manager.Instance.Release)
				Debug.Log("OnLogInSucceed : " + playerName + " id is " + id);
		
		// The name is stored in the viewed slot's prefs, which need not be the current profile.
		string profile = PlayerPrefsWrapper.GetProfile(ProfileViewIndex);
		PlayerPrefsWrapper.SetStringToProfile(profile,"playerName",playerName);
		PlayerPrefsWrapper.Save();
		
		if(m)
		{
			m.HideLoading("LogIn");
			m.DoPopLastCommand();
		}
		
		foreach(Command c in OnLogInSucceedCommand)
		{
			c.Do();
		}
	}
	
	private void OnLogInFailed(string result)
	{
		if(forwardTo)
		{
			forwardTo.SendMessage("OnError",result);
		}
		
		if(Manager.Instance != null)
			if(!Manager.Instance.Release)
				Debug.Log("OnLogInFailed : " + result);
		
		m.HideLoading("LogIn");
		foreach(Command c in OnLogInFailedCommand)
		{
			c.Do();
		}
	}
	
	public void DoRegister(string name,string password,string email)
	{
		m.ShowLoading("Register",true);
		
		// SDNet.Register takes email, password, name, the reverse of this method's order.
		StartCoroutine(SDNet.Instance.Register(new SDNet.OnNetResult(OnRegister),email,password,name));
		
	}
	
	public void OnRegister(
					SDNet.ReturnCode code,
					string result,
					byte[] bytes)
	{
		// Only ReturnCode.OK counts as success; any other code passes the result text to
		// OnRegisterFailed.
		if(code == SDNet.ReturnCode.OK)
		{
			OnRegisterSucceed();
		}
		else
		{
			OnRegisterFailed(result);
		}
	}
	
	private void OnRegisterSucceed()
	{
		if(Manager.Instance != null)
			if(!Manager.Instance.Release)
				Debug.Log("OnRegisterSucceed : ");		
		
		if(m)
		{
			gui.ShowMessage("Register succeed",3,Color.green);
			m.HideLoading("Register");
			m.DoPopLastCommand();
		}
		
	}
	
	private void OnRegisterFailed(string result)
	{
		if(forwardTo)
		{
			forwardTo.SendMessage("OnError",result);
		}
		
		if(Manager.Instance != null)
			if(!Manager.Instance.Release)
				Debug.Log("OnRegisterFailed : " + result);
		m.HideLoading("Register");
	}
	
	public void DoProfileSync()
	{
		if(!indexIsValid(profileViewIndex))
			return;
		if(Manager.Instance != null)
			if(!Manager.Instance.Release)
				Debug.Log("--------DoProfileSync--------");
		
		// A choice left over from an earlier conflict is dropped before a new sync.
		lastUserChoice = null;
		
		m.ShowLoading("Sync Profile",true);
		if(PRMGR.Instance.IsProfileEmpty(profileViewIndex))
		{
			string playerName = PlayerPrefsWrapper.GetString("playerName");
			PRMGR.Instance.CreateProfile(profileViewIndex,playerName);
		}
		
		
		
		string data = PlayerPrefsWrapper.Dump(profileViewIndex);
		
		//check size
		byte[] dataBytes = System.Text.Encoding.ASCII.GetBytes(data);
		float byteCount = dataBytes.Length;
		// Size is the ASCII byte count, e.g. 900000 bytes is about 878.9 kb and 0.858 MB, above
		// 0.8, so the sync fails; the limit is near 838860 bytes.
		float kb = byteCount / (1024); //kb
		float mb = kb / (1024);//mb
		
		if(mb > 0.8f)//will die!!!
		{
			Debug.LogError("data size is too big size is : " + kb + " kb");
			OnSyncFailed("data size is too big size is : " + kb + " kb");
			return;
		}
		
		// On "wrong data" the sync stops, all local prefs are deleted and saved and labels
		// refresh; Lock is never set on this path.
		if(PlayerPrefsWrapper.LastError == "wrong data")
		{
			m.HideLoading("Sync Profile");
			gui.ShowMessage("stop syncing because" +	
				"\nlocal data is wrong" +
				"\nthis happen because you have old version" +
				"\nyour data will be deleted soon" +
				PlayerPrefsWrapper.LastError,
				20,Color.red);
			PlayerPrefsWrapper.DeleteAll();
			PlayerPrefsWrapper.Save();
			UILabelDynamic.Refresh();
			return;
		}
		
		PlayerPrefsWrapper.Lock  = true;//we lock player prefs dont want 'save' in profile gui
		
		PRMGR.Instance.SetProfilePrefs(profileViewIndex,data);
		
		if(PRMGR.Instance.IsProfileLogged(profileViewIndex))
		{
			PRMGR.Instance.ProfilesSync(profileViewIndex,
					new PRMGR.CallbackParam(OnSyncSucceed),
					new PRMGR.CallbackParam(OnSyncFailed),
					new PRMGR.Profile.WhatToDo(OnConflict));
		}
		else
		{
			PRMGR.Instance.ProfilesSync(profileViewIndex,
					new PRMGR.CallbackParam(OnSyncSucceed),
					new PRMGR.CallbackParam(OnSyncFailed),
					new PRMGR.Profile.WhatToDo(OnConflict));
		}
	}
	
	private void OnSyncSucceed(string res)
	{	
		if(Manager.Instance != null)	
			if(!Manager.Instance.Release)
				Debug.Log("OnSyncSucceed : replace local data");
		
		Manager m = gameObject.GetComponent<Manager>();
		// All three loading keys are hidden because success can arrive from a plain sync or after
		// a conflict Upload or Download.
		m.HideLoading("Sync Profile");
		
		m.HideLoading("Upload Profile");
		m.HideLoading("Download Profile");
		
		string profile = PlayerPrefsWrapper.GetProfile(profileViewIndex);
		string serverPrefs = PRMGR.Instance.GetProfilePrefs(profileViewIndex);
		
		// An empty server string skips validation and is passed to Set as it is.
		if(serverPrefs != string.Empty && !PlayerPrefsWrapper.Validate(profile,serverPrefs))
		{
			gui.ShowMessage("validation failed",5,Color.red);
		}
		else
		{
			PlayerPrefsWrapper.Set(profile,serverPrefs);
			gui.ShowMessage("sync succeed",2,Color.green);
		}
		
		// For a logged slot the server's name overwrites the local playerName.
		if(PRMGR.Instance.IsProfileLogged(profileViewIndex))
		{
			string name = PRMGR.Instance.GetProfileName(profileViewIndex);
			PlayerPrefsWrapper.SetStringToProfile(profile,"playerName",name);
			PlayerPrefsWrapper.Save();
		}
		
		UILabelDynamic.Refresh();
		
		foreach(Command c in OnSyncSucceedCommand)
		{
			// Each success command receives "sync succeed" as data before it runs.
			c.data = "sync succeed";
			c.Do();
		}
		
		PlayerPrefsWrapper.Lock = false;
	}

	/// <summary>
	/// Reached from ProfilesSync, from DoProfileSync's size check and from the conflict coroutine;
	/// it always releases Lock.
	/// </summary>
	private void OnSyncFailed(string res)
	{
		gui.ShowMessage("sync failed \n " + res,3,Color.red);
		m.HideLoading("Upload Profile");
		m.HideLoading("Download Profile");
		m.HideLoading("Sync Profile");
		Debug.LogError("sync failed \n " + res);
		foreach(Command c in OnSyncFaildCommand)
		{
			c.data = "sync failed";
			c.Do();
		}
		PlayerPrefsWrapper.Lock = false;

	}
	
		
	/// <summary>
	/// Downloads the slot's server copy to temp.sqlite under persistentDataPath and reads prefs
	/// from the first row of table info to show a conflict summary.
	/// </summary>
	private System.Collections.IEnumerator onConflictRequestServerInfo()
	{
		Manager m = gameObject.GetComponent<Manager>();
		m.HideLoading("Sync Profile");
		
		m.ShowLoading("Request Server Data",true);
		
		string uuid = PRMGR.Instance.GetProfileUUID(ProfileViewIndex);
		string ServerUrl = PlayerPrefsWrapper.GetString("ServerUrl");
		
		WWW request = new WWW(ServerUrl + "/profiles/" + uuid + "/download");
		yield return request;
		
		m.HideLoading("Request Server Data");
		
		if(request.error != null)
		{				
			GuiManager._ShowMessage("error in requesting on conflict \n" + request.error,10,Color.red);
			Debug.LogError("error in requesting on conflict\n " + request.error);
			if(Manager.Instance != null)
			if(!Manager.Instance.Release)
				Debug.Log("url is : " + ServerUrl + "/profiles/" + uuid + "/download");
			OnSyncFailed(request.error);
		}
		else
		{
			Community.CsharpSqlite.SQLiteDatabase db = null;
			
			try
			{
				string filename = Application.persistentDataPath + "/temp.sqlite";
				// CreateNew fails if the file exists, so any earlier copy is deleted first;
				// File.Delete does not throw for a missing file.
				System.IO.File.Delete(filename);
				using(FileStream io = new FileStream(filename,FileMode.CreateNew,FileAccess.Write))
				{
					io.Write(request.bytes,0,request.bytes.Length);
				}
				db = new Community.CsharpSqlite.SQLiteDatabase();
				
				db.OpenDatabase(filename);
				Community.CsharpSqlite.SQLiteDatabaseReader reader = db.ExecuteQuery("SELECT prefs FROM info LIMIT 1;");
				if(reader.ReadNextRow())
				{
					string serverPrefs = (string)reader["prefs"];
					DataChunk chunk = new DataChunk("temp",DataChunk.SaveType.SaveMemory);
					chunk.Set(serverPrefs);
					int money = chunk.GetInt("Money",-1);
					int xp = chunk.GetInt("TotalXP",-1);
					int star = chunk.GetInt("Star",-1);
					
					string lastPlayed = chunk.GetString("LastPlayed",string.Empty);
					
					if(Manager.Instance != null)
					if(!Manager.Instance.Release)
						Debug.Log("server money is : " + money + " - server xp is : " + xp + " - server star is : " + star + 
									" last played is : " + lastPlayed);
					
					
					// -1 is the default for a missing key and is shown as 0.
					if(money == -1)
						money = 0;
					if(xp == -1)
						xp = 0;
					if(star == -1)
						star = 0;
					
					GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
					// The last two names are methods on this object, paired with the Upload and
					// Download buttons.
					gui.ShowMessageTwoButtons(
						gameObject,
						"Profile Conflict",
						"Upload",
						"Download",
						"OnConflictUploadLocal",
						"OnConflictDownloadFromServer",
						"server money : " + money + " \n server xp : " + xp + " \n server star : " + star +
						" \n last played " + lastPlayed);
				}
				else
				{
					gui.ShowMessage("on conflict : wrong data base from server",4,Color.red);
					OnSyncFailed("on conflict : wrong data base from server");
				}
				reader.Cleanup();
				db.CloseDatabase();
			}
			catch(Exception e)
			{	
				GuiManager._ShowMessage("exception in requesting on conflict\n" + e.Message,10,Color.red);
				m.HideLoading("Request Server Data");
				Debug.LogError("exception in requesting on conflict\n" + e.Message);
				// Only the database is closed on this path; the reader is not cleaned up.
				if(db != null)
					db.CloseDatabase();
				OnSyncFailed(e.Message);
			}
			
		}
	}
	
	//on conflict
	//user pressed 'upload'
	//user pressed 'download'
	
	PRMGR.Profile.UserChoice lastUserChoice;
	
	/// <summary>
	/// The choice is kept so whichever conflict button is pressed can act on it; the coroutine is
	/// started by name.
	/// </summary>
	private void OnConflict(PRMGR.Profile.UserChoice userChoice)
	{
		lastUserChoice = userChoice;
		
		StartCoroutine("onConflictRequestServerInfo");
	}
	
	private void OnConflictUploadLocal()
	{
		Manager m = gameObject.GetComponent<Manager>();
		// OnSyncSucceed and OnSyncFailed both hide this key.
		m.ShowLoading("Upload Profile",true);
		lastUserChoice.UploadLocal();
	}
	
	private void OnConflictDownloadFromServer()
	{
		Manager m = gameObject.GetComponent<Manager>();
		// OnSyncSucceed and OnSyncFailed both hide this key as well.
		m.ShowLoading("Download Profile",true);
		lastUserChoice.DownloadFromServer();
	}
	
	void OnDestroy()
	{
		// Local prefs are saved when this component is destroyed.
		PlayerPrefsWrapper.Save();
	}
}

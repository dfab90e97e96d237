/*
 * Manages three player profiles, each stored as an SQLite file in the persistent data folder, and
 * keeps them in step with a backend server through SDNet requests. One PRMGR object, reached
 * through Instance and kept across scene loads, owns the profile list and passes index-based calls
 * to the nested Profile objects after range and emptiness checks. Each Profile mirrors its info
 * row in fields and writes them back through UpdateDB on each change. Network work is
 * asynchronous: a request method stores callbacks or an index in fields and the matching reply
 * handler reads them, so only the latest pending request of each kind is tracked. Syncing compares
 * three md5 values to choose between download, upload, creation or asking the caller.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using LitJson;
using Community.CsharpSqlite;

using System.Collections.Generic;
using System;

///////////////////////////// keeps track of player profiles /////////////////////////////
// data is kept in a .sqlite file for each profile
public class PRMGR : MonoBehaviour
{
	/// <summary>
	/// Filled by Init with one Profile per slot; its Count bounds every valid index, so after a
	/// full Init indices 0 to 2 are accepted.
	/// </summary>
	private List<Profile> profileList; // list of player profiles

	/// <summary>
	/// Runs as a Unity coroutine at startup: marks the version check as pending, yields a frame at
	/// a time while SDNet reports busy, then starts the check so it does not overlap another
	/// request.
	/// </summary>
	public IEnumerator Start() {
		// Keeps this object, and with it the open profile databases, alive across scene loads.
		DontDestroyOnLoad(gameObject);
		
		// version check to see if backend servers are up
		_versionRequested = true;
		
		while (SDNet.Instance.IsBusy) {
			yield return new WaitForEndOfFrame();
		}
		
		StartCoroutine(SDNet.Instance.VersionCheck(OnNetVersionReply));
	}
	
	// callback for version check. on failure, wait a few seconds and check again
	private void OnNetVersionReply(SDNet.ReturnCode code, string res, byte []bytes) {
		// The pending flag clears whatever the result; only an OK reply sets validity, by
		// comparing the returned string to SDNet.VER, and a failure leaves _versionValid as it
		// was.
		_versionRequested = false;
		if (code == SDNet.ReturnCode.OK) {
			_versionValid = (res == SDNet.VER);
		}
		else {
			// leave some time for the servers to boot
			StartCoroutine(DelayVersionCheck());
		}
	}
    /// <summary>
    /// Waits ten seconds and repeats the check with the same callback, so a server that keeps
    /// failing is polled every ten seconds with no limit.
    /// </summary>
    public IEnumerator DelayVersionCheck()
    {
        yield return new WaitForSeconds(10.0f);
        StartCoroutine(SDNet.Instance.VersionCheck(OnNetVersionReply));
    }

    // quits the application
    private void quit()
    {
        // Reached by name through MonoBehaviour.Invoke from Profile when a stored or returned uuid
        // is empty.
        UnityEngine.Application.Quit();
    }

	/// <summary>
	/// Builds the profiles in slot order, each opening or creating profile_0.sqlite,
	/// profile_1.sqlite and profile_2.sqlite under the persistent data path.
	/// </summary>
	public void Init() {

        // initialize the list of player profiles
		string root = UnityEngine.Application.persistentDataPath+"/profile_";
        // If a Profile constructor throws, the error is logged and the list keeps the profiles
        // added before it, so fewer than three indices become valid.
        try
        {
			profileList = new List<Profile>();
            profileList.Add(new Profile(root+"0.sqlite"));
            profileList.Add(new Profile(root+"1.sqlite"));
            profileList.Add(new Profile(root+"2.sqlite"));
        }
        catch (System.Exception e)
        {
            Debug.LogError("PRMGR Exception in Init : " + e.Message);
        }
    }

    /// <summary>
    /// One-string callback used for both success and failure; failures pass an error message or the
    /// raw server reply.
    /// </summary>
    public delegate void CallbackParam(string param);

	// sync up profile to backend servers
	public void ProfilesSync(int profileIndex, CallbackParam succeed, CallbackParam failed, Profile.WhatToDo whatToDo = null) {
		// The profile stores the callbacks and sends the request; the outcome arrives later
		// through those callbacks, not as a return value.
		if (IsValidProfileIndex(profileIndex)) {
			profileList[profileIndex].Sync(succeed, failed, whatToDo);
		}
		else {
            // Example: index 5 with three profiles gives "profile not valid : profile index is 5
            // profileList count is 3", passed to failed at once.
            string error = "profile not valid : profile index is " + profileIndex; ;
            if (profileList == null)
            {
                error += " profileList is null";
            }
            else
            {
                error += " profileList count is " + profileList.Count;
            }
            failed(error);
		}
	}

    /// <summary>
    /// Slot of the last register or unregister request, read by OnRegister and OnUnregister; -1
    /// until the first request, and a newer request overwrites it before an older reply arrives.
    /// </summary>
    private int registerProfileIndex = -1;
    /// <summary>
    /// Holds the profile name after a successful register, or the raw server reply after a failure.
    /// </summary>
    private string registerProfileStatus = string.Empty;

    /// <summary>
    /// Releases each profile, which writes its fields back and closes its database file.
    /// </summary>
    public void OnDestroy()
    {
        foreach (Profile p in profileList)
        {
            p.Release();
        }
    }

    // checks that a provided profile index is valid
    public bool IsValidProfileIndex(int profileIndex)
	{
		// Valid indices run from 0 to Count minus one; with three profiles, -1 and 3 are both
		// rejected.
		if (profileIndex < 0) {
			return false;
		}
		if (profileIndex >= profileList.Count) {
			return false;
		}
		return true;
	}

    // checks if this profile is an empty profile, or a profile created by the user
    public bool IsProfileEmpty(int profileIndex)
    {
		// An invalid index reports false here, the same as a used slot, so this alone cannot tell
		// the two apart.
		return ( IsValidProfileIndex(profileIndex) && profileList[profileIndex].Empty );
    }

    // returns the overall score made by the player profile
    public float GetProfileScore(int profileIndex)
	{
		if ( IsValidProfileIndex(profileIndex) ) {
            return profileList[profileIndex].Score;
        }
        return 0.0f;
    }

    // adds to the overall score
    public void PushProfileScore(int profileIndex, string level, float score)
    {
		// Scores are recorded only for created slots; the push stores the level result and then
		// recomputes the overall score.
		if ( IsValidProfileIndex(profileIndex) && !profileList[profileIndex].Empty ) {
            profileList[profileIndex].PushScore(level, score);
        }
    }

    // gets this player's name
    public string GetProfileName(int profileIndex)
	{
		if ( IsValidProfileIndex(profileIndex) ) {
			return profileList[profileIndex].Name;
        }
        return string.Empty;
    }

    // gets the unique identifier of this player profile
    public string GetProfileUUID(int profileIndex)
	{
		if ( IsValidProfileIndex(profileIndex) ) {
			return profileList[profileIndex].UUID;
        }
        return string.Empty;
    }

    // changes the player's name
    public void SetProfileName(int profileIndex, string name)
	{
		// The Name setter on Profile writes the change straight to the database.
		if ( IsValidProfileIndex(profileIndex) && !profileList[profileIndex].Empty ) {
			profileList[profileIndex].Name = name;
        }
    }

	// gets the login for the profile
    public string GetProfileLoginStatus(int profileIndex)
    {
		// Gives the login string when logged in, "not logged" otherwise, and an empty string for
		// an invalid index.
		if ( IsValidProfileIndex(profileIndex) ) {
			return profileList[profileIndex].LoginStatus;
        }
        return string.Empty;
    }
	
	// returns true if the profile is logged
	public bool IsProfileLogged(int profileIndex)
	{
		return ( IsValidProfileIndex(profileIndex) && profileList[profileIndex].IsLogged );
	}

    // creates a new profile
    public void CreateProfile(int profileIndex, string name)
    {
		// Only an empty slot can be created; InitializeBy clears the empty flag and saves the
		// name, so a second call on the same slot does nothing.
		if (IsValidProfileIndex(profileIndex) && profileList[profileIndex].Empty)
        {
			profileList[profileIndex].InitializeBy(name);
        }
    }

    // updates the player's name
    public void UpdateProfile(int profileIndex, string name)
    {
		// Same checks and effect as SetProfileName.
		if (IsValidProfileIndex(profileIndex) && !profileList[profileIndex].Empty)
        {
			profileList[profileIndex].Name = name;
        }
    }

    // delete profile
    public void DeleteProfile(int profileIndex)
    {
		// The Profile object stays in the list: its files are removed and recreated, leaving an
		// empty profile with a new uuid.
		if ( IsValidProfileIndex(profileIndex) && !profileList[profileIndex].Empty) {
			profileList[profileIndex].Delete();
        }
    }

	// mark profile as being logging in
	public void PrepareLoginProfile()
	{
		// login_succeed is set true only by OnRegister and never reset on failure, so this must
		// run before LoginProfile for IsLoginProfileSucceed to reflect the new attempt.
		login_succeed = false;
	}
	
	// returns true if login onto the backend servers was a success
	public bool IsLoginProfileSucceed()
	{
		return login_succeed;
    }

    // log in onto the backend servers
    public void LoginProfile(int profileIndex, string login, string password, CallbackParam succeed, CallbackParam failed)
    {
        // Callbacks are stored before the checks; when the index is invalid or the slot empty, no
        // request is sent and neither callback is called.
        this.succeed = succeed;
        this.failed = failed;
		if ( IsValidProfileIndex(profileIndex) && !profileList[profileIndex].Empty )
		{
            this.registerProfileIndex = profileIndex;
            string uuid = profileList[profileIndex].UUID;
            // The server base address comes from player preferences; uuid, login and password are
            // posted to the profile's register path under it.
            string serverName = PlayerPrefsWrapper.GetString("ServerUrl");
            SDNet.Instance.NormalRequest(
                serverName + "/profiles/" + uuid + "/register",
                this.OnRegister,
                new Dictionary<string, string>() { { "uuid", uuid }, { "login", login }, { "password", password } },
                null);
        }
    }

	// login into the backend servers called after server replied
	private void OnRegister(SDNet.ReturnCode code, string res, byte[] bytes)
	{
        // On OK the reply goes to Profile.Login, which expects "login,uuid", adopts the server
        // uuid and uses the login as the name; the status then shows that name.
        if (code == SDNet.ReturnCode.OK) {
			login_succeed = true;
			profileList[registerProfileIndex].Login(res);
            this.registerProfileStatus = profileList[registerProfileIndex].Name;

            if ( this.succeed != null )
            {
                this.succeed(res);
            }
        }
		else {
            this.registerProfileStatus = res;

            if ( this.failed != null )
            {
                this.failed(res);
            }
        }
	}

    // gets the login progress status
    public string GetProfileLoginProgressStatus(int profileIndex)
    {
        // One status is kept for the whole manager, so this gives the latest register result for
        // any slot, whatever index is passed.
        return this.registerProfileStatus;
    }

	// undo the login information, cleanup
    public delegate void OnUndoLoginProfile(bool succeeded);
    /// <summary>
    /// Kept until the unregister reply, then cleared after being called once.
    /// </summary>
    private OnUndoLoginProfile undoLoginProfileCallback;	// what to do when login was undone

    /// <summary>
    /// As with LoginProfile, an invalid or empty slot sends no request; the callback is stored but
    /// not called here.
    /// </summary>
    public void UndoLoginProfile(int profileIndex, OnUndoLoginProfile undoLoginProfileCallback)
    {
        this.undoLoginProfileCallback = undoLoginProfileCallback;
        
        if ( IsValidProfileIndex(profileIndex) && !profileList[profileIndex].Empty )
        {
            this.registerProfileIndex = profileIndex;
            string uuid = profileList[profileIndex].UUID;
            string serverName = PlayerPrefsWrapper.GetString("ServerUrl");
            SDNet.Instance.NormalRequest(
                serverName + "/profiles/" + uuid + "/unregister",
                this.OnUnregister, null, null);
        }
	}

	private void OnUnregister(SDNet.ReturnCode code, string res, byte[] bytes)
	{
		// The local login is cleared only when the server confirms, while the callback runs either
		// way with whether the reply was OK.
		if (code == SDNet.ReturnCode.OK)
		{
			profileList[registerProfileIndex].UndoLogin();
		}
		
		if ( this.undoLoginProfileCallback != null )
		{
			this.undoLoginProfileCallback(code == SDNet.ReturnCode.OK);
			this.undoLoginProfileCallback = null;
		}
	}

	// get preferences set in the profile
	public string GetProfilePrefs(int profileIndex)
	{
		if ( IsValidProfileIndex(profileIndex) && !profileList[profileIndex].Empty ) {
			return profileList[profileIndex].Prefs;
        }
        return string.Empty;
	}
	
	// set preferences to profile
	public void SetProfilePrefs(int profileIndex, string prefs)
	{
		if ( IsValidProfileIndex(profileIndex) && !profileList[profileIndex].Empty ) {
			profileList[profileIndex].Prefs = prefs;
		}
	}

	// A profile is saved in a .sqlite file
	public class Profile
	{
		/// <summary>
		/// Schema version written by the create statements; OpenDatabase raises files holding
		/// another version to this one.
		/// </summary>
		private const int DBVER = 2;
        private static string versionInsert = "INSERT INTO version(version) VALUES (2);";
        private static string updateVersion = "UPDATE version SET version=2;";
        private static string versionQuery = "SELECT version FROM version;";
        private static string versionCreate = "CREATE TABLE version( version INT );";
        /// <summary>
        /// The info table holds a single row describing the profile; UpdateDB rewrites it with no
        /// WHERE clause, relying on there being just that row.
        /// </summary>
        private static string infoCreate = "CREATE TABLE info( uuid VARCHAR(64), empty INT, score FLOAT, name VARCHAR(64), prefs TEXT, login VARCHAR(255) );";
        private static string infoInsert = "INSERT INTO info( uuid, empty, score, name, prefs, login ) VALUES ('', 1, 0, '', '','');";
        private static string infoQuery = "SELECT * FROM info;";
        /// <summary>
        /// One row per PushScore call, so a level can have many results; UpdateScore keeps the best
        /// of each level.
        /// </summary>
        private static string scoreCreate = "CREATE TABLE scores( id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, level VARCHAR(256), score FLOAT );";

		/// <summary>
		/// Replaced by the constructor, by the stored uuid when a file loads, by the server uuid on
		/// Login, and by a fresh one on Delete.
		/// </summary>
		private string uuid = Guid.NewGuid().ToString();    // player universal unique identifier
		private bool empty;                                 // true if the player name has not been set
        private string name = string.Empty; // player name
        private string login = string.Empty;    // player login
        /// <summary>
        /// Last synced md5: from the server after create or update, or computed from the last
        /// downloaded file; persisted in the side .md5 file.
        /// </summary>
        private string md5 = string.Empty;    // md5 of sqlite file
        private string filename = string.Empty;     // full path of the sqlite file
        private float score;           // overall score made by this player
        private string prefs = string.Empty;    // player's game options
        /// <summary>
        /// Closed and reopened around file-level steps so the file can be read whole, replaced or
        /// deleted.
        /// </summary>
        private SQLiteDatabase db;      // sqlite file

        /// <summary>
        /// A fresh uuid and empty state are set first; OpenDatabase then overwrites them from the
        /// file when it holds a profile.
        /// </summary>
        public Profile(string dbfilename)
        {
            uuid = Guid.NewGuid().ToString();
            empty = true;
            name = string.Empty;
            md5 = string.Empty;
            filename = dbfilename;
            login = string.Empty;
            prefs = string.Empty;
            OpenDatabase();
        }

        // name of the player
        public string Name {
			get { return name; }
			// Each setter writes every info field back, not only the one changed.
			set { 
                name = value;
                UpdateDB();
			}
		}

        // player unique identifier
		public string UUID {
			get { return uuid; }
		}

        // true if empty profile
		public bool Empty {
			get { return empty; }
		}
		
        // overall score made by this player
        public float Score {
            get { return score; }
            set {
                score = value;
                UpdateDB();
            }
        }
        // player's game options
        public string Prefs
        {
            get { return prefs; }
            set
            {
                prefs = value;
                UpdateDB();
            }
        }

        /// <summary>
        /// A profile counts as logged in whenever the login string is non-empty; Login sets it,
        /// UndoLogin and Delete clear it.
        /// </summary>
        public bool IsLogged {
            get { return !string.IsNullOrEmpty(login); }
        }

        public string LoginStatus
        {
            get { 
                if (IsLogged) {
                    return login;
                }
                return "not logged";
            }
        }
		
        // initialize the profile with a name
		public void InitializeBy(string name) {
			// Assigns the field directly so the empty flag and the name go out in a single
			// UpdateDB call.
			empty = false; 
			this.name = name;
			UpdateDB();
		}

        // register the profile to the backend server
        public void Login(string reply) {
            // The reply is split on commas: "nick,xyz" sets login and name to "nick" and uuid to
            // "xyz"; an empty uuid part calls the profile's failed callback if set and schedules
            // quit one second later instead of saving.
            string[] logininfo = reply.Split(',');
			if ( string.IsNullOrEmpty(logininfo[1]) ) {
                Debug.LogError("uuid is null");
                if (failed != null) failed("uuid is null");
                PRMGR._instance.Invoke("quit", 1);
                return;
            }
            this.uuid = logininfo[1];
			login = logininfo[0];
			name = logininfo[0];
			UpdateDB();
        }

        // remove the login
        public void UndoLogin() {
			login = string.Empty;
            UpdateDB();
        }



        public void Delete() {
            // Fields return to constructor defaults, with a new uuid so the slot no longer matches
            // its server copy.
            uuid = Guid.NewGuid().ToString();
            login = string.Empty;
            empty = true;
            name = string.Empty;
            md5 = string.Empty;
            score = 0;
            prefs = string.Empty;

            // The connection closes first so the database and its .md5 file can be deleted, then a
            // new file is built with the full current schema.
            db.CloseDatabase();
            db = null;

            File.Delete(filename + ".md5");
            File.Delete(filename);
            db = new SQLiteDatabase(filename);
            db.ExecuteNonQuery("CREATE TABLE version( version INT );"+
                                       "INSERT INTO version(version) VALUES (2);" +
                                       "CREATE TABLE info( uuid VARCHAR(64), empty INT, score FLOAT, name VARCHAR(64), prefs TEXT, login VARCHAR(255) );" +
                                       "INSERT INTO info( uuid, empty, score, name, prefs, login ) VALUES ('', 1, 0, '', '','');" +
                                       "CREATE TABLE scores( id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, level VARCHAR(256), score FLOAT );");
            // Writes the new uuid into the blank info row; without it the row keeps an empty uuid,
            // which OpenDatabase treats as fatal on the next load.
            UpdateDB();

        }

        // opens the .sqlite file
        public void OpenDatabase()
        {
            // These Manager.Instance checks gate debug logging only: messages appear when a
            // Manager exists and is not in release mode.
            if (Manager.Instance != null && Manager.Instance.Release == false)
            {
                Debug.Log("OpenDatabase start");
            }
            if (Manager.Instance != null && Manager.Instance.Release == false)
            {
                Debug.Log("db nul == " + (db == null).ToString());
            }
			
			// An existing handle is closed before reopening, so this can run again, as OnDownload
			// does after replacing the file.
			if( db != null ) {
			
	            if (Manager.Instance != null && Manager.Instance.Release == false)
	            {
	                Debug.Log("db.Connection() is null == " + (db.Connection() == null).ToString());
	            }

	            if (db.Connection() != null)
	            {
	                if (Manager.Instance != null && Manager.Instance.Release == false)
	                {
	                    Debug.Log("Close start");
	                }

	                db.CloseDatabase();

	                if (Manager.Instance != null && Manager.Instance.Release == false)
	                {
	                    Debug.Log("Close finished");
	                }
	            }

				db = null;
			}
			
            if (Manager.Instance != null && Manager.Instance.Release == false)
            {
                Debug.Log("start creating db");
            }

            // Opening is retried up to 1000 times with a 100 ms sleep after each failure, blocking
            // the calling thread for up to about 100 seconds; if every try fails, db stays null.
            int tries = 1000;
            while (tries > 0 && db == null)
            {
                try
                {
                    if (Manager.Instance != null && Manager.Instance.Release == false)
                    {
                        Debug.Log("try number " + tries + "fileName is " + filename);
                    }
                    db = new SQLiteDatabase(filename);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Exception in new SQLiteDatabase(" + filename +"); tries is " + tries + e.Message);
                    --tries;
                    System.Threading.Thread.Sleep(100);
                }
            }

            if (Manager.Instance != null && Manager.Instance.Release == false)
            {
                Debug.Log("finish creating db");
            }

            SQLiteDatabaseReader dbreader = null;

            try
            {
                if (Manager.Instance != null && Manager.Instance.Release == false)
                {
                    Debug.Log("start db.ExecuteQuery( SELECT version FROM version; ) ;");
                }

                // A failure here is only logged; dbreader stays null and the next block ends in
                // its catch.
                dbreader = db.ExecuteQuery( versionQuery );
                
                if (Manager.Instance != null && Manager.Instance.Release == false)
                {
                    Debug.Log("finish db.ExecuteQuery( SELECT version FROM version; ) ;");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception in db.ExecuteQuery( SELECT version FROM version; ) " + e.Message);
            }

            try
            {
                if (dbreader.ReadNextRow())
                {
                    // A stored version of 1 has no scores table, so it is created before the
                    // version is raised; any other mismatch only rewrites the version number.
                    int ver = (int)(dbreader["version"]);
                    dbreader.Cleanup();
                    if (ver != DBVER)
                    {
                        if (ver == 1)
                        {
                            db.ExecuteNonQuery(scoreCreate);
                        }
                        
                        db.ExecuteNonQuery(updateVersion);
                    }

                    //load data
                    dbreader = db.ExecuteQuery( infoQuery );
                    // Loads the single info row into the fields; a stored empty uuid schedules
                    // quit and stops loading.
                    if (dbreader.ReadNextRow())
                    {
                        uuid = (string)(dbreader["uuid"]);
						if(string.IsNullOrEmpty(uuid) ) {
                            Debug.LogError("uuid is null");
                            if (failed != null) failed("uuid is null");
                            PRMGR._instance.Invoke("quit", 1);
                            return;
                        }
                        // empty is stored as 1 or 0; score goes through Convert.ToSingle so an
                        // integer or floating column value both convert.
                        empty = (int)(dbreader["empty"]) == 1;
                        score = Convert.ToSingle(dbreader["score"]);
                        name = (string)(dbreader["name"]);
						login = (string)(dbreader["login"]);
                        this.prefs = (string)(dbreader["prefs"]);
                    }

                    dbreader.Cleanup();

                    try
                    {
                        // The .md5 file holds the last synced md5 as ASCII text; if it cannot be
                        // read, md5 stays empty and the current local file no longer matches it at
                        // the next sync.
                        using (FileStream fs = new FileStream(filename + ".md5", FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            byte[] data = new byte[fs.Length]; 
                            fs.Read(data, 0, (int)fs.Length);
                            md5 = new string(System.Text.Encoding.ASCII.GetChars(data));                            
                        }
                    }
                    catch (Exception e)
                    {
                        if (Manager.Instance != null && Manager.Instance.Release == false)
                        {
                            Debug.LogWarning(e.Message);
                        }
                    }
                }
                else
                { 
                    // No version row was read, so the full schema is created; UpdateDB then stores
                    // the generated uuid, and any leftover .md5 file is removed so md5 stays
                    // empty.
                    dbreader.Cleanup();

                    // create storage
                    db.ExecuteNonQuery( 
                        "CREATE TABLE version( version INT );" +
                        "INSERT INTO version(version) VALUES (2);" +
                        "CREATE TABLE info( uuid VARCHAR(64), empty INT, score FLOAT, name VARCHAR(64), prefs TEXT, login VARCHAR(255) );" +
                        "INSERT INTO info( uuid, empty, score, name, prefs, login ) VALUES ('', 1, 0, '', '','');" +
                        "CREATE TABLE scores( id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, level VARCHAR(256), score FLOAT );");

                    UpdateDB();

                    File.Delete(filename + ".md5");
                }

            }
            catch (Exception e)
            {
                Debug.LogError("Exception in if( dbreader.ReadNextRow() ) " + e.Message);
            }

            if (Manager.Instance != null && Manager.Instance.Release == false)
            {
                Debug.Log("OpenDatabase finish");
            }
        }

		/// <summary>
		/// Snapshot passed to the WhatToDo callback when both copies changed; the caller picks
		/// UploadLocal or DownloadFromServer, and the reply reaches the profile's own handlers and
		/// the callbacks given to Sync.
		/// </summary>
		public class UserChoice {
			private Profile profile;
			private string local_md5;
			private byte []data;
			
			public UserChoice(Profile profile, string local_md5, byte []data) {
				this.profile = profile;
				this.local_md5 = local_md5;
				this.data = data;
			}
			
			public Profile Profile {
				get { return profile; }
			}
			
			/// <summary>
			/// Recomputes the score first, so the server gets the current overall score together
			/// with the file bytes and md5 captured in OnSync.
			/// </summary>
			public void UploadLocal() {
                this.profile.UpdateScore();
                string serverName = PlayerPrefsWrapper.GetString("ServerUrl");
                SDNet.Instance.NormalRequest(
                        serverName + "/profiles/" + profile.uuid + "/update",
                        this.profile.OnUpdate,
                        new Dictionary<string, string>() { { "md5", local_md5 }, { "name", profile.name }, { "score", profile.score.ToString() } },
                    new Dictionary<string, byte[]>() { { "sqlite", data } });
			}
			
			/// <summary>
			/// OnDownload closes the open database before overwriting the file, so this works while
			/// the profile is still open.
			/// </summary>
			public void DownloadFromServer() {
                string serverName = PlayerPrefsWrapper.GetString("ServerUrl");
                SDNet.Instance.NormalRequest(
                    serverName + "/profiles/" + profile.uuid + "/download",
                    this.profile.OnDownload, null, null);
			}
			
		}

		/// <summary>
		/// Called from OnSync when the local file and the server copy both differ from the last
		/// synced md5.
		/// </summary>
		public delegate void WhatToDo(UserChoice userChoice);
        
        // updates the score
        public void UpdateScore()
        {
            SQLiteDatabaseReader dbr = null;
            try
            {
                // The score is the average of each level's best result: scores 3 and 5 for one
                // level and 7 for another give maxima 5 and 7, so the score is 6.
                dbr = db.ExecuteQuery("SELECT AVG(lscr) AS score FROM ( SELECT MAX(score) AS lscr FROM scores GROUP BY level );");
                // The query yields one row; when none is read, score keeps its old value.
                while (dbr.ReadNextRow())
                {
                    score = (float)(double)(dbr["score"]);
                }
            }
            catch (System.Exception e)
            {
                if (Manager.Instance != null && Manager.Instance.Release == false)
                {
                    Debug.LogWarning("Exception in UpdateScore : " + e.Message);
                }
            }
			
			try {
	            if (Manager.Instance != null && Manager.Instance.Release == false)
	            {
	                Debug.Log("UpdateScore clean");
	            }

	            dbr.Cleanup();

	            // Writes only the score column back; the other info fields keep what was last
	            // saved.
	            dbr = db.ExecuteQuery("UPDATE info SET score=?;");
	            dbr.BindDouble(score);
	            dbr.Execute();
	            dbr.Cleanup();

	            if (Manager.Instance != null && Manager.Instance.Release == false)
	            {
	                Debug.Log("UpdateScore finish clean");
	            }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception in cleaning UpdateScore : " + e.Message);
            }
        }

        // adds to the overall score
        public void PushScore(string level, float score)
        {
            try
            {
                // Parameters are bound in placeholder order, level then score.
                SQLiteDatabaseReader dbr = db.ExecuteQuery("INSERT INTO scores (level,score) VALUES(?,?);");
                dbr.BindText(level);
                dbr.BindDouble(score);
                dbr.Execute();
                dbr.Cleanup();
            }
            catch (System.Exception e)
            {
                if (Manager.Instance != null && Manager.Instance.Release == false)
                {
                    Debug.Log("Exception in PushScore " + e.Message);
                }
            }
            // Runs even if the insert failed, so the stored score matches the table as it stands.
            UpdateScore();
        }

		/// <summary>
		/// Set by Sync and read by this profile's reply handlers; a newer Sync replaces them before
		/// an earlier reply arrives.
		/// </summary>
		private CallbackParam succeed;
        private CallbackParam failed;
		private WhatToDo whatToDo;
        
        // called when updating the .sqlite file
        public void UpdateDB() {
            try
            {
                // The empty flag is inlined as 1 or 0 while the other fields are bound in
                // placeholder order; on error it is logged and the in-memory fields stay as they
                // are.
                SQLiteDatabaseReader dbr = db.ExecuteQuery("UPDATE info SET uuid=?, name=?, score=?, prefs=?, login=?, empty=" + (empty ? 1 : 0) + ";");
                dbr.BindText(uuid);
                dbr.BindText(name);
                dbr.BindDouble(score);
                dbr.BindText(prefs);
                dbr.BindText(login);
                dbr.Execute();
                dbr.Cleanup();
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception in UpdateDB : " + e.Message);
            }
        }

        // upload .sqlite to the backend server
        public void Sync(CallbackParam succeed, CallbackParam failed, WhatToDo whattodo) {
            this.succeed = succeed;
            this.failed = failed;
			this.whatToDo = whattodo;
            string serverName = PlayerPrefsWrapper.GetString("ServerUrl");
            SDNet.Instance.NormalRequest(
                    serverName + "/profiles/" + uuid + "/view",
                this.OnSync, null, null);
        }

        private void OnSync(SDNet.ReturnCode code, string res, byte[] bytes) {
            if (code == SDNet.ReturnCode.OK) {
                try
                {
                    byte[] data = null;
                    string local_md5 = null;

                    //close database          
                    db.CloseDatabase();
                    db = null;

                    using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        data = new byte[fs.Length];
                        fs.Read(data, 0, (int)fs.Length);
                        local_md5 = SDUtil.Md5Sum(data);
                    }

                    //open database
                    db = new SQLiteDatabase(filename);

                    {
                        // Three md5 values decide the action: reply.md5 is the server copy,
                        // this.md5 the last synced copy, local_md5 the file as it is now.
                        ProfileReply reply = JsonMapper.ToObject<ProfileReply>(res);

                        if (reply.succeed)
                        {
                            // Example: stored A, server B, local A means only the server changed
                            // and the file is downloaded; server A, local C means only the local
                            // changed and it is uploaded; server B, local C means both changed.
                            if (reply.md5 != this.md5)
                            {
                                //md5 changed
                                if (local_md5 == this.md5)
                                {
                                    //no change on local
                                    // local is useless, just replace it
                                    db.CloseDatabase();
                                    // The database stays closed until OnDownload replaces the file
                                    // and reopens it, or reopens it on failure.
                                    db = null;
                                    string serverName = PlayerPrefsWrapper.GetString("ServerUrl");
                                    SDNet.Instance.NormalRequest(
                                        serverName + "/profiles/" + uuid + "/download",
                                        this.OnDownload, null, null);
                                }
                                else
                                {
                                    // local hase changed, choose which one to keep
									if( this.whatToDo != null ) {
									    // The file bytes and local md5 captured above go along so
									    // the chosen action uploads this exact snapshot.
									    UserChoice userChoice = new UserChoice(this, local_md5, data);
									    this.whatToDo(userChoice);
									}
									else failed("both the local and the server copy changed");
                                }
                            }
                            else if (local_md5 != this.md5)
                            {
                                // local hase change, keep the changes
                                string serverName = PlayerPrefsWrapper.GetString("ServerUrl");
                                // The score is recomputed before its value is sent with the
                                // update.
                                UpdateScore();
                                SDNet.Instance.NormalRequest(
                                        serverName + "/profiles/" + uuid + "/update",
                                    this.OnUpdate,
                                    new Dictionary<string, string>() { { "md5", local_md5 }, { "name", name }, { "score", score.ToString() } },
                                    new Dictionary<string, byte[]>() { { "sqlite", data } });
                            }
                            else
                            {
                                // local and remote are uptodate, do nothing
                                succeed(string.Empty);
                            }
                        }
                        else
                        {
                            // creating a new profile
                            string serverName = PlayerPrefsWrapper.GetString("ServerUrl");
                            // Posts uuid, md5, name, score and file to the collection path;
                            // OnCreate stores the md5 the server returns.
                            SDNet.Instance.NormalRequest(
                                serverName + "/profiles",
                                this.OnCreate,
                                new Dictionary<string, string>() { { "uuid", uuid }, { "md5", local_md5 }, { "name", name }, { "score", score.ToString() } },
                                new Dictionary<string, byte[]>() { { "sqlite", data } });
                        }

                    }
                }
                catch (System.Exception e)
                {
                    // Any exception, including a failure to read the file or parse the reply, is
                    // reported through failed.
                    Debug.LogError(e.Message);
                    failed(e.Message);
                }
            }
            else {
                failed(res);
            }

        }

        // called after the file has been uploaded
        private void OnCreate(SDNet.ReturnCode code, string res, byte[] bytes) {
            // On failure the stored md5 stays unchanged, so the next sync still sees the server as
            // unknown or stale; failed is called then.
            if (code == SDNet.ReturnCode.OK) {
                // The returned md5 becomes the last synced value and is written to the .md5 file
                // so it survives a restart.
                md5 = res;
                using (FileStream fs = new FileStream(filename + ".md5", FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    byte []data = System.Text.Encoding.ASCII.GetBytes(md5);
                    fs.Write(data, 0, data.Length);
                }
            }
            else {
                failed(res);
                return;
            }

            succeed(string.Empty);
        }

        // called after the file has been updated
        private void OnUpdate(SDNet.ReturnCode code, string res, byte[] bytes) {
            if (code == SDNet.ReturnCode.OK) {
                md5 = res;
                using (FileStream fs = new FileStream(filename + ".md5", FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    byte[] data = System.Text.Encoding.ASCII.GetBytes(md5);
                    fs.Write(data, 0, data.Length);
                }

                // Unlike OnCreate, the new md5 is passed to succeed.
                succeed(res);
            }
            else {
                failed(res);
            }
        }

        // called after the file has been downloaded
        private void OnDownload(SDNet.ReturnCode code, string res, byte[] bytes) {
            if (code == SDNet.ReturnCode.OK) {

                //close database (OnSync already closed it when only the server copy changed)
                if (db != null) db.CloseDatabase();
                db = null;

                // The md5 is computed locally from the downloaded bytes rather than taken from the
                // reply text.
                md5 = SDUtil.Md5Sum(bytes);
                // The file is overwritten and OpenDatabase then reloads every field from it, so
                // the in-memory profile becomes the server copy.
                using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    fs.Write(bytes, 0, bytes.Length);
                }
                using (FileStream fs = new FileStream(filename+".md5", FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    byte[] data = System.Text.Encoding.ASCII.GetBytes(md5);
                    fs.Write(data, 0, data.Length);
                }

                //open database
                OpenDatabase();

                succeed(string.Empty);
            }
            else {
                // reopen the database OnSync closed before asking for the server copy
                OpenDatabase();
                failed(res);
            }
        }

        // close the database
        public void Release()
        {
            // Fields are written back first so the file holds the latest in-memory state before it
            // closes.
            UpdateDB();
            db.CloseDatabase();
            db = null;
        }

    }

    // internal class to store reply from the backend server
	public class ProfileReply {
		public bool succeed;	// true if server answer with true
		public string md5;		// md5 of the file on the server
	}

    #region Singleton instanciation
    private static PRMGR _instance;

    public static PRMGR Instance
    {
        get
        {
            // An existing GameObject named PRMGR is reused with its component; Init runs here only
            // for an object created in this branch.
            if (_instance == null)
            {
                GameObject go = GameObject.Find("PRMGR");
                if (go)
                {
                    _instance = go.GetComponent<PRMGR>();
                }
                else
                {
                    go = new GameObject("PRMGR");
                    _instance = go.AddComponent<PRMGR>();
                    _instance.Init();
                }
            }
            return _instance;
        }
    }
    #endregion

    public delegate void Callback();
    private bool _versionRequested;
    /// <summary>
    /// True once an OK version reply matched SDNet.VER.
    /// </summary>
    private bool _versionValid;
    private bool login_succeed = false;			// true if login was successfull
    private CallbackParam succeed;
    private CallbackParam failed;
    private bool initialized = false;
}

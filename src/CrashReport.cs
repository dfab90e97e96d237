/*
 * Captures Error and Exception log messages, groups them by stack trace, stores them in
 * PlayerPrefs and posts each unsent group to a server. Awake registers CaptureLog as the log
 * callback. Start runs DoInit 0.1 seconds later, which loads the saved list, reads application and
 * version and starts the first upload. CaptureLog adds or counts an entry, saves the list and
 * starts SendCrashListToServer, which posts each entry that is neither sent nor in flight, records
 * the outcome and saves again. The addedErrors dictionary is shared by all these paths and guarded
 * by locking on itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CrashReport : MonoBehaviour
{
	/// <summary>
	/// Each value other than None fires a Debug.LogError at the matching point, and that error
	/// itself goes through CaptureLog.
	/// </summary>
	public enum TestType
	{
		None,
		OnWake, OnStart, AfterInit, OnUpdate, InsideCaptureLog, InsideSendingToServer
	}
	
	public TestType testType = CrashReport.TestType.None;
	
	class ErrorDescription
	{
		public string loadedScene;
		public LogType type;
		/// <summary>
		/// Holds the capture time when built from a log entry; after a reload it holds the capture
		/// time written by ToString.
		/// </summary>
		public string time;
		public string condition;
		public string stacktrace;
		public int count;
		public bool sentToServer;
		public bool tryingToSendToServer;
		public int totalErrorCount;
		
		public ErrorDescription()
		{
			time = string.Empty;
			loadedScene = string.Empty;
			condition = string.Empty;
			count = 0;
			sentToServer = false;
			tryingToSendToServer = false;
			totalErrorCount = 0;
		}
		
		public ErrorDescription (LogType type, string loadedScene, string condition, string stacktrace) 
		{
			this.type = type;
			time = System.DateTime.Now.ToString();
			this.loadedScene = loadedScene;
			this.condition = condition;
			this.stacktrace = stacktrace;
			count = 0;
			sentToServer = false;
			tryingToSendToServer = false;
		}
		
		/// <summary>
		/// FromString reads exactly seven parts by index, so the order of fields here must match
		/// its indexes.
		/// </summary>
		public string ToString()
		{
			// The second field is the time of capture, kept across saves.
			return type.ToString () + separator
					+ time + separator
					+ loadedScene + separator
					+ condition + separator
					+ stacktrace+ separator
					+ count.ToString() + separator
					+ sentToServer.ToString();	
		}
		
		/// <summary>
		/// Returns false on null, empty or a part count other than seven; Enum.Parse, int.Parse and
		/// bool.Parse throw instead on malformed parts.
		/// </summary>
		public bool FromString(string data)
		{
			if(data == null || data == string.Empty)
				return false;
			
			string[] parts = data.Split(new string[] {separator}, StringSplitOptions.None);
			
			if(parts.Length != 7)
				return false;
			
			type = (LogType)System.Enum.Parse(typeof(LogType), parts[0]);
			time = parts[1];
			loadedScene = parts[2];
			condition = parts[3];
			stacktrace = parts[4];
			count = int.Parse (parts[5]);
			sentToServer = bool.Parse(parts[6]);
			
			return true;
		}
		
	}
	
	public int maxLog = 100;
	
	string application;
	string version;
	
	/// <summary>
	/// Joins fields inside one entry; whole entries are joined with "-crash-" when saved.
	/// </summary>
	static string separator = "-seperator-";
	
	/// <summary>
	/// Keyed by stack trace and null until DoInit or the first captured error loads it;
	/// SendCrashListToServer locks it, so it must be loaded before that coroutine starts.
	/// </summary>
	Dictionary<string , ErrorDescription> addedErrors = null;
	
	public bool logInEditor = false;
	
	void Awake ()
	{
		DontDestroyOnLoad(this);
		
		Application.RegisterLogCallback(CaptureLog);
		
		if(testType == TestType.OnWake || testType == TestType.InsideCaptureLog || testType == TestType.InsideSendingToServer)
			Debug.LogError("test crash report test type is " + testType.ToString());
	}
	
	void DoInit ()
	{
		// The null check keeps errors captured between Awake and DoInit instead of replacing them
		// with the saved list.
		if(addedErrors == null)
			addedErrors = LoadFromPrefToMemory ();
		
		application = PlayerPrefs.GetString("application", string.Empty);
		version = PlayerPrefs.GetString("version", string.Empty);
		
		StartCoroutine(SendCrashListToServer());
		
		if(testType == TestType.AfterInit)
			Debug.LogError("test crash report test type is " + testType.ToString());
		
	}

	void Start ()
	{
		DontDestroyOnLoad(this);
		
		// Invoke finds DoInit by its name as a string, so renaming the method needs this string
		// changed too.
		Invoke ("DoInit", 0.1f);
		
		if(testType == TestType.OnStart)
			Debug.LogError("test crash report test type is " + testType.ToString());
	}
	
	#region Local Function
	
	IEnumerator SendCrashListToServer ()
	{
		if(testType == TestType.InsideSendingToServer)
			Debug.LogError("test crash report test type is " + testType.ToString());
		
		lock (addedErrors)
		{
			if(addedErrors.Keys.Count == 0)
				yield break;
		}
		
		string[] keys = null;
		
		// Keys are copied first because the loop yields, and CaptureLog may add keys meanwhile;
		// enumerating a Dictionary while it changes throws.
		lock(addedErrors)
		{
			keys = new string[addedErrors.Keys.Count];

			int i = 0;
			
			foreach (string key in addedErrors.Keys)
			{
				keys[i] = key;
				i++;
			}
		}
		
		
		foreach (string key in keys)
		{
			lock(addedErrors)
			{
				// Skipping sent or in-flight entries stops two running copies of this coroutine
				// from posting the same entry.
				if(addedErrors[key].sentToServer ||
					addedErrors[key].tryingToSendToServer)
					continue;
			}
			
			string postURL = PlayerPrefsWrapper.GetString ("ServerUrl") + "/crashlogs/";
			
			WWWForm form = new WWWForm ();
			
			ErrorDescription description = null;
			
			lock(addedErrors)
			{
				description = addedErrors[key];	
			}
			
			if(description == null)
				continue;
			
			lock(addedErrors)
			{
				// The flag is set before the yield so that other coroutines started meanwhile skip
				// this entry.
				addedErrors[key].tryingToSendToServer = true;
			}
			
			string scene = description.loadedScene;
			string type = description.type.ToString ();
			string clientDate = description.time.ToString ();
			string condition = description.condition;
			string stacktrace = description.stacktrace;
			string count = description.count.ToString ();
			
			form.AddField ("application", application);
			
			form.AddField ("version", version);
			
			form.AddField ("scene", scene);
			
			form.AddField ("type", type);
			
			form.AddField ("clientDate", clientDate);
			
			form.AddField ("condition", condition);
			
			form.AddField ("stacktrace", stacktrace);
			
			form.AddField ("count", count);
			
			form.AddField ("platform", Application.platform.ToString ());
			
			form.AddField ("device_model", SystemInfo.deviceModel.ToString ());
			
			form.AddField ("device_name", SystemInfo.deviceName.ToString ());
			
			form.AddField ("device_type", SystemInfo.deviceType.ToString ());
			
			WWW www = new WWW (postURL, form);
			
			yield return www;
			
			// Success marks the entry sent; failure clears both flags so that a later run retries
			// it.
			if (www.error == null)
			{
				if(Manager.Instance != null && !Manager.Instance.Release)
					Debug.Log (www.text);
				
				lock(addedErrors)
				{
					addedErrors[key].sentToServer = true;
					addedErrors[key].tryingToSendToServer = false;
				}
				
			} 
			else 
			{
				if(Manager.Instance != null && !Manager.Instance.Release)
					Debug.Log (www.error.ToString ());
				
				lock(addedErrors)
				{
					if(addedErrors.ContainsKey(key))
				{
						addedErrors[key].sentToServer = false;
						addedErrors[key].tryingToSendToServer = false;
					}
				}
			}
			
		}
		
		// Saving here stores the updated sentToServer flags.
		lock(addedErrors)
		{
			SaveFromMemoryToPref(addedErrors);
		}
		
	}
	
	void CaptureLog(string condition, string stacktrace, LogType type)
	{
		if(type == LogType.Exception || type == LogType.Error)
		{
			if(!logInEditor && Application.isEditor)
				return ;
			
			if(addedErrors == null)
				addedErrors = LoadFromPrefToMemory ();
			
			// Once maxLog entries exist, every further error is dropped, including repeats of
			// known stack traces, whose counts then stop growing.
			if(addedErrors.Count >= maxLog)
				return ;
			
			if(testType == TestType.InsideCaptureLog)
				Debug.LogError("test crash report test type is " + testType.ToString());
			
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log ("add error condition : " + condition + " \n stacktrace : "+ stacktrace +" \n type : " + type.ToString ());
			
			lock (addedErrors)
			{

				if(addedErrors.ContainsKey(stacktrace))
				{
					// Caps the count at 10,000,000.
					if(addedErrors[stacktrace].count < 10000000)
						addedErrors[stacktrace].count ++;

					// At these counts the sent flag is cleared so the entry is posted again with
					// its new count. For example, a repeat that raises count from 4 to 5 resends
					// it, but a repeat that raises it to 6 does not.
					switch (addedErrors[stacktrace].count)
					{
						case 5:
						case 10:
						case 20:
						case 50:
						case 100:
						case 500:
						case 1000:
						case 2000:
						case 5000:
						case 10000:
						case 100000:
						case 1000000:
						case 10000000:
							addedErrors[stacktrace].sentToServer = false;
							break;
					}
						
				}
				else
				{
					ErrorDescription description = new ErrorDescription (type, Application.loadedLevelName, condition, stacktrace);
					// Records how many distinct entries existed before this one, so the third new
					// trace gets 2. ToString does not write it, so it is lost on reload.
					description.totalErrorCount = addedErrors.Count;
					
					addedErrors[stacktrace] = description;
				}
				
				// Entries that are already sent or in flight return without saving or starting an
				// upload.
				if(addedErrors[stacktrace].sentToServer ||
					addedErrors[stacktrace].tryingToSendToServer)
					return ;
				
				SaveFromMemoryToPref(addedErrors);
			}
			
			StartCoroutine(SendCrashListToServer());
			
		}
	}
	
	Dictionary<string , ErrorDescription> LoadFromPrefToMemory ()
	{
		Dictionary<string , ErrorDescription> errors = new Dictionary<string,ErrorDescription> ();
		
		
		string data = PlayerPrefs.GetString("crash_list", string.Empty);
		
		if(data == string.Empty)
			return errors;
		
		// Reads at most maxLog parts. A repeated stack trace adds one to the kept entry's count
		// rather than adding the saved count.
		string[] parts = data.Split(new string[] {"-crash-"}, StringSplitOptions.None);

		for (int i = 0; i < Math.Min(parts.Length, maxLog); i++)
		{
			ErrorDescription description = new ErrorDescription ();
			
			if(description.FromString(parts[i]))
				if(errors.ContainsKey(description.stacktrace))
					errors[description.stacktrace].count ++;
				else 
					errors[description.stacktrace] = description;

		}
		
		return errors;
	}
	
	/// <summary>
	/// Writes at most maxLog entries in dictionary enumeration order, joined by "-crash-", then
	/// PlayerPrefs.Save writes them to disk.
	/// </summary>
	void SaveFromMemoryToPref (Dictionary<string , ErrorDescription> errors)
	{
		int count = 0;

		string data = string.Empty;
		
		foreach (string key in errors.Keys)
		{
			if(data == string.Empty)
				data = errors[key].ToString();
			else 
				data = data + "-crash-" + errors[key].ToString();
			
			count ++;
			
			if(count >= maxLog)
				break;
		}
		
		PlayerPrefs.SetString("crash_list", data);
		PlayerPrefs.Save();
	}
	
	#endregion
	
	void Update ()
	{
		if(testType == TestType.OnUpdate)
			Debug.LogError("test crash report test type is " + testType.ToString());
	}

	/// <summary>
	/// The final save keeps counts and sent flags for the next session.
	/// </summary>
	void OnDestroy ()
	{
		if(addedErrors != null)
			lock (addedErrors)
			{
				SaveFromMemoryToPref(addedErrors);
			}
	}
}

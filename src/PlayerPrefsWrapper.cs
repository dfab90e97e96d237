using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's settings store. Values live in DataChunks kept in memory; a change, and Save, writes
/// the chunk's Dump text into PlayerPrefs under the chunk's name, and a chunk is read back with Set.
/// The normal Get/Set act on the selected profile's chunk (Profile1 to Profile3); a key the
/// profile does not hold is read from the "Common" chunk, which keeps the selection and the
/// device's settings.
/// </summary>
public class PlayerPrefsWrapper
{
	public const string CommonProfile = "Common";

	static Dictionary<string, DataChunk> chunks = new Dictionary<string, DataChunk>();

	// The PlayerPrefs text each chunk was read from, and the data folder of that PlayerPrefs; when
	// either differs (the game restarted on another folder, or the text was replaced) the chunk is
	// read again.
	static Dictionary<string, string> loadedFrom = new Dictionary<string, string>();
	static string dataPath;

	static DataChunk Chunk(string name)
	{
		if(dataPath != Application.persistentDataPath)
		{
			chunks.Clear();
			dataPath = Application.persistentDataPath;
		}
		string stored = PlayerPrefs.GetString(name, string.Empty);
		string source;
		if(!chunks.ContainsKey(name) || !loadedFrom.TryGetValue(name, out source) || !ReferenceEquals(source, stored))
		{
			DataChunk chunk = new DataChunk(name, DataChunk.SaveType.SaveMemory);
			if(stored != string.Empty)
				chunk.Set(stored);
			chunks[name] = chunk;
			loadedFrom[name] = stored;
		}
		return chunks[name];
	}

	static DataChunk Current
	{
		get { return Chunk(GetCurrentProfile()); }
	}

	/// <summary>
	/// Puts a changed chunk into PlayerPrefs at once, so what the game set is kept when it quits;
	/// while Lock is on the change stays in memory until a Save.
	/// </summary>
	static void Changed(string name)
	{
		if(Lock)
			return;
		chunks[name].Save();
		loadedFrom[name] = PlayerPrefs.GetString(name);
	}

	static object Value(string key, object defaultValue)
	{
		object val = Current.GetValue(key, null);
		return val != null ? val : Chunk(CommonProfile).GetValue(key, defaultValue);
	}

	#region Settings
	
	public static bool HasKey(string key)
	{
		return Current.HasKey(key) || Chunk(CommonProfile).HasKey(key);
	}

	public static void DeleteKey(string key)
	{
		Current.DeleteKey(key);
		Changed(GetCurrentProfile());
	}

	public static void DeleteAll()
	{
		Current.DeleteAll();
		Changed(GetCurrentProfile());
	}

	public static int GetInt(string key)
	{
		return GetInt(key, 0);
	}

	/// <summary>
	/// A key that holds another type reads as the default, as in PlayerPrefs.
	/// </summary>
	public static int GetInt(string key, int defaultValue)
	{
		object val = Value(key, defaultValue);
		return val is int ? (int)val : defaultValue;
	}

	public static void SetInt(string key, int value)
	{
		Current.SetInt(key, value);
		Changed(GetCurrentProfile());
	}

	public static float GetFloat(string key)
	{
		return GetFloat(key, 0f);
	}

	public static float GetFloat(string key, float defaultValue)
	{
		object val = Value(key, defaultValue);
		return val is float ? (float)val : defaultValue;
	}

	public static void SetFloat(string key, float value)
	{
		Current.SetFloat(key, value);
		Changed(GetCurrentProfile());
	}

	/// <summary>
	/// A missing key reads as "", never null.
	/// </summary>
	public static string GetString(string key)
	{
		return GetString(key, string.Empty);
	}

	public static string GetString(string key, string defaultValue)
	{
		object val = Value(key, defaultValue);
		return val is string ? (string)val : defaultValue;
	}

	public static void SetString(string key, string value)
	{
		Current.SetString(key, value ?? string.Empty);
		Changed(GetCurrentProfile());
	}

	/// <summary>
	/// Writes every chunk read so far into PlayerPrefs and PlayerPrefs to disk.
	/// </summary>
	public static void Save()
	{
		if(Lock)
			return;
		foreach(string name in new List<string>(chunks.Keys))
			Changed(name);
		PlayerPrefs.Save();
	}
	
	#endregion

	#region Profiles

	const string CurrentProfileKey = "CurrentProfile";

	/// <summary>
	/// True while a profile sync runs: neither a change nor Save is then written into PlayerPrefs.
	/// </summary>
	public static bool Lock = false;

	/// <summary>
	/// "wrong data" when the last Dump made text that does not read back, else empty.
	/// </summary>
	public static string LastError = string.Empty;

	/// <summary>
	/// The profile key of a slot index: 0 is Profile1.
	/// </summary>
	public static string GetProfile(int index)
	{
		return "Profile" + (index + 1);
	}

	/// <summary>
	/// The slot index of a profile key, -1 for a key that names no profile.
	/// </summary>
	public static int GetProfileIndex(string profile)
	{
		int number;
		if(profile != null && profile.StartsWith("Profile") && int.TryParse(profile.Substring(7), out number))
			return number - 1;
		return -1;
	}

	/// <summary>
	/// The selected profile; Profile1 until one is selected.
	/// </summary>
	public static string GetCurrentProfile()
	{
		string profile = Chunk(CommonProfile).GetValue(CurrentProfileKey, null) as string;
		return string.IsNullOrEmpty(profile) ? GetProfile(0) : profile;
	}

	public static int GetCurrentProfileIndex()
	{
		return GetProfileIndex(GetCurrentProfile());
	}

	public static void SelectProfile(string profile)
	{
		Chunk(CommonProfile).SetString(CurrentProfileKey, profile);
		Changed(CommonProfile);
	}

	public static int GetIntFromProfile(string profile, string key, int defaultValue)
	{
		object val = Chunk(profile).GetValue(key, defaultValue);
		return val is int ? (int)val : defaultValue;
	}

	public static string GetStringFromProfile(string profile, string key, string defaultValue)
	{
		object val = Chunk(profile).GetValue(key, defaultValue);
		return val is string ? (string)val : defaultValue;
	}

	public static void SetStringToProfile(string profile, string key, string value)
	{
		Chunk(profile).SetString(key, value ?? string.Empty);
		Changed(profile);
	}

	public static void DeleteKeyFromProfile(string profile, string key)
	{
		Chunk(profile).DeleteKey(key);
		Changed(profile);
	}

	public static void DeleteAll(string profile)
	{
		Chunk(profile).DeleteAll();
		Changed(profile);
	}

	/// <summary>
	/// The slot's values as text (DataChunk's Dump); LastError tells whether the text reads back.
	/// </summary>
	public static string Dump(int index)
	{
		DataChunk chunk = Chunk(GetProfile(index));
		string data = chunk.Dump();
		LastError = chunk.Validate(data) ? string.Empty : "wrong data";
		return data;
	}

	public static bool Validate(string profile, string data)
	{
		return Chunk(profile).Validate(data);
	}

	/// <summary>
	/// Reads the text into the profile: each key in it takes its value.
	/// </summary>
	public static void Set(string profile, string data)
	{
		Chunk(profile).Set(data);
		Changed(profile);
	}

	#endregion
}

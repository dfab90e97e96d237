using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's settings store. Values live in DataChunks kept in memory; Save writes each chunk's
/// Dump text into PlayerPrefs under the chunk's name, and a chunk is read back with Set.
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
		get { return Chunk(CommonProfile); }
	}

	#region Settings
	
	public static bool HasKey(string key)
	{
		return Current.HasKey(key);
	}

	public static void DeleteKey(string key)
	{
		Current.DeleteKey(key);
	}

	public static void DeleteAll()
	{
		Current.DeleteAll();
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
		object val = Current.GetValue(key, defaultValue);
		return val is int ? (int)val : defaultValue;
	}

	public static void SetInt(string key, int value)
	{
		Current.SetInt(key, value);
	}

	public static float GetFloat(string key)
	{
		return GetFloat(key, 0f);
	}

	public static float GetFloat(string key, float defaultValue)
	{
		object val = Current.GetValue(key, defaultValue);
		return val is float ? (float)val : defaultValue;
	}

	public static void SetFloat(string key, float value)
	{
		Current.SetFloat(key, value);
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
		object val = Current.GetValue(key, defaultValue);
		return val is string ? (string)val : defaultValue;
	}

	public static void SetString(string key, string value)
	{
		Current.SetString(key, value ?? string.Empty);
	}

	/// <summary>
	/// Writes every chunk read so far into PlayerPrefs and PlayerPrefs to disk.
	/// </summary>
	public static void Save()
	{
		foreach(string name in new List<string>(chunks.Keys))
		{
			string data = chunks[name].Dump();
			PlayerPrefs.SetString(name, data);
			loadedFrom[name] = PlayerPrefs.GetString(name);
		}
		PlayerPrefs.Save();
	}
	
	#endregion
}

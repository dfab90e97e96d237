using System.Diagnostics;
using System.Collections.Generic;
using System;
using UnityEngine;

public class DataChunk 
{
	private string dataName;
	
	private bool dataChanged;

	private bool locked;

	private int dataSize;

	public enum SaveType
	{
		/// <summary>
		/// Only SaveMemory stores anything; with SaveLocally every Set does nothing and every Get
		/// returns its default.
		/// </summary>
		SaveLocally = 1, SaveMemory
	}

    private SaveType type = SaveType.SaveLocally;

	#region Data Type Structure

	public enum DataType
	{
		Unknow = 0,
		StringType = 1,
		IntType,
		FloatType,
		TextureType,
        SerializableObject
	}
	
	#endregion

	#region Value Change CallBack
	
	public delegate void CallBack (object sender, object val);
	
	public class ValueChangeCallBack {
		
		public string key;
		
		public object sender;
		
		public object call;
		
		public ValueChangeCallBack ()
		{
			
		}
		
		/// <summary>
		/// A GameObject sender with a string call is sent as a SendMessage by name; anything else
		/// is cast to CallBack, which throws if call is neither.
		/// </summary>
		public void Call (object val)
		{
			bool bSender = sender != null && sender.GetType () == typeof(GameObject);
			
			bool bMessageName = call != null && (call.GetType () ==  typeof(string));
			
			if(bSender && bMessageName)
			{
				GameObject gameObject = (GameObject)sender;
				
				gameObject.SendMessage ((string)call, val);
			}
			else 
			{
				CallBack vCall = (CallBack)call;
				
				vCall.Invoke (sender, val);
			}
		}
	}
	
	/// <summary>
	///    represent a set of callbacks attached to the value 
	/// </summary>
	public class ValueChangeListeners 
	{
		/// <summary>
		/// Created only through the implicit conversion from a single callback, so it always starts
		/// with one entry.
		/// </summary>
		private List<ValueChangeCallBack> listeners = new List<ValueChangeCallBack> ();
		
		private ValueChangeListeners (ValueChangeCallBack callback)
		{
			listeners.Clear ();
			listeners.Add (callback);
		}

		public void Add (ValueChangeCallBack call)
		{
			listeners.Add (call);
		}

		public void Remove (ValueChangeCallBack call)
		{
			listeners.Remove (call);
		}
		
		/// <summary>
		/// Listeners are called in the order they were added.
		/// </summary>
		public void Call (object val)
		{
			for (int i = 0; i < listeners.Count; i++)
			{
				listeners[i].Call (val);
			}
		}
		
		public static implicit operator ValueChangeListeners (DataChunk.ValueChangeCallBack call)
		{
			return new ValueChangeListeners (call);
		}
	}
	
    private class DataValue
    {
        /// <summary>
        /// Stores the DataType as an int so that Dump writes it as a number that Set can parse
        /// back.
        /// </summary>
        public int type;
        public object value;
    }
    private Dictionary<string, DataValue> memoryData = new Dictionary<string, DataValue>();
	private Dictionary<string, ValueChangeListeners> valueChangeListener = new Dictionary<string, ValueChangeListeners> ();

	#endregion

	public DataChunk (string name, SaveType type)
	{
		dataName = name;
		this.type = type;		
	}
	
	#region Static Properties
	
	static string typedKeysSeperator = "-key-";
	/// <summary>
	/// These three separators form the Dump/Set text format: key.type.N=value=V-key-, with a
	/// trailing -key-.
	/// </summary>
	static string keyTypeSeperator = ".type.";
	static string keyValueSeperator = "=value=";
	
	#endregion
	#region Properties
	
	/// <summary>
	///   whenever the value is used, it is locked
	/// </summary>
	public bool Locked {
		get { 
			return locked;
		}
		set { 
			locked = value;
		}
	}
	
	/// <summary>
	///   used internally to fire event when value changes, as string and texture
	///   are stored differently in the backend
	/// </summary>
	public bool DataChanged 
    {
		get {
			return dataChanged;
		}
	}
	#endregion

    #region Integer Value
	
	/// <summary>
	///   sets the integer in key field in player prefs
	/// </summary>
	
	public void SetInt (string key, int value)
	{
        SetValue(key, DataType.IntType, value);
    }

	/// <summary>
	///   gets the integer in key field in player prefs
	/// </summary>
	public int GetInt (string key, int defaultValue)
	{
        // The direct cast throws if the key holds a non-int, such as a string stored by another
        // Set overload.
        return (int)GetValue(key, defaultValue);
	}

	/// <summary>
	///   sets the integer in key field in player prefs
	/// </summary>
	public void SetDefaultInt (string key, int value)
	{
		UnityEngine.Debug.LogError("not implementet");
    }

	/// <summary>
	///   gets the integer in key field in player prefs
	/// </summary>
	public int GetInt (string key)
    {
        return (int)GetValue(key, 0);
	}

    #endregion

    #region Float

    /// <summary>
    ///   sets the float in key field in player prefs
    /// </summary>
    public void SetFloat (string key, float value)
    {
        SetValue(key, DataType.FloatType, value);
    }

    /// <summary>
    ///   gets the float in key field in player prefs
    /// </summary>
    public float GetFloat (string key)
    {
		return (float)GetValue(key, 0.0f);
    }

    /// <summary>
    ///   gets the float in key field in player prefs
    /// </summary>
    public float GetFloat (string key, float defaultValue)
    {
        return (float)GetValue(key, defaultValue);
    }

    #endregion

    #region string Value

    /// <summary>
    ///   sets the string in key field in player prefs
    /// </summary>
    public void SetString (string key, string value)
    {
        SetValue(key, DataType.StringType, value);
    }

    /// <summary>
    ///   gets the string in key field in player prefs
    /// </summary>
    public string GetString (string key)
    {
		// The cast throws when the key holds a non-string, for example a parsed int.
		return (string)GetValue(key, string.Empty);
        
    }
	
	/// <summary>
	///   gets the string in key field in player prefs
	/// </summary>
	public string GetString (string key, string defaultValue)
	{
		return (string)GetValue(key, defaultValue);        
	}
	#endregion

    #region Texture/Icon

	
	/// <summary>
	/// 		sets an image
	/// </summary>
	public void SetIcon (string key, Texture2D image)
	{
        SetValue(key, DataType.TextureType, image);
	}
	
	/// <summary>
	/// 		sets an image
	/// </summary>
	public void SetIcon (string key, string imageData)
	{
        SetValue(key, DataType.TextureType, imageData);
	}
	
	/// <summary>
	///   gets the string in key field in player prefs
	/// </summary>
	public Texture2D GetIcon (string key)
	{
		// Texture values are kept as strings made by utiles.getStringData, so the key is read back
		// as a string.
		string val = (string)GetValue(key, string.Empty);
		
		if(val == string.Empty)
            return new Texture2D(2 , 2);

        Texture2D image = new Texture2D(1, 1);

        utiles.setFromStringData(image, val);
        
        return image;            
	}
	
	/// <summary>
	///   gets the string in key field in player prefs
	/// </summary>
	public string GetIconAsString (string key)
	{
		return (string)GetValue(key, string.Empty);        
	}
	
	/// <summary>
	///   gets the string in key field in player prefs
	/// </summary>
	public Texture2D GetIcon (string key, Texture2D defaultValue)
	{
		// Stored textures are strings, so a stored key is read back through GetIcon (key).
		return HasKey (key) ? GetIcon (key) : defaultValue;        
	}
	#endregion
    #region Tranverse value
	
	/// <summary>
	///   returns true when the key exists in player prefs
	/// </summary>
	public bool HasKey (string key)
	{
		// Always false for SaveLocally chunks.
		return  type == SaveType.SaveMemory && memoryData.ContainsKey (key);         
	}

	/// <summary>
	///   deletes the key and its value in player prefs
	/// </summary>
	public void DeleteKey (string key)
	{
		if (type == SaveType.SaveMemory && memoryData.ContainsKey (key))         
            memoryData.Remove(key);
    }

	/// <summary>
	///   delete all keys of player prefs
	/// </summary>
	public void DeleteAll ()
	{
		if (type == SaveType.SaveMemory)         
            memoryData.Clear();
    }

	/// <summary>
	///   writes the chunk's Dump text into PlayerPrefs under the chunk's name
	/// </summary>
	public void Save ()
	{
		PlayerPrefs.SetString (dataName, Dump ());
		dataChanged = false;
    }
	
	/// <summary>
	///   debug function to dump all values of this chunk into a string
	/// </summary>
	public string Dump ()
	{
		string storeData = string.Empty;

        if (type == SaveType.SaveMemory)
        {
            foreach (string key in memoryData.Keys)
            {
				DataValue dataVal = memoryData[key];
				
				// Every entry, including the last, ends with the key separator; Set skips the
				// empty piece this leaves at the end.
				storeData += 
								key + 
								keyTypeSeperator + 
								dataVal.type + 
								keyValueSeperator + 
								Convert.ToString (dataVal.value) + 
								typedKeysSeperator;
            }
        }

        if (Manager.Instance != null && !Manager.Instance.Release)
			UnityEngine.Debug.Log(" dump = " + storeData);
		
		return storeData;
    }


	/// <summary>
	///   true when Set would read every entry of the text: a key, a known type and a value of that type
	/// </summary>
	public bool Validate (string data)
	{
		string[] keys = data.Split (new string[] {typedKeysSeperator}, StringSplitOptions.None);
		
		for (int i = 0; i < keys.Length; i++)
		{
			if(keys[i] == string.Empty && i == keys.Length - 1)
				continue;
			
			int indexOfValueSeperator = keys[i].IndexOf (keyValueSeperator);
			if(indexOfValueSeperator == -1)
				return false;
			
			string[] typedKey = keys[i].Substring (0, indexOfValueSeperator).Split (new string[] {keyTypeSeperator}, StringSplitOptions.None);
			string val = keys[i].Substring (indexOfValueSeperator + keyValueSeperator.Length);
			int vtype;
			if(typedKey.Length != 2 || typedKey[0] == string.Empty || !int.TryParse (typedKey[1], out vtype))
				return false;
			
			int intValue;
			float floatValue;
			if((DataType)vtype == DataType.IntType && !int.TryParse (val, out intValue))
				return false;
			if((DataType)vtype == DataType.FloatType && !float.TryParse (val, out floatValue))
				return false;
			if(vtype < (int)DataType.StringType || vtype > (int)DataType.TextureType)
				return false;
		}
		return true;
    }

	/// <summary>
	///   sets the data string to player prefs
	/// </summary>
	public void Set (string data)
	{
		
		string[] keys = data.Split (new string[] {typedKeysSeperator}, StringSplitOptions.None);
		
		for (int i = 0; i < keys.Length; i++)
		{
			// Only a trailing empty piece is skipped; an empty piece elsewhere fails the separator
			// check and stops the import.
			if(keys[i] == string.Empty && i == keys.Length - 1)
				continue;
			
			int indexOfValueSeperator = keys[i].IndexOf (keyValueSeperator);
			
			if(indexOfValueSeperator == -1)
			{
				UnityEngine.Debug.LogError("Profile : pair key is not correct : data is " + data);
				// Entries before a bad entry stay applied, since parsing stops partway through.
				return ;
			}
			
			string[] pairKey = new string [2];
			
			pairKey[0] = keys[i].Substring (0, indexOfValueSeperator);
			
			// The value is everything after the first "=value=", so values may contain that text.
			pairKey[1] = keys[i].Substring (indexOfValueSeperator + keyValueSeperator.Length);

			if(pairKey.Length != 2)
			{
				UnityEngine.Debug.LogError("Profile : pair key is not correct : data is " + data);
				return ;
			}
			
			string[] typedKey = pairKey[0].Split (new string[] {keyTypeSeperator}, StringSplitOptions.None);
			
			if(typedKey.Length != 2)
			{
				UnityEngine.Debug.LogError("Profile : incorrect typed key " + pairKey[0]);
				return ;
			}
			
			string key = typedKey[0];
			// int.Parse throws on a non-numeric type field.
			int vtype = int.Parse (typedKey[1]);
			
			// Calls the string overload, which parses ints and floats from text.
			SetValue(key, (DataType)vtype, pairKey[1]);
		}
	}

	public void Merge (string data)
	{
		UnityEngine.Debug.LogError("not implementet");
    }
	#endregion
	#region Generic Methods

	
	/// <summary>
	///  attaches a listener to a change ini values
	/// </summary>
	public void AddValueChangeCallBack (string key, CallBack call, object sender)
	{
		ValueChangeCallBack callback = new ValueChangeCallBack ();
		callback.call = call;
		callback.sender = sender;
		callback.key = key;
			
		// The first callback for a key is wrapped through the implicit conversion; later ones are
		// added to that list.
		if(!valueChangeListener.ContainsKey (key))
			valueChangeListener[key] = callback;
		else 
		{
			valueChangeListener[key].Add (callback);	 
		}
	}

	/// <summary>
	///  attaches a listener to a change ini values
	/// </summary>
	public void SetValueChangeCallBack (string key, object sender, object call)
	{
		ValueChangeCallBack callback = new ValueChangeCallBack ();
		callback.call = call;
		callback.sender = sender;
		callback.key = key;

		// Replaces every listener already registered for this key with this single callback.
		valueChangeListener[key] = callback;
	}

	/// <summary>
	///   call all call backs attached to respective key
	///   used internally
	/// </summary>
	public void NotifyListeners (string key, object val)
	{
		if(valueChangeListener.ContainsKey (key))
		{
			valueChangeListener[key].Call (val);
		}
	}
	
	/// <summary>
	///   gets the string in key field from player prefs
	///   when doesnot exist it sets it to default 
	/// </summary>
	public object GetValue (string key, object defaultValue)
	{
        if (type == SaveType.SaveMemory)
        {
            if (memoryData.ContainsKey(key))
                return memoryData[key].value;
        }
            
		return defaultValue;

	}
	
	/// <summary>
	///   gets the string in key field from player prefs
	///   when doesnot exist it sets it to default = null
	/// </summary>
	public object GetValue (string key)
	{
        return GetValue(key, null);
	}
	
	/// <summary>
	///   sets the value into memory buffer 
	/// </summary>
	public void SetValue (string key, DataType dataType, object val)
	{
        if (type == SaveType.SaveMemory)
        {
            if (memoryData.ContainsKey(key))
            {
                if (dataType == DataType.TextureType)
                {
                    // Texture values are stored as strings; listeners still receive the original
                    // Texture2D.
                    Texture2D image = (Texture2D)val;

                    string imageData = utiles.getStringData(image);

                    if (!object.Equals (memoryData[key].value, imageData))
                    {
						memoryData[key].value = imageData; 
						dataChanged = true;
						
						NotifyListeners (key, val);
                        
                    }
                }
                else
                {
                    if (!object.Equals (memoryData[key].value, val))
                    {
						memoryData[key].value = val;
						dataChanged = true;
						
						NotifyListeners (key, val);
                    }
                }

                // The type is updated even when the value is unchanged.
                memoryData[key].type = (int)dataType;
            }
            else
            {
                DataValue dataVal = new DataValue();

                if (dataType == DataType.TextureType)
                {
                    Texture2D image = (Texture2D)val;

                    string imageData = utiles.getStringData(image);
                    
                    dataVal.value = imageData;
                    dataVal.type = (int)dataType;
                }
                else
                {
                    dataVal.value = val;
                    dataVal.type = (int)dataType;
                }

                memoryData[key] = dataVal;
                dataChanged = true;
				
				NotifyListeners (key, val);
            }
        }	
	}
	
	/// <summary>
	///   sets the value into memory buffer 
	/// </summary>
	public void SetValue (string key, DataType dataType, string val)
	{
        if (type == SaveType.SaveMemory)
        {
            if (memoryData.ContainsKey(key))
            {
                // if the data already there
                if (dataType == DataType.StringType)
                {
                    // val is compared by reference to the stored object; a stored int or float
                    // never matches, so these branches always reparse and notify.
                    if (memoryData[key].value != val)
                    {
						memoryData[key].value = val;
						dataChanged = true;
						
						NotifyListeners (key, val);
                    }
                }
                else if (dataType == DataType.IntType) 
                {
                    if (memoryData[key].value != val)
                    {
                        memoryData[key].value = int.Parse(val);
						
						dataChanged = true;
						
						// Listeners receive the parsed number, as from SetInt.
						NotifyListeners (key, memoryData[key].value);
                    }
                }
                else if (dataType == DataType.FloatType) 
                {
                    if (memoryData[key].value != val)
                    {
                        memoryData[key].value = float.Parse(val);
						
						dataChanged = true;
						
						NotifyListeners (key, memoryData[key].value);
                    }
                } 
                else if (dataType == DataType.TextureType)
                {
                    if (memoryData[key].value != val)
                    {
						memoryData[key].value = val;
						
						dataChanged = true;
						
						NotifyListeners (key, val);
                    }
                } 
                else
                {
                    // An unknown type leaves the existing value as it is and sends no
                    // notification.
                    UnityEngine.Debug.LogError("Profile : Unknow key type " + key + " " + dataType.ToString ());
                    return;
                }

                memoryData[key].type = (int)dataType;
            }
            else
            {
                DataValue dataVal = new DataValue();
                
				// if the key is not already there
				if (dataType == DataType.StringType) 
				{
					dataVal.value = val;
				
				}
				else if (dataType == DataType.IntType) 
				{
					// Parse uses the current culture, so a float written by Dump under one decimal
					// format may fail to parse under another.
					dataVal.value = int.Parse(val);
				
				}
				else if (dataType == DataType.FloatType) 
				{
					dataVal.value = float.Parse(val);
				
				} 
				else if (dataType == DataType.TextureType) 
				{
					dataVal.value = val;
				
				} 
				else
				{
					UnityEngine.Debug.LogError("Profile : Unknow key type " + key + " " + dataType.ToString ());
					return;
				}

                dataVal.type = (int)dataType;
                memoryData[key] = dataVal;
                dataChanged = true;
				
				NotifyListeners (key, dataVal.value);
            }
        }
	}
	#endregion
}

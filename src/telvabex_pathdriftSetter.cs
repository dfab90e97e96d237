/*
 * Shows a lock sprite on each path under root whose progress key is not unlocked, refreshing on
 * Start and on every enable. It saves a selected path's name as PathToLoad.
 */
using UnityEngine;

public class telvabex_pathdriftSetter : MonoBehaviour
{
	
	public GameObject root;
	// Use this for initialization
	void Start()
	{
		detectunlocked();
	}
	void OnEnable()
	{
		detectunlocked();
	}
	
	void detectunlocked()
	{
		for( int i = 0; i < root.transform.childCount; i++ )
		{
			GameObject lvlObj = root.transform.GetChild( i ).gameObject;
			UISprite lockObj = lvlObj.transform.FindChild( "lock" ).GetComponent<UISprite>();
			
			LevelInformation lvl = lvlObj.GetComponent<LevelInformation>();
			
			// Example: scene pref "track" and level "P1" give "Track_P1 Path_Status".
			string val = UppercaseFirst( PlayerPrefsWrapper.GetString( "scene" ) ) + "_" + lvl.name + " Path_Status";
			lockObj.enabled = !PlayerProgress.IsUnlocked( val );
			
			Debug.Log(val + " is lock == " + lockObj.enabled);
		}
	}
	
	void OnSelectItem( GameObject level )
	{
		LevelInformation info = level.GetComponent<LevelInformation>();
		if( info )
		{
			PlayerPrefsWrapper.SetString( "PathToLoad", info.name );
			Debug.Log( "you select path " + info.name );
		}
	}
	
	/// <summary>
	/// Uppercases only the first character; empty input returns an empty string.
	/// </summary>
	public string UppercaseFirst( string s )
	{
		// Check for empty string.
		char[] a = s.ToCharArray();
		
		if( a.Length == 0 )
		{
			return string.Empty;
		}
		
		// Return char and concat substring.
		a[0] = char.ToUpper( a[0] );
		return new string( a );
	}
}

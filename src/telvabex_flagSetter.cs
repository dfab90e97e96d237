/*
 * On flag selection, stores its flagInformation fileName as driver_flag_texture and saves prefs at
 * once.
 */
using UnityEngine;

public class telvabex_flagSetter : MonoBehaviour
{
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	void OnSelectItem( GameObject flag )
	{
		flagInformation info = flag.GetComponent<flagInformation>();
		if( info )
		{
			PlayerPrefsWrapper.SetString( "driver_flag_texture", info.fileName );
			Debug.Log( "you select flag " + info.fileName );
			PlayerPrefsWrapper.Save();
		}
	}
}

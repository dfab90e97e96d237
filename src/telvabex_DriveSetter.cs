/*
 * On grid selection, saves the item's LevelInformation name as both DriveLevel and scene; items
 * without that component are ignored.
 */
using UnityEngine;

public class telvabex_DriveSetter : MonoBehaviour
{
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	void OnSelectItem( GameObject level )
	{
		LevelInformation info = level.GetComponent<LevelInformation>();
		if( info )
		{
			PlayerPrefsWrapper.SetString( "DriveLevel", info.name );
			
			Debug.Log( "you select DriveLevel " + info.name );
			
			PlayerPrefsWrapper.SetString( "scene", info.name );
			Debug.Log("scene set to " + info.name);
		}
	}
}

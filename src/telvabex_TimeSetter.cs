/*
 * Saves the selected item's LevelInformation name as TimeTrialDifficult; items without that
 * component are ignored.
 */
using UnityEngine;

public class telvabex_TimeSetter : MonoBehaviour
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
			PlayerPrefsWrapper.SetString( "TimeTrialDifficult", info.name );
			
			Debug.Log( "you select TimeTrialDifficult " + info.name );
		}
	}
}

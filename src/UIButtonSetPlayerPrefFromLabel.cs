/*
 * On click, stores the linked label's TextKey under key through PlayerPrefsWrapper and logs both.
 */
using UnityEngine;

public class UIButtonSetPlayerPrefFromLabel : MonoBehaviour
{
	
	public string key;
	public UILabelDynamic label;

	// Use this for initialization
	void Start()
	{
	
	}

	void OnClick()
	{
		PlayerPrefsWrapper.SetString( key, label.TextKey );

		Debug.Log( "UIButtonSetPlayerPref : key is " + key + " -- val is   " + label.TextKey );
	}

}

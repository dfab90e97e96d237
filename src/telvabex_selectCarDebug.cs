using UnityEngine;

public class telvabex_selectCarDebug : MonoBehaviour
{
	public string[] list; 
	public UILabel label; 
	public string prefKey;
	public GameObject forwardTo;
	public string function;
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	void OnEnable()
	{
		// try find the current value in list
		if( list.Length > 0 )
		{
			bool hadVal = false;
			string val = PlayerPrefsWrapper.GetString( prefKey, list[0] );
			foreach( string s in list )
			{
				if( s == val )
				{
					hadVal = true;
					break;
				}
			}
			if( hadVal )
			{
				label.text = val;
				if( forwardTo && function != string.Empty )
				{
					forwardTo.SendMessage( function, label.text );
				}
			}
			else
			{
				label.text = list[0];	
				PlayerPrefsWrapper.SetString( prefKey,  list[0] );
				if( forwardTo && function != string.Empty )
				{
					forwardTo.SendMessage( function, label.text );
				}
			}
		}
		
	}
	/// <summary>
	/// Cycles the label, saves it under prefKey and forwards the value.
	/// </summary>
	void OnClick()
	{
		//find the current
		for( int i = 0; i < list.Length; i++ )
		{
			if( list[i] == label.text )
			{
				int newIndex = i + 1;
				if( newIndex >= list.Length )
				{
					newIndex = 0;
				}
				label.text = list[newIndex];
				PlayerPrefsWrapper.SetString( prefKey, label.text );
				if( forwardTo && function != string.Empty )
				{
					forwardTo.SendMessage( function, label.text );
				}
				break;
			}
		}
		
	}
	
}

/*
 * Cycles label through list on click, saves the choice under prefKey and sends it as a string
 * array to function on forwardTo. OnEnable restores the saved value if it is listed, otherwise
 * falls back to list[0]. Forwarding happens only when forwardTo is set and function is non-empty.
 */
using UnityEngine;

public class telvabex_selectFromList : MonoBehaviour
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
			// The default is empty, so an unset pref never matches a non-empty entry and the
			// list[0] branch runs.
			string val = PlayerPrefsWrapper.GetString( prefKey, string.Empty );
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
					// "all" is matched in any case and sends the whole list minus its last entry.
					if( label.text.ToLower() == "all" )
					{
						// Copies the first Length-1 entries whatever they are; e.g. {A, B, all}
						// sends {A, B}.
						string[] notAll = new string[list.Length - 1];
						for( int i = 0; i < notAll.Length; i++ )
						{
							notAll[i] = list[i];
						}
						forwardTo.SendMessage( function, notAll );
					}
					else
					{
						// A one-element array keeps the forwarded argument a string[] in both
						// branches.
						string[] okList = new string[1];
						okList[0] = label.text;
						forwardTo.SendMessage( function, okList );
					}
				}
			}
			else
			{
				label.text = list[0];	
				PlayerPrefsWrapper.SetString( prefKey,  list[0] );
				if( forwardTo && function != string.Empty )
				{
					if( label.text.ToLower() == "all" )
					{
						string[] notAll = new string[list.Length - 1];
						for( int i = 0; i < notAll.Length; i++ )
						{
							notAll[i] = list[i];
						}
						forwardTo.SendMessage( function, notAll );
					}
					else
					{
						string[] okList = new string[1];
						okList[0] = label.text;
						forwardTo.SendMessage( function, okList );
					}
				}
			}
		}
		
	}
	void OnClick()
	{
		//find the current
		for( int i = 0; i < list.Length; i++ )
		{
			// If the label text is not in list, the click changes nothing.
			if( list[i] == label.text )
			{
				int newIndex = i + 1;
				if( newIndex >= list.Length )
				{
					newIndex = 0;
				}
				label.text = list[newIndex];
				PlayerPrefsWrapper.SetString( prefKey, list[newIndex] );
				if( forwardTo && function != string.Empty )
				{
					if( label.text.ToLower() == "all" )
					{
						string[] notAll = new string[list.Length - 1];
						for( int j = 0; j < notAll.Length; j++ )
						{
							notAll[j] = list[j];
						}
						forwardTo.SendMessage( function, notAll );
					}
					else
					{
						string[] okList = new string[1];
						okList[0] = label.text;
						forwardTo.SendMessage( function, okList );
					}
				}
				break;
			}
		}
	}
}

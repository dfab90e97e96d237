/*
 * Cycles the saved gameAIPlayers count through aiPlayers and shows it in aiLabel. OnEnable shows
 * the saved value if it is listed, otherwise resets the pref to the first entry. OnClick advances
 * from the label's value and wraps to index 0.
 */
using UnityEngine;

public class telvabex_changeAIPlayerButton : MonoBehaviour
{
	public int[] aiPlayers; 
	public UILabel aiLabel; 
	// Use this for initialization
	void Start()
	{
	
	}
	
	void OnEnable()
	{
		// try find the current value in list
		if( aiPlayers.Length > 0 )
		{
			bool hadVal = false;
			int val = PlayerPrefsWrapper.GetInt( "gameAIPlayers", 0 );
			foreach( int s in aiPlayers )
			{
				if( s == val )
				{
					hadVal = true;
					break;
				}
			}
			if( hadVal )
			{
				aiLabel.text = val.ToString();
			}
			else
			{
				aiLabel.text = aiPlayers[0].ToString();	
				PlayerPrefsWrapper.SetInt( "gameAIPlayers",  aiPlayers[0] );
			}
		}
		
	}
	void OnClick()
	{
		//find the current
		for( int i = 0; i < aiPlayers.Length; i++ )
		{
			// Matches by label text, so a label showing an unlisted value makes the click change
			// nothing.
			if( aiPlayers[i].ToString() == aiLabel.text )
			{
				int newIndex = i + 1;
				if( newIndex >= aiPlayers.Length )
				{
					newIndex = 0;
				}
				aiLabel.text = aiPlayers[newIndex].ToString();
				PlayerPrefsWrapper.SetInt( "gameAIPlayers",  aiPlayers[newIndex] );
				break;
			}
		}
		
		Debug.Log( "aiplayercount: " + PlayerPrefsWrapper.GetInt( "gameAIPlayers" ) );
		
	}
	
}

/*
 * Cycles gameTime like a list button, but the list and label are in minutes and the pref is in
 * seconds. Every write multiplies by 60.
 */
using UnityEngine;

public class telvabex_changeTimeButton : MonoBehaviour
{
	public int[] times; 
	public UILabel timeLabel; 

	void Start()
	{
	
	}

	void OnEnable()
	{
		if( times.Length > 0 )
		{
			bool hadVal = false;
			int val = PlayerPrefsWrapper.GetInt( "gameTime", 300 ); //5mins
			// Integer division: 300 gives 5, and 330 also gives 5, so 5 is shown while the pref
			// keeps 330.
			int n = val / 60;
			foreach( int s in times )
			{
				if( s == n )
				{
					hadVal = true;
					break;
				}
			}
			if( hadVal )
			{
				timeLabel.text = ( val / 60 ).ToString();
			}
			else
			{
				timeLabel.text = times[0].ToString();	
				PlayerPrefsWrapper.SetInt( "gameTime", times[0] * 60 );
			}
		}
		
	}
	void OnClick()
	{
		//find the current
		for( int i = 0; i < times.Length; i++ )
		{
			if( times[i].ToString() == timeLabel.text )
			{
				int newIndex = i + 1;
				if( newIndex >= times.Length )
				{
					newIndex = 0;
				}
				timeLabel.text = times[newIndex].ToString();
				PlayerPrefsWrapper.SetInt( "gameTime", times[newIndex] * 60 );
				break;
			}
		}
		
	}
	
}

using UnityEngine;

public class telvabex_changeLapButton : MonoBehaviour
{
	public int[] times; 
	public UILabel timeLabel; 
	// Use this for initialization
	void Start()
	{
	
	}

	/// <summary>
	/// Same as the AI count button, but for "LapNumber" with a default of 1.
	/// </summary>
	void OnEnable()
	{
		// try find the current value in list
		if( times.Length > 0 )
		{
			bool hadVal = false;
			int val = PlayerPrefsWrapper.GetInt( "LapNumber", 1 );
			foreach( int s in times )
			{
				if( s == val )
				{
					hadVal = true;
					break;
				}
			}
			if( hadVal )
			{
				timeLabel.text = val.ToString();
			}
			else
			{
				timeLabel.text = times[0].ToString();	
				PlayerPrefsWrapper.SetInt( "LapNumber", times[0] );
			}
		}
		
	}
	/// <summary>
	/// Advances to the next lap count, wrapping after the last entry. If the label matches no
	/// entry, nothing changes.
	/// </summary>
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
				PlayerPrefsWrapper.SetInt( "LapNumber", times[newIndex] );
				break;
			}
		}
		
		
	}
	
}

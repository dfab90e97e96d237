/*
 * On an Activate message, saves this option's name under key and shows it on gameTypeLabel; Start
 * can delete that key first.
 */
using UnityEngine;

public class gameTypeInfo : MonoBehaviour {
	
	public string key = "gameType";
	public string name;
	public bool clearPrefsOnStart = true;
	
	public UILabelDynamic gameTypeLabel = null;
	public UILabelDynamic oppLabel = null;
	public UILabelDynamic moneyLabel = null;
	public UILabelDynamic xpLabel = null;
	public UILabelDynamic starLabel = null;
	
	void Start ()
	{
		if(clearPrefsOnStart)
		{
			PlayerPrefsWrapper.DeleteKey(key);
		}
	}
	
	void Activate ()
	{		
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("OnClick");
		
		PlayerPrefsWrapper.SetString(key, name);
		
		if(gameTypeLabel != null)
		{
			gameTypeLabel.TextKey = name;
		}
		
		// Matched without regard to case; practice zeroes the opponent and reward labels, while
		// other types leave them unchanged.
		if(name.ToLower() == "practice")
		{
			if(oppLabel != null)
			{
				oppLabel.TextKey = 0.ToString();
			}
			
			if(moneyLabel != null)
			{
				moneyLabel.TextKey = 0.ToString();
			}
			
			if(xpLabel != null)
			{
				xpLabel.TextKey = 0.ToString();
			}
			
			if(starLabel != null)
			{
				starLabel.TextKey = 0.ToString();
			}
		}
		
	}

}

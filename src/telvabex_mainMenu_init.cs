/*
 * Runs once at menu start. It sets Money to 10000 and time scale to 1, then applies the saved
 * language (default English) and sends OnLocalize to objects with UILocalize2. It then ensures a
 * default car model, marks it unlocked, defaults ControlType to Joystick and activates the radio
 * button named Button(single).
 */
using UnityEngine;
public class telvabex_mainMenu_init : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		PlayerPrefsWrapper.SetInt("Money", 10000);
		Time.timeScale = 1;
		
		
		string language = PlayerPrefsWrapper.GetString( "CurrentLanguage", "English" );
		
		//set language
		Language.SwitchLanguage( Language.NameToCode( language ) );
		
		//refresh to language
		Debug.Log( "telvabex_mainMenu_init : you select language " + language );
		
		// FindObjectsOfType returns only active objects, so inactive localized widgets are not
		// refreshed here.
		GameObject[] objs = FindObjectsOfType( typeof( GameObject ) ) as GameObject[];
		foreach( GameObject g in objs )
		{
			 UILocalize2 local = g.GetComponent<UILocalize2>();
			 if( local )
			 {
				g.SendMessage( "OnLocalize" );	
			 }
		}
		
		
		string carModel = PlayerPrefsWrapper.GetString( "car_body_model" );
		//default car model
		if( carModel == string.Empty )
		{
			PlayerPrefsWrapper.SetString("car_body_model", "LandCruiser" );
			carModel = "LandCruiser";
		}
		
		string carLock = carModel + "_locked_status";
		// The unlock applies to whichever model is current, not only the default.
		PlayerPrefsWrapper.SetString(carLock, "false");
		
		string control = "Joystick";
		string currentControl = PlayerPrefsWrapper.GetString("ControlType");
		if(currentControl == string.Empty)
		{
			 PlayerPrefsWrapper.SetString( "ControlType", control);
		}
		UIRadioButton radioBtn = GameObject.Find("Button(single)").GetComponent<UIRadioButton>();
		radioBtn.Activate();
		
		
	}
}

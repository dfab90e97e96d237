/*
 * On press, clears the error label, becomes ProfileManager's forwardTo and starts registration
 * with the three label texts.
 */
using UnityEngine;

public class RegisterButton : MonoBehaviour
{
	
	public UILabelDynamic name;
	public UILabelDynamic password;
	public UILabelDynamic email;
	public UILabelDynamic error;
	
	void Awake()
	{
		error.enabled = false;
		error.TextKey = string.Empty;
	}
	
	// Use this for initialization
	void Start () {

	}
	
	void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			ProfileManager pm = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
			if(pm)
			{
				error.enabled = false;
				error.TextKey = string.Empty;
				pm.forwardTo = gameObject;
				pm.DoRegister(name.TextKey,password.TextKey,email.TextKey);
			}
		}
	}
	
	void OnError(string e)
	{
		// Errors come back through forwardTo; DeActivate is sent to this object before the message
		// is shown.
		gameObject.SendMessage("DeActivate");
		GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		if(gui)
		{
			gui.ShowMessage("error in register \n" + e,9,Color.red);
		}
	}
}

using UnityEngine;

/// <summary>
/// An image toggle button: a click flips checkedValue and sends it to functionName on
/// eventReceiver (the drive academy's light switches: doHeadLight, doHazardLight).
/// </summary>
public class UIImageCheckBox : MonoBehaviour
{
	public bool checkedValue = false;
	public GameObject eventReceiver;
	public string functionName = string.Empty;

	void OnClick()
	{
		checkedValue = !checkedValue;
		if(eventReceiver && functionName != string.Empty)
		{
			eventReceiver.SendMessage(functionName, checkedValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}

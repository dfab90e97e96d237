using UnityEngine;

/// <summary>
/// The game's checkbox: a click flips isChecked, shows or hides checkMark and sends functionName
/// with the new state to eventReceiver. updateCheckbox shows a state without sending it.
/// </summary>
public class UICheckboxDynamic : MonoBehaviour
{
	public bool isChecked;
	public GameObject checkMark;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	void Start()
	{
		updateCheckbox(isChecked);
	}

	void OnClick()
	{
		updateCheckbox(!isChecked);
		if(eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, isChecked, SendMessageOptions.DontRequireReceiver);
	}

	public void updateCheckbox(bool state)
	{
		isChecked = state;
		if(checkMark != null)
			checkMark.SetActiveRecursively(state);
	}
}

/*
 * On press down, an OK or Cancel element sends the message named by txt to sender, if both are
 * set.
 */
using UnityEngine;

public class ok_cancel_message_element : MonoBehaviour {
	
	public enum ElementType
	{
		Message,
		OkButton,
		CancelButton,
	}
	
	public ElementType type;
	
	[HideInInspector]
	public GameObject sender;
	[HideInInspector]
	public string txt = string.Empty;
	
	void OnPress(bool isPressed)
	{
		if(isPressed && txt != string.Empty)
		{
			if(type == ElementType.OkButton || type == ElementType.CancelButton)
			{
				if(sender != null)
				{
					sender.SendMessage(txt);
				}
			}
		}
	}
}

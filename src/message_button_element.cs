/*
 * One part of a message dialog: its Text setter pushes text to the first UILabelDynamic on it or
 * below, and on press a button sends its command to sender.
 */
using UnityEngine;

public class message_button_element : MonoBehaviour {
	
	public enum ElementType
	{
		Message,
		Button1,
		Button2,
		Extra,
		Icon,
		InputField
		
	}
	
	public ElementType type;
	
	[HideInInspector]
	public GameObject sender;
	
	private string text;
	
	[HideInInspector]
	public string Text
	{
		get{ return text;}
		set{
			text = value;
			
			UILabelDynamic label = gameObject.GetComponentInChildren<UILabelDynamic>();
			if(label != null)
				label.TextKey = text;
		}
	}
	
	public string command = string.Empty;
	
	void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			if(command != string.Empty)
			{
				if(type == ElementType.Button1 || type == ElementType.Button2)
				{
					if(sender != null)
					{
						sender.SendMessage(command);
						return;
					}
				}
			}
			
			// Input fields pass the stored text as the message argument; Message, Extra and Icon
			// elements send nothing.
			if(command != string.Empty && type == ElementType.InputField)
			{
				if(sender != null)
				{
					sender.SendMessage(command, text);
				}
			}
		}
	}
}

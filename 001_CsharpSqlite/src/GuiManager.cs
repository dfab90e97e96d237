using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Opens the game's dialogs: timed messages in messageBox, and the OK/Cancel question in
/// okCancelBox, which is shown by an ActivateCommand so that undoing the last command closes it.
/// The boxes hold message_button_element / ok_cancel_message_element children.
/// </summary>
public class GuiManager : MonoBehaviour
{
	public GameObject messageBox;

	public GameObject okCancelBox;

	/// <summary>
	/// The text of the last message shown.
	/// </summary>
	public string lastMessage = string.Empty;

	ActivateCommand okCancelCommand;

	void Awake()
	{
		if(messageBox)
			messageBox.SetActiveRecursively(false);
	}

	/// <summary>
	/// Shows the text in the message box for the given seconds.
	/// </summary>
	public void ShowMessage(string text, float seconds, Color color)
	{
		lastMessage = text;
		if(messageBox == null)
			return;
		messageBox.SetActiveRecursively(true);
		foreach(message_button_element element in messageBox.GetComponentsInChildren<message_button_element>())
		{
			if(element.type == message_button_element.ElementType.Message)
			{
				element.Text = text;
				UILabelDynamic label = element.GetComponentInChildren<UILabelDynamic>();
				if(label)
					label.color = color;
			}
			else
				element.gameObject.SetActiveRecursively(false);
		}
		CancelInvoke("HideMessage");
		Invoke("HideMessage", seconds);
	}

	public static void _ShowMessage(string text, float seconds, Color color)
	{
		GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		if(gui)
			gui.ShowMessage(text, seconds, color);
	}

	void HideMessage()
	{
		if(messageBox)
			messageBox.SetActiveRecursively(false);
	}

	/// <summary>
	/// Asks a question: OK sends okMessage to the sender, which closes the box by undoing the last
	/// command; Cancel only closes it.
	/// </summary>
	public void ShowOk_Cancel(GameObject sender, string text, string okMessage)
	{
		lastMessage = text;
		if(okCancelBox == null)
			return;
		if(okCancelCommand == null)
		{
			okCancelCommand = gameObject.AddComponent<ActivateCommand>();
			ActivateCommand.Activate show = new ActivateCommand.Activate();
			show.obj = okCancelBox;
			show.activate = true;
			show.recursively = true;
			okCancelCommand.activateList = new List<ActivateCommand.Activate>();
			okCancelCommand.activateList.Add(show);
		}
		okCancelCommand.Do();
		foreach(ok_cancel_message_element element in okCancelBox.GetComponentsInChildren<ok_cancel_message_element>())
		{
			if(element.type == ok_cancel_message_element.ElementType.Message)
			{
				UILabelDynamic label = element.GetComponentInChildren<UILabelDynamic>();
				if(label)
					label.TextKey = text;
			}
			else if(element.type == ok_cancel_message_element.ElementType.OkButton)
			{
				element.sender = sender;
				element.txt = okMessage;
			}
			else
			{
				element.sender = gameObject;
				element.txt = "CancelOk_Cancel";
			}
		}
	}

	void CancelOk_Cancel()
	{
		Manager manager = okCancelCommand.manager;
		if(manager)
			manager.DoPopLastCommand();
	}
}

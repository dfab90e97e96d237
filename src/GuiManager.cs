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

	/// <summary>
	/// The login dialog: the typed login and password, and buttons (message_button_element) whose
	/// command "LogIn" comes back here.
	/// </summary>
	public GameObject logInBox;

	public UILabelDynamic logInName;

	public UILabelDynamic logInPassword;

	ActivateCommand logInCommand;

	public void ShowLogIn()
	{
		ShowLogIn(Command.Empty, Command.Empty);
	}

	/// <summary>
	/// Opens the login dialog through a command, so that Back, or the pop of a successful login,
	/// closes it. The two commands join ProfileManager's login lists.
	/// </summary>
	public void ShowLogIn(Command onLogInSucceed, Command onLogInFailed)
	{
		ProfileManager pm = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
		if(pm)
		{
			if(onLogInSucceed != null && onLogInSucceed != Command.Empty)
				pm.OnLogInSucceedCommand.Add(onLogInSucceed);
			if(onLogInFailed != null && onLogInFailed != Command.Empty)
				pm.OnLogInFailedCommand.Add(onLogInFailed);
		}
		if(logInBox == null)
			return;
		if(logInCommand == null)
		{
			logInCommand = gameObject.AddComponent<ActivateCommand>();
			ActivateCommand.Activate show = new ActivateCommand.Activate();
			show.obj = logInBox;
			show.activate = true;
			show.recursively = true;
			logInCommand.activateList = new List<ActivateCommand.Activate>();
			logInCommand.activateList.Add(show);
		}
		logInCommand.Do();
		foreach(message_button_element element in logInBox.GetComponentsInChildren<message_button_element>())
			element.sender = gameObject;
	}

	/// <summary>
	/// The dialog's OK: logs the viewed profile in; a refusal comes back as OnError.
	/// </summary>
	void LogIn()
	{
		ProfileManager pm = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
		if(pm)
		{
			pm.forwardTo = gameObject;
			pm.DoLogIn(logInName.TextKey, logInPassword.TextKey);
		}
	}

	void OnError(string error)
	{
		ShowMessage("error in log in \n" + error, 9, Color.red);
	}

	/// <summary>
	/// A message with two buttons: each sends its command to the sender. The box stays until the
	/// next message replaces it.
	/// </summary>
	public void ShowMessageTwoButtons(GameObject sender, string title, string button1, string button2, string command1, string command2, string text)
	{
		lastMessage = title + "\n" + text;
		if(messageBox == null)
			return;
		CancelInvoke("HideMessage");
		messageBox.SetActiveRecursively(true);
		foreach(message_button_element element in messageBox.GetComponentsInChildren<message_button_element>())
		{
			if(element.type == message_button_element.ElementType.Message)
				element.Text = lastMessage;
			else if(element.type == message_button_element.ElementType.Button1 || element.type == message_button_element.ElementType.Button2)
			{
				bool first = element.type == message_button_element.ElementType.Button1;
				element.sender = sender;
				element.command = first ? command1 : command2;
				element.Text = first ? button1 : button2;
			}
			else
				element.gameObject.SetActiveRecursively(false);
		}
	}
}

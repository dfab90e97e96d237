using UnityEngine;

/// <summary>
/// Shows a drive academy message (FinesMessagesDataBase) through the scene's GuiManager, for
/// showTime plus fadeTime seconds. The sound and the object told when the message ends are not
/// given by the game.
/// </summary>
public class messageShowSystem
{
	public static void ShowMessage(float showTime, float fadeTime, AudioClip sound, GameObject onEnd, FinesMessagesDataBase.MessageIndecator message)
	{
		FinesMessagesDataBase db = FinesMessagesDataBase.loadInstance();
		if(db == null || message == null)
		{
			return;
		}
		GuiManager._ShowMessage(db.GetText(message), showTime + fadeTime, Color.white);
	}
}

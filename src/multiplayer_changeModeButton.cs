using UnityEngine;

/// <summary>
/// The lobby's game mode button: a click moves its child "Label" to the next mode, saves it as
/// "selected_gameType" and sends OnModeChanged to ButtonMultiplayerInit, which hands it to the lobby.
/// On a client it only shows the host's mode (SelectMode).
/// </summary>
public class multiplayer_changeModeButton : MonoBehaviour
{
	public string[] modes = new string[] { "lap", "elimination", "checkpoint" };

	UILabel Label
	{
		get { return transform.FindChild("Label").GetComponent<UILabel>(); }
	}

	void OnEnable()
	{
		SelectMode(PlayerPrefsWrapper.GetString("selected_gameType", modes[0]));
	}

	public void SelectMode(string mode)
	{
		Label.text = mode;
	}

	void OnClick()
	{
		if(Network.isClient)
			return;
		int next = (System.Array.IndexOf(modes, Label.text) + 1) % modes.Length;
		SelectMode(modes[next]);
		PlayerPrefsWrapper.SetString("selected_gameType", modes[next]);
		ButtonMultiplayerInit init = FindObjectOfType(typeof(ButtonMultiplayerInit)) as ButtonMultiplayerInit;
		if(init != null)
		{
			init.SendMessage("OnModeChanged");
		}
	}
}

using UnityEngine;

/// <summary>
/// The lobby's player limit button: a click moves its child "Label" to the next limit, saves it as
/// "multiplayerMaxPlayers" (read when a server is created) and sends OnMaxPlayerChanged to
/// ButtonMultiplayerInit, which hands it to the lobby. On a client the lobby writes the host's limit
/// into the label.
/// </summary>
public class multiplayer_changeMaxPlayers : MonoBehaviour
{
	public int[] counts = new int[] { 2, 4, 6, 8 };

	void OnEnable()
	{
		int value = PlayerPrefsWrapper.GetInt("multiplayerMaxPlayers", 0);
		if(System.Array.IndexOf(counts, value) < 0)
		{
			value = counts[0];
			PlayerPrefsWrapper.SetInt("multiplayerMaxPlayers", value);
		}
		transform.FindChild("Label").GetComponent<UILabel>().text = value.ToString();
	}

	void OnClick()
	{
		if(Network.isClient)
			return;
		UILabel label = transform.FindChild("Label").GetComponent<UILabel>();
		int next = (System.Array.IndexOf(counts, int.Parse(label.text)) + 1) % counts.Length;
		label.text = counts[next].ToString();
		PlayerPrefsWrapper.SetInt("multiplayerMaxPlayers", counts[next]);
		ButtonMultiplayerInit init = FindObjectOfType(typeof(ButtonMultiplayerInit)) as ButtonMultiplayerInit;
		if(init != null)
		{
			init.SendMessage("OnMaxPlayerChanged");
		}
	}
}

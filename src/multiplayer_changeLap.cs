using UnityEngine;

/// <summary>
/// The lobby's laps button: a click moves its child "Label" to the next lap count and sends
/// OnLapesChanged to ButtonMultiplayerInit, which hands it to the lobby. On a client the lobby
/// writes the host's count into the label.
/// </summary>
public class multiplayer_changeLap : MonoBehaviour
{
	public int[] laps = new int[] { 1, 2, 3, 5 };

	void OnClick()
	{
		if(Network.isClient)
			return;
		UILabel label = transform.FindChild("Label").GetComponent<UILabel>();
		int next = (System.Array.IndexOf(laps, int.Parse(label.text)) + 1) % laps.Length;
		label.text = laps[next].ToString();
		ButtonMultiplayerInit init = FindObjectOfType(typeof(ButtonMultiplayerInit)) as ButtonMultiplayerInit;
		if(init != null)
		{
			init.SendMessage("OnLapesChanged");
		}
	}
}

using UnityEngine;

/// <summary>
/// The lobby's start countdown: NetworkLobby's ServerCountToStart hands it the seconds left before
/// the host starts the race, and it shows them on its label.
/// </summary>
public class ServerCountStart : MonoBehaviour
{
	public UILabel label;

	public void Count(int count)
	{
		if(label == null)
		{
			label = GetComponent<UILabel>();
		}
		if(label != null)
		{
			label.text = count.ToString();
		}
	}
}

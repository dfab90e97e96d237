using UnityEngine;

/// <summary>
/// The lobby's difficulty button: a click moves its child "Label" to the next difficulty, saves it
/// as "difficulty" and, on the host, sets the lobby's Difficulty. On a client it only shows the
/// host's difficulty (SelectDifficulty).
/// </summary>
public class multiplayer_changeDifficultyButton : MonoBehaviour
{
	public string[] difficulties = new string[] { "easy", "medium", "hard" };

	UILabel Label
	{
		get { return transform.FindChild("Label").GetComponent<UILabel>(); }
	}

	void OnEnable()
	{
		SelectDifficulty(PlayerPrefsWrapper.GetString("difficulty", difficulties[0]));
	}

	public void SelectDifficulty(string difficulty)
	{
		Label.text = difficulty;
	}

	void OnClick()
	{
		if(Network.isClient)
			return;
		int next = (System.Array.IndexOf(difficulties, Label.text) + 1) % difficulties.Length;
		SelectDifficulty(difficulties[next]);
		PlayerPrefsWrapper.SetString("difficulty", difficulties[next]);
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby != null && Network.isServer)
		{
			lobby.Difficulty = difficulties[next];
		}
	}
}

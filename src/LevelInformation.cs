using UnityEngine;

/// <summary>
/// Marks an entry of a level grid; the object's name is the level or path it stands for. data is
/// what a multiplayer host announces: the scene to load and how many players it takes.
/// </summary>
public class LevelInformation : MonoBehaviour
{
	[System.Serializable]
	public class LevelData
	{
		public string name = string.Empty;
		public int maxPlayers = 4;
	}

	public LevelData data = new LevelData();
}

using UnityEngine;

/// <summary>
/// The drive academy's levels: for each, its index in levelDAManager.levels and the scores
/// (100 minus 15 a fine, at least 10) that earn one, two and three stars. Level scores are saved
/// under appKey + "_LevelScore_Max_" + levelIndex.
/// </summary>
public class GameLevels : MonoBehaviour
{
	[System.Serializable]
	public class Level
	{
		public int levelIndex;
		public int firstStar;
		public int secondStart;
		public int thirdStart;
	}

	public string appKey = "DriveAcademy";
	public Level[] levels = new Level[0];
}

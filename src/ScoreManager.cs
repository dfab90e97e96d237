using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the scores of the levels played: the level being played (NewLevel) and the best result
/// pushed for each level id (PushLevel).
/// </summary>
public class ScoreManager : MonoBehaviour
{
	public class Level
	{
		public string id;
		public string name;
		public float score;
		public int stars;

		public Level(string id, string name, float score, int stars)
		{
			this.id = id;
			this.name = name;
			this.score = score;
			this.stars = stars;
		}
	}

	public List<Level> levels = new List<Level>();
	public Level current;

	public void NewLevel(string id)
	{
		current = new Level(id, string.Empty, 0, 0);
	}

	/// <summary>
	/// A level pushed again keeps the higher of its two scores.
	/// </summary>
	public void PushLevel(Level level)
	{
		current = level;
		Level old = levels.Find(l => l.id == level.id);
		if(old == null)
		{
			levels.Add(level);
		}
		else if(old.score < level.score)
		{
			old.score = level.score;
			old.stars = level.stars;
		}
	}
}

/// <summary>
/// The player's achievements: the "A" keys of the reward table (EconomyDataBase). A completed
/// achievement holds 1 in the settings under its id, as the race also writes some directly.
/// </summary>
public class AchievementsManager
{
	public static AchievementsManager Instance = new AchievementsManager();

	/// <summary>
	/// Marks the achievement completed; returns its xp reward the first time, 0 after that.
	/// </summary>
	public int AchievementCompleted(string id)
	{
		if (PlayerPrefsWrapper.GetInt(id, 0) == 1)
			return 0;
		PlayerPrefsWrapper.SetInt(id, 1);
		return EconomyManager.Instance.GetDataForKey(id).xp;
	}

	public int AchievementCompletedCount()
	{
		int count = 0;
		// Instance builds the table on first use.
		if (EconomyManager.Instance != null)
		{
			foreach (string key in EconomyManager.items.Keys)
			{
				if (key.StartsWith("A") && PlayerPrefsWrapper.GetInt(key, 0) == 1)
					count++;
			}
		}
		return count;
	}
}

/// <summary>
/// The levels and paths the player has unlocked, kept in the settings: 1 under the level's key.
/// </summary>
public class PlayerProgress
{
	public static void UnlockLevel(string key)
	{
		PlayerPrefsWrapper.SetInt(key, 1);
		PlayerPrefsWrapper.Save();
	}

	public static bool IsUnlocked(string key)
	{
		return PlayerPrefsWrapper.GetInt(key, 0) == 1;
	}
}

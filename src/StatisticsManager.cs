/// <summary>
/// The player's statistics ("S" ids): each value is kept in the settings under its id, where the
/// race and results read the last one back.
/// </summary>
public class StatisticsManager
{
	public static StatisticsManager Instance = new StatisticsManager();

	public void UpdateStatistic(string id, int value)
	{
		PlayerPrefsWrapper.SetInt(id, value);
	}
}

using UnityEngine;

/// <summary>
/// Reports the race just finished to the backend as an event (AppEngineUtility.logEvent): the
/// level, the game type, and the place (0 is first), time and score the race saved.
/// </summary>
public class EventTriggerAppEngine
{
	public static void PushInfo()
	{
		AppEngineUtility.logEvent("Race-Finished " + Application.loadedLevelName
			+ " " + PlayerPrefsWrapper.GetString("selected_gameType", "lap")
			+ " place " + PlayerPrefsWrapper.GetString("RacePosition")
			+ " time " + PlayerPrefsWrapper.GetString("RaceTime")
			+ " score " + PlayerPrefsWrapper.GetInt("FinalRaceScore"));
	}
}

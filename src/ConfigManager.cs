using UnityEngine;

/// <summary>
/// Applies a profile's own configuration to the game: the language it was played in.
/// </summary>
public class ConfigManager
{
	public static void DoConfig(string profile)
	{
		string language = PlayerPrefsWrapper.GetStringFromProfile(profile, "CurrentLanguage", "English");
		Language.SwitchLanguage(Language.NameToCode(language));
		UILabelDynamic.Refresh();
	}
}

// Stand-in for the localisation package's Language: the chosen language; a key shows as itself.
using System;

public static class Language
{
	static LanguageCode current = LanguageCode.EN;

	public static LanguageCode NameToCode(string name)
	{
		switch ((name ?? string.Empty).ToLower())
		{
			case "arabic":
			case "ar":
				return LanguageCode.AR;
			case "english":
			case "en":
				return LanguageCode.EN;
		}
		return LanguageCode.N;
	}

	public static void SwitchLanguage(LanguageCode code)
	{
		if (code != LanguageCode.N)
			current = code;
	}

	public static LanguageCode CurrentLanguage()
	{
		return current;
	}

	/// <summary>No translation tables ship with the stand-in: the key is the text.</summary>
	public static string Get(string key)
	{
		return key ?? string.Empty;
	}
}

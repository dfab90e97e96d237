// Stand-in for the localisation package's LanguageCode: N is no language.
public enum LanguageCode
{
	N,
	EN,
	AR
}

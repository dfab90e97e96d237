using UnityEngine;

/// <summary>
/// Shows the localised text of key on the UILabel beside it, again whenever the language changed
/// since the last time (mLanguage), or when forced.
/// </summary>
public class UILocalize2 : MonoBehaviour
{
	public string key = string.Empty;

	public LanguageCode mLanguage = LanguageCode.N;

	void Start()
	{
		OnLocalize();
	}

	public void OnLocalize()
	{
		OnLocalize(false);
	}

	public void OnLocalize(bool force)
	{
		LanguageCode current = Language.CurrentLanguage();
		if(!force && mLanguage == current)
			return;
		UILabel label = GetComponent<UILabel>();
		if(label && key != string.Empty)
			label.text = Language.Get(key);
		mLanguage = current;
	}
}

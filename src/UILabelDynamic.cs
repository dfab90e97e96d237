using UnityEngine;

/// <summary>
/// The game's label: TextKey is shown on the UILabel beside it, through the localisation package
/// when the type is Localization, else as it is; the font is the one listed for the language.
/// </summary>
public class UILabelDynamic : MonoBehaviour
{
	public enum Type { None, Localization }

	[System.Serializable]
	public class FontsAtlas
	{
		public LanguageCode language;
		public string font;
	}

	public Type type = Type.Localization;

	public FontsAtlas[] fonts = new FontsAtlas[0];

	/// <summary>
	/// The language a label of type None is shown in; N follows the current language.
	/// </summary>
	public LanguageCode language = LanguageCode.N;

	string textKey = string.Empty;

	public string TextKey
	{
		get { return textKey; }
		set
		{
			textKey = value == null ? string.Empty : value;
			Apply();
		}
	}

	public Color color
	{
		get
		{
			UILabel label = GetComponent<UILabel>();
			return label ? label.color : Color.white;
		}
		set
		{
			UILabel label = GetComponent<UILabel>();
			if(label)
				label.color = value;
		}
	}

	void Start()
	{
		Apply();
	}

	void OnLocalize()
	{
		Apply();
	}

	void Apply()
	{
		UILabel label = GetComponent<UILabel>();
		if(label == null)
			return;
		if(textKey == string.Empty)
			return;
		label.text = type == Type.Localization ? Language.Get(textKey) : textKey;
	}

	/// <summary>
	/// Shows every label again, after the language or the values behind them changed.
	/// </summary>
	public static void Refresh()
	{
		foreach(UILabelDynamic label in FindObjectsOfType(typeof(UILabelDynamic)) as UILabelDynamic[])
			label.Apply();
	}
}

// Stand-in for NGUI's UILabel: holds the text it would draw.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = string.Empty;
	public UIFont font;
	public bool mFixArabic;
}

using UnityEngine;

/// <summary>
/// The experience levels (Resources/xpInfoList), sorted by ascending xp.
/// </summary>
public class XPInfoData : ScriptableObject
{
	public XPInfo[] xpInfoList;
}

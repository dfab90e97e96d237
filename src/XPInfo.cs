/// <summary>
/// One experience level: the total XP (TotalXP) at which the player reaches it.
/// </summary>
[System.Serializable]
public class XPInfo
{
	public int xp;
	public int level;
}

using UnityEngine;

/// <summary>
/// Syncs the viewed profile with the server through the scene's ProfileManager; it is never
/// stacked, so Back does not undo it.
/// </summary>
public class SyncProfileCommand : Command
{
	public override void Do()
	{
		addToStack = false;
		base.Do();

		ProfileManager pm = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
		if(pm)
		{
			pm.DoProfileSync();
		}
	}

	public override Command Clone()
	{
		return CloneOnRoot();
	}
}

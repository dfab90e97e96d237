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
		CommandsRoot root = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		if(root == null)//create root if not avalibale 
		{
			GameObject go = new GameObject();
			go.name = "commandsRoot";
			root = go.AddComponent<CommandsRoot>();
		}

		GameObject clone = new GameObject();
		clone.name = "commandClone";
		clone.transform.parent = root.transform;
		SyncProfileCommand newCommand = clone.AddComponent<SyncProfileCommand>();
		newCommand.CloneBaseFrom(this);
		return newCommand;
	}
}

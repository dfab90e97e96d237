/*
 * A Command that opens the login dialog with its own success and failure commands, unless the
 * profileIndex slot is already logged in. With clear set, it first empties ProfileManager's login
 * lists so earlier chained commands do not run. Clone copies these fields onto a new component
 * under CommandsRoot.
 */
using UnityEngine;

public class ShowLoginCommand : Command
{
	public bool clear;
	
	public Command onLoginSucceed = Command.Empty;
	public Command onLoginSFailed = Command.Empty;
	/// <summary>
	/// -1 is passed to IsProfileLogged unchanged when left at its default.
	/// </summary>
	public int profileIndex = -1;
	
	public override void Do ()
	{
		//wont show login if profile is logged
		if(PRMGR.Instance.IsProfileLogged(profileIndex))
			return;		
		
		// Set before base.Do so this command stays off the stack.
		addToStack = false;
		base.Do ();
		
		ProfileManager pm = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;		
		
		if(clear)
		{
			pm.OnLogInSucceedCommand.Clear();
			pm.OnLogInFailedCommand.Clear();
		}
		
		
		GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		if(gui)
		{
			gui.ShowLogIn(onLoginSucceed,onLoginSFailed);
		}
	}
	
	public override void UnDo ()
	{
		base.UnDo ();
	}
	
	public override Command Clone ()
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
		ShowLoginCommand newCommand = clone.AddComponent<ShowLoginCommand>();
		newCommand.CloneBaseFrom(this);
		newCommand.profileIndex = profileIndex;
		newCommand.clear = clear;
		// The clone shares these command references rather than copying them.
		newCommand.onLoginSucceed = onLoginSucceed;
		newCommand.onLoginSFailed = onLoginSFailed;
		return newCommand;
	}
}

/*
 * A Command that sends the Function message with its data to the GameObject named ObjectName, and
 * never adds itself to the stack. Clone builds a copy under a CommandsRoot created on demand.
 */
using UnityEngine;

public class SendMessageCommand : Command {
	
	string objectName;
	public string ObjectName
	{
	get
	{
		return objectName;
	}
	set
	{
		objectName = value;
	}
	}
	
	
	string function;
	public string Function
	{
	get
	{
		return function;
	}
	set
	{
		function = value;
	}
	}
	
	public override void Do ()
	{
		addToStack = false;
		base.Do ();
		
		GameObject go = GameObject.Find(objectName);
		// If no object has that name, nothing is sent.
		if(go)
		{
			go.SendMessage(function,data);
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
		SendMessageCommand newCommand = clone.AddComponent<SendMessageCommand>();
		
		newCommand.objectName = objectName;
		newCommand.function = function;
		newCommand.CloneBaseFrom(this);
		// Clones are kept out of both history and the stack.
		newCommand.addToHistory = false;
		newCommand.addToStack = false;
		return newCommand;
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the commands the player went through: the stack that Back undoes, the history of every
/// command done, and the loading indicator. The first Manager is the Instance and lives across
/// scene loads, like the command clones under CommandsRoot.
/// </summary>
public class Manager : MonoBehaviour
{
	public static Manager Instance;

	/// <summary>
	/// Release builds skip the debug logging that scripts guard with !Release.
	/// </summary>
	public bool Release = false;

	/// <summary>
	/// Shown while any loading is in progress.
	/// </summary>
	public GameObject loadingIndicator;

	List<Command> stack = new List<Command>();
	List<Command> history = new List<Command>();
	List<string> loading = new List<string>();

	void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
			Destroy(gameObject);
		if(loadingIndicator)
			loadingIndicator.SetActiveRecursively(false);
	}

	/// <summary>
	/// The back key undoes the last command that allows it.
	/// </summary>
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape) && HasCommand() && stack[stack.Count - 1].undoOnEscape)
			DoPopLastCommand();
	}

	#region Commands

	public void AddCommandToStack(Command command)
	{
		stack.Add(command);
	}

	public void AddCommandToHistory(Command command)
	{
		history.Add(command);
	}

	public void DoingCommand(Command command)
	{
		command.state = Command.CommandState.Done;
		command.OnDone();
	}

	public void UnDoingCommand(Command command)
	{
		stack.Remove(command);
		command.OnUndoDone();
	}

	public bool HasCommand()
	{
		return stack.Count > 0;
	}

	/// <summary>
	/// Takes the last command off the stack; with none, Command.Empty, whose UnDo does nothing.
	/// </summary>
	public Command PopLastCommand()
	{
		if(stack.Count == 0)
			return Command.Empty;
		Command last = stack[stack.Count - 1];
		stack.RemoveAt(stack.Count - 1);
		return last;
	}

	public void DoPopLastCommand()
	{
		PopLastCommand().UnDo();
	}

	/// <summary>
	/// The latest command that loaded the scene, where a scene keeps its state in progress;
	/// Command.Empty for a scene no command loaded.
	/// </summary>
	public Command GetCommandLoaded(string scene)
	{
		for(int i = history.Count - 1; i >= 0; i--)
		{
			LoadMenuCommand load = history[i] as LoadMenuCommand;
			if(load != null && load.menuScene == scene)
				return load;
		}
		return Command.Empty;
	}

	/// <summary>
	/// Drops the commands stacked after the one that loaded the scene; that one stays.
	/// </summary>
	public void RemoveAllCommandsAfterScene(string scene)
	{
		for(int i = stack.Count - 1; i >= 0; i--)
		{
			LoadMenuCommand load = stack[i] as LoadMenuCommand;
			if(load != null && load.menuScene == scene)
			{
				stack.RemoveRange(i + 1, stack.Count - i - 1);
				return;
			}
		}
	}

	#endregion

	#region Loading

	public void ShowLoading(string what, bool freezUser)
	{
		ShowLoading(what, freezUser, true, true);
	}

	public void ShowLoading(string what, bool freezUser, bool showText, bool ableToCancel)
	{
		if(!loading.Contains(what))
			loading.Add(what);
		if(loadingIndicator)
			loadingIndicator.SetActiveRecursively(true);
	}

	public void HideLoading(string what)
	{
		loading.Remove(what);
		if(loadingIndicator && loading.Count == 0)
			loadingIndicator.SetActiveRecursively(false);
	}

	/// <summary>
	/// What is loading now, in the order it started.
	/// </summary>
	public string[] Loading
	{
		get { return loading.ToArray(); }
	}

	#endregion
}

/*
 * Base component for undoable actions run through a Manager. A command starts from Awake or Start
 * according to trigger, or from a direct Do call. Do clones it onto a persistent CommandsRoot and
 * passes the clone to the Manager, which may also keep it on its stack and in its history. The
 * Manager is found in the scene or instantiated from the "manager" Resources prefab. OnDone and
 * OnUndoDone chain further commands by calling Do on each dependent one, and subclasses override
 * Clone, typically through CloneOnRoot, to copy their own fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class Command : MonoBehaviour {

	#region Enums

	public enum TriggerType { None, OnAwake, OnStart, OnPress }
	public enum CommandState { None, Do, IsDoing, Done, UnDo, IsUndoing, UnDoDone }
	#endregion
	
	#region Public Attributes
	public static Command Empty = new Command();
	public Manager manager {
        get {
			return _manager;
		}
        set {
			_manager = value;
		}
	}

	/// <summary>
	/// Only OnAwake and OnStart are acted on in this class, by Awake and Start.
	/// </summary>
	public TriggerType trigger;

	/// <summary>
	/// When set, Do returns before touching state or the Manager.
	/// </summary>
	public bool isEmpty = false;

	public CommandState state = CommandState.None;

	public AudioClip doAudio;

	public AudioClip undoAudio;

	public bool freezUser = false;

	public bool ableToCancel = false;

	//dependensies
	public List<Command> onDoneCommands = new List<Command>();

	public List<Command> onUnDoneCommands = new List<Command>();

	public string progress = string.Empty;

	public string data = string.Empty;

	public bool addToStack = true;

	public bool undoOnEscape = true;

	public bool addToHistory = true;

	#endregion


	#region Private Attributes
	protected Manager _manager;

    #endregion


    #region Virtual Methods
    public virtual void Awake()
    {
        if (manager == null)
        {
            Init();
        }
        if (trigger == TriggerType.OnAwake)
        {
            Do();
        }
        
    }

    public virtual void Start()
    {
        if (manager == null)
        {
            Init();
        }
        if (trigger == TriggerType.OnStart)
        {
            Do();
        }

    }

    /// <summary>
    /// Resets progress and resolves the Manager if needed, then hands one clone to the Manager; the
    /// original keeps state Do.
    /// </summary>
    public virtual void Do()
    {
        if (isEmpty)
        {
            return;
        }
        state = CommandState.Do;
        progress = string.Empty;
        if (manager == null)
        {
            Init();
        }
        if (manager)
        {
            // A single clone is shared by the stack, the history and DoingCommand, and it is
            // created even when both flags are false.
            Command cloned = Clone();
            if (addToStack)
                manager.AddCommandToStack(cloned);
			if(addToHistory)
                manager.AddCommandToHistory(cloned);
			manager.DoingCommand(cloned);
        }
    }

    public virtual void Active()
    {

    }

    public virtual void Cancel()
    {
    }

    /// <summary>
    /// Unlike Do, this passes the object itself rather than a clone, and it ignores isEmpty.
    /// </summary>
    public virtual void UnDo()
    {
        state = CommandState.UnDo;
        if (manager)
        {
            manager.UnDoingCommand(this);
        }
    }

    public virtual void _OnLevelWasLoaded()
    {

    }

    /// <summary>
    /// Calls Do on each dependent command in list order, and each of those commands clones itself
    /// in turn.
    /// </summary>
    public virtual void OnDone()
    {
        for (int i = 0; i < onDoneCommands.Count; i++)
        {
            onDoneCommands[i].Do();
        }
    }

    public virtual void OnUndoDone()
    {
        state = CommandState.UnDoDone;
        for (int i = 0; i < onUnDoneCommands.Count; i++)
        {
            onUnDoneCommands[i].Do();
        }
    }

    public virtual Command Clone()
    {
        Debug.LogError("you should override this");

        CommandsRoot commandsRoot = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
        if(commandsRoot == null) {
            GameObject go = new GameObject();
            go.name = "commandsRoot";
            commandsRoot = go.AddComponent<CommandsRoot>();
        }
        GameObject clonedGameObject = new GameObject();
        clonedGameObject.name = "commandClone";
        clonedGameObject.transform.parent = commandsRoot.transform;
        Command clone = clonedGameObject.AddComponent<Command>();
        clone.manager = manager;
        return clone;
    }

    /// <summary>
    /// Copies the shared base fields. The dependency lists are assigned by reference, so the source
    /// and the clone share the same List objects. freezUser, ableToCancel and isEmpty are not
    /// copied.
    /// </summary>
    public void CloneBaseFrom(Command c)
    {
        manager = c.manager;
        // A clone never triggers itself: an OnStart source would otherwise clone again each frame.
        trigger = TriggerType.None;
        state = c.state;
        data = c.data;
        progress = c.progress;
        addToStack = c.addToStack;
        addToHistory = c.addToHistory;
        undoOnEscape = c.undoOnEscape;
        doAudio = c.doAudio;
        undoAudio = c.undoAudio;
        onDoneCommands = c.onDoneCommands;
        onUnDoneCommands = c.onUnDoneCommands;
    }

    #endregion

    /// <summary>
    /// A command of this command's type on a new "commandClone" object under the persistent
    /// CommandsRoot (created if missing), with the base state copied; subclasses copy their own
    /// fields.
    /// </summary>
    protected Command CloneOnRoot()
    {
        CommandsRoot commandsRoot = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
        if(commandsRoot == null) {
            GameObject go = new GameObject();
            go.name = "commandsRoot";
            commandsRoot = go.AddComponent<CommandsRoot>();
        }
        GameObject clonedGameObject = new GameObject();
        clonedGameObject.name = "commandClone";
        clonedGameObject.transform.parent = commandsRoot.transform;
        Command clone = (Command)clonedGameObject.AddComponent(GetType());
        clone.CloneBaseFrom(this);
        return clone;
    }

    #region Private Methods

    /// <summary>
    /// Prefers an existing Manager in the scene; otherwise it instantiates the "manager" prefab
    /// from Resources, which must carry a Manager component.
    /// </summary>
    private void Init()
    {
        manager = FindObjectOfType(typeof(Manager)) as Manager;
        if (manager == null)
        {
            GameObject go  = (GameObject)Resources.Load("manager", typeof(GameObject));
            manager = ((GameObject)Instantiate(go)).GetComponent<Manager>();
        }
    }

    #endregion
}

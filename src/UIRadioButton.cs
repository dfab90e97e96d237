/*
 * Turns the pointer event chosen by trigger into an Activate message to its own game object, and
 * acts as one member of a radio group keyed by myGroup. Activate enables and disables the listed
 * objects, forwards Activate elsewhere, tints the Background child's sliced sprite with
 * activeColor and sends DeActivate to each other UIRadioButton found in the same group. DeActivate
 * runs its own lists and restores orginalColor. Awake and OnEnable can put a button in either
 * state from the inspector flags.
 */
using UnityEngine;

public class UIRadioButton : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnHold,
        None
    }

    public bool activateOnEnable = false;
    public bool deactivateOnEnable = false;
    public bool deactivateOnWake = true;
    public int myGroup = 0;
    public Color activeColor;
    public Color orginalColor;
    public string[] exclude = new string[]{"LockLabel", "UnlockButton"};
    public GameObject[] onActivateEnable, onActivateDisable;
    public GameObject[] onDeActivateEnable, onDeActivateDisable;
    public GameObject[] forwardActivate;
    public string[] forwardActivateByName;
    public GameObject[] forwardDeActivate;
    [HideInInspector]
    public bool isActive;

    public GameObject target;
    public Trigger trigger;
    public bool includeChildren = false;

    /// <summary>
    /// Set by OnPress and cleared on release; while it is true and trigger is OnHold, Update sends
    /// Activate every frame.
    /// </summary>
    private bool isHolded = false;
    
    private void OnHover(bool isOver)
    {
        if (isOver && trigger == Trigger.OnMouseOver ||
            !isOver && trigger == Trigger.OnMouseOut) Send();
    }

    private void OnPress(bool isPressed)
    {
        isHolded = isPressed;
        if (isPressed && trigger == Trigger.OnPress ||
            !isPressed && trigger == Trigger.OnRelease) Send();
    }

    private void OnClick() { if (trigger == Trigger.OnClick) Send(); }

    void Update() { if (isHolded && trigger == Trigger.OnHold) Send(); }

    /// <summary>
    /// Goes out only while this component is enabled and its game object is active; every component
    /// on this object with an Activate method receives it, and a missing receiver is not an error.
    /// </summary>
    void Send()
    {
        if (enabled && gameObject.active) {
            if (target == null) target = gameObject;
            gameObject.SendMessage("Activate", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
	
    /// <summary>
    /// Objects whose name is in exclude are not changed, but their children are still visited. Only
    /// a true state changes anything; with false the whole walk sets nothing.
    /// </summary>
    void SetActiveRecursively(GameObject obj, bool state)
	{
		bool included = true;
		
		foreach(string name in exclude)
			if(obj.name == name)
			{
				included = false;
				break;
			}
			
		if(included)
		{
			if(state)
				obj.active = true;		
		}	
		
		foreach (Transform child in obj.transform)
		  SetActiveRecursively(child.gameObject, state);
	}

    public void Activate()
    {
        // The enable list goes through the exclude-aware walk above, while the disable list and
        // both DeActivate lists use Unity's own recursive call, which excludes nothing.
        foreach (GameObject obj in onActivateEnable)
			SetActiveRecursively(obj, true);
        foreach (GameObject obj in onActivateDisable)
            obj.SetActiveRecursively(false);

        foreach (GameObject com in forwardActivate)
			com.SendMessage("Activate", gameObject, SendMessageOptions.DontRequireReceiver);
        // Names that GameObject.Find cannot resolve, including inactive objects, are skipped.
        foreach (string com in forwardActivateByName)
        {
            GameObject obj = GameObject.Find(com);
            if(obj)
                obj.SendMessage("Activate", gameObject, SendMessageOptions.DontRequireReceiver);
        }


        Transform background = transform.FindChild("Background");
        if (background)
        {
            UISlicedSprite sprite = background.gameObject.GetComponent<UISlicedSprite>();
            if (sprite)
            {
                sprite.color = activeColor;
            }
        }

        if (target == null) target = gameObject;
        // FindObjectsOfType reaches only buttons on active objects, so an inactive group member
        // keeps its state; each reached member of the same group except this one is sent
        // DeActivate.
        UIRadioButton[] buttons = FindObjectsOfType(typeof(UIRadioButton)) as UIRadioButton[];
        foreach (UIRadioButton bt in buttons)
        {
            if (bt != this && bt.myGroup == myGroup )
                bt.gameObject.SendMessage("DeActivate", gameObject, SendMessageOptions.DontRequireReceiver);
        }
        this.isActive = true;
    }

    public void DeActivate()
    {
        foreach (GameObject obj in onDeActivateEnable)
            obj.SetActiveRecursively(true);
        foreach (GameObject obj in onDeActivateDisable)
            obj.SetActiveRecursively(false);

        foreach (GameObject com in forwardDeActivate)
            com.SendMessage("DeActivate", gameObject, SendMessageOptions.DontRequireReceiver);

        Transform background = transform.FindChild("Background");
        if (background)
        {
            UISlicedSprite sprite = background.gameObject.GetComponent<UISlicedSprite>();
            if (sprite)
            {
                sprite.color = orginalColor;
            }
        }
        isActive = false;
    }

    #region MonoBehaviour methods

    void Awake()
    {
		if(deactivateOnWake)
        	gameObject.SendMessage("DeActivate", this, SendMessageOptions.DontRequireReceiver);
    }

    void Start() { }

    /// <summary>
    /// If both flags are set, the DeActivate message goes last and wins.
    /// </summary>
    void OnEnable()
    {
		if(activateOnEnable)
        	gameObject.SendMessage("Activate", this, SendMessageOptions.DontRequireReceiver);
		if(deactivateOnEnable)
        	gameObject.SendMessage("DeActivate", this, SendMessageOptions.DontRequireReceiver);
    }

    #endregion
}

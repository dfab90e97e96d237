using UnityEngine;

/// <summary>
/// Keeps one child of the grid selected. A click on a child selects it; each change sends
/// OnUnSelectItem to the child left, then OnSelectItem (with the child) to the child chosen, to
/// the grid itself and to every listener.
/// </summary>
public class UIGridSelected : MonoBehaviour
{
	/// <summary>
	/// The parent of the selectable children; the grid itself when empty.
	/// </summary>
	public GameObject nodesParent;

	public GameObject[] listeners = new GameObject[0];

	/// <summary>
	/// The child selected at start; -1 for none.
	/// </summary>
	public int startIndex = 0;

	GameObject selected;

	public GameObject Selected
	{
		get { return selected; }
		set
		{
			if(value != selected)
				ForceSelected(value);
		}
	}

	/// <summary>
	/// Every child starts unselected but the one at startIndex.
	/// </summary>
	void Start()
	{
		Transform parent = (nodesParent ? nodesParent : gameObject).transform;
		foreach(Transform node in parent)
		{
			UIEventListener.Get(node.gameObject).onClick = OnNodeClick;
			if(node.gameObject != selected)
				node.gameObject.SendMessage("OnUnSelectItem", node.gameObject, SendMessageOptions.DontRequireReceiver);
		}
		if(selected == null && startIndex >= 0 && startIndex < parent.childCount)
			ForceSelected(parent.GetChild(startIndex).gameObject);
	}

	void OnNodeClick(GameObject node)
	{
		Selected = node;
	}

	/// <summary>
	/// Selects the child and sends the messages even when it is selected already.
	/// </summary>
	public void ForceSelected(GameObject node)
	{
		GameObject old = selected;
		selected = node;
		if(old && old != node)
			old.SendMessage("OnUnSelectItem", old, SendMessageOptions.DontRequireReceiver);
		if(node == null)
			return;
		node.SendMessage("OnSelectItem", node, SendMessageOptions.DontRequireReceiver);
		if(node != gameObject)
			gameObject.SendMessage("OnSelectItem", node, SendMessageOptions.DontRequireReceiver);
		foreach(GameObject listener in listeners)
		{
			if(listener)
				listener.SendMessage("OnSelectItem", node, SendMessageOptions.DontRequireReceiver);
		}
	}
}

using UnityEngine;

/// <summary>
/// A button that, when clicked, sends functionName to target with parameter as its argument (the
/// more-games rows pass their index this way).
/// </summary>
public class UIButtonMessageParam : MonoBehaviour
{
	public GameObject target;
	public string functionName = string.Empty;
	public string parameter = string.Empty;

	void OnClick()
	{
		if(target != null && enabled)
			target.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
	}
}

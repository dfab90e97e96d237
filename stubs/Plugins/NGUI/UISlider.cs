// Stand-in for NGUI's UISlider: holds its value and tells its receiver when it changes; nothing is drawn or dragged.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public Vector2 fullSize = new Vector2(200f, 20f);
	[SerializeField]
	float rawValue = 1f;

	/// <summary>Between 0 and 1; a change is sent to eventReceiver's functionName, as a drag would.</summary>
	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == rawValue)
				return;
			rawValue = v;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
		}
	}
}

using UnityEngine;

/// <summary>
/// A touch zone of the motion controls, named after the gesture it gives ("Left", "Accelerate"...).
/// While enabled and touched, the gesture is active and its force is the touch's place in the zone,
/// from -1 to 1 on each axis around the zone's centre.
/// </summary>
public class motionsStick : MonoBehaviour
{
	public string forceName;

	/// <summary>
	/// The zone on screen, in pixels from the bottom left.
	/// </summary>
	public Rect area;

	/// <summary>
	/// True when an enabled zone named forceName is touched; force gets the touch's place in it.
	/// </summary>
	public static bool getForceActive(string forceName, ref Vector2 force)
	{
		foreach (motionsStick stick in FindObjectsOfType(typeof(motionsStick)) as motionsStick[])
		{
			if (!stick.enabled || stick.forceName != forceName)
				continue;
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					continue;
				float x = (touch.position.x - stick.area.x) / stick.area.width;
				float y = (touch.position.y - stick.area.y) / stick.area.height;
				if (x < 0f || x > 1f || y < 0f || y > 1f)
					continue;
				force = new Vector2(x * 2f - 1f, y * 2f - 1f);
				return true;
			}
		}
		return false;
	}
}

using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public class utiles
{
	/// <summary>
	/// A texture as text: its image bytes in base64, read back by setFromStringData.
	/// </summary>
	public static string getStringData(Texture2D image)
	{
		return System.Convert.ToBase64String(image.EncodeToPNG());
	}

	public static void setFromStringData(Texture2D image, string data)
	{
		image.LoadImage(System.Convert.FromBase64String(data));
	}

	/// <summary>
	/// Shows or hides every object named name below parent, at any depth, with its children.
	/// </summary>
	public static void enableChildrenByName(Transform parent, bool enable, string name)
	{
		foreach(Transform child in parent)
		{
			if(child.name == name)
				child.gameObject.SetActiveRecursively(enable);
			else
				enableChildrenByName(child, enable, name);
		}
	}

	/// <summary>
	/// The first object named name below parent, at any depth, active or not; null when none.
	/// </summary>
	public static GameObject findChildByName(GameObject parent, string name)
	{
		foreach(Transform child in parent.transform)
		{
			if(child.name == name)
				return child.gameObject;
			GameObject found = findChildByName(child.gameObject, name);
			if(found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// The T of the first object named name below parent, at any depth; null when there is none.
	/// </summary>
	public static T findChildByName<T>(GameObject parent, string name) where T : Component
	{
		foreach(Transform child in parent.transform)
		{
			T found = child.name == name ? child.GetComponent<T>() : null;
			if(found == null)
				found = findChildByName<T>(child.gameObject, name);
			if(found != null)
				return found;
		}
		return null;
	}
}

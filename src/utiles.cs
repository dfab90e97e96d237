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
	/// The first object named name below parent, at any depth, active or not; null if none.
	/// </summary>
	public static GameObject findChildByName(GameObject parent, string name)
	{
		Transform found = findChildByName<Transform>(parent.transform, name);
		return found == null ? null : found.gameObject;
	}

	/// <summary>
	/// The T of the first object named name below parent, at any depth, active or not; null if none.
	/// </summary>
	public static T findChildByName<T>(GameObject parent, string name) where T : Component
	{
		return findChildByName<T>(parent.transform, name);
	}

	public static T findChildByName<T>(Transform parent, string name) where T : Component
	{
		foreach(Transform child in parent)
		{
			T found = child.name == name ? child.GetComponent<T>() : null;
			if(found == null)
				found = findChildByName<T>(child, name);
			if(found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// The T of an active object of the scene named name; null if none.
	/// </summary>
	public static T findObjectByName<T>(string name) where T : Component
	{
		foreach(T found in Object.FindObjectsOfType(typeof(T)) as T[])
		{
			if(found.name == name)
				return found;
		}
		return null;
	}
}

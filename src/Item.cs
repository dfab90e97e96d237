using UnityEngine;

/// <summary>
/// A part sold in the garage for one car (the owner): its category, price in Money, the Stars it
/// needs (xp) and its values. Owned and selected states live in the settings: the selected id under
/// "owner;category" (the key CustomizeCar.Dump reads), ownership under "owner;category;id".
/// </summary>
[System.Serializable]
public class Item
{
	public enum CombinationType { NONE }

	public string id = string.Empty;
	public string category = string.Empty;
	public string owner = string.Empty;
	public int price;
	public int xp;
	/// <summary>
	/// physics: the percentages added to max speed, grip and grip angle. Other parts: the path of
	/// the part under the car, then for a texture part the texture's name under Resources.
	/// </summary>
	public string[] values = new string[0];
	public CombinationType combinationType = CombinationType.NONE;

	/// <summary>
	/// The settings key of the selected id in a category; owners are kept lower-cased, as Dump does.
	/// </summary>
	public static string Key(string owner, string category)
	{
		return owner.ToLower() + ";" + category;
	}

	/// <summary>
	/// A part with no price and no Stars needed is owned from the start.
	/// </summary>
	public bool IsPurchased()
	{
		return (price <= 0 && xp <= 0) || PlayerPrefsWrapper.GetInt(Key(owner, category) + ";" + id, 0) == 1;
	}

	/// <summary>
	/// Takes the price from Money and marks the part owned; the caller has checked Money and Stars.
	/// </summary>
	public void DoPurchase()
	{
		PlayerPrefsWrapper.SetInt("Money", PlayerPrefsWrapper.GetInt("Money", 0) - price);
		PlayerPrefsWrapper.SetInt(Key(owner, category) + ";" + id, 1);
	}

	public void Select()
	{
		PlayerPrefsWrapper.SetString(Key(owner, category), id);
	}

	/// <summary>
	/// Puts the part on the car: a texture part textures every renderer under its part, another
	/// part is shown and the other parts beside it hidden. Physics is applied by CustomizeCar.
	/// </summary>
	public void Change(GameObject car)
	{
		if (category == "physics" || values.Length == 0)
			return;
		Transform part = car.transform.Find(values[0]);
		if (part == null)
			return;
		if (values.Length > 1)
		{
			Texture2D texture = (Texture2D)Resources.Load(values[1], typeof(Texture2D));
			foreach (Renderer r in part.GetComponentsInChildren<Renderer>(true))
				r.material.mainTexture = texture;
			return;
		}
		foreach (Transform other in part.parent)
			other.gameObject.SetActiveRecursively(other == part);
	}
}

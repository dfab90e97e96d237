using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The parts table of one car ("&lt;car&gt;_items" under Resources). The items handed out carry the
/// table's owner, so their saved states are the owner's.
/// </summary>
public class CarItemsData : ScriptableObject
{
	public string owner = string.Empty;
	public List<Item> items = new List<Item>();

	public Item[] GetItems(string category)
	{
		List<Item> found = new List<Item>();
		foreach (Item item in items)
		{
			if (owner != string.Empty)
				item.owner = owner;
			if (item.category == category)
				found.Add(item);
		}
		return found.ToArray();
	}

	public string[] GetAllCategories()
	{
		List<string> categories = new List<string>();
		foreach (Item item in items)
		{
			if (!categories.Contains(item.category))
				categories.Add(item.category);
		}
		return categories.ToArray();
	}

	public int GetItemsCount(string category)
	{
		return GetItems(category).Length;
	}

	/// <summary>
	/// The item at this place in its category (the upgrade level), or null.
	/// </summary>
	public Item GetItem(string category, int index)
	{
		Item[] found = GetItems(category);
		return index >= 0 && index < found.Length ? found[index] : null;
	}

	public Item GetItem(string category, string id)
	{
		foreach (Item item in GetItems(category))
		{
			if (item.id == id)
				return item;
		}
		return null;
	}

	/// <summary>
	/// This table's own item with the same category and id as the given one.
	/// </summary>
	public Item GetReferenceItem(Item item)
	{
		return GetItem(item.category, item.id);
	}

	/// <summary>
	/// The item saved as selected for the owner, or null when none is.
	/// </summary>
	public Item GetSelectedItem(string category)
	{
		return GetItem(category, PlayerPrefsWrapper.GetString(Item.Key(owner, category), string.Empty));
	}

	public Item getFirstFreeItem(string category)
	{
		foreach (Item item in GetItems(category))
		{
			if (item.price <= 0 && item.xp <= 0)
				return item;
		}
		return null;
	}

	public Item GetSelectedItemWhichContains(string category, string val)
	{
		Item item = GetSelectedItem(category);
		return item != null && item.id.Contains(val) ? item : null;
	}

	public Item GetRandomItemWhichContains(string category, string val)
	{
		List<Item> found = new List<Item>();
		foreach (Item item in GetItems(category))
		{
			if (item.id.Contains(val))
				found.Add(item);
		}
		return found.Count > 0 ? found[Random.Range(0, found.Count)] : null;
	}
}

using UnityEngine;

/// <summary>
/// The garage's parts panel: the CarItemCommand buttons below this object, each made for one car
/// (its owner).
/// </summary>
public class GarageGui : MonoBehaviour
{
	/// <summary>
	/// Shows the buttons of the car selected in the "CarSelection" grid and hides the others; each
	/// shown button's label tells whether its parts are in use, owned, or what they cost together.
	/// </summary>
	public void UpdateItemsGui()
	{
		GameObject grid = GameObject.Find("CarSelection");
		GameObject car = grid ? grid.GetComponent<UIGridSelected>().Selected : null;
		CustomizeCar customizeCar = car ? car.GetComponentInChildren<CustomizeCar>() : null;
		foreach (CarItemCommand button in GetComponentsInChildren<CarItemCommand>(true))
		{
			bool shown = customizeCar != null && button.owner.ToLower() == customizeCar.owner.ToLower();
			button.gameObject.SetActiveRecursively(shown);
			UILabel label = button.GetComponentInChildren<UILabel>();
			if (!shown || label == null || button.items == null)
				continue;
			bool owned = true;
			bool inUse = true;
			int price = 0;
			foreach (Item item in button.items)
			{
				Item reference = customizeCar.Data.GetReferenceItem(item);
				owned = owned && reference != null && reference.IsPurchased();
				inUse = inUse && reference != null && customizeCar.Data.GetSelectedItem(item.category) == reference;
				price += item.price;
			}
			label.text = inUse ? "In use" : (owned ? "Owned" : price.ToString());
		}
	}

	/// <summary>
	/// A parts button pressed (a CarItemCommand forwards here): its parts may now be in use.
	/// </summary>
	void OnItemPressed()
	{
		UpdateItemsGui();
	}
}

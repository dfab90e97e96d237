/*
 * Purchase confirmation window for garage items or a car. Show totals the price and star cost of
 * the pending purchase, fills the labels and opens the window, or hides it when both totals are
 * zero or less. Buy compares those totals with the saved Money and Star values, then purchases and
 * selects everything pending and grants two achievements for certain item categories. It then
 * hides and refreshes the garage GUI, or shows a message instead when funds fall short. Hide
 * disables the child camera and clears the pending purchase.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyMessage : MonoBehaviour {
	
	public GameObject ownerObj;
	public List<Item> items;
	public CarData car;
	
	public UILabelDynamic moneyLabel;
	public UILabelDynamic xpLabel;
	public UILabelDynamic buyLabel;
	
	public GameObject window;
	public UILabelDynamic notEnoughMessage;
	private int totalPrice;
	private int totalXP;
	
	public void Show(string message) {
		totalPrice = getTotalPrice ();
		totalXP = getTotalXP();
		if(totalPrice <= 0 && totalXP <= 0)
		{
			Hide();
			return;	
		}
		
		moneyLabel.TextKey = totalPrice.ToString ();
		xpLabel.TextKey = totalXP.ToString ();
		
		buyLabel.TextKey = message;
		
		Camera cameraComponent = GetComponentInChildren<Camera> ();
		cameraComponent.enabled = true;
		
		if(!window.active)
		{
			window.SetActiveRecursively(true);	
		}
		notEnoughMessage.enabled = false;
	}
	
	public void Hide() {
		Camera cameraComponent = GetComponentInChildren<Camera> ();
		cameraComponent.enabled = false;
		car = null;
		items.Clear();
	}
	
	
	/// <summary>
	/// Buy uses the totals from the last Show call, so items and car must not change in between.
	/// </summary>
	public void Buy()
	{
		int curMoney = PlayerPrefsWrapper.GetInt("Money", 0);
		int curXP = PlayerPrefsWrapper.GetInt("Star", 0);
		if(curMoney >= totalPrice && curXP >= totalXP)
		{
			foreach(Item i in items)
			{
				i.DoPurchase();
				i.Select();
				if(i.category == "physics")
				{
					CustomizeCar customizeCar = ownerObj.GetComponent<CustomizeCar>();
					Item[] handlings = customizeCar.Data.GetItems("physics");
					// A14 is granted only when the bought physics item matches the third entry of
					// the car's physics items; its XP, if positive, is added to TotalXP.
					if(handlings[2] == customizeCar.Data.GetReferenceItem(i))
					{
						int achievementXP = AchievementsManager.Instance.AchievementCompleted("A14");
						if(achievementXP > 0)
						{
							int TotalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
							int awardXP = achievementXP + TotalXP;
							PlayerPrefsWrapper.SetInt("TotalXP", awardXP);
						}
						PlayerPrefsWrapper.Save();
						StatisticsManager.Instance.UpdateStatistic("S4", AchievementsManager.Instance.AchievementCompletedCount());
					}
				}
				else if(i.category == "tyreTexture")
				{
					int achievementXP = AchievementsManager.Instance.AchievementCompleted("A39");
					if(achievementXP > 0)
					{
						int TotalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
						int awardXP = achievementXP + TotalXP;
						PlayerPrefsWrapper.SetInt("TotalXP", awardXP);
					}
					PlayerPrefsWrapper.Save();
					StatisticsManager.Instance.UpdateStatistic("S4", AchievementsManager.Instance.AchievementCompletedCount());
				}
			}
			if(car != null)
			{
				car.DoPurchase();
				car.Select();
			}
			Hide ();
			UILabelDynamic.Refresh();
			GarageGui gui = FindObjectOfType(typeof(GarageGui)) as GarageGui;
			if(gui)
			{
				gui.UpdateItemsGui();
			}
		}
		else
		{
			window.SetActiveRecursively(false);
			notEnoughMessage.enabled = true;
			// Money is checked first, so when both are short only the money message appears.
			if(curMoney < totalPrice)
			{
				notEnoughMessage.TextKey = "Not enough money";
			}
			else if (curXP < totalXP)
			{
				notEnoughMessage.TextKey = "Not enough Stars";
			}
		}
	}
	
	void Awake()
	{
		Hide();
	}
	
	void Start () {
	}
	
	/// <summary>
	/// Items take precedence: with a non-empty list the car's price is not counted, so item prices
	/// of 100 and 250 give 350. With neither, -1 is returned, which makes Show hide the window.
	/// </summary>
	private int getTotalPrice()
	{
		if(items != null && items.Count > 0)
		{
			int totalPrice = 0;
			foreach(Item item in items)
			{
				totalPrice += item.price;
			}
			return totalPrice;
		}
		else if(car != null)
		{
			return car.price;	
		}
		else
		{
			Debug.LogError("no items");
			return -1;
		}
	}
	
	private int getTotalXP()
	{
		if(items != null && items.Count > 0)
		{
			int totalXP = 0;
			foreach(Item item in items)
			{
				totalXP += item.xp;
			}
			return totalXP;
		}
		else if(car != null)
		{
			return car.xp;	
		}
		else
		{
			Debug.LogError("no items");
			return -1;
		}
	}
}

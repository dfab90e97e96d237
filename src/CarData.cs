/// <summary>
/// A car of the garage (one entry of the carsList table): its model (the car prefab's name under
/// Resources), price in Money and the Stars it needs. A car is owned once bought ("&lt;model&gt;_purchased"
/// holds "true"); the free one always is.
/// </summary>
[System.Serializable]
public class CarData
{
	public string model = string.Empty;
	public int price;
	public int xp;

	public bool IsPurchased()
	{
		return (price <= 0 && xp <= 0) || PlayerPrefsWrapper.GetString(model + "_purchased") == "true";
	}

	/// <summary>
	/// Takes the price from Money and unlocks the car; the caller has checked Money and Stars.
	/// </summary>
	public void DoPurchase()
	{
		PlayerPrefsWrapper.SetInt("Money", PlayerPrefsWrapper.GetInt("Money", 0) - price);
		PlayerPrefsWrapper.SetString(model + "_purchased", "true");
	}

	/// <summary>
	/// Makes this the player's car: the key the race and path modes load the car from.
	/// </summary>
	public void Select()
	{
		PlayerPrefsWrapper.SetString("car_body_model", model);
	}
}

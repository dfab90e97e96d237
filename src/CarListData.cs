using UnityEngine;

/// <summary>
/// The cars of the game ("carsList" under Resources); the first is the fallback car.
/// </summary>
public class CarListData : ScriptableObject
{
	public CarData[] cars = new CarData[0];
}

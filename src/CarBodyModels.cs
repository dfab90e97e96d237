using UnityEngine;

/// <summary>
/// The main asset of the cars list bundle: the names of the car bundles.
/// </summary>
public class CarBodyModels : MonoBehaviour
{
	public string[] cars = new string[0];
}

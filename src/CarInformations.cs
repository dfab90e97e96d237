using UnityEngine;

/// <summary>
/// Put on a car of the garage's car grid: the car's entry of the car list.
/// </summary>
public class CarInformations : MonoBehaviour
{
	public CarData CarInfo;
}

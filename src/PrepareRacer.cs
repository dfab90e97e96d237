using UnityEngine;

/// <summary>
/// The driver model sitting in a car; vehicleType names the kind of vehicle he sits in.
/// </summary>
public class PrepareRacer : MonoBehaviour
{
	public string vehicleType = string.Empty;
}

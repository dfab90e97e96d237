using UnityEngine;

/// <summary>
/// Marks a car that steers around the others; the race only finds it and switches it on or off.
/// </summary>
public class CarsAvoid : MonoBehaviour
{
}

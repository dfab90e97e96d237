using UnityEngine;

/// <summary>
/// Marks a car that follows its nearest racing line; the race adds it to the player's car and switches it on or off.
/// </summary>
public class NearestRacingLineCalculation : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// Marks a car that blocks the player; the race only finds it and switches it on or off.
/// </summary>
public class BlockPlayer : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// Keeps a rival near the player: the rival is paced against the player's CheckPointChecker, by
/// speedUpFactor when behind and speedDownFactor when ahead. The race switches it on or off, and
/// takes it off the player's own car.
/// </summary>
public class KeepCarAroundMainPlayer : MonoBehaviour
{
	public CheckPointChecker playerCheckeer;
	public float speedUpFactor = 1f;
	public float speedDownFactor = 1f;
}

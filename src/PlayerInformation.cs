using UnityEngine;

/// <summary>
/// Who drives a car: the local player (set when the race spawns the player's car) or another driver.
/// </summary>
public class PlayerInformation : MonoBehaviour
{
	public enum PlayerType { OtherPlayerType, MainPlayerType }

	public PlayerType Type = PlayerType.OtherPlayerType;
}

using UnityEngine;

/// <summary>
/// Marks a car that is not respawned while it stands idle; the race adds it to the player's car and switches it on or off.
/// </summary>
public class PreventCarSpawnWhenIdle : MonoBehaviour
{
}

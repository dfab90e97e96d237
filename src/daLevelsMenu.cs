using UnityEngine;

/// <summary>
/// The drive academy's game menu, instantiated by levelDAManager while the game is paused; its
/// buttons call levelDAManager's static level commands.
/// </summary>
public class daLevelsMenu : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// Marks a car driven by a networked player; the race only finds it and switches it on or off.
/// </summary>
public class NetWorkPlayer : MonoBehaviour
{
}

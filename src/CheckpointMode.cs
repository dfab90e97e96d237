using UnityEngine;

/// <summary>
/// The checkpoint mode's settings: the seconds a car has to reach its first checkpoint.
/// </summary>
public class CheckpointMode : MonoBehaviour
{
	public float DefaultTime = 60f;
}

using UnityEngine;

/// <summary>
/// Marks a race car that carries the speedometer; the race only finds it and switches it on or off.
/// </summary>
public class AttachSpeedo : MonoBehaviour
{
}

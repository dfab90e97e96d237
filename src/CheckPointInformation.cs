/*
 * Holds a per-object time bonus, five by default, set in the Inspector.
 */
using UnityEngine;

public class CheckPointInformation : MonoBehaviour
{
    public float timeBonus = 5.0f;
}

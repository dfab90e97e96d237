// Stand-in for the vehicle kit's BrakeLight: the brake lights; nothing is drawn.
using UnityEngine;

public class BrakeLight : MonoBehaviour
{
}

// Stand-in for the vehicle kit's CarAntiRoll: the anti-roll bars; no physics.
using UnityEngine;

public class CarAntiRoll : MonoBehaviour
{
}

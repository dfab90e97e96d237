// Stand-in for the vehicle kit's CarVisuals: the car's visual effects (skid marks, smoke); nothing is drawn.
using UnityEngine;

public class CarVisuals : MonoBehaviour
{
}

// Stand-in for the vehicle kit's CarCameras: the car's camera switcher; no camera moves.
using UnityEngine;

public class CarCameras : MonoBehaviour
{
}

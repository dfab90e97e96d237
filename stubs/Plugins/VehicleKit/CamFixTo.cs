// Stand-in for the vehicle kit's CamFixTo: the camera fixed inside the car; the game only finds it and reads enabled.
using UnityEngine;

public class CamFixTo : MonoBehaviour
{
}

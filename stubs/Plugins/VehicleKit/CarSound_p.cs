// Stand-in for the vehicle kit's CarSound_p: the car's sound set used by the racing add-on; no sound.
using UnityEngine;

public class CarSound_p : MonoBehaviour
{
}

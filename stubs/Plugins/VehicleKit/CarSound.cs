// Stand-in for the vehicle kit's CarSound: holds the engine RPM the gauges read; no sound.
using UnityEngine;

public class CarSound : MonoBehaviour
{
	public float engineRPM;
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The speeding fines the car got in this race, each the speed it was caught at; the race counts
/// them at the finish.
/// </summary>
public class CarSpeedFines : MonoBehaviour
{
	public List<float> fines = new List<float>();
}

using UnityEngine;

/// <summary>
/// A checkpoint trigger of the track. trackPercentage is its place on the main racing line as a
/// share of the lap (0 to 1); the race orders checkpoints by name, so the first one is the start
/// line. A car driving through it is reported to the car's CheckPointChecker, which counts it only
/// in order. The player's next checkpoint is shown (Activate) and the others hidden (DeActivate).
/// </summary>
public class CheckPoint : CheckPointInformation
{
	public float trackPercentage;

	void OnTriggerEnter(Collider other)
	{
		// Colliders on the car's parts lead up to the object that carries the checker.
		Transform car = other.transform;
		while(car != null && car.GetComponent<CheckPointChecker>() == null)
		{
			car = car.parent;
		}
		if(car != null)
		{
			car.GetComponent<CheckPointChecker>().PassCheckPoint(this);
		}
	}

	public void Activate()
	{
		Show(true);
	}

	public void DeActivate()
	{
		Show(false);
	}

	void Show(bool visible)
	{
		foreach(Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = visible;
		}
	}
}

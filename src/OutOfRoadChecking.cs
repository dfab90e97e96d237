using UnityEngine;

/// <summary>
/// Whether the car is off the road. isOutOfRoad is the result of the ground check under the car;
/// each time the car leaves the road, OnCarOutTheRoad is sent to the objects in forwardOnOutTo
/// (the race counts it as an out-of-track fine).
/// </summary>
public class OutOfRoadChecking : MonoBehaviour
{
	public bool isOutOfRoad;
	public GameObject[] forwardOnOutTo = new GameObject[0];
	bool wasOut;

	void Update()
	{
		if(isOutOfRoad && !wasOut)
		{
			foreach(GameObject to in forwardOnOutTo)
			{
				if(to)
				{
					to.SendMessage("OnCarOutTheRoad", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		wasOut = isOutOfRoad;
	}
}

// Stand-in for the vehicle kit's CarControl: holds the inputs and tuning the game sets and reads; no driving physics.
using UnityEngine;

public class CarControl : MonoBehaviour
{
	[System.Serializable]
	public class WheelFriction
	{
		public float grip = 1f;
		public float gripRange = 1f;
	}

	public float steerInput;
	public float motorInput;
	public float brakeInput;
	public float handbrakeInput;
	public int gearInput = 1;
	public bool flagOut;

	public float motorPerformancePeak = 5800f;
	public WheelFriction ForwardWheelFriction = new WheelFriction();
	public WheelFriction SidewaysWheelFriction = new WheelFriction();
}

// Stand-in for the SmoothFollower helper script: a value that eases toward each new target over `smoothingTime` seconds.
using UnityEngine;

public class SmoothFollower
{
	readonly float smoothingTime;
	Vector3 value;
	bool started;

	public SmoothFollower(float smoothingTime)
	{
		this.smoothingTime = smoothingTime;
	}

	/// <summary>The first call jumps to the target; later calls move part of the way, in proportion to deltaTime.</summary>
	public Vector3 Update(Vector3 target, float deltaTime)
	{
		if (!started || smoothingTime <= 0f)
		{
			started = true;
			value = target;
			return value;
		}
		value = Vector3.Lerp(value, target, Mathf.Clamp01(deltaTime / smoothingTime));
		return value;
	}
}

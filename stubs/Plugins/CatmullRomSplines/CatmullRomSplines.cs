// Stand-in for the CatmullRomSplines helper script: a closed Catmull-Rom spline through the added points.
using System.Collections.Generic;
using UnityEngine;

public class CatmullRomSplines
{
	readonly List<Vector3> points = new List<Vector3>();

	public void AddPoint(Vector3 point)
	{
		points.Add(point);
	}

	/// <summary>
	/// t from 0 to 1 (clamped) runs once round the closed curve: it passes every point in order and comes back
	/// to the first at 1. With no point the result is zero.
	/// </summary>
	public void GetInterpolatedPoint(float t, out Vector3 result)
	{
		int n = points.Count;
		if (n == 0)
		{
			result = Vector3.zero;
			return;
		}
		float u = Mathf.Clamp01(t) * n;
		int i = Mathf.FloorToInt(u);
		float f = u - i;
		Vector3 p0 = points[(i - 1 + n) % n];
		Vector3 p1 = points[i % n];
		Vector3 p2 = points[(i + 1) % n];
		Vector3 p3 = points[(i + 2) % n];
		result = 0.5f * (2f * p1 + (p2 - p0) * f + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (f * f) + (3f * p1 - p0 - 3f * p2 + p3) * (f * f * f));
	}
}

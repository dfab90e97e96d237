// Stand-in for the racing-AI add-on's RacingLine: a closed line through its nodes (the children with a RacingLineNode), its length, and the share of the lap at any place.
using System.Collections.Generic;
using UnityEngine;

public class RacingLine : MonoBehaviour
{
	public List<RacingLineNode> nodes = new List<RacingLineNode>();
	public float trackLength;

	void Awake()
	{
		if (nodes.Count == 0)
			nodes.AddRange(GetComponentsInChildren<RacingLineNode>(true));
		trackLength = 0f;
		for (int i = 0; i < nodes.Count; i++)
			trackLength += Vector3.Distance(Point(i), Point(i + 1));
	}

	Vector3 Point(int i)
	{
		return nodes[i % nodes.Count].transform.position;
	}

	/// <summary>The distance along the line, from the first node to the point nearest to the position, as a share of its length (0 to 1).</summary>
	public float TrackPercentage(Vector3 position)
	{
		if (nodes.Count < 2 || trackLength <= 0f)
			return -1f;
		float best = float.PositiveInfinity, along = 0f, travelled = 0f;
		for (int i = 0; i < nodes.Count; i++)
		{
			Vector3 a = Point(i), b = Point(i + 1);
			float length = Vector3.Distance(a, b);
			float t = length > 0f ? Mathf.Clamp01(Vector3.Dot(position - a, b - a) / (length * length)) : 0f;
			float distance = (a + (b - a) * t - position).sqrMagnitude;
			if (distance < best)
			{
				best = distance;
				along = travelled + length * t;
			}
			travelled += length;
		}
		return along / trackLength % 1f;
	}
}

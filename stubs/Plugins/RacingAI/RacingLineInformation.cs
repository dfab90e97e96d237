// Stand-in for the racing-AI add-on's RacingLineInformation: a racing line's nodes, searchable for the one nearest to a place.
using UnityEngine;

public class RacingLineInformation
{
	public class NodeTree
	{
		readonly Vector3[] points;

		public NodeTree(Vector3[] points)
		{
			this.points = points;
		}

		/// <summary>The index of the node nearest to the position, with its squared distance; -1 and infinity for no nodes.</summary>
		public int FindNearest(Vector3 position, out float sqrMagnitude)
		{
			int nearest = -1;
			sqrMagnitude = float.PositiveInfinity;
			for (int i = 0; i < points.Length; i++)
			{
				float d = (points[i] - position).sqrMagnitude;
				if (d < sqrMagnitude)
				{
					sqrMagnitude = d;
					nearest = i;
				}
			}
			return nearest;
		}
	}

	public RacingLine line;
	public float weight;
	public NodeTree nodeTree;

	public RacingLineInformation(RacingLine line, float weight)
	{
		this.line = line;
		this.weight = weight;
		Vector3[] points = new Vector3[line == null ? 0 : line.nodes.Count];
		for (int i = 0; i < points.Length; i++)
			points[i] = line.nodes[i].transform.position;
		nodeTree = new NodeTree(points);
	}
}

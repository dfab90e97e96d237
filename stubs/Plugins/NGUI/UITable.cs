// Stand-in for NGUI's UITable: Reposition lays the active children out in rows, sorted by name, one cell each; nothing is measured or drawn.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	/// <summary>Cells in a row; 0 puts every child in one column.</summary>
	public int columns = 0;
	public Vector2 cellSize = new Vector2(200f, 100f);

	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf)
				children.Add(child);
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < children.Count; i++)
		{
			int column = columns > 0 ? i % columns : 0;
			int row = columns > 0 ? i / columns : i;
			children[i].localPosition = new Vector3(column * cellSize.x, -row * cellSize.y, 0f);
		}
	}
}

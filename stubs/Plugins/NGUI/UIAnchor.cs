// Stand-in for NGUI's UIAnchor: holds the screen side its children are pinned to; nothing is laid out.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, BottomRight }

	public Side side = Side.BottomLeft;
}

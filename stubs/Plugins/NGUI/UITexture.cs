// Stand-in for NGUI's UITexture: a widget that holds the material it would draw; nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
	public Material material;
}

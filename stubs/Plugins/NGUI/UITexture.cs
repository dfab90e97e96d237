// Stand-in for NGUI's UITexture: a widget holding the material it would draw.
using UnityEngine;

public class UITexture : UIWidget
{
	public Material material;
}

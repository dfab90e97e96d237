// Stand-in for Unity's LayerMask: the project's layers, with miniMap and Ground.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "miniMap" };

		public int value;

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(layers, layerName);
		}

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}
}

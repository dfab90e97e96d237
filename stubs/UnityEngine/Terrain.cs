// Stand-in for Unity's Terrain: holds its settings; nothing is drawn.
namespace UnityEngine
{
	public class Terrain : Behaviour
	{
		public float basemapDistance = 1000f;
		public float heightmapPixelError = 5f;
	}
}

// Stand-in for Unity's RenderSettings: the fog settings.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog;
		public static float fogDensity = 0.01f;
	}
}

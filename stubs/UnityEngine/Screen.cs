// Stand-in for Unity's Screen: a fixed size the host may change.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
	}
}

// Stand-in for Unity's Time: simulated, a fixed step per frame, timeScale honoured.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 0.02f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;

		internal static void Advance()
		{
			frameCount++;
			deltaTime = Step * timeScale;
			time += deltaTime;
			// Grows by Step whatever timeScale is; Unity's realtimeSinceStartup is real elapsed
			// time.
			realtimeSinceStartup += Step;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}

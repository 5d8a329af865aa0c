// Stand-in for the Unity engine's Time (UnityEngine): the frame loop's clock. Every frame lasts the same fixed step,
// so the times read by the game repeat exactly from run to run.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }

		static float s_LevelLoadTime;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			unscaledTime += step;
			realtimeSinceStartup += step;
		}

		internal static void LevelLoaded() { s_LevelLoadTime = time; }

		internal static void ResetTime()
		{
			deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = fixedTime = s_LevelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}

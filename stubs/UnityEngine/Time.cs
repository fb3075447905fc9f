// Stand-in for UnityEngine.Time: the clock that Engine.Frame advances by a fixed step.
namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1;
		/// <summary>
		/// Every frame lasts exactly Engine.step here, and realtimeSinceStartup follows this
		/// simulated clock, whereas Unity measures real elapsed time for both.
		/// </summary>
		public static float deltaTime => Engine.step * timeScale;
		public static float unscaledDeltaTime => Engine.step;
		public static float time => (float)s_time;
		public static float unscaledTime => (float)s_unscaled;
		public static float realtimeSinceStartup => unscaledTime;
		public static float timeSinceLevelLoad => time - s_levelStart;
		public static int frameCount { get; private set; }
		static double s_time, s_unscaled;
		static float s_levelStart;

		internal static void Advance() { frameCount++; s_time += (double)Engine.step * timeScale; s_unscaled += Engine.step; }
		internal static void LevelLoaded() { s_levelStart = time; }
		internal static void Reset() { s_time = s_unscaled = s_levelStart = 0; frameCount = 0; timeScale = 1; }
	}
}

// Stand-in for UnityEngine.Time: the host's frame clock.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time, s_Unscaled, s_Delta, s_UnscaledDelta, s_Realtime;
		internal static int s_Frame;
		public static float time => s_Time;
		public static double timeAsDouble => s_Time;
		public static float unscaledTime => s_Unscaled;
		public static double unscaledTimeAsDouble => s_Unscaled;
		public static float deltaTime => s_Delta;
		public static float unscaledDeltaTime => s_UnscaledDelta;
		/// <summary>
		/// The raw scaled delta here, unlike Unity, which smooths it over frames.
		/// </summary>
		public static float smoothDeltaTime => s_Delta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedUnscaledDeltaTime => fixedDeltaTime;
		public static float fixedTime => s_Time;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount => s_Frame;
		public static float realtimeSinceStartup => s_Realtime;
		public static double realtimeSinceStartupAsDouble => s_Realtime;
		public static float timeSinceLevelLoad => s_Time - s_LevelLoad;
		internal static float s_LevelLoad;
		public static int captureFramerate { get; set; }

		internal static void Advance(float dt)
		{
			// Unlike Unity, dt is not capped by maximumDeltaTime.
			s_Frame++;
			s_UnscaledDelta = dt;
			s_Delta = dt * timeScale;
			s_Time += s_Delta;
			s_Unscaled += dt;
			s_Realtime += dt;
		}
	}
}

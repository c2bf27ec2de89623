// Stand-in for the Unity engine: Time (advanced by PlayerLoop.Tick)
using System.Diagnostics;

namespace UnityEngine {
	public static class Time {
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

		internal static void Advance(float dt) {
			if (dt < 0f) dt = 0f;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// deltaTime is not capped here, unlike Unity, which limits it to
			// Time.maximumDeltaTime.
			deltaTime = dt * timeScale;
			time += deltaTime;
			frameCount++;
		}
		internal static void Reset() {
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}

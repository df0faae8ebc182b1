// Stand-in for the engine's Time: simulated, not the wall clock, so runs repeat. The host's frames advance it by
// 1/60 s of unscaled time; scaled time follows Time.timeScale (0 stops it and FixedUpdate).
using System;

namespace UnityEngine
{
	public static class Time
	{
		const float DefaultFixedDeltaTime = 0.02f;
		const float DefaultMaximumDeltaTime = 1f / 3f;

		internal static double timeD;       // scaled time
		internal static double fixedTimeD;  // scaled time of the last fixed step
		internal static double realTimeD;   // unscaled time
		internal static bool inFixed;       // within FixedUpdate and the physics step
		static float frameDeltaTime, frameUnscaledDeltaTime;
		static float fixedStep = DefaultFixedDeltaTime;
		static float scale = 1f;
		static float maximumDelta = DefaultMaximumDeltaTime;

		// Inside FixedUpdate (and physics) this is fixedDeltaTime.
		public static float deltaTime { get { return inFixed ? fixedStep : frameDeltaTime; } }
		public static float unscaledDeltaTime { get { return frameUnscaledDeltaTime; } }
		public static float fixedDeltaTime { get { return fixedStep; } }
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
		public static float maximumDeltaTime { get { return maximumDelta; } }
		public static float realtimeSinceStartup { get { return (float)realTimeD; } }
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float unscaled)
		{
			frameCount++;
			frameUnscaledDeltaTime = unscaled;
			realTimeD += unscaled;
			frameDeltaTime = Math.Min(unscaled, maximumDelta) * scale;
			timeD += frameDeltaTime;
		}

		internal static bool FixedStepDue() { return fixedTimeD + fixedStep <= timeD + 1e-9; }

		internal static void EndFixedStep() { fixedTimeD += fixedStep; }

		internal static void Reset()
		{
			timeD = fixedTimeD = realTimeD = 0;
			frameCount = 0;
			inFixed = false;
			frameDeltaTime = frameUnscaledDeltaTime = 0f;
			fixedStep = DefaultFixedDeltaTime;
			scale = 1f;
			maximumDelta = DefaultMaximumDeltaTime;
		}
	}
}

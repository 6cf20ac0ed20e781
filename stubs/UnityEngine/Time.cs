// Stand-in for the Unity engine: Time. The host gives each frame's length (Host.Step); deltaTime is
// that length times timeScale, realtimeSinceStartup and unscaledDeltaTime are not scaled.
namespace UnityEngine
{
	public static class Time
	{
		static float frameDeltaTime;
		static float levelLoadTime;
		internal static bool inFixedStep;

		public static float time { get; private set; }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			frameDeltaTime = 0f;
			levelLoadTime = 0f;
			inFixedStep = false;
			time = 0f;
			unscaledDeltaTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
		}

		internal static void BeginFrame(float hostDeltaTime)
		{
			frameCount++;
			unscaledDeltaTime = hostDeltaTime;
			realtimeSinceStartup += hostDeltaTime;
			frameDeltaTime = hostDeltaTime * timeScale;
			time += frameDeltaTime;
		}

		/// A scene loaded on its own (LoadSceneMode.Single, or the first scene) restarts timeSinceLevelLoad.
		internal static void LevelLoaded() { levelLoadTime = time; }
	}
}

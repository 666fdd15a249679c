// Stand-in for Unity (UnityEngine): Time, advanced by the frame loop (Host) with a fixed step.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Frame = 1f / 60f;
		static float scale = 1f;
		public static float time { get; internal set; }
		internal static float unscaledTime;
		public static float realtimeSinceStartup => unscaledTime;
		public static float deltaTime => Frame * scale;
		public static float unscaledDeltaTime => Frame;
		public static float fixedDeltaTime { get; set; } = Frame;
		public static int frameCount { get; internal set; }
		public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }
	}
}

// Stand-in for Unity (UnityEngine): Application (paths from UNITY_DATA_DIR, platform, logging hooks, OpenURL, Quit).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		// The tests' hook: they subscribe to read what the game logs.
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string m, string trace, LogType t) { logMessageReceived?.Invoke(m, trace, t); }

		static string Root => Environment.GetEnvironmentVariable("UNITY_DATA_DIR") is string d && d.Length > 0 ? d : Path.Combine(Path.GetTempPath(), "unity-data");
		static string Dir(string sub) { var p = Path.Combine(Root, sub); Directory.CreateDirectory(p); return p; }
		public static string persistentDataPath => Dir("persistent");
		public static string dataPath => Dir("data");
		public static string streamingAssetsPath => Dir("streaming");

		/// <summary>
		/// Always Android here; Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Only logs; Unity opens the URL.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); Host.Quit(); }
	}
}

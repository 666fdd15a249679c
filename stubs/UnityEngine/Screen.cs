// Stand-in for Unity (UnityEngine): Screen (a fixed portrait phone screen) and SystemInfo.
using System;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		public static int width { get; private set; } = 750;
		public static int height { get; private set; } = 1334;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
		public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate) { SetResolution(w, h, fullscreen); }
	}

	public static class SystemInfo
	{
		static string id;
		/// <summary>
		/// New on each run here; Unity's value stays fixed for the device.
		/// </summary>
		public static string deviceUniqueIdentifier => id ?? (id = Guid.NewGuid().ToString("N"));
		public static string operatingSystem => "Android OS 7.0 / API-24";
		public static int systemMemorySize => 4096;
	}
}

// Stand-in for the Unity engine's device classes (UnityEngine): SystemInfo, Screen, Handheld, QualitySettings and
// ScreenCapture for a headless player with a 1920x1080 screen and fixed device values, so runs repeat on any machine.
// The device id is stable per data folder (derived from Application.persistentDataPath); nothing vibrates, plays a
// movie or captures the screen.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (SHA1 sha = SHA1.Create())
					return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Application.persistentDataPath))).Replace("-", "").ToLowerInvariant();
			}
		}

		public static string deviceName { get { return "Headless"; } }
		public static string deviceModel { get { return "PC"; } }
		public static int systemMemorySize { get { return 4096; } }
		public static bool SupportsTextureFormat(TextureFormat format) { return true; }
	}

	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
		public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
	}

	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

	public static class Handheld
	{
		public static void Vibrate() { }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return false; }
	}

	public static class QualitySettings
	{
		static int s_Level = 3;

		public static float shadowDistance { get; set; } = 150f;
		public static int masterTextureLimit { get; set; }
		public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
		public static float shadowNearPlaneOffset { get; set; } = 3f;
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; } = 1;
		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index; }
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename) { }
	}
}

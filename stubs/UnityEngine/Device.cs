// Stands in for Unity's device settings: Screen (720x1280 portrait), SystemInfo, ScreenOrientation, SleepTimeout, RuntimePlatform.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum ScreenOrientation { Portrait = 1 }

	public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 720;
		public static int height { get; private set; } = 1280;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; }

		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static class SystemInfo
	{
		// Stable for this machine: the hex SHA-1 of its name.
		public static string deviceUniqueIdentifier
		{
			get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
		}
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}
}

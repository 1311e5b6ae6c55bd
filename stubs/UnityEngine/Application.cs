// Stands in for UnityEngine.Application's device part: the platform, the data folder and OpenURL.
using System;
using System.IO;

namespace UnityEngine
{
	public static partial class Application
	{
		static string dataPath;

		// Never a mobile platform.
		public static RuntimePlatform platform
		{
			get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer; }
		}

		// The folder in setting PANDA_DATA, else "panda" under the temp folder; tests may set it.
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null) dataPath = Environment.GetEnvironmentVariable("PANDA_DATA") ?? Path.Combine(Path.GetTempPath(), "panda");
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; }
		}

		// There is no browser: the URL is printed.
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}
}

// Stand-in for the game engine's services (UnityEngine): the log, the clocks, the application
// and the device's description.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;

		/// <summary>Game time in seconds: frame lengths scaled by timeScale.</summary>
		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }

		/// <summary>Unscaled seconds of all frames since the start.</summary>
		public static float realtimeSinceStartup { get; internal set; }

		public static int frameCount { get; internal set; }
	}

	public static class Application
	{
		public static string persistentDataPath { get; internal set; }

		public static RuntimePlatform platform
		{
			get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
		}

		public static void OpenURL(string url)
		{
			// Only logs the URL, unlike Unity, which opens it in the system's browser.
			Debug.Log("OpenURL: " + url);
		}
	}

	public enum RuntimePlatform
	{
		OSXPlayer,
		WindowsPlayer,
		LinuxPlayer
	}

	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}

	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return Environment.OSVersion.Platform + " " + (Environment.Is64BitOperatingSystem ? "x64" : "x86"); }
		}

		public static string operatingSystem
		{
			get { return Environment.OSVersion.VersionString; }
		}

		public static DeviceType deviceType
		{
			// Always Desktop in this stub, whereas Unity reports the kind of device the game runs
			// on.
			get { return DeviceType.Desktop; }
		}

		/// <summary>Stable for this machine and user.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}
}

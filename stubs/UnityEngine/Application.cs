// Stand-in for the engine's input, application and device services: Input (fed by the host), KeyCode, Application
// (persistentDataPath set by the host, Quit sets Host.quit, OpenURL printed), SystemInfo, QualitySettings,
// Handheld.Vibrate (printed) and Debug (Log to standard output, LogError to standard error).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Space = 32
	}

	// Buttons and keys as the host sets them; a button's down and up are true for the one frame after the change.
	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> down = new HashSet<string>();
		static readonly HashSet<string> up = new HashSet<string>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return up.Contains(buttonName); }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }

		internal static void SetButton(string name, bool isHeld)
		{
			if (isHeld && held.Add(name)) down.Add(name);
			else if (!isHeld && held.Remove(name)) up.Add(name);
		}

		internal static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld) keys.Add(key);
			else keys.Remove(key);
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
		}

		internal static void Reset()
		{
			held.Clear();
			down.Clear();
			up.Clear();
			keys.Clear();
		}
	}

	public static class Application
	{
		static string dataPath = DefaultDataPath();

		static string DefaultDataPath()
		{
			string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			if (string.IsNullOrEmpty(home)) home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			if (string.IsNullOrEmpty(home)) home = Path.GetTempPath();
			return Path.Combine(home, "endless-jumper");
		}

		// The host may set it; the folder is made when it is asked for.
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static void Quit() { Host.quit = true; }

		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class SystemInfo
	{
		static string id;

		// Stable on one machine for one user.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					id = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return id;
			}
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class Handheld
	{
		public static void Vibrate() { Console.WriteLine("Vibrate"); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}
}

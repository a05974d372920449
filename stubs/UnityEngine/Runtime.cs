// Stand-in for the Unity engine's runtime services (UnityEngine): Time, Input set by the host, Screen,
// Application (LoadLevel through the host's scene loader), Debug, PlayerPrefs kept in a file, RenderSettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only these three key codes exist in this stub, while Unity's KeyCode has a member for every
	/// key and button.
	/// </summary>
	public static class Time
	{
		/// <summary>A fixed step, the same in FixedUpdate and Update.</summary>
		public static float deltaTime { get { return Engine.DeltaTime; } }
		public static float fixedDeltaTime { get { return Engine.DeltaTime; } }
		public static float time { get { return Engine.frameCount * Engine.DeltaTime; } }
		public static int frameCount { get { return Engine.frameCount; } }
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	/// <summary>The host sets a key or mouse button for the next frame; it is cleared after that frame.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<int> buttonsDown = new HashSet<int>();
		static readonly HashSet<int> buttonsUp = new HashSet<int>();

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }

		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		public static void SetMouseButton(int button, bool down) { (down ? buttonsDown : buttonsUp).Add(button); }

		internal static void Clear()
		{
			keysDown.Clear();
			buttonsDown.Clear();
			buttonsUp.Clear();
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are plain fields set to 360 by 640 here, whereas Unity's Screen.width
		/// and Screen.height are read-only and report the actual display or window.
		/// </summary>
		public static int width = 360;
		public static int height = 640;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class Application
	{
		public static string persistentDataPath = ".";
		public static bool isEditor { get { return false; } }
		public static int loadedLevel { get { return 0; } }
		public static readonly List<string> openedURLs = new List<string>();

		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		public static void Quit() { Engine.quitRequested = true; }

		/// <summary>
		/// The URL is only recorded and printed in this stub, whereas Unity hands it to the system
		/// so a browser or other app opens it.
		/// </summary>
		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Console.WriteLine("[open " + url + "]");
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Log and LogWarning drop their message in this stub, whereas Unity writes both to the
		/// console and player log.
		/// </summary>
		public static void Log(object message) { }
		public static void LogWarning(object message) { }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void LogException(Exception exception) { Engine.LogException(exception); }
	}

	/// <summary>Kept in a file under persistentDataPath, so a save survives a restart of the program.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return values;
			}
		}

		internal static void Unload() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return int.TryParse(GetString(key, null), out int v) ? v : defaultValue; }
		/// <summary>
		/// Every set or delete writes the file at once here, whereas Unity writes PlayerPrefs to
		/// disk only on PlayerPrefs.Save or when the application quits.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
	}

	public static class RenderSettings
	{
		public static Color ambientSkyColor = Color.gray;
		public static Material skybox = new Material();
	}
}

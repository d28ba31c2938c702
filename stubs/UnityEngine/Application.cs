// Stand-in for the Unity engine: Application (paths from settings), Debug (to the console), PlayerPrefs (kept in a
// file under Application.persistentDataPath), SystemInfo, Screen and Input (state only: no screen, no touches).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace UnityEngine {
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }
	public enum DeviceType { Desktop = 3 }

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		// Each path comes from an environment variable, else a folder under the system temp directory.
		static string Dir(string variable, string folder) {
			var path = Environment.GetEnvironmentVariable(variable);
			if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "UnityPlayer", folder);
			Directory.CreateDirectory(path);
			return path.Replace('\\', '/').TrimEnd('/');
		}
		public static string persistentDataPath { get { return Dir("UNITY_PERSISTENT_DATA_PATH", "persistent"); } }
		public static string temporaryCachePath { get { return Dir("UNITY_TEMPORARY_CACHE_PATH", "cache"); } }
		public static string streamingAssetsPath { get { return Dir("UNITY_STREAMING_ASSETS_PATH", "streamingassets"); } }

		public static RuntimePlatform platform {
			get {
				return RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
					: RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability {
			get {
				// Reads the state from the setting UNITY_INTERNET_REACHABILITY and gives
				// ReachableViaLocalAreaNetwork when the setting is missing or does not parse;
				// Unity asks the device's network instead.
				return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_INTERNET_REACHABILITY"), out NetworkReachability r)
					? r : NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		// No browser here: the address goes to the log.
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Player.Quit(); }
	}

	public static class Debug {
		static void Write(LogType type, object message, string trace) {
			string text = message?.ToString() ?? "Null";
			// Every entry goes to standard output, with plain Log entries written without a type
			// prefix; Unity writes to its player log.
			Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.RaiseLog(text, trace ?? "", type);
		}
		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception) {
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}
	}

	// Values live in memory, loaded from the file on first use; every change is written back to the file.
	public static class PlayerPrefs {
		static Dictionary<string, object> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values {
			get {
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath)) {
						var p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
						values[key] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
					}
				return values;
			}
		}
		internal static void Unload() { values = null; }
		public static void Save() {
			var sb = new StringBuilder();
			foreach (var kv in Values) {
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
				sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}
		/// <summary>
		/// Each Set call writes the whole file at once, which Unity does only on Save or when the
		/// application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
	}

	public static class SystemInfo {
		public static string deviceModel { get { return RuntimeInformation.OSDescription; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceName { get { return Environment.MachineName; } }
		// A stable id for this machine and user (Unity gives a hardware id).
		public static string deviceUniqueIdentifier {
			get {
				using (var sha = System.Security.Cryptography.SHA1.Create())
					return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)).Select(b => b.ToString("x2")));
			}
		}
	}

	public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4 }

	public static class Screen {
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		/// <summary>
		/// The new size shows in width and height at once; Unity applies a resolution change at the
		/// end of the current frame.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { Escape = 27, F8 = 289 }
	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	// No keyboard or touch screen: nothing is ever pressed or touched.
	public static class Input {
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool GetKeyDown(KeyCode key) { return false; }
		internal static void Reset() { multiTouchEnabled = true; }
	}
}

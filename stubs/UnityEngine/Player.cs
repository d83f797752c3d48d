// Stand-in for the Unity engine: Time, Input, Application, Screen, SystemInfo, Debug and PlayerPrefs, fed by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeScale = 1;
		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
		}
		internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = 0; timeScale = 1; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319, Home = 278 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>The pointer and keys, set by the host's typed commands (pointer in screen pixels).</summary>
	public static class Input
	{
		static bool down, wasDown, pendingDown, pendingUp;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), pendingKeys = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Touch is never reported: touchSupported is fixed false and touchCount fixed 0, whereas
		/// Unity reports the device's touches.
		/// </summary>
		public static bool touchSupported { get { return false; } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int i) { throw new ArgumentOutOfRangeException("i"); }
		/// <summary>
		/// Only button 0 is tracked and any other button gives false, unlike Unity, which also
		/// reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int b) { return b == 0 && down; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && !down && wasDown; }
		public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }

		public static void Press(float x, float y) { mousePosition = new Vector3(x, y, 0); pendingDown = true; }
		public static void Move(float x, float y) { mousePosition = new Vector3(x, y, 0); }
		public static void Release() { pendingUp = true; }
		public static void Key(KeyCode k) { pendingKeys.Add(k); }
		internal static void BeginFrame()
		{
			if (pendingDown) { down = true; pendingDown = false; }
			else if (pendingUp) { down = false; pendingUp = false; }
			keysDown.Clear();
			keysDown.UnionWith(pendingKeys);
			pendingKeys.Clear();
		}
		internal static void EndFrame() { wasDown = down; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>Set by the host: LinuxPlayer (the pc path) or Android (the device path). Never WindowsEditor.</summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string loadedLevelName { get; internal set; }
		/// <summary>The game's Assets folder (Resources and StreamingAssets under it); set by the host.</summary>
		public static string dataPath = "Assets";
		/// <summary>
		/// Resolved against the process's current folder, unlike Unity, which gives a
		/// per-application user data folder.
		/// </summary>
		public static string persistentDataPath { get { return Path.GetFullPath("persistent"); } }
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version = "1.0";
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		/// <summary>
		/// Only logs and sets Engine.QuitRequested; unlike a Unity player, nothing shuts down in
		/// this call.
		/// </summary>
		public static void Quit() { Debug.Log("[device] quit"); Engine.QuitRequested = true; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values the host may set, unlike Unity, where they follow the real display.
		/// </summary>
		public static int width = 640, height = 960;
		public static int sleepTimeout;
	}
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class SystemInfo
	{
		static string id;
		/// <summary>Stable per machine (from its machine id).</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id == null)
				{
					string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
					id = BitConverter.ToString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(seed))).Replace("-", "").ToLower();
				}
				return id;
			}
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>Where log lines go; the host prints them.</summary>
		public static Action<LogType, string> sink = (t, s) => System.Console.WriteLine(s);
		public static void Log(object message) { sink(LogType.Log, message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// A null message becomes an empty line here, unlike Log above and Unity, which print
		/// "Null".
		/// </summary>
		public static void LogWarning(object message) { sink(LogType.Warning, "" + message); }
		public static void LogError(object message) { sink(LogType.Error, "" + message); }
		public static void LogException(Exception e) { sink(LogType.Exception, e.ToString()); }
	}

	/// <summary>Kept in a file under the data folder.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> data;
		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Data
		{
			get
			{
				if (data == null)
				{
					data = new Dictionary<string, string>();
					if (System.IO.File.Exists(File))
						foreach (string line in System.IO.File.ReadAllLines(File))
						{
							int i = line.IndexOf('\t');
							if (i > 0) data[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
						}
				}
				return data;
			}
		}
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string def) { string v; return Data.TryGetValue(key, out v) ? v : def; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int def) { int v; return int.TryParse(GetString(key, null), out v) ? v : def; }
		/// <summary>
		/// Each SetString rewrites the whole file at once, unlike Unity, which writes to disk on
		/// Save or at quit.
		/// </summary>
		public static void SetString(string key, string value) { Data[key] = value; Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(File));
			System.IO.File.WriteAllLines(File, Data.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
		}
		/// <summary>Forgets the cached values (the data folder changed).</summary>
		public static void Reload() { data = null; }
	}
}

// Stand-in for Unity's engine (UnityEngine): Application, Time, Screen, SystemInfo, Input, PlayerPrefs,
// Resources, Debug and render settings, fed by the host. Unity itself is not on these machines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android = 11 }
	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static string loadedLevelName { get { return Engine.SceneName(Engine.loadedLevel); } }
		public static int levelCount { get { return Engine.SceneCount; } }
		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static void Quit() { Engine.quit = true; Debug.Log("Application.Quit"); }
		/// <summary>
		/// Only logs the address; unlike Unity, nothing is opened.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "PC";
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get { return Engine.frameCount; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		internal static float levelLoaded;
		public static float timeSinceLevelLoad { get { return time - levelLoaded; } }
		internal static void Advance(float dt)
		{
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 960;
		public static int height { get; private set; } = 640;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		/// <summary>
		/// Takes effect at once, where Unity switches resolution only after the current frame has
		/// finished.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// The context object is dropped and only the message is printed.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static void Register(string path, Object asset) { assets[path] = asset; if (asset.name == "") asset.name = Path.GetFileName(path); }
		public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) ? o : null; }
		public static Object Load(string path, Type type) { Object o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Every name gives a new shader, where Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static void WarmupAllShaders() { }
	}

	// Kept in a plain file (key, type, value a line), written on every change, so progress lasts between runs.
	public static class PlayerPrefs
	{
		public static string path = "playerprefs.txt";
		static Dictionary<string, string[]> prefs;
		static string loadedFrom;

		static Dictionary<string, string[]> Prefs
		{
			get
			{
				if (prefs != null && loadedFrom == path) return prefs;
				prefs = new Dictionary<string, string[]>();
				loadedFrom = path;
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						string[] parts = line.Split('\t');
						if (parts.Length == 3) prefs[Unescape(parts[0])] = new string[] { parts[1], Unescape(parts[2]) };
					}
				return prefs;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }
		static void Set(string key, string type, string value) { Prefs[key] = new string[] { type, value }; Save(); }
		static string Get(string key, string type) { string[] v; return Prefs.TryGetValue(key, out v) && v[0] == type ? v[1] : null; }

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string[]> p in Prefs) lines.Add(Escape(p.Key) + "\t" + p.Value[0] + "\t" + Escape(p.Value[1]));
			File.WriteAllLines(path, lines);
		}
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, "float"); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Set(key, "string", value); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
	}

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			this.fingerId = fingerId; this.position = position; this.deltaPosition = deltaPosition; this.phase = phase;
		}
		public int fingerId { get; private set; }
		public Vector2 position { get; private set; }
		public Vector2 deltaPosition { get; private set; }
		public TouchPhase phase { get; private set; }
		// Real time since the last frame's report of this finger.
		public float deltaTime { get { return Engine.FrameTime; } }
	}

	public static class Input
	{
		internal class State
		{
			public Vector3 mouse;
			public bool mouseHeld;
			public HashSet<KeyCode> keys = new HashSet<KeyCode>();
			public Touch[] touches = new Touch[0];
			public State Copy() { return new State { mouse = mouse, mouseHeld = mouseHeld, keys = new HashSet<KeyCode>(keys), touches = touches }; }
		}
		internal static State next = new State(), now = new State(), last = new State();
		static bool reset;
		internal static Vector3 mouseDownAt;

		internal static void NewFrame()
		{
			last = now;
			now = next.Copy();
			next.touches = Array.ConvertAll(Array.FindAll(next.touches, t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled),
				t => new Touch(t.fingerId, t.position, Vector2.zero, TouchPhase.Stationary));
			reset = false;
			if (now.mouseHeld && !last.mouseHeld) mouseDownAt = now.mouse;
		}

		public static Vector3 mousePosition { get { return now.mouse; } }
		/// <summary>
		/// Only button 0 is ever reported; any other button reads as not held, unlike Unity.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && now.mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && !reset && now.mouseHeld && !last.mouseHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !reset && !now.mouseHeld && last.mouseHeld; }
		public static bool GetKey(KeyCode key) { return now.keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return !reset && now.keys.Contains(key) && !last.keys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !reset && !now.keys.Contains(key) && last.keys.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyByName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyByName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyByName(name)); }
		public static float GetAxis(string axis)
		{
			if (axis == "Mouse X") return (now.mouse.x - last.mouse.x) * 0.1f;
			if (axis == "Mouse Y") return (now.mouse.y - last.mouse.y) * 0.1f;
			// Any other axis name, such as Horizontal or Vertical, gives 0 here, where Unity reads
			// configured axes from their keys and throws for a name that is not set up.
			return 0;
		}
		public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
		/// <summary>
		/// Only suppresses the Down and Up answers until the next NewFrame; GetKey, GetMouseButton
		/// and the mouse axes still report input, whereas Unity resets all of them for a frame.
		/// </summary>
		public static void ResetInputAxes() { reset = true; }
		public static Touch[] touches { get { return (Touch[])now.touches.Clone(); } }
		public static int touchCount { get { return now.touches.Length; } }
		public static Touch GetTouch(int index) { return now.touches[index]; }

		// Unity's key names: "a", "space", "return", "joystick button 0", "left shift"...
		public static KeyCode KeyByName(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			if (n.StartsWith("joystick button ")) return (KeyCode)((int)KeyCode.JoystickButton0 + int.Parse(n.Substring(16)));
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return (KeyCode)((int)KeyCode.Alpha0 + (n[0] - '0'));
			string[] words = n.Split(' ');
			for (int i = 0; i < words.Length; i++) if (words[i].Length > 0) words[i] = char.ToUpperInvariant(words[i][0]) + words[i].Substring(1);
			string joined = string.Join("", words);
			if (joined == "Enter") joined = "Return";
			if (joined.EndsWith("Arrow") == false && (joined == "Up" || joined == "Down" || joined == "Left" || joined == "Right")) joined += "Arrow";
			KeyCode k;
			// An unknown name gives KeyCode.None here rather than Unity's ArgumentException.
			return Enum.TryParse(joined, true, out k) ? k : KeyCode.None;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift = 304, Menu = 319,
		Mouse0 = 323, JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5
	}
}

using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: does the Unity player's part for the game's scripts. Sets the device up from the command
/// line, registers the build's scene list, loads scene 0 and then steps frames of 1/30 s while it feeds
/// the input commands read from standard input, one a line (see README.md).
/// </summary>
public static class Program
{
	private const string usage = "usage: Example [--platform desktop|android|iphone] [--device MODEL] [--slide open|closed] [--screen WIDTHxHEIGHT] [--prefs FILE] [--scene INDEX]";
	private const int dragFrames = 10;
	private static bool touchScreen;

	public static int Main(string[] args)
	{
		string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".robofonics", "playerprefs.txt");
		int width = 960, height = 640, scene = 0;
		for (int i = 0; i < args.Length; i += 2)
		{
			string value = i + 1 < args.Length ? args[i + 1] : null;
			if (value == null) { Console.Error.WriteLine(usage); return 2; }
			switch (args[i])
			{
			case "--platform":
				Application.platform = value == "android" ? RuntimePlatform.Android : value == "iphone" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.WindowsPlayer;
				touchScreen = Application.platform != RuntimePlatform.WindowsPlayer;
				break;
			case "--device": SystemInfo.deviceModel = value; break;
			case "--slide":
				// Android tells the keypad slide out by navigationHidden: 1 out (NAVIGATIONHIDDEN_NO), 2 in.
				new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity")
					.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getConfiguration")
					.Set<int>("navigationHidden", value == "open" ? 1 : 2);
				break;
			case "--screen":
				string[] size = value.Split('x');
				width = int.Parse(size[0], CultureInfo.InvariantCulture);
				height = int.Parse(size[1], CultureInfo.InvariantCulture);
				break;
			case "--prefs": prefs = value; break;
			case "--scene": scene = int.Parse(value, CultureInfo.InvariantCulture); break;
			default: Console.Error.WriteLine(usage); return 2;
			}
		}
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(prefs)));
		PlayerPrefs.path = prefs;
		Screen.SetResolution(width, height, true);

		MenuScenes.RegisterResources();
		Prefabs.RegisterAll();
		MenuScenes.RegisterScenes();
		// On Android every run begins at the title's licence question until it is accepted there.
		if (scene == 0 || TitleScreen.EulaPending())
		{
			Application.LoadLevel(0);
		}
		else
		{
			// Another scene starts through the loading screen, the way the game loads its scenes.
			LoadingScreen.nextScreen = scene;
			Application.LoadLevel("LoadingScreen");
		}
		// The scene loads at the end of the first frame and draws on the second.
		Wait(2);

		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Substring(words[0].Length).Trim();
			switch (words[0])
			{
			case "wait":
			case "sec":
				float amount;
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out amount)) Console.WriteLine("? " + line);
				else Wait((int)Math.Round(words[0] == "sec" ? amount * 30 : amount));
				break;
			case "click": Drag(Find(rest, true), null); break;
			case "tap": Drag(Find(rest, false), null); break;
			case "drag":
				Vector2? from = words.Length == 3 ? Find(words[1], false) : null;
				Vector2? to = words.Length == 3 ? Find(words[2], false) : null;
				if (from != null && to != null) Drag(from, to);
				else if (words.Length != 3) Console.WriteLine("? " + line);
				break;
			case "key": Key(rest); break;
			case "hold":
			case "release": Hold(rest, words[0] == "hold"); break;
			case "print": Print(); break;
			case "look": Look(rest); break;
			case "quit": return 0;
			default: Console.WriteLine("? " + line); break;
			}
		}
		return 0;
	}

	private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

	/// <summary>
	/// One frame. On a phone the game times its frames with the TimePlugin's real clock, so the frames
	/// are paced at 1/30 s of real time there.
	/// </summary>
	private static void Step()
	{
		if (touchScreen)
		{
			int ahead = (int)(Engine.frameCount * Engine.FrameTime * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0) System.Threading.Thread.Sleep(ahead);
		}
		Engine.Step();
		if (Engine.quit) Environment.Exit(0);
	}

	private static void Wait(int frames)
	{
		for (int i = 0; i < frames; i++) Step();
	}

	private static void Key(string name)
	{
		KeyCode key;
		if (!Enum.TryParse(name, true, out key)) { Console.WriteLine("? no key " + name); return; }
		Engine.SetKey(key, true);
		Step();
		Engine.SetKey(key, false);
		Step();
	}

	/// <summary>Presses a key and keeps it held (hold), or lets it go (release); either takes a frame.</summary>
	private static void Hold(string name, bool held)
	{
		KeyCode key;
		if (!Enum.TryParse(name, true, out key)) { Console.WriteLine("? no key " + name); return; }
		Engine.SetKey(key, held);
		Step();
	}

	/// <summary>
	/// Presses at <paramref name="from"/> and releases there (a click or tap), or moves over some frames to
	/// <paramref name="to"/> and releases there (a drag). Points are screen pixels, y up.
	/// </summary>
	private static void Drag(Vector2? from, Vector2? to)
	{
		if (from == null) return;
		Vector2 start = from.Value;
		Vector2 end = to ?? start;
		if (!touchScreen)
		{
			// The pointer comes over the start first, as a real mouse would.
			Engine.SetMouse(start, false);
			Step();
		}
		Pointer(start, Vector2.zero, TouchPhase.Began);
		Vector2 last = start;
		if (to != null)
		{
			for (int i = 1; i <= dragFrames; i++)
			{
				Vector2 point = Vector2.Lerp(start, end, i / (float)dragFrames);
				Pointer(point, point - last, TouchPhase.Moved);
				last = point;
			}
		}
		Pointer(end, Vector2.zero, TouchPhase.Ended);
		if (touchScreen) Engine.SetTouches();
	}

	private static void Pointer(Vector2 point, Vector2 delta, TouchPhase phase)
	{
		if (touchScreen) Engine.SetTouches(new Touch(0, point, delta, phase));
		else Engine.SetMouse(point, phase != TouchPhase.Ended);
		Step();
	}

	/// <summary>
	/// Finds a point on screen (pixels, y up) by "X,Y" (GUI pixels, y down, as print shows them), by a
	/// GUI element drawn on the last frame (a button's text or style, else any text or texture name;
	/// a trailing number picks the n-th match) or by a scene object's name (through Camera.main).
	/// </summary>
	private static Vector2? Find(string spec, bool guiFirst)
	{
		string[] xy = spec.Split(',');
		float x, y;
		if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
		{
			return new Vector2(x, Screen.height - y);
		}
		Vector2? found = guiFirst ? FindDrawn(spec) : null;
		if (found == null)
		{
			GameObject target = GameObject.Find(spec);
			if (target != null && Camera.main != null)
			{
				Vector3 point = Camera.main.WorldToScreenPoint(target.transform.position);
				return new Vector2(point.x, point.y);
			}
		}
		if (found == null && !guiFirst) found = FindDrawn(spec);
		if (found == null) Console.WriteLine("? nothing named " + spec);
		return found;
	}

	private static Vector2? FindDrawn(string spec)
	{
		int nth = 1;
		int space = spec.LastIndexOf(' ');
		if (space > 0 && int.TryParse(spec.Substring(space + 1), NumberStyles.None, CultureInfo.InvariantCulture, out nth))
		{
			spec = spec.Substring(0, space).Trim();
		}
		else
		{
			nth = 1;
		}
		for (int pass = 0; pass < 2; pass++)
		{
			int count = 0;
			foreach (GUI.Drawn drawn in GUI.lastFrame)
			{
				bool match = pass == 0
					? drawn.kind == "Button" && (drawn.text == spec || drawn.style == spec)
					: drawn.text == spec || drawn.texture == spec;
				if (match && ++count == nth)
				{
					return new Vector2(drawn.rect.center.x, Screen.height - drawn.rect.center.y);
				}
			}
		}
		return null;
	}

	/// <summary>Prints each active scene object of the name: where it is, its size, material and colour, a light's intensity.</summary>
	private static void Look(string name)
	{
		foreach (GameObject go in (GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			if (go.name != name) continue;
			Renderer renderer = go.renderer;
			Material material = renderer == null ? null : renderer.sharedMaterial;
			Console.WriteLine("look " + name + " at " + go.transform.position + " scale " + go.transform.localScale
				+ (material == null ? "" : " material " + material.name + " colour " + material.color)
				+ (renderer == null || renderer.enabled ? "" : " hidden")
				+ (go.light == null ? "" : " intensity " + go.light.intensity.ToString("0.##", CultureInfo.InvariantCulture)));
		}
	}

	private static void Print()
	{
		Console.WriteLine("scene " + Application.loadedLevel + " " + Application.loadedLevelName + ", frame " + Engine.frameCount);
		string previous = null;
		foreach (GUI.Drawn drawn in GUI.lastFrame)
		{
			Rect r = drawn.rect;
			string where = string.Format(CultureInfo.InvariantCulture, " ({0:0},{1:0} {2:0}x{3:0})", r.x, r.y, r.width, r.height);
			string text = drawn.text == null ? null : "\"" + drawn.text.Replace("\n", "\\n") + "\"";
			string shown;
			if (drawn.kind == "Texture") shown = "Texture " + drawn.texture;
			else if (drawn.kind == "Button") shown = "Button " + (string.IsNullOrEmpty(drawn.text) ? drawn.style : text + " " + drawn.style);
			else shown = drawn.kind + " " + text;
			// A text drawn again a pixel or two off (an outline) is shown once.
			if (drawn.kind == "Label" && shown == previous) continue;
			previous = shown;
			Console.WriteLine("  " + shown + where);
		}
	}
}

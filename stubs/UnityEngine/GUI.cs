// Stand-in for Unity's engine (UnityEngine): the immediate-mode GUI. Unity itself is not on these machines;
// nothing is drawn: each frame's labels, buttons, boxes and textures are recorded with their screen rects
// (GUI.lastFrame) for the host to print, and a button reports the click released inside it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Font : Object { }

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text ?? ""; this.image = image; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public class GUIStyle
	{
		public RectOffset padding = new RectOffset(), margin = new RectOffset();
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public Font font;
		public int fontSize;
		public bool wordWrap;
		public TextAnchor alignment;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; normal = other.normal; hover = other.hover; active = other.active; focused = other.focused;
			font = other.font; fontSize = other.fontSize; wordWrap = other.wordWrap; alignment = other.alignment;
			padding = new RectOffset { left = other.padding.left, right = other.padding.right, top = other.padding.top, bottom = other.padding.bottom };
			margin = new RectOffset { left = other.margin.left, right = other.margin.right, top = other.margin.top, bottom = other.margin.bottom };
		}
		public static GUIStyle none { get { return new GUIStyle { name = "none" }; } }
		public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
		// Plain metrics: a character is half as wide as the font size, a line 1.2 times as high.
		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : 16;
			if (content.image != null && string.IsNullOrEmpty(content.text)) return new Vector2(content.image.width, content.image.height);
			return new Vector2(content.text.Length * size * 0.5f, size * 1.2f);
		}
	}

	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle box = new GUIStyle { name = "box" }, label = new GUIStyle { name = "label" }, button = new GUIStyle { name = "button" };
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in new GUIStyle[] { box, label, button }) if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			foreach (GUIStyle s in customStyles) if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s == null) { Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'"); return GUIStyle.none; }
			return s;
		}
	}

	public static class GUI
	{
		public class Drawn
		{
			public string kind, text, style, texture;
			public Rect rect;
		}

		static readonly GUISkin defaultSkin = new GUISkin { name = "GameSkin" };
		static List<Drawn> current = new List<Drawn>();
		public static List<Drawn> lastFrame = new List<Drawn>();
		static readonly Stack<Vector2> groups = new Stack<Vector2>();
		static bool clickUsed;

		public static GUISkin skin { get; set; } = defaultSkin;
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		/// <summary>
		/// This value is stored but never read, so the recorded items keep plain call order. Unity
		/// uses GUI.depth to order the OnGUI output of different behaviours.
		/// </summary>
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		internal static void BeginFrame() { current = new List<Drawn>(); clickUsed = false; }
		internal static void EndFrame() { lastFrame = current; }
		internal static void ResetState()
		{
			skin = defaultSkin; color = contentColor = Color.white; enabled = true; depth = 0;
			matrix = Matrix4x4.identity; groups.Clear();
		}

		// A rect in the current group through GUI.matrix, as screen pixels (y down).
		internal static Rect ToScreen(Rect r)
		{
			Vector2 o = groups.Count > 0 ? groups.Peek() : Vector2.zero;
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x + o.x, r.y + o.y, 0)), b = matrix.MultiplyPoint3x4(new Vector3(r.xMax + o.x, r.yMax + o.y, 0));
			Vector3 c = matrix.MultiplyPoint3x4(new Vector3(r.x + o.x, r.yMax + o.y, 0)), d = matrix.MultiplyPoint3x4(new Vector3(r.xMax + o.x, r.y + o.y, 0));
			float x0 = Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x)), x1 = Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x));
			float y0 = Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y)), y1 = Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y));
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		static void Record(string kind, Rect r, GUIContent content, GUIStyle style)
		{
			current.Add(new Drawn
			{
				kind = kind, rect = ToScreen(r), text = content == null ? "" : content.text, style = style == null ? "" : style.name,
				texture = content != null && content.image != null ? content.image.name : style != null && style.normal.background != null ? style.normal.background.name : ""
			});
		}

		public static void Label(Rect r, string text) { Label(r, new GUIContent(text), skin.label); }
		public static void Label(Rect r, Texture image) { Label(r, new GUIContent(image), skin.label); }
		public static void Label(Rect r, GUIContent content) { Label(r, content, skin.label); }
		public static void Label(Rect r, string text, GUIStyle style) { Label(r, new GUIContent(text), style); }
		public static void Label(Rect r, Texture image, GUIStyle style) { Label(r, new GUIContent(image), style); }
		public static void Label(Rect r, GUIContent content, GUIStyle style) { Record("Label", r, content, style); }

		public static void Box(Rect r, string text) { Box(r, new GUIContent(text), skin.box); }
		public static void Box(Rect r, string text, GUIStyle style) { Box(r, new GUIContent(text), style); }
		public static void Box(Rect r, GUIContent content, GUIStyle style) { Record("Box", r, content, style); }

		public static bool Button(Rect r, string text) { return Button(r, new GUIContent(text), skin.button); }
		public static bool Button(Rect r, Texture image) { return Button(r, new GUIContent(image), skin.button); }
		public static bool Button(Rect r, GUIContent content) { return Button(r, content, skin.button); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, new GUIContent(text), style); }
		public static bool Button(Rect r, Texture image, GUIStyle style) { return Button(r, new GUIContent(image), style); }
		// True on the frame the mouse button is released inside the rect it was pressed in; the first such button takes the click.
		public static bool Button(Rect r, GUIContent content, GUIStyle style)
		{
			Record("Button", r, content, style);
			if (!enabled || clickUsed || !Input.GetMouseButtonUp(0)) return false;
			Rect s = ToScreen(r);
			Vector2 up = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			Vector2 down = new Vector2(Input.mouseDownAt.x, Screen.height - Input.mouseDownAt.y);
			if (!s.Contains(up) || !s.Contains(down)) return false;
			clickUsed = true;
			return true;
		}

		public static void DrawTexture(Rect r, Texture image) { DrawTexture(r, image, ScaleMode.StretchToFill, true, 0); }
		public static void DrawTexture(Rect r, Texture image, ScaleMode mode) { DrawTexture(r, image, mode, true, 0); }
		public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend) { DrawTexture(r, image, mode, alphaBlend, 0); }
		/// <summary>
		/// The mode, alphaBlend and imageAspect arguments are ignored and the whole rect is
		/// recorded, whereas Unity fits the texture inside the rect according to the scale mode.
		/// </summary>
		public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend, float imageAspect)
		{
			current.Add(new Drawn { kind = "Texture", rect = ToScreen(r), text = "", style = "", texture = image == null ? "" : image.name });
		}

		/// <summary>
		/// A group here only shifts later rects by its position, whereas Unity also clips
		/// everything drawn inside the group to the group's rect.
		/// </summary>
		public static void BeginGroup(Rect r)
		{
			Vector2 o = groups.Count > 0 ? groups.Peek() : Vector2.zero;
			groups.Push(new Vector2(o.x + r.x, o.y + r.y));
		}
		public static void EndGroup() { if (groups.Count > 0) groups.Pop(); }
	}

	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot)
		{
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.identity, new Vector3(scale.x, scale.y, 1)) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
		public static void RotateAroundPivot(float angle, Vector2 pivot)
		{
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.AngleAxis(angle, Vector3.forward), Vector3.one) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}
}

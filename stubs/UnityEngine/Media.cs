// Stand-in for Unity's engine (UnityEngine): animation and audio clocks, renderers, materials, particles
// and lights. Unity itself is not on these machines: nothing is drawn or heard, but the state the scripts
// read (playing, time, weight, colours) advances with game time as Unity's would.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationBlendMode { Blend, Additive }

	public class AnimationClip : Object
	{
		/// <summary>
		/// Every clip lasts 1 second here unless a script sets length, whereas Unity derives an
		/// animation clip's length from its keyframes.
		/// </summary>
		public float length = 1f, frameRate = 30f;
		public WrapMode wrapMode;
	}

	public class AnimationCurve
	{
		public WrapMode preWrapMode, postWrapMode;
	}

	public class AnimationState
	{
		internal Animation owner;
		internal float fadeTarget = -1, fadeSpeed;
		public string name;
		public AnimationClip clip;
		public bool enabled;
		public float time, speed = 1f, weight;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
		/// <summary>
		/// Both overloads ignore the transform, whereas Unity limits the state's animation to that
		/// transform and, unless recursive is false, its children.
		/// </summary>
		public void AddMixingTransform(Transform mix) { }
		public void AddMixingTransform(Transform mix, bool recursive) { }
		internal WrapMode Wrap { get { return wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationState this[string name] { get { return states.Find(s => s.name == name) ?? DefaultState(name); } }
		AnimationState DefaultState(string name) { return clip != null && clip.name == name ? AddState(clip, name) : null; }
		AnimationState AddState(AnimationClip c, string name)
		{
			AnimationState s = new AnimationState { owner = this, name = name, clip = c };
			states.Add(s);
			return s;
		}
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
		public void AddClip(AnimationClip c, string name) { states.RemoveAll(s => s.name == name); AddState(c, name); }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }
		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name); }
		// Stops the other states of the same layer, as Unity's default PlayMode.StopSameLayer.
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in states)
				if (o != s && o.layer == s.layer) Halt(o);
			if (!s.enabled) s.time = 0;
			s.enabled = true; s.weight = 1; s.fadeTarget = -1;
			return true;
		}
		public void CrossFade(string name) { CrossFade(name, 0.3f); }
		public void CrossFade(string name, float fadeLength)
		{
			AnimationState s = this[name];
			if (s == null) return;
			foreach (AnimationState o in states)
				if (o != s && o.enabled && o.layer == s.layer) Fade(o, 0, fadeLength);
			if (!s.enabled) { s.time = 0; s.weight = 0; }
			s.enabled = true;
			Fade(s, 1, fadeLength);
		}
		public void Blend(string name) { Blend(name, 1f, 0.3f); }
		public void Blend(string name, float targetWeight) { Blend(name, targetWeight, 0.3f); }
		public void Blend(string name, float targetWeight, float fadeLength)
		{
			AnimationState s = this[name];
			if (s == null) return;
			if (!s.enabled) { s.time = 0; s.weight = 0; }
			s.enabled = true;
			Fade(s, targetWeight, fadeLength);
		}
		public void Stop() { foreach (AnimationState s in states) Halt(s); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) Halt(s); }

		static void Halt(AnimationState s) { s.enabled = false; s.time = 0; s.fadeTarget = -1; }
		static void Fade(AnimationState s, float target, float length)
		{
			if (length <= 0) { s.weight = target; s.fadeTarget = -1; if (target <= 0) Halt(s); return; }
			s.fadeTarget = target;
			s.fadeSpeed = Math.Abs(target - s.weight) / length;
		}

		internal override void Enabled() { if (playAutomatically && clip != null && !isPlaying) Play(); }

		internal override void Tick(float dt, float unscaledDt)
		{
			foreach (AnimationState s in states.ToArray())
			{
				if (!s.enabled) continue;
				if (s.fadeTarget >= 0)
				{
					s.weight = s.weight < s.fadeTarget ? Math.Min(s.fadeTarget, s.weight + s.fadeSpeed * dt) : Math.Max(s.fadeTarget, s.weight - s.fadeSpeed * dt);
					if (s.weight == s.fadeTarget) { if (s.fadeTarget <= 0) { Halt(s); continue; } s.fadeTarget = -1; }
				}
				s.time += dt * s.speed;
				WrapMode wrap = s.Wrap;
				if ((wrap == WrapMode.Default || wrap == WrapMode.Once) && (s.speed >= 0 ? s.time >= s.length : s.time <= 0)) Halt(s);
			}
		}

		internal override void CopyFrom(Component src, Func<object, object> map)
		{
			base.CopyFrom(src, map);
			states = new List<AnimationState>();
			foreach (AnimationState s in ((Animation)src).states)
				states.Add(new AnimationState { owner = this, name = s.name, clip = s.clip, speed = s.speed, layer = s.layer, wrapMode = s.wrapMode, blendMode = s.blendMode, weight = s.weight });
		}
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip lasts 1 second here unless a script sets length, whereas Unity's
		/// AudioClip.length comes from the loaded audio data.
		/// </summary>
		public float length = 1f;
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}

	// Plays in real time, as Unity's audio does whatever Time.timeScale is.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool mute, loop, playOnAwake = true, ignoreListenerVolume;
		bool playing, paused;
		float delay;

		public bool isPlaying { get { return playing && !paused && delay <= 0; } }
		public void Play() { Play(0); }
		public void Play(ulong delaySamples)
		{
			// A paused source resumes where it was; otherwise the clip starts over.
			if (!paused) time = 0;
			playing = true; paused = false;
			delay = delaySamples / 44100f;
		}
		public void Pause() { if (playing) paused = true; }
		public void Stop() { playing = false; paused = false; time = 0; delay = 0; }

		internal override void Enabled() { if (playOnAwake && clip != null && !playing) Play(); }

		internal override void Tick(float dt, float unscaledDt)
		{
			if (!playing || paused) return;
			float step = unscaledDt * pitch;
			if (delay > 0) { delay -= unscaledDt; if (delay > 0) return; step = -delay * pitch; delay = 0; }
			if (clip == null) { playing = false; return; }
			time += step;
			if (time >= clip.length)
			{
				if (loop && clip.length > 0) time %= clip.length;
				else { playing = false; time = 0; }
			}
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset = Vector2.zero;

		public Material() { }
		public Material(Material source)
		{
			name = source.name; shader = source.shader; mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats);
		}
		public Material(Shader shader) { this.shader = shader; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string property, Color value) { colors[property] = value; }
		public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
		public void SetFloat(string property, float value) { floats[property] = value; }
	}

	public class Renderer : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		internal override bool IsEnabled { get { return isEnabled; } }
		Material[] shared = new Material[] { new Material() };
		bool instanced;

		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { shared = new Material[] { value }; instanced = false; } }
		// The first access makes the renderer's own copies, as Unity does.
		public Material material { get { return materials.Length > 0 ? materials[0] : null; } set { shared = new Material[] { value }; instanced = true; } }
		public Material[] materials
		{
			get
			{
				if (!instanced) { shared = Array.ConvertAll(shared, m => m == null ? null : new Material(m)); instanced = true; }
				return shared;
			}
			set { shared = value; instanced = true; }
		}
		// A unit box through the transform.
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		/// <summary>
		/// Unity's isVisible is true only while some camera sees the renderer; here it only checks
		/// that the renderer is enabled and its game object active.
		/// </summary>
		public bool isVisible { get { return isEnabled && gameObject.active; } }

		internal override void CopyFrom(Component src, Func<object, object> map)
		{
			base.CopyFrom(src, map);
			shared = (Material[])((Renderer)src).shared.Clone();
			instanced = false;
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class ParticleEmitter : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		internal override bool IsEnabled { get { return isEnabled; } }
		public bool emit;
	}

	public enum LightType { Spot, Directional, Point }
	public class Light : Behaviour
	{
		public float intensity = 1f;
		public LightType type = LightType.Point;
	}
}

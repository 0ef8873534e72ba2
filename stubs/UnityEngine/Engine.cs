// Stand-in for Unity's engine (UnityEngine): the player loop the host drives (scenes, frames, life-cycle
// calls, messages, invokes, coroutines, end-of-frame destroys). Unity itself is not on these machines;
// Engine is this stand-in's host-facing side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Pending { public MonoBehaviour target; public string method; public float due, rate; }
		class Scene { public string name; public Action build; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Scene> scenes = new List<Scene>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static List<Component> deferred;
		internal static int prefabDepth;
		internal static int loadedLevel = -1;
		static int pendingLevel = -1;
		public static int frameCount;
		public static bool quit;
		/// <summary>
		/// Each Step advances time by exactly this amount, whereas Unity's frame time follows the
		/// real frame rate and varies from frame to frame.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		public static void AddScene(string name, Action build) { scenes.Add(new Scene { name = name, build = build }); }
		internal static int SceneCount { get { return scenes.Count; } }
		internal static string SceneName(int i) { return i >= 0 && i < scenes.Count ? scenes[i].name : ""; }
		internal static void RequestLoad(int index)
		{
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Level " + index + " is not in the build's scene list"); return; }
			pendingLevel = index;
		}
		internal static void RequestLoad(string name)
		{
			int i = scenes.FindIndex(s => s.name == name);
			if (i < 0) Debug.LogError("Level '" + name + "' is not in the build's scene list");
			else pendingLevel = i;
		}

		public static GameObject MakePrefab(Func<GameObject> make)
		{
			prefabDepth++;
			try { return make(); }
			finally { prefabDepth--; }
		}

		public static void SetMouse(Vector3 screenPos, bool held) { Input.next.mouse = screenPos; Input.next.mouseHeld = held; }
		public static void SetKey(KeyCode key, bool held) { if (held) Input.next.keys.Add(key); else Input.next.keys.Remove(key); }
		public static void SetTouches(params Touch[] touches)
		{
			Input.next.touches = touches;
			if (touches.Length > 0 && (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
			{
				Input.next.mouse = touches[0].position;
				Input.next.mouseHeld = touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled;
			}
		}

		// One frame of the player loop.
		public static void Step()
		{
			frameCount++;
			Time.Advance(FrameTime);
			Input.NewFrame();
			foreach (Component c in Live())
				if (c is MonoBehaviour && !c.started && ((Behaviour)c).enabled) { c.started = true; Call(c, "Start"); }
			Physics.Simulate(Time.deltaTime);
			// As Unity does, a behaviour enabled during this Update pass gets its first Update next frame.
			foreach (Component c in Live().FindAll(c => c is MonoBehaviour && ((Behaviour)c).enabled)) if (((Behaviour)c).enabled && c.started) Call(c, "Update");
			RunInvokes();
			RunCoroutines();
			foreach (Component c in Live()) if (!(c is MonoBehaviour) && c.IsEnabled) c.Tick(Time.deltaTime, FrameTime);
			foreach (Component c in Live()) if (c is MonoBehaviour && ((Behaviour)c).enabled && c.started) Call(c, "LateUpdate");
			GUI.BeginFrame();
			// Each behaviour's OnGUI runs once per frame here, whereas Unity calls OnGUI several
			// times per frame, once for each GUI event such as layout, repaint and input.
			foreach (Component c in Live()) if (c is MonoBehaviour && ((Behaviour)c).enabled && c.started) { GUI.ResetState(); Call(c, "OnGUI"); }
			GUI.EndFrame();
			for (int i = doomed.Count - 1; i >= 0; i--)
				if (doomed[i].Value <= Time.time) { Object o = doomed[i].Key; doomed.RemoveAt(i); DestroyNow(o); }
			if (pendingLevel >= 0) LoadNow();
		}

		/// <summary>
		/// Here, and in Awaken, Deliver, Collect and RunCoroutines, only an object's own activeSelf
		/// flag is checked. Unity also treats an object whose parent is inactive as inactive, so
		/// that object gets no life-cycle calls, and GetComponentsInChildren without
		/// includeInactive skips it.
		/// </summary>
		static List<Component> Live()
		{
			List<Component> live = new List<Component>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeSelf)
					foreach (Component c in go.components.ToArray()) if (!c.destroyed && c.awoken) live.Add(c);
			return live;
		}

		static void LoadNow()
		{
			int level = pendingLevel;
			pendingLevel = -1;
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed && !go.transform.root.gameObject.keep) DestroyNow(go);
			doomed.RemoveAll(d => d.Key.destroyed);
			loadedLevel = level;
			Time.levelLoaded = Time.time;
			deferred = new List<Component>();
			try { scenes[level].build(); }
			finally
			{
				List<Component> wake = deferred;
				deferred = null;
				foreach (Component c in wake) Awaken(c);
			}
		}

		internal static void Created(Component c)
		{
			if (deferred != null) deferred.Add(c);
			else Awaken(c);
		}

		// Awake and OnEnable, once the object is active (Unity calls Awake on an inactive object when it is activated).
		internal static void Awaken(Component c)
		{
			if (c.destroyed || c.go.isPrefab || !c.go.activeSelf || (deferred != null && deferred.Contains(c))) return;
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
				if (c.destroyed) return;
			}
			if (c.IsEnabled) { Call(c, "OnEnable"); if (c is Behaviour) ((Behaviour)c).Enabled(); }
		}

		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			string key = type.FullName + "." + name + (value == null ? "" : ":" + value.GetType().Name);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length > 1) continue;
					if (ps.Length == 1 && value != null)
					{
						Type pt = ps[0].ParameterType.IsByRef ? ps[0].ParameterType.GetElementType() : ps[0].ParameterType;
						if (!pt.IsInstanceOfType(value)) continue;
					}
					if (found == null || (value != null && ps.Length == 1) || (value == null && ps.Length == 0)) found = m;
				}
			}
			methodCache[key] = found;
			return found;
		}

		// Calls a method by name on one component, as Unity does for messages and life-cycle calls.
		internal static bool Call(Component c, string method, object value = null)
		{
			if (!(c is MonoBehaviour) || c.destroyed) return false;
			MethodInfo m = FindMethod(c.GetType(), method, value);
			if (m == null) return false;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				if (pt.IsByRef) pt = pt.GetElementType();
				args = new object[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				object r = m.Invoke(c, args);
				if (r is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + c.GetType().Name + "." + method + "\n" + e.InnerException.StackTrace);
			}
			return true;
		}

		internal static bool Deliver(GameObject go, string method, object value)
		{
			if (go.destroyed || !go.activeSelf) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray()) received |= Call(c, method, value);
			return received;
		}

		internal static IEnumerable<Transform> Tree(Transform root)
		{
			yield return root;
			foreach (Transform child in root.children.ToArray())
				foreach (Transform t in Tree(child)) yield return t;
		}
		internal static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

		internal static Component[] Collect(GameObject go, Type type, bool children, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			foreach (Transform t in children ? Tree(go.transform) : new Transform[] { go.transform })
			{
				if (!includeInactive && !t.gameObject.activeSelf) continue;
				foreach (Component c in t.gameObject.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			Array typed = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
			return (Component[])typed;
		}

		internal static void ScheduleDestroy(Object o, float t) { doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (o is Transform) DestroyNow(((Transform)o).gameObject);
			else if (o is Component) { DestroyComponent((Component)o); ((Component)o).go.components.Remove((Component)o); }
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c.awoken && c.go.activeSelf)
			{
				if (c.IsEnabled) Call(c, "OnDisable");
				Call(c, "OnDestroy");
			}
			c.destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			invokes.RemoveAll(p => p.target == (object)mb);
			routines.RemoveAll(r => r.owner == (object)mb);
		}

		static void RunInvokes()
		{
			foreach (Pending p in invokes.ToArray())
			{
				if (p.due > Time.time || !invokes.Contains(p)) continue;
				if (p.rate >= 0) p.due += Math.Max(p.rate, 1e-4f); else invokes.Remove(p);
				if (!p.target.destroyed) Call(p.target, p.method);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			routines.Add(co);
			Resume(co);
			return co;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in routines.ToArray())
			{
				if (!routines.Contains(co)) continue;
				if (co.owner.destroyed || !co.owner.go.activeSelf) { routines.Remove(co); co.done = true; continue; }
				if (co.resumeAt > Time.time || (co.waitingFor != null && !co.waitingFor.done)) continue;
				Resume(co);
			}
		}

		static void Resume(Coroutine co)
		{
			co.waitingFor = null;
			co.resumeAt = 0;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogError(e.GetType().Name + ": " + e.Message + " in coroutine of " + co.owner.GetType().Name + "\n" + e.StackTrace);
					more = false; co.stack.Clear();
				}
				if (!more) { if (co.stack.Count > 0) co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is Coroutine) co.waitingFor = (Coroutine)y;
				else if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				return;
			}
			co.done = true;
			routines.Remove(co);
		}

		// Object.Instantiate: copies the tree with its components; references inside it point to the copy.
		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null) return CloneAsset(original);
			Dictionary<object, object> map = new Dictionary<object, object>();
			int saved = prefabDepth;
			prefabDepth = 1;
			GameObject copy;
			try { copy = CopyTree(srcRoot.transform, null, map).gameObject; }
			finally { prefabDepth = saved; }
			copy.name = srcRoot.name + "(Clone)";
			Func<object, object> remap = o => { object m; return o != null && map.TryGetValue(o, out m) ? m : o; };
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) ((Component)pair.Value).CopyFrom((Component)pair.Key, remap);
			if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation; }
			List<Component> all = new List<Component>();
			foreach (Transform t in Tree(copy.transform))
			{
				t.gameObject.isPrefab = false;
				objects.Add(t.gameObject);
				all.AddRange(t.gameObject.components);
			}
			foreach (Component c in all) Created(c);
			return (Object)remap(original);
		}

		static Transform CopyTree(Transform src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.gameObject.tag; go.layer = src.gameObject.layer; go.activeSelf = src.gameObject.activeSelf;
			map[src.gameObject] = go;
			map[src] = go.transform;
			go.transform.CopyFrom(src, null);
			if (parent != null) { parent.children.Add(go.transform); SetParentRaw(go.transform, parent); }
			foreach (Component c in src.gameObject.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.children) CopyTree(child, go.transform, map);
			return go.transform;
		}
		static readonly FieldInfo parentField = typeof(Transform).GetField("parentTransform", BindingFlags.Instance | BindingFlags.NonPublic);
		static void SetParentRaw(Transform t, Transform p) { parentField.SetValue(t, p); }

		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, o => o, false);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// Copies field values as Unity's serializer would: for scripts only the serialized fields (public or
		// [SerializeField], not [NonSerialized]); serializable classes and arrays/lists are copied, not shared.
		internal static void CopyFields(object src, object dst, Func<object, object> map, bool serializedOnly)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool engine = f.DeclaringType.Namespace == "UnityEngine";
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (serializedOnly && !engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!engine && !Serializable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, engine));
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Namespace == "UnityEngine") || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.IsClass && t.Namespace == null);
		}

		static object CopyValue(object v, Func<object, object> map, bool engine)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object) return map(v);
			if (engine) return v;
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map, false), i);
				return a;
			}
			if (v is IList)
			{
				IList l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) l.Add(CopyValue(e, map, false));
				return l;
			}
			object copy = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, copy, map, true);
			return copy;
		}
	}
}

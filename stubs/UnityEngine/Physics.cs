// Stand-in for Unity's engine (UnityEngine): cameras, colliders, raycasts, triggers and simple rigid bodies.
// Unity itself is not on these machines; collision shapes are their axis-aligned bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
					if (!go.destroyed && go.activeSelf && go.tag == "MainCamera")
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		Vector3 ViewDirection(float sx, float sy)
		{
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3((sx / Screen.width * 2 - 1) * tan * aspect, (sy / Screen.height * 2 - 1) * tan, 1);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(transform.position, transform.rotation * ViewDirection(p.x, p.y));
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return transform.position + transform.rotation * (ViewDirection(p.x, p.y) * p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 local = transform.rotation.inverse * (w - transform.position);
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
			return new Vector3((local.x / (tan * aspect) + 1) * 0.5f * Screen.width, (local.y / tan + 1) * 0.5f * Screen.height, local.z);
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public class Collider : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		internal override bool IsEnabled { get { return isEnabled; } }
		public bool isTrigger;
		internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }

		// The world bounds of the local box, through the transform (rotation and lossy scale).
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					Vector3 w = transform.TransformPoint(corner);
					min = Vector3.Min(min, w); max = Vector3.Max(max, w);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			float d;
			if (!isEnabled || !bounds.IntersectRay(ray, out d) || d > distance) return false;
			// The normal is the reversed ray direction, not the normal of the face that was hit as
			// in Unity, and the box tested is the collider's world axis-aligned bounds, so a
			// rotated box is hit wherever its bounds reach.
			hit.collider = this; hit.distance = d; hit.point = ray.GetPoint(d); hit.normal = -ray.direction;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag;
		public bool useGravity = true, isKinematic;
		public RigidbodyInterpolation interpolation;
		// A force over one physics step of Time.fixedDeltaTime, as Unity's default ForceMode.Force.
		public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<long> touching = new HashSet<long>();

		static List<Collider> Colliders()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in Engine.objects.ToArray())
				if (!go.destroyed && go.activeSelf)
					foreach (Component c in go.components) if (c is Collider && !c.destroyed && ((Collider)c).enabled) all.Add((Collider)c);
			return all;
		}

		/// <summary>
		/// The overloads without a mask pass -1, so colliders on every layer count, while Unity's
		/// default mask leaves out the Ignore Raycast layer; trigger colliders are hit here as
		/// well.
		/// </summary>
		public static bool Raycast(Ray ray) { RaycastHit hit; return Raycast(ray, out hit, float.PositiveInfinity, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			bool any = false;
			foreach (Collider c in Colliders())
			{
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out h, distance)) continue;
				if (!any || h.distance < hit.distance) hit = h;
				any = true;
			}
			return any;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Raycast(new Ray(origin, direction), out hit, distance, -1); }

		// Moves the rigid bodies, then sends trigger and collision messages for bounds that start or stop overlapping.
		internal static void Simulate(float dt)
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeSelf) continue;
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb == null || rb.isKinematic) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				if (rb.drag > 0) rb.velocity *= Mathf.Clamp01(1 - rb.drag * dt);
				go.transform.position += rb.velocity * dt;
			}
			List<Collider> all = Colliders();
			// A moving body does not pass into a static collider (one without a rigid body): it is put back out
			// along the axis of least overlap and stops there (lands), as a body with friction would in Unity.
			foreach (Collider a in all)
			{
				Rigidbody ra = a.attachedRigidbody;
				if (ra == null || ra.isKinematic || a.isTrigger) continue;
				foreach (Collider b in all)
				{
					// Only static colliders push a body back: two overlapping rigid bodies stay
					// inside each other and just get the enter messages below, unlike Unity, which
					// separates them.
					if (b.isTrigger || b.attachedRigidbody != null || !a.bounds.Intersects(b.bounds)) continue;
					Bounds p = a.bounds, q = b.bounds;
					int axis = 0; float push = float.MaxValue;
					for (int i = 0; i < 3; i++)
					{
						float d = p.center[i] < q.center[i] ? q.min[i] - p.max[i] : q.max[i] - p.min[i];
						if (Mathf.Abs(d) < Mathf.Abs(push)) { push = d; axis = i; }
					}
					Vector3 move = Vector3.zero;
					move[axis] = push;
					ra.transform.position += move;
					if (ra.velocity[axis] * push < 0) ra.velocity = Vector3.zero;
				}
			}
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (a.gameObject == b.gameObject) continue;
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == null && rb == null) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					long key = ((long)Math.Min(a.GetInstanceID(), b.GetInstanceID()) << 32) | (uint)Math.Max(a.GetInstanceID(), b.GetInstanceID());
					now.Add(key);
					if (touching.Contains(key)) continue;
					if (a.isTrigger || b.isTrigger)
					{
						Engine.Deliver(a.gameObject, "OnTriggerEnter", b);
						Engine.Deliver(b.gameObject, "OnTriggerEnter", a);
					}
					else if ((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))
					{
						Vector3 v = (ra != null ? ra.velocity : Vector3.zero) - (rb != null ? rb.velocity : Vector3.zero);
						Engine.Deliver(a.gameObject, "OnCollisionEnter", new Collision { collider = b, relativeVelocity = v });
						Engine.Deliver(b.gameObject, "OnCollisionEnter", new Collision { collider = a, relativeVelocity = -v });
					}
				}
			Dictionary<int, Collider> byId = new Dictionary<int, Collider>();
			foreach (Collider c in all) byId[c.GetInstanceID()] = c;
			// Only trigger pairs get an exit message here: OnCollisionExit and the Stay messages
			// are never sent, though Unity sends all of them.
			foreach (long key in touching)
			{
				if (now.Contains(key)) continue;
				Collider a, b;
				if (!byId.TryGetValue((int)(key >> 32), out a) || !byId.TryGetValue((int)(uint)key, out b)) continue;
				if (a.isTrigger || b.isTrigger)
				{
					Engine.Deliver(a.gameObject, "OnTriggerExit", b);
					Engine.Deliver(b.gameObject, "OnTriggerExit", a);
				}
			}
			touching = now;
		}
	}
}

// Stand-in for the Unity engine: physics. Colliders are spheres, boxes (axis-aligned in the world) and
// capsules placed by their transform's position, rotation and scale. Queries (RaycastAll,
// OverlapSphere, with layer masks) are computed from them. Rigidbodies move their transform by their
// velocity on each fixed step (forces integrate, drag damps; no gravity, no collision response).
// After LateUpdate, overlapping pairs (one side with a Rigidbody) get OnTrigger*/OnCollision* messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Colliders become Shape values through WorldShape, and both the queries and the per-frame
	/// contact pass test those shapes. Simulate moves rigidbodies. Contact pairs are kept in a
	/// dictionary between passes, so Enter, Stay and Exit come from comparing the current pass with
	/// the previous one.
	/// </summary>
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	[Flags]
	public enum RigidbodyConstraints
	{
		/// <summary>
		/// Unity also defines None, FreezePosition and FreezeAll, which this enum lacks. Integrate
		/// reads only the three FreezePosition flags, so the rotation flags have no effect in this
		/// stub.
		/// </summary>
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
	}

	public struct LayerMask
	{
		static readonly string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
		static string[] names = NewNames();

		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		static string[] NewNames()
		{
			var layerNames = new string[32];
			Array.Copy(builtin, layerNames, builtin.Length);
			return layerNames;
		}

		internal static void Reset() { names = NewNames(); }

		/// The layer's index; a name seen for the first time gets the next free user layer (8, 9, …).
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int index = Array.IndexOf(names, layerName);
			if (index >= 0) return index;
			// Unity returns -1 for a name not set up in the project's layers. This stub instead
			// gives any new name the first empty slot from 8 upward, and returns -1 only once all
			// 24 user slots are taken.
			for (int i = 8; i < 32; i++)
			{
				if (names[i] == null)
				{
					names[i] = layerName;
					return i;
				}
			}
			return -1;
		}
	}

	// ---- colliders ----

	// A collider's world shape: a core (point, box or segment) grown by a radius.
	internal struct Shape
	{
		internal int kind;          // 0 point, 1 box, 2 segment
		internal Vector3 a, b;      // point: a; box: min a, max b; segment: a..b
		internal float radius;

		internal static Shape Sphere(Vector3 c, float r) { return new Shape { kind = 0, a = c, b = c, radius = r }; }
		internal static Shape Box(Vector3 min, Vector3 max) { return new Shape { kind = 1, a = min, b = max }; }
		internal static Shape Capsule(Vector3 p1, Vector3 p2, float r) { return new Shape { kind = 2, a = p1, b = p2, radius = r }; }

		internal Vector3 ClosestCorePoint(Vector3 p)
		{
			if (kind == 0) return a;
			if (kind == 1) return Vector3.Min(Vector3.Max(p, a), b);
			Vector3 d = b - a;
			float dd = Vector3.Dot(d, d);
			float t = dd < 1E-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, d) / dd);
			return a + d * t;
		}

		internal float CoreDistance(Vector3 p) { return (p - ClosestCorePoint(p)).magnitude; }

		// Distance between two cores (boxes are axis-aligned; a segment is searched along its length).
		internal static float CoreDistance(Shape s, Shape o)
		{
			if (s.kind == 2 || o.kind == 2)
			{
				Shape seg = s.kind == 2 ? s : o, other = s.kind == 2 ? o : s;
				float lo = 0f, hi = 1f;
				for (int i = 0; i < 40; i++)
				{
					float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
					if (other.CoreDistance(Vector3.LerpUnclamped(seg.a, seg.b, m1)) < other.CoreDistance(Vector3.LerpUnclamped(seg.a, seg.b, m2))) hi = m2;
					else lo = m1;
				}
				return other.CoreDistance(Vector3.LerpUnclamped(seg.a, seg.b, (lo + hi) * 0.5f));
			}
			if (s.kind == 1 && o.kind == 1)
			{
				Vector3 gap = Vector3.Max(Vector3.Max(s.a - o.b, o.a - s.b), Vector3.zero);
				return gap.magnitude;
			}
			return s.kind == 0 ? o.CoreDistance(s.a) : s.CoreDistance(o.a);
		}

		internal static bool Overlap(Shape s, Shape o)
		{
			if (s.kind == 1 && o.kind == 1)
			{
				return s.a.x < o.b.x && o.a.x < s.b.x && s.a.y < o.b.y && o.a.y < s.b.y && s.a.z < o.b.z && o.a.z < s.b.z;
			}
			return CoreDistance(s, o) < s.radius + o.radius;
		}

		// The first entry of a ray into the shape; a ray starting inside does not hit it (as in Unity).
		internal bool Raycast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			if (kind == 1) return RayBox(origin, dir, out distance, out normal);
			if (CoreDistance(origin) <= radius) return false;
			bool hit = false;
			float best = float.PositiveInfinity;
			if (RaySphere(origin, dir, a, out float t1) && t1 < best) { best = t1; hit = true; }
			if (kind == 2)
			{
				if (RaySphere(origin, dir, b, out float t2) && t2 < best) { best = t2; hit = true; }
				if (RayCylinder(origin, dir, out float t3) && t3 < best) { best = t3; hit = true; }
			}
			if (!hit) return false;
			distance = best;
			Vector3 point = origin + dir * best;
			normal = (point - ClosestCorePoint(point)).normalized;
			return true;
		}

		bool RaySphere(Vector3 origin, Vector3 dir, Vector3 center, out float t)
		{
			Vector3 m = origin - center;
			float bq = Vector3.Dot(m, dir);
			float c = Vector3.Dot(m, m) - radius * radius;
			float disc = bq * bq - c;
			t = 0f;
			if (disc < 0f) return false;
			t = -bq - Mathf.Sqrt(disc);
			return t >= 0f;
		}

		bool RayCylinder(Vector3 origin, Vector3 dir, out float t)
		{
			t = 0f;
			Vector3 d = b - a, m = origin - a;
			float dd = Vector3.Dot(d, d), md = Vector3.Dot(m, d), nd = Vector3.Dot(dir, d), mn = Vector3.Dot(m, dir);
			float qa = dd - nd * nd;
			if (dd < 1E-12f || Mathf.Abs(qa) < 1E-9f) return false;
			float qb = dd * mn - nd * md;
			float qc = dd * (Vector3.Dot(m, m) - radius * radius) - md * md;
			float disc = qb * qb - qa * qc;
			if (disc < 0f) return false;
			t = (-qb - Mathf.Sqrt(disc)) / qa;
			float s = md + t * nd;
			return t >= 0f && s >= 0f && s <= dd;
		}

		bool RayBox(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(dir[i]) < 1E-9f)
				{
					if (origin[i] < a[i] || origin[i] > b[i]) return false;
					continue;
				}
				float t1 = (a[i] - origin[i]) / dir[i], t2 = (b[i] - origin[i]) / dir[i];
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmin < 0f || axis < 0) return false;   // starts inside (or behind)
			distance = tmin;
			Vector3 n = Vector3.zero;
			n[axis] = dir[axis] > 0f ? -1f : 1f;
			normal = n;
			return true;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}

		internal virtual Shape WorldShape() { return Shape.Sphere(transform.position, 0f); }

		internal static float MaxAbs(float x, float y) { return Mathf.Max(Mathf.Abs(x), Mathf.Abs(y)); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Shape WorldShape()
		{
			Vector3 s = transform.lossyScale;
			return Shape.Sphere(transform.TransformPoint(center), radius * MaxAbs(MaxAbs(s.x, s.y), s.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Shape WorldShape()
		{
			Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
			Quaternion q = transform.rotation;
			Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
			// The axis-aligned box around the rotated box.
			Vector3 extents = new Vector3(
				Mathf.Abs(ax.x) * half.x + Mathf.Abs(ay.x) * half.y + Mathf.Abs(az.x) * half.z,
				Mathf.Abs(ax.y) * half.x + Mathf.Abs(ay.y) * half.y + Mathf.Abs(az.y) * half.z,
				Mathf.Abs(ax.z) * half.x + Mathf.Abs(ay.z) * half.y + Mathf.Abs(az.z) * half.z);
			Vector3 c = transform.TransformPoint(center);
			return Shape.Box(c - extents, c + extents);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// 0 = X, 1 = Y, 2 = Z.
		public int direction { get; set; } = 1;

		internal override Shape WorldShape()
		{
			Vector3 s = transform.lossyScale;
			Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float along = Mathf.Abs(s[direction]);
			float across = direction == 0 ? MaxAbs(s.y, s.z) : direction == 2 ? MaxAbs(s.x, s.y) : MaxAbs(s.x, s.z);
			float r = radius * across;
			float half = Mathf.Max(0f, height * along * 0.5f - r);
			Vector3 c = transform.TransformPoint(center);
			Vector3 worldAxis = (transform.rotation * axis).normalized;
			return Shape.Capsule(c - worldAxis * half, c + worldAxis * half, r);
		}
	}

	// ---- rigidbody ----

	public class Rigidbody : Component
	{
		Vector3 pendingAcceleration;

		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		/// <summary>
		/// These set the transform at once, whereas Unity applies MovePosition and MoveRotation
		/// during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Force: pendingAcceleration += force / m; break;
				case ForceMode.Acceleration: pendingAcceleration += force; break;
				case ForceMode.Impulse: velocity += force / m; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		internal void Integrate(float dt)
		{
			if (isKinematic)
			{
				pendingAcceleration = Vector3.zero;
				return;
			}
			Vector3 v = velocity + pendingAcceleration * dt;
			pendingAcceleration = Vector3.zero;
			v *= Mathf.Clamp01(1f - drag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			velocity = v;
			if (v != Vector3.zero) transform.position += v * dt;
		}
	}

	// ---- query and message results ----

	public struct RaycastHit
	{
		Collider m_Collider;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_Collider = collider;
			this.point = point;
			this.normal = normal;
			this.distance = distance;
		}

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	/// What OnCollisionEnter/Stay/Exit receive: the other collider and its object.
	public class Collision
	{
		internal Collision(Collider other)
		{
			collider = other;
		}

		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		static List<Collider> LiveColliders(int layerMask)
		{
			var colliders = new List<Collider>();
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				if ((layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components)
				{
					if (c is Collider collider && collider.enabled && !collider.destroyed) colliders.Add(collider);
				}
			}
			return colliders;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			Shape sphere = Shape.Sphere(position, radius);
			return LiveColliders(layerMask).Where(c => Shape.Overlap(sphere, c.WorldShape())).ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layermask = DefaultRaycastLayers)
		{
			Vector3 dir = direction.normalized;
			var hits = new List<RaycastHit>();
			if (dir == Vector3.zero) return hits.ToArray();
			foreach (Collider c in LiveColliders(layermask))
			{
				if (c.WorldShape().Raycast(origin, dir, out float distance, out Vector3 normal) && distance <= maxDistance)
				{
					hits.Add(new RaycastHit(c, origin + dir * distance, normal, distance));
				}
			}
			// Unity leaves the order of RaycastAll results unspecified, while this stub sorts them
			// nearest first. Code that depends on the order can therefore pass here and fail in
			// Unity.
			return hits.OrderBy(h => h.distance).ToArray();
		}

		// ---- the simulation, driven by Engine ----

		internal static void Simulate(float dt)
		{
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c is Rigidbody body && !body.destroyed) body.Integrate(dt);
				}
			}
		}

		sealed class Contact
		{
			internal Collider a, b;
			internal bool trigger;
		}

		static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();

		internal static void Reset() { contacts = new Dictionary<(int, int), Contact>(); }

		/// <summary>
		/// This runs once per frame, whereas Unity sends these messages during its fixed physics
		/// steps. A frame with several fixed steps, or none, therefore gets a different number of
		/// Stay calls than it would in Unity.
		/// </summary>
		internal static void SendContactMessages()
		{
			List<Collider> colliders = LiveColliders(AllLayers);
			var current = new Dictionary<(int, int), Contact>();
			var shapes = colliders.Select(c => c.WorldShape()).ToList();
			var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra == null && rb == null) continue;
					if (ra != null && ReferenceEquals(ra, rb)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))) continue;
					if (!Shape.Overlap(shapes[i], shapes[j])) continue;
					current[Key(a, b)] = new Contact { a = a, b = b, trigger = trigger };
				}
			}

			Dictionary<(int, int), Contact> previous = contacts;
			contacts = current;
			foreach (var pair in current)
			{
				if (!previous.ContainsKey(pair.Key)) Send(pair.Value, "Enter");
			}
			foreach (var pair in current)
			{
				if (previous.TryGetValue(pair.Key, out Contact before) && before.trigger == pair.Value.trigger) Send(pair.Value, "Stay");
			}
			foreach (var pair in previous)
			{
				if (!current.ContainsKey(pair.Key)) Send(pair.Value, "Exit");
			}
		}

		static (int, int) Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x, y) : (y, x);
		}

		static void Send(Contact contact, string phase)
		{
			if (contact.trigger)
			{
				SendTo(contact.a, "OnTrigger" + phase, contact.b);
				SendTo(contact.b, "OnTrigger" + phase, contact.a);
			}
			else
			{
				SendTo(contact.a, "OnCollision" + phase, new Collision(contact.b));
				SendTo(contact.b, "OnCollision" + phase, new Collision(contact.a));
			}
		}

		// To the collider's own object and, if it is elsewhere, its rigidbody's object (disabled behaviours too).
		static void SendTo(Collider self, string message, object argument)
		{
			if (self.gameObject == null || !self.gameObject.IsLive) return;
			var receivers = new List<GameObject> { self.gameObject };
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject && body.gameObject.IsLive) receivers.Add(body.gameObject);
			foreach (GameObject go in receivers)
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && go.IsLive) Messages.Send(mb, message, argument);
				}
			}
		}
	}
}

// Stand-in for the engine's physics, kept plain: rigid bodies integrated each fixed step over a flat
// ground at y = 0, colliders as world-aligned boxes, Linecast, and enter events when boxes start to
// overlap. No other collision response.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		/// <summary>World axes, radians per second.</summary>
		public Vector3 angularVelocity;
		public float mass = 1;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;

		// Accumulated until the next step: per-second changes (times dt there) and instant changes.
		internal Vector3 accel, deltaV, angAccel, deltaW;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { Add(ref accel, ref deltaV, force, mode); }

		/// <summary>Torque in world axes; the body's inertia is taken as its mass.</summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { Add(ref angAccel, ref deltaW, torque, mode); }

		/// <summary>The force at its centre plus the torque (point - centre) x force.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.position, force), mode);
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.position);
		}

		void Add(ref Vector3 perSecond, ref Vector3 instant, Vector3 v, ForceMode mode)
		{
			float m = mass > 0 ? mass : 1;
			switch (mode)
			{
				case ForceMode.Force: perSecond += v / m; break;
				case ForceMode.Acceleration: perSecond += v; break;
				case ForceMode.Impulse: instant += v / m; break;
				default: instant += v; break;
			}
		}

		internal void ClearForces() { accel = deltaV = angAccel = deltaW = Vector3.zero; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>The Rigidbody on this object or its nearest parent that has one.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		/// <summary>The world-aligned box around the collider.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// The world-aligned box around a local box of this transform, scaled by the scales up the hierarchy.
		internal Bounds BoxBounds(Vector3 localCenter, Vector3 localSize)
		{
			Vector3 e = Vector3.Scale(localSize, transform.lossyScale) * 0.5f;
			Quaternion r = transform.rotation;
			Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
			Vector3 ext = new Vector3(
				Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
				Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
				Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			return new Bounds(transform.TransformPoint(localCenter), ext * 2);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return BoxBounds(center, size); } }
	}

	/// <summary>A wheel, here a plain box of 2 * radius around it.</summary>
	public class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public override Bounds bounds { get { return BoxBounds(Vector3.zero, Vector3.one * (2 * radius)); } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		/// <summary>The other object's collider.</summary>
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public static class Physics
	{
		static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

		// Collider pairs whose boxes overlapped at the end of the last step (either order is the same pair).
		static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>(new PairComparer());

		/// <summary>The nearest enabled box that the segment from start to end enters (boxes holding start are skipped).</summary>
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			float best = float.MaxValue;
			Vector3 d = end - start;
			foreach (Collider c in Colliders())
			{
				Bounds b = c.bounds;
				Vector3 lo = b.min, hi = b.max;
				float t0 = 0, t1 = 1;
				bool inside = true, hit = true;
				for (int k = 0; k < 3 && hit; k++)
				{
					float s = A(start, k), dk = A(d, k), l = A(lo, k), h = A(hi, k);
					if (s < l || s > h) inside = false;
					if (Mathf.Abs(dk) < 1e-9f) { hit = s >= l && s <= h; continue; }
					float ta = (l - s) / dk, tb = (h - s) / dk;
					if (ta > tb) { float tmp = ta; ta = tb; tb = tmp; }
					t0 = Mathf.Max(t0, ta);
					t1 = Mathf.Min(t1, tb);
					hit = t0 <= t1;
				}
				if (!hit || inside || t0 >= best) continue;
				best = t0;
				hitInfo = new RaycastHit { point = start + d * t0, distance = d.magnitude * t0, collider = c };
			}
			return hitInfo.collider != null;
		}

		/// <summary>One fixed step: integrate every active non-kinematic body, keep it above the ground, then send enter events.</summary>
		internal static void Simulate(float dt)
		{
			Collider[] colliders = Colliders();
			foreach (Rigidbody rb in Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[])
			{
				if (!rb) continue;
				if (rb.isKinematic) { rb.ClearForces(); continue; }
				Vector3 v = rb.velocity + rb.accel * dt + rb.deltaV;
				if (rb.useGravity) v += gravity * dt;
				v *= 1f / (1f + rb.drag * dt);
				Vector3 w = rb.angularVelocity + rb.angAccel * dt + rb.deltaW;
				w *= 1f / (1f + rb.angularDrag * dt);
				rb.ClearForces();

				Transform t = rb.transform;
				float turn = w.magnitude * dt;
				if (turn > 0) t.rotation = (Quaternion.AngleAxis(turn * Mathf.Rad2Deg, w) * t.rotation).Normalized();
				Vector3 p = t.position + v * dt;

				// Lowest point relative to the position: the solid boxes of the body, or the position itself.
				float low = float.MaxValue;
				foreach (Collider c in colliders)
					if (!c.isTrigger && c.attachedRigidbody == rb) low = Mathf.Min(low, c.bounds.min.y - t.position.y);
				if (low == float.MaxValue) low = 0;
				if (p.y + low <= 0)
				{
					p.y = -low;
					if (v.y < 0) v.y = 0;
				}
				t.position = p;
				rb.velocity = v;
				rb.angularVelocity = w;
			}
			SendOverlapEvents();
		}

		/// <summary>Forgets the overlapping pairs (scene reset).</summary>
		internal static void ResetState()
		{
			overlaps.Clear();
		}

		static void SendOverlapEvents()
		{
			Collider[] cs = Colliders();
			Bounds[] bs = new Bounds[cs.Length];
			Rigidbody[] rbs = new Rigidbody[cs.Length];
			Transform[] roots = new Transform[cs.Length];
			for (int i = 0; i < cs.Length; i++) { bs[i] = cs[i].bounds; rbs[i] = cs[i].attachedRigidbody; roots[i] = cs[i].transform.root; }

			var now = new HashSet<(Collider, Collider)>(new PairComparer());
			var started = new List<(Collider, Collider, int, int)>();
			for (int i = 0; i < cs.Length; i++)
				for (int j = i + 1; j < cs.Length; j++)
				{
					if ((rbs[i] == null && rbs[j] == null) || ReferenceEquals(roots[i], roots[j]) || !bs[i].Intersects(bs[j])) continue;
					now.Add((cs[i], cs[j]));
					if (!overlaps.Contains((cs[i], cs[j]))) started.Add((cs[i], cs[j], i, j));
				}
			overlaps = now;

			foreach (var (a, b, i, j) in started)
			{
				if (!a || !b) continue; // destroyed by an earlier handler
				if (a.isTrigger || b.isTrigger)
				{
					Send(a, "OnTriggerEnter", b);
					Send(b, "OnTriggerEnter", a);
				}
				else
				{
					Send(a, "OnCollisionEnter", Hit(a, b, bs[i], bs[j]));
					Send(b, "OnCollisionEnter", Hit(b, a, bs[j], bs[i]));
				}
			}
		}

		// The contact of "self" with "other": the middle of the overlap box, the normal along the axis of
		// least penetration, pointing from the other box towards this one.
		static Collision Hit(Collider self, Collider other, Bounds sb, Bounds ob)
		{
			Vector3 lo = Max(sb.min, ob.min), hi = Min(sb.max, ob.max), pen = hi - lo;
			int k = pen.x <= pen.y && pen.x <= pen.z ? 0 : pen.y <= pen.z ? 1 : 2;
			float sign = A(sb.center, k) >= A(ob.center, k) ? 1 : -1;
			Vector3 n = new Vector3(k == 0 ? sign : 0, k == 1 ? sign : 0, k == 2 ? sign : 0);
			var cp = new ContactPoint { point = (lo + hi) * 0.5f, normal = n, thisCollider = self, otherCollider = other };
			return new Collision { collider = other, contacts = new[] { cp } };
		}

		// To the collider's object and, as the engine does, to its Rigidbody's object when that is another one.
		static void Send(Collider c, string message, object arg)
		{
			GameObject go = c.gameObject;
			Rigidbody rb = c.attachedRigidbody;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		static Collider[] Colliders()
		{
			var list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)) as Collider[])
				if (c && c.enabled) list.Add(c);
			return list.ToArray();
		}

		static float A(Vector3 v, int k) { return k == 0 ? v.x : k == 1 ? v.y : v.z; }
		static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }
		static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }

		sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) p, (Collider, Collider) q)
			{
				return (ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2))
					|| (ReferenceEquals(p.Item1, q.Item2) && ReferenceEquals(p.Item2, q.Item1));
			}
			public int GetHashCode((Collider, Collider) p)
			{
				return RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
			}
		}
	}
}

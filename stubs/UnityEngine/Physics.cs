// Stand-in for Unity's physics: sphere colliders only (raycasts, sphere casts, overlaps, trigger enters), for running the scripts headless.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Sphere colliders are looked up through FindObjectsOfType on every call, and the casts, the
	/// overlap and the trigger pass all work from that list; the set of touching pairs is kept
	/// between calls to Simulate until Reset clears it.
	/// </summary>
	public enum ForceMode { Force = 0, VelocityChange = 2 }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// The Rigidbody on this object or its nearest parent.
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
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
			}
		}
	}

	// Holds its state; nothing integrates the velocity.
	public class Rigidbody : Component
	{
		public bool isKinematic, freezeRotation;
		public Vector3 velocity;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// Unlike Unity, this ignores both the mode and the body's mass: every call adds the
			// force straight to velocity, as VelocityChange would, where Unity's Force mode
			// divides by mass and scales by the physics time step.
			velocity = velocity + force;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform
		{
			get
			{
				if (collider == null) return null;
				Rigidbody rb = rigidbody;
				return rb != null ? rb.transform : collider.transform;
			}
		}
	}

	public static class Physics
	{
		public const int AllLayers = -1, DefaultRaycastLayers = -5;
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		static HashSet<(int, int)> touching = new HashSet<(int, int)>();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
		}

		// Colliders whose sphere touches the given one, in creation order.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (SphereCollider c in Candidates(layerMask))
				if (Vector3.Distance(position, c.WorldCenter) <= radius + c.WorldRadius) found.Add(c);
			return found.ToArray();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null) return;
			if (ignore) ignored.Add(Key(collider1, collider2));
			else ignored.Remove(Key(collider1, collider2));
		}

		// Once a frame before Update: OnTriggerEnter(other) to both objects of each pair of spheres that
		// began to overlap this frame, when at least one of them is a trigger.
		internal static void Simulate()
		{
			List<SphereCollider> all = Candidates(AllLayers);
			List<Rigidbody> bodies = all.ConvertAll(c => c.attachedRigidbody);
			HashSet<(int, int)> now = new HashSet<(int, int)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					SphereCollider a = all[i], b = all[j];
					// Unity sends trigger messages only when one collider of the pair has a
					// Rigidbody, and it also sends OnTriggerStay and OnTriggerExit; this stub
					// never checks for a body and raises OnTriggerEnter alone.
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject || (bodies[i] != null && bodies[i] == bodies[j])) continue;
					(int, int) key = Key(a, b);
					if (ignored.Contains(key) || Vector3.Distance(a.WorldCenter, b.WorldCenter) >= a.WorldRadius + b.WorldRadius) continue;
					now.Add(key);
					if (!touching.Contains(key)) entered.Add((a, b));
				}
			touching = now;
			foreach ((Collider a, Collider b) in entered)
			{
				Send(a, b);
				Send(b, a);
			}
		}

		internal static void Reset()
		{
			ignored.Clear();
			touching.Clear();
		}

		static void Send(Collider to, Collider other)
		{
			if (to == null || other == null || !to.enabled || !other.enabled) return;
			if (!to.gameObject.activeInHierarchy || !other.gameObject.activeInHierarchy) return;
			to.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
		}

		static (int, int) Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x, y) : (y, x);
		}

		static List<SphereCollider> Candidates(int layerMask)
		{
			List<SphereCollider> list = new List<SphereCollider>();
			foreach (SphereCollider c in Object.FindObjectsOfType<SphereCollider>())
				if (c.enabled && c.gameObject.activeInHierarchy && ((1 << c.gameObject.layer) & layerMask) != 0) list.Add(c);
			return list;
		}

		static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		// Nearest hit of a sphere of the given radius swept from origin along direction (radius 0: a ray).
		// Colliders that already contain the start are skipped, as Unity does.
		static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			float len = direction.magnitude;
			if (len < 1e-6f) return false;
			Vector3 d = direction * (1f / len);
			bool found = false;
			foreach (SphereCollider c in Candidates(layerMask))
			{
				Vector3 centre = c.WorldCenter;
				float r = c.WorldRadius;
				Vector3 oc = origin - centre;
				float b = Dot(oc, d), outside = Dot(oc, oc) - (r + radius) * (r + radius), disc = b * b - outside;
				if (outside <= 0f || b >= 0f || disc < 0f) continue;
				float t = -b - (float)System.Math.Sqrt(disc);
				if (t > maxDistance || (found && t >= hit.distance)) continue;
				Vector3 normal = (origin + d * t - centre).normalized;
				hit.collider = c;
				hit.distance = t;
				hit.normal = normal;
				hit.point = centre + normal * r;
				found = true;
			}
			return found;
		}
	}
}

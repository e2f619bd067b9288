// Stand-in for the Unity engine's physics: colliders as world-space boxes, ray and overlap queries over them,
// rigid bodies that forces move, and trigger/collision messages from overlapping bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public struct LayerMask
	{
		// the project's layer table (Global's layer names), Unity's built-in layers first
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "Walls", "Enemy", "Background", "UI", "Character", "FootPoint", "CameraLimit", "Blocker", "EnemyMesh", "UIBG", "UIFG", "UIShopGuide" };
		public int value;
		public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(s_names, name); }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	/// <summary>
	/// Every collider is treated as its world-space axis-aligned box here, for raycasts, overlaps
	/// and contacts alike, and a MeshCollider is treated as a unit cube. Unity tests the actual
	/// sphere, capsule and mesh shapes.
	/// </summary>
	public class Collider : Component
	{
		internal bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { for (Transform t = transform; t; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; } }
		// the collider's own box in local space
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }
		public Bounds bounds
		{
			get
			{
				Bounds b = LocalBox;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 c = b.center + Vector3.Scale(b.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					Vector3 w = transform.TransformPoint(c);
					min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
					max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			return new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
		}
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Physics.Cast(this, ray, distance, out hitInfo); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2f); } }
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;
		internal override Bounds LocalBox
		{
			get
			{
				Vector3 s = Vector3.one * radius * 2f;
				float h = Math.Max(height, radius * 2f);
				if (direction == 0) s.x = h; else if (direction == 1) s.y = h; else s.z = h;
				return new Bounds(center, s);
			}
		}
	}
	public class MeshCollider : Collider { }
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, height = 2f;
		internal override Bounds LocalBox { get { return new Bounds(center, new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f)); } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool isKinematic;
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// The velocity changes as soon as AddForce is called here. Unity applies added forces
		/// during its next physics step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		// moves the body over the flat ground of the levels: no gravity pulls it through the floor
		internal void Integrate()
		{
			if (isKinematic || velocity == Vector3.zero) return;
			transform.position += velocity * Time.fixedDeltaTime;
			velocity *= Math.Max(0f, 1f - drag * Time.fixedDeltaTime);
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static readonly HashSet<long> s_touching = new HashSet<long>();
		static readonly Dictionary<long, KeyValuePair<Collider, Collider>> s_pairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();

		static IEnumerable<Collider> Colliders(int mask)
		{
			foreach (GameObject go in Engine.LiveObjects())
				if (go.m_active && ((1 << go.layer) & mask) != 0)
					foreach (Component c in go.m_components)
						if (c is Collider col && col.m_enabled && !c.m_destroyed) yield return col;
		}

		internal static bool Cast(Collider c, Ray ray, float distance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float d;
			if (!c.bounds.IntersectRay(ray, out d) || d > distance) return false;
			Vector3 p = ray.GetPoint(d);
			Bounds b = c.bounds;
			Vector3 n = Vector3.zero, rel = p - b.center;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float gap = b.extents[i] - Math.Abs(rel[i]);
				if (gap < best) { best = gap; n = Vector3.zero; n[i] = rel[i] >= 0 ? 1f : -1f; }
			}
			hit = new RaycastHit { point = p, distance = d, collider = c, normal = n };
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			Ray ray = new Ray(origin, direction);
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				RaycastHit h;
				if (Cast(c, ray, distance, out h)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return RaycastAll(ray.origin, ray.direction, distance, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			Vector3 d = end - start;
			return d.sqrMagnitude > 0f && Raycast(start, d, d.magnitude, layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end) { return Linecast(start, end, DefaultRaycastLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders(layerMask).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, ~0); }
		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask)
		{
			Vector3 min = new Vector3(Math.Min(start.x, end.x), Math.Min(start.y, end.y), Math.Min(start.z, end.z)) - Vector3.one * radius;
			Vector3 max = new Vector3(Math.Max(start.x, end.x), Math.Max(start.y, end.y), Math.Max(start.z, end.z)) + Vector3.one * radius;
			Bounds capsule = new Bounds((min + max) * 0.5f, max - min);
			return Colliders(layerMask).Any(c => c.bounds.Intersects(capsule));
		}

		// each frame: bodies move, then overlapping bounds send the trigger and collision messages
		internal static void Step()
		{
			List<Collider> all = Colliders(~0).ToList();
			foreach (Collider c in all) { Rigidbody r = c.GetComponent<Rigidbody>(); if (r) r.Integrate(); }
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < all.Count; i++)
			{
				Bounds bi = all[i].bounds;
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (a.gameObject == b.gameObject || !bi.Intersects(b.bounds)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					// Trigger messages are sent here even when neither collider has a Rigidbody.
					// Unity sends trigger messages only when one side has a Rigidbody (or a
					// CharacterController).
					if (!trigger && !a.attachedRigidbody && !b.attachedRigidbody) continue;
					long key = ((long)Math.Min(a.m_id, b.m_id) << 32) | (uint)Math.Max(a.m_id, b.m_id);
					now.Add(key);
					s_pairs[key] = new KeyValuePair<Collider, Collider>(a, b);
					Notify(a, b, trigger, s_touching.Contains(key) ? "Stay" : "Enter");
				}
			}
			foreach (long key in s_touching)
				if (!now.Contains(key))
				{
					var p = s_pairs[key];
					if (p.Key && p.Value) Notify(p.Key, p.Value, p.Key.isTrigger || p.Value.isTrigger, "Exit");
					s_pairs.Remove(key);
				}
			s_touching.Clear();
			s_touching.UnionWith(now);
		}
		static void Notify(Collider a, Collider b, bool trigger, string phase)
		{
			if (trigger)
			{
				Messages.Send(a.gameObject, "OnTrigger" + phase, b);
				Messages.Send(b.gameObject, "OnTrigger" + phase, a);
			}
			else
			{
				Messages.Send(a.gameObject, "OnCollision" + phase, new Collision { collider = b });
				Messages.Send(b.gameObject, "OnCollision" + phase, new Collision { collider = a });
			}
		}
	}
}

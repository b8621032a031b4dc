// Stand-in for the Unity engine: 2D physics as axis-aligned boxes (bodies, colliders, queries, layers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		/// <summary>
		/// Layer names come from this fixed table, not from project settings as in Unity;
		/// NameToLayer gives -1 for a name not in it, as Unity does.
		/// </summary>
		static readonly string[] names = new string[32];
		static LayerMask()
		{
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
			names[8] = "Ground"; names[9] = "Player"; names[10] = "Enemy"; names[11] = "Hazard"; names[12] = "Projectile";
			names[13] = "PowerUp"; names[14] = "Coin";
		}
		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
	}

	public sealed class Rigidbody2D : Component
	{
		Vector2 v;
		bool sleeping;
		public Vector2 velocity { get => v; set { v = value; sleeping = false; } }
		public bool isKinematic { get; set; }
		public float gravityScale { get; set; } = 1f;
		public void Sleep() { sleeping = true; v = Vector2.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() => sleeping;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }
		internal Vector2 offset;
		/// <summary>The body on this object or the nearest parent.</summary>
		internal Rigidbody2D attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parentT)
				{
					var rb = t.gameObject.GetComponent<Rigidbody2D>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		internal virtual Vector2 LocalSize => Vector2.one;
		/// <summary>An axis-aligned box from the transform's position and scale.</summary>
		public Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				var c = transform.position + (Vector3)new Vector2(offset.x * s.x, offset.y * s.y);
				var size = LocalSize;
				return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}
		internal bool Live => !wasDestroyed && isEnabledFlag && hostGO.activeInHierarchy;
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		/// <summary>Legacy name of offset.</summary>
		public Vector2 center { get => offset; set => offset = value; }
		internal override Vector2 LocalSize => size;
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		/// <summary>
		/// Every collider is handled as an axis-aligned box with rotation ignored, so a circle
		/// becomes a square of side 2 × radius, scaled per axis, where Unity tests the true circle.
		/// </summary>
		internal override Vector2 LocalSize => new Vector2(radius * 2, radius * 2);
	}

	public sealed class PhysicsMaterial2D : Object
	{
		public PhysicsMaterial2D(string name) { this.name = name; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; internal set; }
		public Collider2D collider { get; internal set; }
	}

	public class Physics2D
	{
		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
		static readonly bool[,] ignored = new bool[32, 32];
		static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();
		const float Eps = 1e-4f;

		internal static void Reset()
		{
			gravity = new Vector2(0, -9.81f);
			Array.Clear(ignored, 0, ignored.Length);
			contacts.Clear();
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (layer1 < 0 || layer2 < 0) return;
			ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
		}

		static bool Overlaps(Bounds a, Bounds b) =>
			a.min.x <= b.max.x + Eps && b.min.x <= a.max.x + Eps && a.min.y <= b.max.y + Eps && b.min.y <= a.max.y + Eps;

		static bool InMask(Collider2D c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

		/// <summary>One fixed step: bodies move, non-trigger bodies land on non-trigger colliders below, then contacts send messages.</summary>
		internal static void Step(float dt)
		{
			var live = Engine.colliders.Where(c => c.Live).ToArray();
			var body = live.Select(c => c.attachedRigidbody).ToArray();
			foreach (var rb in Engine.bodies.ToArray())
			{
				if (rb.wasDestroyed || !rb.gameObject.activeInHierarchy || rb.IsSleeping()) continue;
				var v = rb.velocity;
				if (!rb.isKinematic) v += gravity * rb.gravityScale * dt;
				var own = live.Where((c, i) => !c.isTrigger && ReferenceEquals(body[i], rb)).ToArray();
				float oldBottom = own.Length > 0 ? own.Min(c => c.bounds.min.y) : 0;
				var t = rb.transform;
				t.position = t.position + (Vector3)(v * dt);
				// Only a falling, non-kinematic body is stopped, by lifting it onto the highest
				// top its boxes passed through this step; sideways and upward overlaps are never
				// pushed apart, unlike Unity, whose solver separates colliders in every direction.
				if (!rb.isKinematic && v.y <= 0 && own.Length > 0)
				{
					float newBottom = own.Min(c => c.bounds.min.y);
					float? top = null;
					for (int i = 0; i < live.Length; i++)
					{
						var o = live[i];
						if (o.isTrigger || ReferenceEquals(body[i], rb)) continue;
						var ob = o.bounds;
						if (ob.max.y > oldBottom + Eps || ob.max.y < newBottom - Eps) continue;
						foreach (var c in own)
						{
							var cb = c.bounds;
							if (ignored[c.gameObject.layer, o.gameObject.layer]) continue;
							if (cb.max.x > ob.min.x + Eps && ob.max.x > cb.min.x + Eps && (top == null || ob.max.y > top)) top = ob.max.y;
						}
					}
					if (top != null)
					{
						t.position = t.position + new Vector3(0, top.Value - newBottom, 0);
						v.y = 0;
					}
				}
				rb.velocity = v;
			}
			Contacts(live, body);
		}

		static void Contacts(Collider2D[] live, Rigidbody2D[] body)
		{
			var box = live.Select(c => c.bounds).ToArray();
			var now = new Dictionary<(Collider2D, Collider2D), bool>();
			for (int i = 0; i < live.Length; i++)
				for (int j = i + 1; j < live.Length; j++)
				{
					Collider2D a = live[i], b = live[j];
					Rigidbody2D ra = body[i], rb = body[j];
					if (ReferenceEquals(ra, rb) || !Overlaps(box[i], box[j])) continue;
					if (ignored[a.gameObject.layer, b.gameObject.layer]) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					now[(a, b)] = trigger;
				}
			foreach (var kv in now)
				Notify(kv.Key.Item1, kv.Key.Item2, kv.Value, contacts.ContainsKey(kv.Key) ? "Stay2D" : "Enter2D");
			foreach (var kv in contacts)
				if (!now.ContainsKey(kv.Key) && !kv.Key.Item1.wasDestroyed && !kv.Key.Item2.wasDestroyed)
					Notify(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit2D");
			contacts = now;
		}

		static void Notify(Collider2D a, Collider2D b, bool trigger, string suffix)
		{
			Send(a, b, trigger, suffix);
			Send(b, a, trigger, suffix);
		}

		static void Send(Collider2D self, Collider2D other, bool trigger, string suffix)
		{
			if (self.wasDestroyed || other.wasDestroyed) return;
			var body = self.attachedRigidbody;
			object arg = trigger ? other : new Collision2D { collider = other };
			Engine.SendPhysics(self.gameObject, body?.gameObject, (trigger ? "OnTrigger" : "OnCollision") + suffix, arg);
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
		{
			int n = 0;
			foreach (var c in Engine.colliders)
			{
				if (n >= results.Length) break;
				if (!c.Live || !InMask(c, layerMask)) continue;
				var b = c.bounds;
				float dx = Math.Max(b.min.x - point.x, Math.Max(0, point.x - b.max.x));
				float dy = Math.Max(b.min.y - point.y, Math.Max(0, point.y - b.max.y));
				if (dx * dx + dy * dy <= radius * radius) results[n++] = c;
			}
			return n;
		}

		/// <summary>The nearest collider box the ray meets (a box holding the origin is hit at the origin).</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			// The hit fills only the collider and the entry point of the nearest box, where
			// Unity's hit also carries normal, distance and fraction.
			var dir = direction.normalized;
			var best = new RaycastHit2D();
			float bestT = float.PositiveInfinity;
			foreach (var c in Engine.colliders)
			{
				if (!c.Live || !InMask(c, layerMask)) continue;
				var b = c.bounds;
				float tmin = 0, tmax = distance;
				bool hit = true;
				for (int axis = 0; axis < 2 && hit; axis++)
				{
					float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
					float lo = axis == 0 ? b.min.x : b.min.y, hi = axis == 0 ? b.max.x : b.max.y;
					if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) hit = false; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) (t1, t2) = (t2, t1);
					if (t1 > tmin) tmin = t1;
					tmax = Math.Min(tmax, t2);
					if (tmin > tmax) hit = false;
				}
				if (hit && tmin < bestT)
				{
					bestT = tmin;
					best = new RaycastHit2D { collider = c, point = origin + dir * tmin };
				}
			}
			return best;
		}
	}
}

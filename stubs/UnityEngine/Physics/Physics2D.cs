// Stand-in for the Unity engine: Physics2D (fixed-step 2D physics, contact messages, queries), Collision2D, RaycastHit2D.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics2D
	{
		/// <summary>Unity's default query layers: every layer but "Ignore Raycast".</summary>
		const int DefaultRaycastLayers = ~(1 << 2);
		/// <summary>Solid shapes this close still touch (a body resting against a wall stays in contact).</summary>
		const float ContactSkin = 0.01f;
		const int SeparationPasses = 4;

		/// <summary>Two colliders, in a fixed order, compared by reference.</summary>
		struct Pair : IEquatable<Pair>
		{
			public readonly Collider2D a, b;
			public Pair(Collider2D x, Collider2D y)
			{
				bool swap = x.GetInstanceID() > y.GetInstanceID();
				a = swap ? y : x; b = swap ? x : y;
			}
			public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
			public override int GetHashCode() { return a.GetInstanceID() * 397 ^ b.GetInstanceID(); }
		}

		static bool hooked;
		static readonly HashSet<Pair> ignored = new HashSet<Pair>();
		/// <summary>Pairs in contact after the last step, and whether each is a trigger contact.</summary>
		static Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>();

		/// <summary>Runs the physics after each fixed step (called once the first body or collider type is used).</summary>
		internal static void Hook()
		{
			if (hooked) return;
			hooked = true;
			Engine.FixedStepDone += Step;
		}

		static readonly HashSet<int> ignoredLayers = new HashSet<int>();
		/// <summary>The project's layer collision matrix: colliders on the two layers never meet.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
			if (ignore) ignoredLayers.Add(key); else ignoredLayers.Remove(key);
		}
		static bool LayersIgnored(Collider2D a, Collider2D b)
		{
			int l1 = a.gameObject.layer, l2 = b.gameObject.layer;
			return ignoredLayers.Contains(Math.Min(l1, l2) * 32 + Math.Max(l1, l2));
		}

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
		{
			Pair p = new Pair(collider1, collider2);
			if (ignore) ignored.Add(p); else ignored.Remove(p);
		}

		/// <summary>Every collider the ray meets within distance, nearest first (triggers too; a ray from inside meets at 0).</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			if (direction.sqrMagnitude < 1e-12f) return hits.ToArray();
			Vector2 dir = direction.normalized;
			foreach (Collider2D c in Colliders(Engine.LiveObjects()))
			{
				float t; Vector2 normal;
				if (InMask(c, layerMask) && c.WorldShape().Ray(origin, dir, out t, out normal) && t <= distance)
					hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, normal = normal, distance = t });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		/// <summary>Every collider that overlaps or touches the circle.</summary>
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			Shape2D circle = Shape2D.Circle(point, radius);
			Vector2 normal;
			return Colliders(Engine.LiveObjects()).Where(c => InMask(c, layerMask) && Shape2D.Contact(circle, c.WorldShape(), out normal) >= 0).ToArray();
		}

		static bool InMask(Collider2D c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

		/// <summary>Enabled colliders on active objects.</summary>
		static List<Collider2D> Colliders(IEnumerable<GameObject> objects)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (GameObject go in objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
					{
						Collider2D col = c as Collider2D;
						if (col != null && !col.destroyed && col.enabled) found.Add(col);
					}
			return found;
		}

		/// <summary>One physics step: bodies move, solid shapes are pushed apart, then contacts are told.</summary>
		static void Step()
		{
			GameObject[] objects = Engine.LiveObjects().ToArray();
			HashSet<GameObject> live = new HashSet<GameObject>(objects);
			ignored.RemoveWhere(p => p.a.destroyed || p.b.destroyed);

			foreach (GameObject go in objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is Rigidbody2D && !c.destroyed) ((Rigidbody2D)c).Advance(Time.fixedDeltaTime);

			List<Collider2D> cols = Colliders(objects);
			int n = cols.Count;
			Shape2D[] shapes = new Shape2D[n];
			Rigidbody2D[] bodies = new Rigidbody2D[n];
			Dictionary<Rigidbody2D, List<int>> parts = new Dictionary<Rigidbody2D, List<int>>();
			for (int i = 0; i < n; i++)
			{
				shapes[i] = cols[i].WorldShape();
				bodies[i] = cols[i].Body;
				if (bodies[i] == null) continue;
				if (!parts.ContainsKey(bodies[i])) parts[bodies[i]] = new List<int>();
				parts[bodies[i]].Add(i);
			}

			// Pairs that may touch: at least one has a body, not both on the same body, not ignored.
			List<Tuple<int, int>> pairs = new List<Tuple<int, int>>();
			for (int i = 0; i < n; i++)
			{
				if (bodies[i] == null) continue;
				for (int j = 0; j < n; j++)
				{
					if (j == i || ReferenceEquals(bodies[j], bodies[i]) || (bodies[j] != null && j < i)) continue;
					if (!Shape2D.Near(shapes[i], shapes[j], ContactSkin) || ignored.Contains(new Pair(cols[i], cols[j])) || LayersIgnored(cols[i], cols[j])) continue;
					pairs.Add(Tuple.Create(i, j));
				}
			}

			// Solid shapes that overlap are pushed apart: a body out of a static collider, two bodies half each.
			Vector2 normal;
			for (int pass = 0; pass < SeparationPasses; pass++)
			{
				bool moved = false;
				foreach (Tuple<int, int> p in pairs)
				{
					int i = p.Item1, j = p.Item2;
					if (cols[i].isTrigger || cols[j].isTrigger) continue;
					float depth = Shape2D.Contact(shapes[i], shapes[j], out normal);
					if (depth <= 0) continue;
					moved = true;
					Separate(bodies[i], bodies[j], normal, depth, Math.Max(cols[i].Bounciness, cols[j].Bounciness), shapes, parts);
				}
				if (!moved) break;
			}

			Dictionary<Pair, bool> now = new Dictionary<Pair, bool>();
			foreach (Tuple<int, int> p in pairs)
			{
				bool trigger = cols[p.Item1].isTrigger || cols[p.Item2].isTrigger;
				if (Shape2D.Contact(shapes[p.Item1], shapes[p.Item2], out normal) > (trigger ? 0 : -ContactSkin))
					now[new Pair(cols[p.Item1], cols[p.Item2])] = trigger;
			}
			Dictionary<Pair, bool> before = touching;
			touching = now;
			foreach (KeyValuePair<Pair, bool> kv in now) Tell(kv.Key, kv.Value, before.ContainsKey(kv.Key) ? "Stay" : "Enter", live);
			foreach (KeyValuePair<Pair, bool> kv in before) if (!now.ContainsKey(kv.Key)) Tell(kv.Key, kv.Value, "Exit", live);
		}

		/// <summary>Pushes a (against the normal) and b (along it) apart and takes away the speed that closes them,
		/// each by its share of the inverse masses (a static collider does not move).</summary>
		static void Separate(Rigidbody2D a, Rigidbody2D b, Vector2 normal, float depth, float bounce, Shape2D[] shapes, Dictionary<Rigidbody2D, List<int>> parts)
		{
			float wa = a != null ? 1f / a.mass : 0f, wb = b != null ? 1f / b.mass : 0f, total = wa + wb;
			if (a != null) Move(a, normal * (-depth * wa / total), shapes, parts);
			if (b != null) Move(b, normal * (depth * wb / total), shapes, parts);
			Vector2 va = a != null ? a.velocity : Vector2.zero, vb = b != null ? b.velocity : Vector2.zero;
			float closing = Vector2.Dot(vb - va, normal);
			if (closing >= 0) return;
			Vector2 impulse = normal * (-(1 + bounce) * closing / total);
			if (a != null) a.velocity -= impulse * wa;
			if (b != null) b.velocity += impulse * wb;
		}

		static void Move(Rigidbody2D body, Vector2 delta, Shape2D[] shapes, Dictionary<Rigidbody2D, List<int>> parts)
		{
			body.transform.position += new Vector3(delta.x, delta.y, 0);
			foreach (int i in parts[body]) shapes[i].center += delta;
		}

		static void Tell(Pair p, bool trigger, string phase, HashSet<GameObject> live)
		{
			Deliver(p.a, p.b, trigger, phase, live);
			Deliver(p.b, p.a, trigger, phase, live);
		}

		/// <summary>Sends the message to every MonoBehaviour on the collider's object and on its body's object.</summary>
		static void Deliver(Collider2D self, Collider2D other, bool trigger, string phase, HashSet<GameObject> live)
		{
			GameObject go = self.gameObject;
			if (!live.Contains(go) || go.destroyed || !go.activeInHierarchy) return;
			object[] args = { trigger ? (object)other : new Collision2D(other) };
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
			SendAll(go, message, args);
			Rigidbody2D body = self.Body;
			if (body != null && body.gameObject != go) SendAll(body.gameObject, message, args);
		}

		static void SendAll(GameObject go, string message, object[] args)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Engine.Send(c, message, args);
		}
	}

	/// <summary>What a collision message tells about the other side.</summary>
	public class Collision2D
	{
		/// <summary>The other collider.</summary>
		public readonly Collider2D collider;
		/// <summary>The other side's body object if it has a body, else its collider's object.</summary>
		public readonly GameObject gameObject;

		internal Collision2D(Collider2D other)
		{
			collider = other;
			Rigidbody2D body = other.Body;
			gameObject = body != null ? body.gameObject : other.gameObject;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal;
		public float distance;
	}
}

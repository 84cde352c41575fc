// Stand-in for the Unity engine: Collider2D with box, circle and polygon (by its bounds) shapes, and PhysicsMaterial2D.
using System;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;
		public bool isTrigger;
		/// <summary>Bounciness of the contacts (the larger of the two colliders' counts); none is 0.</summary>
		public PhysicsMaterial2D sharedMaterial;

		static Collider2D() { Physics2D.Hook(); }

		/// <summary>The body the collider moves with: on its own object or the nearest parent (null: static).</summary>
		internal Rigidbody2D Body { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal float Bounciness { get { return sharedMaterial != null ? sharedMaterial.bounciness : 0f; } }

		/// <summary>World-space box around the shape.</summary>
		public Bounds bounds
		{
			get
			{
				Shape2D s = WorldShape();
				return new Bounds(new Vector3(s.center.x, s.center.y, transform.position.z), new Vector3(s.half.x * 2, s.half.y * 2, 0));
			}
		}

		/// <summary>The shape in the world: the transform's position and lossy scale (rotation is ignored).</summary>
		internal Shape2D WorldShape()
		{
			Vector3 p = transform.position, s = transform.lossyScale;
			return Shape(new Vector2(p.x, p.y), new Vector2(s.x, s.y));
		}
		internal abstract Shape2D Shape(Vector2 position, Vector2 scale);
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Shape2D Shape(Vector2 position, Vector2 scale)
		{
			return Shape2D.Box(position + Vector2.Scale(offset, scale), Shape2D.Abs(Vector2.Scale(size, scale)) * 0.5f);
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Shape2D Shape(Vector2 position, Vector2 scale)
		{
			return Shape2D.Circle(position + Vector2.Scale(offset, scale), radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y)));
		}
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		/// <summary>The outline in local space; it collides as the box around it.</summary>
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		internal override Shape2D Shape(Vector2 position, Vector2 scale)
		{
			Vector2 min = points[0], max = points[0];
			foreach (Vector2 p in points)
			{
				min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
				max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
			}
			Vector2 center = offset + (min + max) * 0.5f;
			return Shape2D.Box(position + Vector2.Scale(center, scale), Shape2D.Abs(Vector2.Scale(max - min, scale)) * 0.5f);
		}
	}

	public sealed class PhysicsMaterial2D : Object
	{
		public float bounciness;
	}
}

// Stand-in for the Unity engine: the geometry of the 2D physics (axis-aligned boxes and circles: overlap, ray).
using System;

namespace UnityEngine
{
	/// <summary>A world-space box (half extents) or circle (radius in half.x).</summary>
	internal struct Shape2D
	{
		public Vector2 center, half;
		public bool circle;

		public static Shape2D Box(Vector2 center, Vector2 half) { return new Shape2D { center = center, half = half }; }
		public static Shape2D Circle(Vector2 center, float radius) { return new Shape2D { center = center, half = new Vector2(radius, radius), circle = true }; }
		public static Vector2 Abs(Vector2 v) { return new Vector2(Math.Abs(v.x), Math.Abs(v.y)); }

		/// <summary>True when the boxes around both shapes come within margin of each other.</summary>
		public static bool Near(Shape2D a, Shape2D b, float margin)
		{
			return Math.Abs(a.center.x - b.center.x) <= a.half.x + b.half.x + margin && Math.Abs(a.center.y - b.center.y) <= a.half.y + b.half.y + margin;
		}

		/// <summary>How deep b reaches into a (negative: the gap between them); normal points from a towards b.</summary>
		public static float Contact(Shape2D a, Shape2D b, out Vector2 normal)
		{
			Vector2 d = b.center - a.center;
			if (a.circle && b.circle)
			{
				float dist = d.magnitude;
				normal = dist > 1e-6f ? d / dist : Vector2.up;
				return a.half.x + b.half.x - dist;
			}
			if (!a.circle && !b.circle)
			{
				float px = a.half.x + b.half.x - Math.Abs(d.x), py = a.half.y + b.half.y - Math.Abs(d.y);
				if (px < py) { normal = new Vector2(d.x < 0 ? -1 : 1, 0); return px; }
				normal = new Vector2(0, d.y < 0 ? -1 : 1);
				return py;
			}
			if (a.circle)
			{
				float depth = Contact(b, a, out normal);
				normal = -normal;
				return depth;
			}
			// a is a box, b a circle of radius r.
			float r = b.half.x;
			float fx = a.half.x - Math.Abs(d.x), fy = a.half.y - Math.Abs(d.y);
			if (fx >= 0 && fy >= 0)
			{
				// The circle's centre is inside the box: out through the nearest side.
				if (fx < fy) { normal = new Vector2(d.x < 0 ? -1 : 1, 0); return r + fx; }
				normal = new Vector2(0, d.y < 0 ? -1 : 1);
				return r + fy;
			}
			Vector2 closest = new Vector2(Mathf.Clamp(d.x, -a.half.x, a.half.x), Mathf.Clamp(d.y, -a.half.y, a.half.y));
			Vector2 away = d - closest;
			float gap = away.magnitude;
			normal = away / gap;
			return r - gap;
		}

		/// <summary>Where a ray (unit direction) first meets the shape; a ray that starts inside meets it at 0.</summary>
		public bool Ray(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
		{
			distance = 0;
			normal = -dir;
			Vector2 m = origin - center;
			if (circle)
			{
				float r = half.x, b = Vector2.Dot(m, dir), c = m.sqrMagnitude - r * r;
				if (c <= 0) return true;
				float disc = b * b - c;
				if (b > 0 || disc < 0) return false;
				distance = -b - (float)Math.Sqrt(disc);
				normal = (m + dir * distance) / r;
				return true;
			}
			if (Math.Abs(m.x) <= half.x && Math.Abs(m.y) <= half.y) return true;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			for (int axis = 0; axis < 2; axis++)
			{
				if (Math.Abs(dir[axis]) < 1e-9f)
				{
					if (Math.Abs(m[axis]) > half[axis]) return false;
					continue;
				}
				float t1 = (-half[axis] - m[axis]) / dir[axis], t2 = (half[axis] - m[axis]) / dir[axis];
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if (near > enter)
				{
					enter = near;
					normal = Vector2.zero;
					normal[axis] = dir[axis] > 0 ? -1 : 1;
				}
				exit = Math.Min(exit, far);
			}
			if (enter > exit || enter < 0) return false;
			distance = enter;
			return true;
		}
	}
}

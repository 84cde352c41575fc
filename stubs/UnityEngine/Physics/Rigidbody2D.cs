// Stand-in for the Unity engine: Rigidbody2D (a body that the 2D physics step moves by its velocity or MovePosition).
using System;

namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		/// <summary>Units per second; runtime state, so a clone starts at rest.</summary>
		[NonSerialized] public Vector2 velocity;
		[NonSerialized] Vector2? moveTarget;
		/// <summary>Contacts share their push and their impulse by inverse mass.</summary>
		public float mass = 1f;

		static Rigidbody2D() { Physics2D.Hook(); }

		/// <summary>The body's place in the world (the transform's x and y; z is kept).</summary>
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		/// <summary>The body reaches the position at the next physics step (and still collides there).</summary>
		public void MovePosition(Vector2 target) { moveTarget = target; }

		/// <summary>One physics step: to the MovePosition target if one is pending, else along the velocity.</summary>
		internal void Advance(float dt)
		{
			if (moveTarget.HasValue) { position = moveTarget.Value; moveTarget = null; }
			else if (velocity.x != 0 || velocity.y != 0) position += velocity * dt;
		}
	}
}

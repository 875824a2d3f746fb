// Stand-in for Unity's physics components (Collider and its shapes, Collision): colliders hold their shape and state; nothing is simulated, so no contact happens by itself.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool on = true;
		public bool enabled { get { return on; } set { on = value; } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 1f;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public struct ContactPoint
	{
		/// <summary>A contact for a test to hand to OnCollisionEnter (the engine makes none itself).</summary>
		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			this.point = point; this.normal = normal; this.thisCollider = thisCollider; this.otherCollider = otherCollider;
		}
		public Vector3 point { get; }
		public Vector3 normal { get; }
		public Collider thisCollider { get; }
		public Collider otherCollider { get; }
	}

	/// <summary>What OnCollisionEnter/Stay/Exit receive; nothing simulates contacts, so only a test makes one.</summary>
	public class Collision
	{
		public Collision() { contacts = new ContactPoint[0]; }
		/// <summary>A collision with another collider, for a test to hand to OnCollisionEnter.</summary>
		public Collision(Collider other, params ContactPoint[] contacts)
		{
			collider = other;
			this.contacts = contacts ?? new ContactPoint[0];
		}
		public Collider collider { get; }
		public ContactPoint[] contacts { get; }
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
	}
}

// Stand-in for Unity's physics components (Collider and its shapes, Rigidbody, Collision): colliders hold their shape and state; nothing is simulated, the frame loop only reports overlaps as contacts (EngineLoop).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool on = true;
		public bool enabled { get { return on; } set { on = value; } }
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>The shape in the world as a core (a point, a segment, a box) and a radius around it: the core's point nearest to p.</summary>
		internal virtual Vector3 Core(Vector3 p) { return transform.position; }
		internal virtual float Radius { get { return 0f; } }
		internal float Scaled(float r) { var s = transform.lossyScale; return r * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Vector3 Core(Vector3 p) { return transform.TransformPoint(center); }
		internal override float Radius { get { return Scaled(radius); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 1f;
		/// <summary>The axis: 0 x, 1 y, 2 z.</summary>
		public int direction { get; set; } = 1;
		internal override Vector3 Core(Vector3 p)
		{
			var axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float half = Math.Max(0f, height * 0.5f - radius);
			Vector3 a = transform.TransformPoint(center - axis * half), b = transform.TransformPoint(center + axis * half), ab = b - a;
			float t = ab.sqrMagnitude < 1e-8f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
			return a + ab * t;
		}
		internal override float Radius { get { return Scaled(radius); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Vector3 Core(Vector3 p)
		{
			var l = transform.InverseTransformPoint(p) - center;
			var h = size * 0.5f;
			return transform.TransformPoint(center + new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z)));
		}
	}

	/// <summary>Marks the object as a body the physics engine moves; here it only makes its colliders' overlaps reported.</summary>
	public class Rigidbody : Component
	{
	}

	public struct ContactPoint
	{
		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			this.point = point; this.normal = normal; this.thisCollider = thisCollider; this.otherCollider = otherCollider;
		}
		public Vector3 point { get; }
		public Vector3 normal { get; }
		public Collider thisCollider { get; }
		public Collider otherCollider { get; }
	}

	/// <summary>What OnCollisionEnter/Stay/Exit receive: the other collider and the contact where the shapes meet.</summary>
	public class Collision
	{
		public Collision() { contacts = new ContactPoint[0]; }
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

// Stand-in for Unity's engine: colliders, Physics raycasts, Rigidbody2D and 2D collision callbacks.
// A box collider is as big as its size (if one was set), else as its object's sprite, else a unit box,
// times the world scale; rotation is not applied to boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		internal virtual Bounds WorldBounds()
		{
			return Physics.Box(this, null);
		}
	}

	public sealed class BoxCollider : Collider
	{
		private Vector3? sizeSet;

		public Vector3 size
		{
			get { return sizeSet ?? Physics.AutoSize(this); }
			set { sizeSet = value; }
		}

		internal override Bounds WorldBounds()
		{
			return Physics.Box(this, sizeSet);
		}
	}

	public class Collider2D : Behaviour
	{
		internal virtual Bounds WorldBounds()
		{
			return Physics.Box(this, null);
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		private Vector3? sizeSet;

		public Vector2 size
		{
			get { return sizeSet ?? Physics.AutoSize(this); }
			set { sizeSet = value; }
		}

		internal override Bounds WorldBounds()
		{
			return Physics.Box(this, sizeSet);
		}
	}

	public struct RaycastHit
	{
		private Collider hitCollider;
		internal float distance;

		internal RaycastHit(Collider collider, float distance)
		{
			hitCollider = collider;
			this.distance = distance;
		}

		public Collider collider { get { return hitCollider; } }

		public Transform transform { get { return hitCollider == null ? null : hitCollider.transform; } }
	}

	public sealed class Collision2D
	{
		internal Collision2D(Collider2D collider)
		{
			this.collider = collider;
		}

		public Collider2D collider { get; private set; }
	}

	// Moved in the physics step of each frame: forces (F / mass * dt) and gravity (if gravityScale is set)
	// change the velocity, the velocity moves the object. Kinematic bodies are not moved.
	public sealed class Rigidbody2D : Component
	{
		[NonSerialized] private Vector2 force;

		public Vector2 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public float gravityScale { get; set; }
		public bool isKinematic { get; set; }

		public void AddForce(Vector2 force)
		{
			this.force += force;
		}

		internal void Move(float dt)
		{
			if (!isKinematic)
			{
				velocity += force * (dt / mass) + new Vector2(0f, -9.81f * gravityScale * dt);
				transform.position += (Vector3)(velocity * dt);
			}
			force = Vector2.zero;
		}
	}

	public class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		// Every enabled collider of an active object the ray enters within maxDistance, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Live<Collider>())
			{
				float d;
				if (c.enabled && Enters(c.WorldBounds(), ray, out d) && d <= maxDistance) hits.Add(new RaycastHit(c, d));
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		// Slab test; a ray that starts inside a box does not hit it (as in Unity).
		private static bool Enters(Bounds b, Ray r, out float distance)
		{
			float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
			float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
			double tMin = double.NegativeInfinity, tMax = double.PositiveInfinity;
			distance = 0f;
			for (int k = 0; k < 3; k++)
			{
				if (d[k] == 0f)
				{
					if (o[k] < lo[k] || o[k] > hi[k]) return false;
					continue;
				}
				double t1 = (lo[k] - o[k]) / d[k], t2 = (hi[k] - o[k]) / d[k];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
			}
			distance = (float)tMin;
			return tMin <= tMax && tMin >= 0;
		}

		internal static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (GameObject g in EngineHost.objects.ToArray())
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray())
					if (c is T t && !c.destroyed) yield return t;
			}
		}

		internal static Vector3 AutoSize(Component c)
		{
			SpriteRenderer sr = c.GetComponent<SpriteRenderer>();
			return sr != null && sr.sprite != null ? sr.sprite.bounds.size : Vector3.one;
		}

		internal static Bounds Box(Component c, Vector3? size)
		{
			Transform t = c.transform;
			Vector3 s = t.lossyScale;
			s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			if (size == null)
			{
				SpriteRenderer sr = c.GetComponent<SpriteRenderer>();
				if (sr != null && sr.sprite != null)
				{
					Bounds b = sr.sprite.bounds;
					return new Bounds(t.TransformPoint(b.center), Vector3.Scale(b.size, s));
				}
			}
			return new Bounds(t.position, Vector3.Scale(size ?? Vector3.one, s));
		}

		// The physics step: bodies move, then boxes of which at least one has a non-kinematic body and
		// that start to overlap (in x and y) send OnCollisionEnter2D to every script of both objects.
		internal static void Step2D(float dt, HashSet<long> contacts)
		{
			foreach (Rigidbody2D rb in Live<Rigidbody2D>()) rb.Move(dt);
			List<BoxCollider2D> boxes = Live<BoxCollider2D>().Where(b => b.enabled).ToList();
			List<BoxCollider2D[]> enter = new List<BoxCollider2D[]>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
				{
					BoxCollider2D a = boxes[i], b = boxes[j];
					if (a.go == b.go) continue;
					long key = ((long)Math.Min(a.id, b.id) << 32) | (uint)Math.Max(a.id, b.id);
					if ((Dynamic(a) || Dynamic(b)) && Overlap(a.WorldBounds(), b.WorldBounds()))
					{
						if (contacts.Add(key)) enter.Add(new[] { a, b });
					}
					else contacts.Remove(key);
				}
			foreach (BoxCollider2D[] pair in enter)
			{
				Collide(pair[0], pair[1]);
				Collide(pair[1], pair[0]);
			}
		}

		private static bool Dynamic(Collider2D c)
		{
			Rigidbody2D rb = c.GetComponent<Rigidbody2D>();
			return rb != null && !rb.isKinematic;
		}

		private static bool Overlap(Bounds a, Bounds b)
		{
			return Math.Abs(a.center.x - b.center.x) < (a.size.x + b.size.x) / 2
				&& Math.Abs(a.center.y - b.center.y) < (a.size.y + b.size.y) / 2;
		}

		// Collision messages reach disabled scripts too, as in Unity.
		private static void Collide(Collider2D self, Collider2D other)
		{
			if (self.destroyed) return;
			foreach (Component c in self.go.components.ToArray())
				if (c is MonoBehaviour && c.awoken && !c.destroyed) Lifecycle.Send(c, "OnCollisionEnter2D", new Collision2D(other));
		}
	}
}

// Stand-in for the engine's 2D physics: a plain step, not a physics engine. After each FixedUpdate step the
// frame loop calls Physics2D.Simulate: dynamic bodies move by their velocity and gravity, a dynamic body's solid
// circle is pushed out of solid boxes (with plain friction), and the collision and trigger messages are sent to
// both sides.
// Shapes are axis-aligned and centred on their transform (rotation is ignored).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public struct LayerMask
	{
		private int mask;

		public static implicit operator int(LayerMask layerMask) { return layerMask.mask; }

		public static implicit operator LayerMask(int value) { LayerMask layerMask; layerMask.mask = value; return layerMask; }
	}

	public class Rigidbody2D : Component
	{
		// Settings (public fields so that copies made by Instantiate keep them).
		public float mass = 1f;
		public float gravityScale = 1f;
		public bool isKinematic;

		private Vector2 currentVelocity;
		private Vector2 pendingForce;
		internal bool sleeping;
		internal float movedX, movedY; // how far this step's integration moved the body

		public Vector2 velocity
		{
			get { return currentVelocity; }
			set { currentVelocity = value; }
		}

		// The default force mode: velocity changes by force / mass * fixedDeltaTime at the next step.
		public void AddForce(Vector2 force)
		{
			pendingForce = new Vector2(pendingForce.x + force.x, pendingForce.y + force.y);
		}

		// A sleeping body keeps still (its velocity is cleared) until WakeUp.
		public void Sleep()
		{
			sleeping = true;
			currentVelocity = new Vector2(0f, 0f);
			pendingForce = new Vector2(0f, 0f);
		}

		public void WakeUp()
		{
			sleeping = false;
		}

		internal bool dynamic { get { return !isKinematic && !sleeping; } }

		internal void Integrate(float dt)
		{
			movedX = 0f;
			movedY = 0f;
			if (!dynamic)
			{
				pendingForce = new Vector2(0f, 0f);
				return;
			}
			float inverseMass = 1f / Math.Max(mass, 0.0001f);
			Vector2 gravity = Physics2D.gravity;
			float vx = currentVelocity.x + (gravity.x * gravityScale + pendingForce.x * inverseMass) * dt;
			float vy = currentVelocity.y + (gravity.y * gravityScale + pendingForce.y * inverseMass) * dt;
			currentVelocity = new Vector2(vx, vy);
			pendingForce = new Vector2(0f, 0f);
			movedX = vx * dt;
			movedY = vy * dt;
			Vector3 p = transform.position;
			transform.position = new Vector3(p.x + movedX, p.y + movedY, p.z);
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;

		// Per-step state: the step that last saw this collider live, its body and its world shape.
		internal int liveStep;
		internal Rigidbody2D body;
		internal float cx, cy;   // centre
		internal float ex, ey;   // half extents of the bounding box (the radius for a circle)

		internal abstract void UpdateShape();

		internal void UpdateCentre()
		{
			Vector3 p = transform.position;
			cx = p.x;
			cy = p.y;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override void UpdateShape()
		{
			UpdateCentre();
			Vector3 s = transform.lossyScale;
			ex = ey = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		internal override void UpdateShape()
		{
			UpdateCentre();
			Vector3 s = transform.lossyScale;
			ex = size.x * Math.Abs(s.x) * 0.5f;
			ey = size.y * Math.Abs(s.y) * 0.5f;
		}
	}

	public class Collision2D
	{
		private readonly Collider2D other;

		internal Collision2D(Collider2D other) { this.other = other; }

		// The other side of the contact.
		public GameObject gameObject { get { return other.gameObject; } }
	}

	public static class Physics2D
	{
		private static Vector2 currentGravity = new Vector2(0f, -9.81f);

		public static Vector2 gravity
		{
			get { return currentGravity; }
		}

		// Touching within this distance still counts as a contact, so a body resting on a box stays in contact.
		private const float contactSkin = 0.001f;

		private const float friction = 0.4f;

		private static readonly List<Collider2D> colliders = new List<Collider2D>();
		private static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		private static int step;

		private static PairSet collisions = new PairSet();
		private static PairSet previousCollisions = new PairSet();
		private static PairSet triggers = new PairSet();
		private static PairSet previousTriggers = new PairSet();

		// A collider overlapping the circle on a layer in the mask, or null. Triggers are not counted.
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			foreach (GameObject go in Host.Objects)
			{
				if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				List<Component> components = go.components;
				for (int i = 0; i < components.Count; i++)
				{
					Collider2D collider = components[i] as Collider2D;
					if (collider == null || !collider.enabled || collider.isTrigger) continue;
					collider.UpdateShape();
					if (collider is CircleCollider2D)
					{
						if (CirclesOverlap(point.x, point.y, radius, collider.cx, collider.cy, collider.ex, 0f)) return collider;
					}
					else if (CircleBoxOverlap(point.x, point.y, radius, collider, 0f)) return collider;
				}
			}
			return null;
		}

		// One physics step, run by the frame loop after each FixedUpdate step.
		internal static void Simulate(float dt)
		{
			Gather();

			for (int i = 0; i < bodies.Count; i++) bodies[i].Integrate(dt);

			for (int i = 0; i < colliders.Count; i++)
			{
				Collider2D collider = colliders[i];
				collider.body = FindBody(collider);
				collider.UpdateShape();
			}

			Swap(ref collisions, ref previousCollisions);
			Swap(ref triggers, ref previousTriggers);
			collisions.Clear();
			triggers.Clear();

			ResolveContacts();

			// The contacts may have moved bodies: take the shapes again before the trigger tests.
			for (int i = 0; i < colliders.Count; i++) colliders[i].UpdateShape();
			FindTriggers();

			SendMessages(previousCollisions, collisions, false);
			SendMessages(previousTriggers, triggers, true);
		}

		// The live colliders (enabled, on active objects) and the bodies on active objects.
		private static void Gather()
		{
			colliders.Clear();
			bodies.Clear();
			step++;
			foreach (GameObject go in Host.Objects)
			{
				if (go == null || !go.activeInHierarchy) continue;
				List<Component> components = go.components;
				for (int i = 0; i < components.Count; i++)
				{
					Component component = components[i];
					if (component == null) continue;
					Collider2D collider = component as Collider2D;
					if (collider != null)
					{
						if (!collider.enabled) continue;
						collider.liveStep = step;
						colliders.Add(collider);
						continue;
					}
					Rigidbody2D body = component as Rigidbody2D;
					if (body != null) bodies.Add(body);
				}
			}
		}

		// The Rigidbody2D on the collider's object or its nearest parent.
		private static Rigidbody2D FindBody(Collider2D collider)
		{
			for (Transform t = collider.transform; t != null; t = t.parent)
			{
				List<Component> components = t.gameObject.components;
				for (int i = 0; i < components.Count; i++)
				{
					Rigidbody2D body = components[i] as Rigidbody2D;
					if (body != null) return body;
				}
			}
			return null;
		}

		// A dynamic body's solid circle overlapping a solid box of another body (or of none) is pushed out along one
		// axis and loses its velocity into the box.
		private static void ResolveContacts()
		{
			for (int i = 0; i < colliders.Count; i++)
			{
				CircleCollider2D circle = colliders[i] as CircleCollider2D;
				if (circle == null || circle.isTrigger || circle.body == null || !circle.body.dynamic) continue;
				Rigidbody2D body = circle.body;
				for (int j = 0; j < colliders.Count; j++)
				{
					BoxCollider2D box = colliders[j] as BoxCollider2D;
					if (box == null || box.isTrigger || box.body == body) continue;
					float r = circle.ex;
					if (!CircleBoxOverlap(circle.cx, circle.cy, r, box, contactSkin)) continue;
					collisions.Add(circle, box);

					float dx = circle.cx - box.cx;
					float dy = circle.cy - box.cy;
					float overlapX = box.ex + r - Math.Abs(dx);
					float overlapY = box.ey + r - Math.Abs(dy);
					if (overlapX <= 0f || overlapY <= 0f) continue; // only touching

					// Pushed back the way it came when it was clear of the box along one axis before this step
					// (so a fast landing near an edge lands); otherwise along the shallower axis.
					bool wasClearX = Math.Abs(dx - body.movedX) >= box.ex + r;
					bool wasClearY = Math.Abs(dy - body.movedY) >= box.ey + r;
					bool alongY = wasClearY != wasClearX ? wasClearY : overlapY <= overlapX;

					Vector2 v = body.velocity;
					float pushX = 0f, pushY = 0f;
					if (alongY)
					{
						float sign = dy >= 0f ? 1f : -1f;
						pushY = sign * overlapY;
						if (v.y * sign < 0f) body.velocity = new Vector2(Friction(v.x, -v.y * sign), 0f);
					}
					else
					{
						float sign = dx >= 0f ? 1f : -1f;
						pushX = sign * overlapX;
						if (v.x * sign < 0f) body.velocity = new Vector2(0f, Friction(v.y, -v.x * sign));
					}
					Vector3 p = body.transform.position;
					body.transform.position = new Vector3(p.x + pushX, p.y + pushY, p.z);
					circle.cx += pushX;
					circle.cy += pushY;
				}
			}
		}

		// The velocity along the surface after a contact that took normalSpeed into the box: it loses up to
		// friction * normalSpeed (the engine's default friction, so a landing body stops instead of sliding on).
		private static float Friction(float along, float normalSpeed)
		{
			float loss = friction * normalSpeed;
			if (along > loss) return along - loss;
			if (along < -loss) return along + loss;
			return 0f;
		}

		// Pairs in which one collider is a trigger and at least one side has a body; colliders of one body never meet.
		private static void FindTriggers()
		{
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider2D a = colliders[i];
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D b = colliders[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.body == null && b.body == null) continue;
					if (a.body == b.body) continue;
					if (Overlap(a, b)) triggers.Add(a, b);
				}
			}
		}

		// Enter for new pairs, Stay for lasting ones, Exit for ended ones; pairs with a member no longer live
		// (destroyed, inactive or disabled) are dropped silently.
		private static void SendMessages(PairSet before, PairSet now, bool trigger)
		{
			string enter = trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D";
			string stay = trigger ? "OnTriggerStay2D" : "OnCollisionStay2D";
			string exit = trigger ? "OnTriggerExit2D" : "OnCollisionExit2D";
			for (int i = 0; i < before.Count; i++)
			{
				Pair pair = before[i];
				if (now.Contains(pair)) continue;
				if (pair.a.liveStep != step || pair.b.liveStep != step) continue;
				Send(pair, exit, trigger);
			}
			for (int i = 0; i < now.Count; i++)
			{
				Pair pair = now[i];
				Send(pair, before.Contains(pair) ? stay : enter, trigger);
			}
		}

		private static void Send(Pair pair, string message, bool trigger)
		{
			if (pair.a == null || pair.b == null) return;
			Host.Send(pair.a.gameObject, message, trigger ? (object) pair.b : new Collision2D(pair.b));
			if (pair.a == null || pair.b == null) return;
			Host.Send(pair.b.gameObject, message, trigger ? (object) pair.a : new Collision2D(pair.a));
		}

		private static bool Overlap(Collider2D a, Collider2D b)
		{
			// Bounding boxes first.
			if (Math.Abs(a.cx - b.cx) >= a.ex + b.ex || Math.Abs(a.cy - b.cy) >= a.ey + b.ey) return false;
			bool aCircle = a is CircleCollider2D;
			bool bCircle = b is CircleCollider2D;
			if (aCircle && bCircle) return CirclesOverlap(a.cx, a.cy, a.ex, b.cx, b.cy, b.ex, 0f);
			if (aCircle) return CircleBoxOverlap(a.cx, a.cy, a.ex, b, 0f);
			if (bCircle) return CircleBoxOverlap(b.cx, b.cy, b.ex, a, 0f);
			return true; // two boxes: their bounding boxes overlap
		}

		private static bool CirclesOverlap(float ax, float ay, float ar, float bx, float by, float br, float skin)
		{
			float dx = ax - bx, dy = ay - by, reach = ar + br + skin;
			return dx * dx + dy * dy < reach * reach;
		}

		private static bool CircleBoxOverlap(float x, float y, float r, Collider2D box, float skin)
		{
			float qx = Math.Max(box.cx - box.ex, Math.Min(x, box.cx + box.ex));
			float qy = Math.Max(box.cy - box.ey, Math.Min(y, box.cy + box.ey));
			float dx = x - qx, dy = y - qy, reach = r + skin;
			return dx * dx + dy * dy < reach * reach;
		}

		private static void Swap(ref PairSet a, ref PairSet b)
		{
			PairSet t = a;
			a = b;
			b = t;
		}

		// An unordered pair of colliders, compared by identity.
		private struct Pair
		{
			public Collider2D a, b;
		}

		private sealed class PairComparer : IEqualityComparer<Pair>
		{
			public bool Equals(Pair x, Pair y)
			{
				return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
			}

			public int GetHashCode(Pair p)
			{
				return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b);
			}
		}

		// Pairs in the order they were found, with a set for look-ups.
		private sealed class PairSet
		{
			private readonly List<Pair> list = new List<Pair>();
			private readonly HashSet<Pair> set = new HashSet<Pair>(new PairComparer());

			public int Count { get { return list.Count; } }
			public Pair this[int index] { get { return list[index]; } }

			public void Add(Collider2D a, Collider2D b)
			{
				Pair pair = new Pair { a = a, b = b };
				if (set.Add(pair)) list.Add(pair);
			}

			public bool Contains(Pair pair) { return set.Contains(pair); }

			public void Clear()
			{
				list.Clear();
				set.Clear();
			}
		}
	}
}

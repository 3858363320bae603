// Part of a plain stand-in of the Unity engine: small 2D physics (bodies, joints, triggers, queries).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>One hit of a Physics2D cast.</summary>
	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public float distance { get; internal set; }
		/// <summary>distance as a fraction of the cast's length (0 for a cast of length 0).</summary>
		public float fraction { get; internal set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}

	/// <summary>
	/// The 2D world, kept small: each fixed step (Engine.OnFixedStep) integrates the bodies, solves
	/// the joints, then sends OnTriggerEnter2D / OnTriggerStay2D / OnTriggerExit2D for overlapping
	/// pairs in which one collider is a trigger and one side has a Rigidbody2D. Nothing collides.
	/// </summary>
	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		/// <summary>Joints are projected this many times per step.</summary>
		private const int JointIterations = 4;

		public static Vector2 gravity = new Vector2(0f, -9.81f);
		/// <summary>Whether queries report trigger colliders.</summary>
		public static bool queriesHitTriggers = true;

		private static readonly List<Collider2D> mColliders = new List<Collider2D>();
		private static readonly List<Rigidbody2D> mBodies = new List<Rigidbody2D>();
		private static readonly List<Joint2D> mJoints = new List<Joint2D>();
		private static HashSet<Pair> mTouching = new HashSet<Pair>();

		internal static void Register(Collider2D c) { mColliders.Add(c); }
		internal static void Register(Rigidbody2D b) { mBodies.Add(b); }
		internal static void Register(Joint2D j) { mJoints.Add(j); }

		/// <summary>Attached to an active scene object (not a prefab) and not destroyed.</summary>
		internal static bool IsLive(Component c)
		{
			return c != null && c.gameObject != null && c.gameObject.activeInHierarchy && !c.gameObject.isPrefab;
		}

		private static bool IsLive(Behaviour b)
		{
			return IsLive((Component)b) && b.enabled;
		}

		/// <summary>Forgets every collider, body, joint and touching pair (Engine.Reset).</summary>
		internal static void Clear()
		{
			mColliders.Clear();
			mBodies.Clear();
			mJoints.Clear();
			mTouching.Clear();
			gravity = new Vector2(0f, -9.81f);
			queriesHitTriggers = true;
		}

		/// <summary>One fixed step of <paramref name="dt"/> seconds.</summary>
		internal static void Step(float dt)
		{
			mColliders.RemoveAll(c => c == null);
			mBodies.RemoveAll(b => b == null);
			mJoints.RemoveAll(j => j == null);

			List<Rigidbody2D> bodies = mBodies.FindAll(b => IsLive(b));
			List<Joint2D> joints = mJoints.FindAll(j => IsLive(j));
			foreach (Rigidbody2D body in bodies)
				body.IntegrateVelocity(dt);
			foreach (Joint2D joint in joints)
			{
				SpringJoint2D spring = joint as SpringJoint2D;
				if (spring != null)
					spring.ApplySpring(dt);
			}
			foreach (Rigidbody2D body in bodies)
				body.IntegratePosition(dt);
			for (int i = 0; i < JointIterations; i++)
			{
				foreach (Joint2D joint in joints)
				{
					DistanceJoint2D distance = joint as DistanceJoint2D;
					SpringJoint2D spring = joint as SpringJoint2D;
					if (distance != null)
						distance.Project(distance.distance, distance.maxDistanceOnly);
					else if (spring != null && spring.frequency <= 0f)
						spring.Project(spring.distance, false);
				}
			}
			UpdateTriggers();
		}

		/// <summary>Finds the overlapping trigger pairs of this step and sends their messages.</summary>
		private static void UpdateTriggers()
		{
			List<Collider2D> live = mColliders.FindAll(c => IsLive(c));
			Shape[] shapes = new Shape[live.Count];
			Rigidbody2D[] bodies = new Rigidbody2D[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				shapes[i] = live[i].GetShape();
				bodies[i] = live[i].attachedRigidbody;
			}

			HashSet<Pair> touching = new HashSet<Pair>();
			List<Pair> entered = new List<Pair>();
			List<Pair> stayed = new List<Pair>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					if (!live[i].isTrigger && !live[j].isTrigger)
						continue;
					if ((bodies[i] == null && bodies[j] == null) || ReferenceEquals(bodies[i], bodies[j]))
						continue;
					if (!Shape.Overlap(shapes[i], shapes[j]))
						continue;
					Pair pair = new Pair(live[i], live[j]);
					touching.Add(pair);
					(mTouching.Contains(pair) ? stayed : entered).Add(pair);
				}
			}
			List<Pair> exited = new List<Pair>();
			foreach (Pair pair in mTouching)
			{
				if (!touching.Contains(pair) && IsLive(pair.a) && IsLive(pair.b))
					exited.Add(pair);
			}
			mTouching = touching;

			Send(entered, "OnTriggerEnter2D");
			Send(stayed, "OnTriggerStay2D");
			Send(exited, "OnTriggerExit2D");
		}

		private static void Send(List<Pair> pairs, string message)
		{
			foreach (Pair pair in pairs)
			{
				Send(pair.a, pair.b, message);
				Send(pair.b, pair.a, message);
			}
		}

		/// <summary>The message to the collider's object, and to its body's object when that is another one.</summary>
		private static void Send(Collider2D to, Collider2D other, string message)
		{
			if (to == null)
				return;
			GameObject go = to.gameObject;
			Rigidbody2D body = to.attachedRigidbody;
			go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			if (body != null && body.gameObject != go && body.gameObject != null)
				body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Fills <paramref name="results"/> with the colliders that overlap the circle; returns how many.</summary>
		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			Shape circle = Shape.Circle(point, radius);
			int count = 0;
			foreach (Collider2D c in Queryable(layerMask))
			{
				if (count == results.Length)
					break;
				if (Shape.Overlap(circle, c.GetShape()))
					results[count++] = c;
			}
			return count;
		}

		/// <summary>
		/// Sweeps a circle from <paramref name="origin"/> along <paramref name="direction"/> for
		/// <paramref name="distance"/>; fills <paramref name="results"/> with the colliders it touches,
		/// nearest first; returns how many. A zero direction or distance tests the start only.
		/// </summary>
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			Vector2 dir = direction.normalized;
			float length = dir == Vector2.zero ? 0f : distance;
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Queryable(layerMask))
			{
				Shape shape = c.GetShape();
				// Sphere tracing: the gap to the shape is a safe step along the sweep.
				float t = 0f;
				for (int i = 0; i < 64 && t <= length; i++)
				{
					Vector2 center = origin + dir * t;
					float gap = Shape.Distance(shape, Shape.Circle(center, 0f)) - shape.radius - radius;
					if (gap <= 1e-4f)
					{
						Vector2 closest = shape.ClosestPoint(center);
						Vector2 normal = center - closest;
						normal = normal == Vector2.zero ? -dir : normal.normalized;
						hits.Add(new RaycastHit2D
						{
							collider = c,
							point = closest + normal * shape.radius,
							normal = normal,
							distance = t,
							fraction = length > 0f && length < float.PositiveInfinity ? t / length : 0f,
						});
						break;
					}
					t += gap;
				}
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			int count = Mathf.Min(hits.Count, results.Length);
			hits.CopyTo(0, results, 0, count);
			return count;
		}

		/// <summary>Live colliders on the layers of the mask (triggers only with queriesHitTriggers).</summary>
		private static IEnumerable<Collider2D> Queryable(int layerMask)
		{
			foreach (Collider2D c in mColliders.ToArray())
			{
				if (IsLive(c) && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger))
					yield return c;
			}
		}

		/// <summary>Two colliders, compared by reference.</summary>
		private readonly struct Pair : System.IEquatable<Pair>
		{
			public readonly Collider2D a;
			public readonly Collider2D b;

			public Pair(Collider2D a, Collider2D b)
			{
				this.a = a;
				this.b = b;
			}

			public bool Equals(Pair other)
			{
				return ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b);
			}

			public override bool Equals(object obj)
			{
				return obj is Pair && Equals((Pair)obj);
			}

			public override int GetHashCode()
			{
				return RuntimeHelpers.GetHashCode(a) * 31 + RuntimeHelpers.GetHashCode(b);
			}
		}

		/// <summary>
		/// A world-space shape: a point, an open polyline or a closed convex polygon, grown by a
		/// radius (a circle is a point with a radius).
		/// </summary>
		internal sealed class Shape
		{
			public readonly Vector2[] points;
			public readonly bool closed;
			public readonly float radius;

			/// <summary>Corners of the box around the shape, radius included.</summary>
			public readonly Vector2 min, max;

			public Shape(Vector2[] points, bool closed, float radius)
			{
				this.points = points;
				this.closed = closed;
				this.radius = radius;
				min = max = points[0];
				foreach (Vector2 p in points)
				{
					min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
					max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
				}
				min -= new Vector2(radius, radius);
				max += new Vector2(radius, radius);
			}

			public static Shape Circle(Vector2 center, float radius)
			{
				return new Shape(new Vector2[] { center }, false, radius);
			}

			public static bool Overlap(Shape a, Shape b)
			{
				if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y)
					return false;
				return Distance(a, b) <= a.radius + b.radius;
			}

			/// <summary>Gap between the two shapes without their radii (0 when they cross or one holds the other).</summary>
			public static float Distance(Shape a, Shape b)
			{
				if (a.Contains(b.points[0]) || b.Contains(a.points[0]))
					return 0f;
				float best = float.MaxValue;
				for (int i = 0; i < a.EdgeCount; i++)
				{
					for (int j = 0; j < b.EdgeCount; j++)
					{
						best = Mathf.Min(best, SegmentDistance(a.points[i], a.points[(i + 1) % a.points.Length],
							b.points[j], b.points[(j + 1) % b.points.Length]));
						if (best == 0f)
							return 0f;
					}
				}
				return best;
			}

			/// <summary>The point of the shape (without its radius) nearest to <paramref name="p"/>.</summary>
			public Vector2 ClosestPoint(Vector2 p)
			{
				if (Contains(p))
					return p;
				Vector2 best = points[0];
				for (int i = 0; i < EdgeCount; i++)
				{
					Vector2 q = ClosestOnSegment(p, points[i], points[(i + 1) % points.Length]);
					if ((q - p).sqrMagnitude < (best - p).sqrMagnitude)
						best = q;
				}
				return best;
			}

			/// <summary>Edges from each point to the next (a lone point is one edge of length 0).</summary>
			private int EdgeCount
			{
				get { return closed || points.Length == 1 ? points.Length : points.Length - 1; }
			}

			/// <summary>Inside a closed polygon of either winding (never inside one without area).</summary>
			private bool Contains(Vector2 p)
			{
				if (!closed)
					return false;
				bool left = false, right = false;
				for (int i = 0; i < points.Length; i++)
				{
					float cross = Cross(points[(i + 1) % points.Length] - points[i], p - points[i]);
					left |= cross > 0f;
					right |= cross < 0f;
				}
				return left != right;
			}

			private static float Cross(Vector2 a, Vector2 b)
			{
				return a.x * b.y - a.y * b.x;
			}

			private static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
			{
				Vector2 ab = b - a;
				float len = ab.sqrMagnitude;
				float t = len > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0f;
				return a + ab * t;
			}

			private static float SegmentDistance(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
			{
				float d1 = Cross(p2 - p1, q1 - p1), d2 = Cross(p2 - p1, q2 - p1);
				float d3 = Cross(q2 - q1, p1 - q1), d4 = Cross(q2 - q1, p2 - q1);
				if (((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f)))
					return 0f;
				return Mathf.Min(Mathf.Min((ClosestOnSegment(p1, q1, q2) - p1).magnitude, (ClosestOnSegment(p2, q1, q2) - p2).magnitude),
					Mathf.Min((ClosestOnSegment(q1, p1, p2) - q1).magnitude, (ClosestOnSegment(q2, p1, p2) - q2).magnitude));
			}
		}
	}
}

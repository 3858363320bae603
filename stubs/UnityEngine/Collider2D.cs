// Part of a plain stand-in of the Unity engine: the 2D colliders (shapes only; Physics2D tests them).

namespace UnityEngine
{
	/// <summary>
	/// A 2D shape on its GameObject. The stand-in never resolves collisions: colliders only report
	/// overlaps (trigger messages, Physics2D queries).
	/// </summary>
	public abstract class Collider2D : Behaviour
	{
		/// <summary>Reports overlaps with OnTrigger*2D messages.</summary>
		public bool isTrigger;
		/// <summary>Centre of the shape in the transform's local space.</summary>
		public Vector2 offset;

		protected Collider2D()
		{
			Physics2D.Register(this);
		}

		/// <summary>The Rigidbody2D on this object or the nearest parent that has one, else null.</summary>
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D body = t.GetComponent<Rigidbody2D>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		/// <summary>World-space box around the shape (z is the transform's z, with no depth).</summary>
		public Bounds bounds
		{
			get
			{
				Physics2D.Shape shape = GetShape();
				Vector2 center = (shape.min + shape.max) * 0.5f;
				Vector2 size = shape.max - shape.min;
				return new Bounds(new Vector3(center.x, center.y, transform.position.z), new Vector3(size.x, size.y, 0f));
			}
		}

		/// <summary>True when the world point lies inside the shape.</summary>
		public bool OverlapPoint(Vector2 point)
		{
			Physics2D.Shape shape = GetShape();
			return Physics2D.Shape.Distance(shape, Physics2D.Shape.Circle(point, 0f)) <= shape.radius;
		}

		/// <summary>The shape in world space, as of the transform now.</summary>
		internal abstract Physics2D.Shape GetShape();

		/// <summary>World length of one local unit: the larger of the transform's x and y scales.</summary>
		internal float WorldScale()
		{
			return Mathf.Max(transform.TransformVector(Vector3.right).magnitude, transform.TransformVector(Vector3.up).magnitude);
		}
	}

	/// <summary>A circle of <see cref="radius"/> around the offset.</summary>
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Physics2D.Shape GetShape()
		{
			return Physics2D.Shape.Circle(transform.TransformPoint(offset), radius * WorldScale());
		}
	}

	/// <summary>A box of <see cref="size"/> around the offset, turned and scaled with its transform.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		internal override Physics2D.Shape GetShape()
		{
			Vector2 h = size * 0.5f;
			return new Physics2D.Shape(new Vector2[]
			{
				transform.TransformPoint(offset + new Vector2(-h.x, -h.y)),
				transform.TransformPoint(offset + new Vector2(h.x, -h.y)),
				transform.TransformPoint(offset + new Vector2(h.x, h.y)),
				transform.TransformPoint(offset + new Vector2(-h.x, h.y)),
			}, true, 0f);
		}
	}

	/// <summary>An open polyline of no thickness through <see cref="points"/> (local space).</summary>
	public class EdgeCollider2D : Collider2D
	{
		[SerializeField] private Vector2[] mPoints = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		/// <summary>Copies in and out, as Unity does; at least two points are kept.</summary>
		public Vector2[] points
		{
			get { return (Vector2[])mPoints.Clone(); }
			set
			{
				if (value != null && value.Length >= 2)
					mPoints = (Vector2[])value.Clone();
			}
		}

		internal override Physics2D.Shape GetShape()
		{
			Vector2[] world = new Vector2[mPoints.Length];
			for (int i = 0; i < world.Length; i++)
				world[i] = transform.TransformPoint(offset + mPoints[i]);
			return new Physics2D.Shape(world, false, 0f);
		}
	}
}

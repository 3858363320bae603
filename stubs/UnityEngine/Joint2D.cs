// Part of a plain stand-in of the Unity engine: 2D joints (distance and spring), solved by Physics2D.

namespace UnityEngine
{
	/// <summary>
	/// Links the Rigidbody2D on its own object to <see cref="connectedBody"/>, or to the world point
	/// <see cref="connectedAnchor"/> when that is null.
	/// </summary>
	[RequireComponent(typeof(Rigidbody2D))]
	public abstract class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		/// <summary>Where the joint holds its own body, in that body's local space.</summary>
		public Vector2 anchor;
		/// <summary>Where it holds the connected body, in its local space (world space with no body).</summary>
		public Vector2 connectedAnchor;

		protected Joint2D()
		{
			Physics2D.Register(this);
		}

		/// <summary>
		/// The two ends for a solve step: each end's body (null for the world), world anchor point and
		/// inverse mass. False when nothing can move.
		/// </summary>
		internal bool GetEnds(out Rigidbody2D a, out Rigidbody2D b, out Vector2 pa, out Vector2 pb, out float wa, out float wb)
		{
			a = GetComponent<Rigidbody2D>();
			b = connectedBody != null && Physics2D.IsLive(connectedBody) ? connectedBody : null;
			pa = pb = Vector2.zero;
			wa = wb = 0f;
			if (a == null || (connectedBody != null && b == null))
				return false;
			pa = a.transform.TransformPoint(anchor);
			pb = b != null ? (Vector2)b.transform.TransformPoint(connectedAnchor) : connectedAnchor;
			wa = a.inverseMass;
			wb = b != null ? b.inverseMass : 0f;
			return wa + wb > 0f;
		}

		/// <summary>Moves both ends towards <paramref name="length"/> apart and removes their velocity along the link.</summary>
		internal void Project(float length, bool maxOnly)
		{
			Rigidbody2D a, b;
			Vector2 pa, pb;
			float wa, wb;
			if (!GetEnds(out a, out b, out pa, out pb, out wa, out wb))
				return;
			Vector2 d = pb - pa;
			float current = d.magnitude;
			if (current < 1e-6f || (maxOnly && current <= length))
				return;
			Vector2 n = d / current;
			Vector2 move = n * ((current - length) / (wa + wb));
			a.SetPosition(a.position + move * wa);
			if (b != null)
				b.SetPosition(b.position - move * wb);

			Vector2 vb = b != null ? b.jointVelocity : Vector2.zero;
			float apart = Vector2.Dot(vb - a.jointVelocity, n);
			if (!maxOnly || apart > 0f)
			{
				Vector2 impulse = n * (apart / (wa + wb));
				a.jointVelocity += impulse * wa;
				if (b != null)
					b.jointVelocity -= impulse * wb;
			}
		}
	}

	/// <summary>Holds its two ends <see cref="distance"/> apart (at most, with maxDistanceOnly).</summary>
	public class DistanceJoint2D : Joint2D
	{
		public float distance = 1f;
		public bool maxDistanceOnly;
	}

	/// <summary>
	/// A damped spring towards <see cref="distance"/>: <see cref="frequency"/> in hertz (0 makes it
	/// rigid), <see cref="dampingRatio"/> 0 to 1.
	/// </summary>
	public class SpringJoint2D : Joint2D
	{
		public float distance = 1f;
		public float frequency = 10f;
		public float dampingRatio;

		/// <summary>
		/// Changes the velocities of both ends by the spring's impulse for one step (the soft
		/// constraint of Box2D, stable at any frequency).
		/// </summary>
		internal void ApplySpring(float dt)
		{
			Rigidbody2D a, b;
			Vector2 pa, pb;
			float wa, wb;
			if (frequency <= 0f || !GetEnds(out a, out b, out pa, out pb, out wa, out wb))
				return;
			Vector2 d = pb - pa;
			float current = d.magnitude;
			if (current < 1e-6f)
				return;
			Vector2 n = d / current;
			float m = 1f / (wa + wb);
			float omega = 2f * Mathf.PI * frequency;
			float k = m * omega * omega;
			float c = 2f * m * dampingRatio * omega;
			float gamma = 1f / (dt * (c + dt * k));
			float bias = (current - distance) * dt * k * gamma;
			Vector2 vb = b != null ? b.jointVelocity : Vector2.zero;
			float impulse = -(Vector2.Dot(vb - a.jointVelocity, n) + bias) / (wa + wb + gamma);
			a.jointVelocity -= n * (impulse * wa);
			if (b != null)
				b.jointVelocity += n * (impulse * wb);
		}
	}
}

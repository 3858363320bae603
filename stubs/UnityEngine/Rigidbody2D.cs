// Part of a plain stand-in of the Unity engine: the 2D rigid body (moved by Physics2D each fixed step).

namespace UnityEngine
{
	/// <summary>How a force given to AddForce is applied.</summary>
	public enum ForceMode2D
	{
		/// <summary>Gathered and applied over the next fixed step.</summary>
		Force,
		/// <summary>Changes the velocity at once by force / mass.</summary>
		Impulse,
	}

	/// <summary>Kept for the callers; the stand-in draws nothing, so it changes nothing.</summary>
	public enum RigidbodyInterpolation2D
	{
		None,
		Interpolate,
	}

	/// <summary>
	/// A body that Physics2D moves: a dynamic one integrates gravity, forces and drag into its
	/// transform's position each fixed step; a kinematic one moves only through MovePosition.
	/// Bodies never collide (the game only uses triggers).
	/// </summary>
	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public float mass = 1f;
		public float drag;
		public float gravityScale = 1f;
		public RigidbodyInterpolation2D interpolation;

		private Vector2 mVelocity;
		private Vector2 mForce;
		private bool mSleeping;
		private bool mHasTarget;
		private Vector2 mTarget;

		public Rigidbody2D()
		{
			Physics2D.Register(this);
		}

		/// <summary>The world position of the transform (z kept when set).</summary>
		public Vector2 position
		{
			get { return transform.position; }
			set { SetPosition(value); }
		}

		public Vector2 velocity
		{
			get { return mVelocity; }
			set { mVelocity = value; mSleeping = false; }
		}

		/// <summary>Moves the body to the world position at the next fixed step.</summary>
		public void MovePosition(Vector2 target)
		{
			mTarget = target;
			mHasTarget = true;
			mSleeping = false;
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse)
				mVelocity += force / mass;
			else
				mForce += force;
			mSleeping = false;
		}

		/// <summary>A sleeping body is not moved until WakeUp, a force, a velocity or MovePosition.</summary>
		public void Sleep()
		{
			mSleeping = true;
		}

		public void WakeUp()
		{
			mSleeping = false;
		}

		/// <summary>What joints move this body by: 1 / mass for an awake dynamic body, else 0.</summary>
		internal float inverseMass
		{
			get { return isKinematic || mSleeping || mass <= 0f ? 0f : 1f / mass; }
		}

		/// <summary>The velocity as joints change it, without waking the body.</summary>
		internal Vector2 jointVelocity
		{
			get { return mVelocity; }
			set { mVelocity = value; }
		}

		internal void SetPosition(Vector2 p)
		{
			transform.position = new Vector3(p.x, p.y, transform.position.z);
		}

		/// <summary>First half of a fixed step: gravity, gathered forces and drag into the velocity.</summary>
		internal void IntegrateVelocity(float dt)
		{
			if (!isKinematic && !mSleeping && mass > 0f)
			{
				mVelocity += (Physics2D.gravity * gravityScale + mForce / mass) * dt;
				mVelocity *= 1f / (1f + dt * drag);
			}
			mForce = Vector2.zero;
		}

		/// <summary>Second half of a fixed step: a pending MovePosition, else the velocity, into the transform.</summary>
		internal void IntegratePosition(float dt)
		{
			if (mHasTarget)
			{
				mHasTarget = false;
				SetPosition(mTarget);
			}
			else if (!isKinematic && !mSleeping && mVelocity != Vector2.zero)
			{
				SetPosition(position + mVelocity * dt);
			}
		}
	}
}

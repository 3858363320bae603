/*
 * Makes a circle-collider object act as a spring. Trigger contacts from other circle colliders
 * shove it toward its rest spot without letting it overlap them. Once every contact has left,
 * Update pulls it back each frame until it is close enough to snap home. The component disables
 * itself in Start and again when it settles, and the trigger callbacks enable it.
 * mActiveColliders, kept by the enter and exit callbacks, decides whether Update moves anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomSpring : MonoBehaviour
{
	/// <summary>
	/// Snapshot of a circle collider in world units. radius and center are scaled once at
	/// construction, so later scale changes are not seen, while transform.position is read fresh on
	/// each access.
	/// </summary>
	private struct WorldColliderInfo
	{
		public CircleCollider2D collider;
		public Transform transform;
		public float radius;
		public Vector2 center;

		public Vector2 worldColliderPosition			{ get { return (Vector2)transform.position + center; } }

		public WorldColliderInfo(CircleCollider2D collider)
		{
			this.collider           = collider;
			transform               = collider.transform;
			// Only the transform's x scale sizes the radius.
			radius                  = transform.TransformVector(new Vector3(collider.radius, 0)).x;
			center                  = transform.TransformVector(collider.offset);
		}
	}

	public float					springStrength			= 20.0f;

	private float					mSpringynessFactor		= 150.0f;
	private List<CircleCollider2D>	mActiveColliders		= null;
	private Vector2					mStartPos				= Vector2.zero;
	private Vector2					mColliderStartPos		= Vector2.zero;
	/// <summary>
	/// springStrength in world units via the x scale; it is both the base step per move and the
	/// basis of the settle threshold.
	/// </summary>
	private float					mWorldStrength			= 0.0f;
	private WorldColliderInfo		mCollider;

	void Start()
	{
		mActiveColliders									= new List<CircleCollider2D>();
		mCollider                                           = new WorldColliderInfo(GetComponent<CircleCollider2D>() );
		mStartPos                                           = mCollider.transform.localPosition;
		mColliderStartPos									= mCollider.worldColliderPosition;
		mWorldStrength                                      = mCollider.transform.TransformVector(new Vector3(springStrength, 0.0f, 0.0f)).x;

		enabled												= false;
	}

	void Update()
	{
		if (mActiveColliders.Count == 0)
		{
			//Update will spring the character back into place after they leave the spring.
			mColliderStartPos								= RestPosition();
			Vector2 dist                                    = mColliderStartPos - mCollider.worldColliderPosition;
			// force = strength × (1 + 150·dist²). With strength 0.2 and 0.1 away, that is 0.2 × (1
			// + 1.5) = 0.5, larger than the gap, so the object passes its rest spot and comes back
			// from the other side.
			float force                                     = mWorldStrength + mWorldStrength * (dist.sqrMagnitude * mSpringynessFactor);
			dist.Normalize();

			Vector2 newTransformPosition                    = mCollider.worldColliderPosition + dist * (force);
			mCollider.transform.position                    = (newTransformPosition - mCollider.center);

			//leaving early if we're off the spring makes for a bounce effect
			if ((mColliderStartPos - mCollider.worldColliderPosition).sqrMagnitude < mWorldStrength * mWorldStrength * 0.3f)
			{
				// Settles once within about 0.55 × strength of rest (0.3 is compared against the
				// squared distance). It then snaps the local position exactly and sleeps.
				mCollider.transform.localPosition           = mStartPos;
				enabled                                     = false;
			}
		}
	}

	void UpdateCollision(WorldColliderInfo other)
	{
		//try to stop at the end.
		mColliderStartPos									= RestPosition();
		Vector2 dist                                        = mColliderStartPos - mCollider.worldColliderPosition;

		float force                                         = mWorldStrength + mWorldStrength * (dist.sqrMagnitude * mSpringynessFactor);

		dist.Normalize();

		Vector2 newTransformPosition                        = mCollider.worldColliderPosition + dist * force;

		//make sure not to be inside the other collider
		Vector2 closestToOtherPos                           = other.worldColliderPosition - newTransformPosition;
		// If the moved circle would overlap the other, it is placed on the line from the other's
		// center through the new spot, exactly touching. Example: centers 0.2 apart with radii 0.3
		// and 0.2 become 0.5 apart.
		if (closestToOtherPos.sqrMagnitude < (other.radius + mCollider.radius) * (other.radius + mCollider.radius))
		{
			newTransformPosition                            = other.worldColliderPosition + -closestToOtherPos.normalized * (other.radius + mCollider.radius);
		}

		mCollider.transform.position                        = (newTransformPosition - mCollider.center);

		//stop bobbing at the end. leaving/exiting is what starts the bobbing
		if ((mColliderStartPos - mCollider.worldColliderPosition).sqrMagnitude < mWorldStrength * mWorldStrength * 0.3f)
		{
			mCollider.transform.localPosition               = mStartPos;
			enabled                                         = false;
		}
	}

	/// <summary>
	/// The collider's rest spot in world space now: its start spot moves with the parent (a
	/// scrolling segment), so the spot taken at Start would be left behind.
	/// </summary>
	private Vector2 RestPosition()
	{
		Transform parent = mCollider.transform.parent;
		return (parent != null ? (Vector2)parent.TransformPoint(mStartPos) : mStartPos) + mCollider.center;
	}

	private float AngleFromLawOfCosines(float o, float s1, float s2)
	{
		// Angle in degrees opposite side o of a triangle whose other two sides are s1 and s2;
		// sides 5, 3 and 4 give acos(0) = 90.
		return Mathf.Acos((s1 * s1 + s2 * s2 - o * o) / (2 * s1 * s2)) * Mathf.Rad2Deg;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// A collider named ComboBreaker is ignored here: it is not added to the list and does not
		// enable the component.
		if (other != null && other.name == "ComboBreaker") return;

		CircleCollider2D circleOther					= other as CircleCollider2D;
		if (circleOther != null)
		{
			if (!mActiveColliders.Contains(circleOther))
			{
				mActiveColliders.Add(circleOther);
			}

			UpdateCollision(new WorldColliderInfo(circleOther) );
		}
		// Non-circle colliders still enable the component, so Update runs the spring-back while
		// the list is empty.
		enabled											= true;
	}

	void OnTriggerStay2D(Collider2D other)
	{
		CircleCollider2D circleOther					= other as CircleCollider2D;
		if (circleOther != null)
		{
			UpdateCollision(new WorldColliderInfo(circleOther) );
		}
		enabled											= true;
	}

	void OnTriggerExit2D(Collider2D other)
	{
		CircleCollider2D circleOther					= other as CircleCollider2D;
		if (circleOther != null)
		{
			// Removing one that was never added does nothing; once the list empties, Update takes
			// over the return.
			mActiveColliders.Remove(circleOther);
		}
	}
}

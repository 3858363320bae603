/*
 * Moves the character's transform in a straight line at mVelocity (one unit up per second until
 * SetVelocity changes it), with physics and colliders off.
 */
using UnityEngine;

public class CharacterRunState : CharacterState
{
	Vector3 mVelocity;

	public CharacterRunState(Character owner, Rigidbody2D body) : base(owner, body)
	{
		mVelocity = Vector3.up;
	}

	public override void FixedUpdate ()
	{
		owner.cachedTransform.position += mVelocity * Time.fixedDeltaTime;
	}

	public override void OnEnter ()
	{
		mBody.isKinematic = true;
		owner.SetCollidersEnabled(false);
	}

	public void SetVelocity(Vector3 velocity)
	{
		mVelocity = velocity;
	}
}

/*
 * Pooled projectile that spins and moves by localVelocity each frame, returning to its pool once
 * it passes a world bound in its direction of travel. On its first contact with the Character or
 * Rope layers it breaks an active chain. Otherwise it reports a hit, pulses the vignette that the
 * thrower assigned, and returns to the pool.
 */
using UnityEngine;

public class ThrowerProjectile : PoolableItem
{
	[SerializeField]
	private float rotationSpeed = 180f;

	[SerializeField]
	private float screenFlashDuration;
	[SerializeField]
	private Color screenFlashColor = Color.white;

	public UISprite sprite;
	public Collider2D collider;

	private Transform mCachedTransform;
	private int mCollisionMask;
	private bool mCollided;

	public Vector3 localVelocity { get; set; }
	public VignettePulse vignettePulse { get; set; }

	public override void Init()
	{
		mCachedTransform = transform;
		mCollisionMask = 1 << LayerMask.NameToLayer( "Character" );
		mCollisionMask |= 1 << LayerMask.NameToLayer( "Rope" );
	}

	public override void OnEnterPool()
	{
		enabled = false;
		sprite.alpha = 0f;
		// Flip is reset here because each throw sets it through FlipSprite.
		sprite.flip = UIBasicSprite.Flip.Nothing;
		collider.enabled = false;
		base.OnEnterPool();
	}

	public override void OnLeavePool()
	{
		base.OnLeavePool();
		enabled = true;
		sprite.alpha = 1f;
		collider.enabled = true;
		mCollided = false;
	}

	private void Update()
	{
		mCachedTransform.rotation *= Quaternion.AngleAxis( rotationSpeed * Time.deltaTime, Vector3.forward );

		mCachedTransform.localPosition += localVelocity * Time.deltaTime;
		// Only the bounds ahead of the motion are tested, so a velocity of (-3, 1) is retired once
		// world x < -2 or y > 1.5.
		if ( ( localVelocity.x < 0 && mCachedTransform.position.x < -2f ) ||
		     ( localVelocity.x > 0 && mCachedTransform.position.x > 2f ) ||
		     ( localVelocity.y < 0 && mCachedTransform.position.y < -1.5f ) ||
		     ( localVelocity.y > 0 && mCachedTransform.position.y > 1.5f ) )
		{
			ReturnCopyToPool( this );
		}
	}

	private void OnTriggerEnter2D( Collider2D other )
	{
		if ( !mCollided && ( ( ( 1 << other.gameObject.layer ) & mCollisionMask ) != 0 ) )
		{
			if ( CharacterSpawner.Current.spawnedCharacter1.ignoresEnemyCollisions )
				return;

			if ( Rope.Current.chainActive )
			{
				// After breaking the chain the projectile keeps flying, but mCollided stops it
				// from counting again.
				Rope.Current.BreakChain();
			}
			else
			{
				Messenger.Broadcast( "onBadItemCollected" );
				vignettePulse.PlayPulse( screenFlashDuration, screenFlashColor, false, false );
				CharacterSpawner.Current.spawnedCharacter1.PlayHitSound();
				ReturnCopyToPool( this );
			}
			mCollided = true;
		}
	}

	public void FlipSprite( UIBasicSprite.Flip flip )
	{
		sprite.flip = flip;
	}
}

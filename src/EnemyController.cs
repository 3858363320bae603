/*
 * Base for pooled enemies. Update watches the distance to both rope ends, and when the enemy first
 * comes into range it turns itself off, starts the subclass's UpdateInRange coroutine, plays an
 * optional sound and broadcasts onEnemyInRange. A touch from the Character or Rope layers either
 * breaks an active chain or counts as a hit with a screen pulse and a blink. Leaving the pool
 * re-enables the range check, collider and sprites, and entering it hides the sprites and stops
 * both coroutines.
 */
using System.Collections;
using UnityEngine;

public abstract class EnemyController : PoolableItem
{
	[SerializeField]
	protected float triggerDistance;
	[SerializeField]
	protected Collider2D collider;
	[SerializeField]
	protected UISprite[] sprites;
	[SerializeField]
	protected UISpriteAnimation idleAnimation;
	[SerializeField]
	protected AudioSource inRangeSound;

	protected Transform mCachedTransform;
	protected Coroutine mInRangeRoutine;
	private bool mCollided;

	private VignettePulse mVignettePulse;
	[SerializeField]
	protected float screenFlashDuration = 0.3f;
	[SerializeField]
	protected Color screenFlashColor = Color.red;

	private Coroutine mFlashRoutine;

	private float mWorldTriggerDistance;

	private int mCollisionMask;

	private void Update()
	{
		// Checks the vertical gap above the rope's head and tail, and a negative gap (enemy below
		// an end) also passes. With a world trigger distance of 0.5, an enemy 0.4 above the head
		// fires. Disabling the component keeps Update from running again until OnLeavePool.
		if ( mCachedTransform.position.y - Rope.Current.head.position.y < mWorldTriggerDistance || mCachedTransform.position.y - Rope.Current.tail.position.y < mWorldTriggerDistance )
		{
			enabled = false;
			if ( mInRangeRoutine == null )
			{
				mInRangeRoutine = StartCoroutine( UpdateInRange() );
				if ( inRangeSound != null && AudioClipManager.Instance.EffectVolume > 0f )
				{
					inRangeSound.Play();
				}
				Messenger.Broadcast( "onEnemyInRange" );
			}
		}
	}

	public override void Init()
	{
		if ( idleAnimation != null )
		{
			idleAnimation.enabled = false;
			idleAnimation.ResetToBeginning();
			idleAnimation.Play();
		}

		mCachedTransform = transform;
		// Converts the serialized distance from UI units to world units using the UI root's y
		// scale.
		mWorldTriggerDistance = triggerDistance * UIRoot.list[0].transform.localScale.y;
		mVignettePulse = FindObjectOfType<VignettePulse>();

		// Bit mask of the Character and Rope layers, tested against the other collider's layer on
		// contact.
		mCollisionMask = 1 << LayerMask.NameToLayer( "Character" );
		mCollisionMask |= 1 << LayerMask.NameToLayer( "Rope" );
	}

	public override void OnEnterPool()
	{
		for ( int i = 0; i < sprites.Length; i++ )
		{
			sprites[i].alpha = 0f;
		}

		if ( mInRangeRoutine != null )
		{
			StopCoroutine( mInRangeRoutine );
			mInRangeRoutine = null;
		}

		if ( mFlashRoutine != null )
		{
			StopCoroutine( mFlashRoutine );
			mFlashRoutine = null;
		}

		if ( inRangeSound != null )
		{
			inRangeSound.Stop();
		}

		if ( idleAnimation != null )
		{
			idleAnimation.enabled = false;
		}

		collider.enabled = false;
		enabled = false;

		base.OnEnterPool();
	}

	public override void OnLeavePool()
	{
		base.OnLeavePool();

		enabled = true;

		if ( idleAnimation != null )
		{
			idleAnimation.ResetToBeginning();
			idleAnimation.enabled = true;
		}

		collider.enabled = true;

		mCollided = false;

		for ( int i = 0; i < sprites.Length; i++ )
		{
			sprites[i].alpha = 1f;
		}
	}

	protected abstract IEnumerator UpdateInRange();

	protected virtual void OnTriggerEnter2D( Collider2D other )
	{
		if ( !mCollided && ( ( ( 1 << other.gameObject.layer ) & mCollisionMask ) != 0 ) )
		{
			// Returning here leaves mCollided false, so a later contact can still count once
			// collisions are no longer ignored.
			if ( CharacterSpawner.Current.spawnedCharacter1.ignoresEnemyCollisions )
				return;

			if ( Rope.Current.chainActive )
			{
				Rope.Current.BreakChain();
			}
			else
			{
				Messenger.Broadcast( "onBadItemCollected" );
				mVignettePulse.PlayPulse( screenFlashDuration, screenFlashColor, false, false );
				mFlashRoutine = StartCoroutine( Flash( 1f, 0.1f ) );
				CharacterSpawner.Current.spawnedCharacter1.PlayHitSound();
			}
			// Only the first counted contact per stint out of the pool has an effect, and
			// OnLeavePool clears the flag.
			mCollided = true;
		}
	}

	public void SetFlip( UIBasicSprite.Flip flip )
	{
		bool colliderFlipped = false;
		for ( int i = 0; i < sprites.Length; i++ )
		{
			// Sprites sitting at local x = 0 need no mirroring. The first sprite that is off centre
			// and changes facing also negates the collider offset, so the offset flips once.
			if ( sprites[i].cachedTransform.localPosition.x != 0f )
			{
				if ( flip != sprites[i].flip )
				{
					Vector3 pos = sprites[i].cachedTransform.localPosition;
					pos.x *= -1f;
					sprites[i].cachedTransform.localPosition = pos;

					if ( !colliderFlipped )
					{
						pos = collider.offset;
						pos.x *= -1f;
						collider.offset = pos;
						colliderFlipped = true;
					}
				}
			}
			sprites[i].flip = flip;
		}
	}

	public virtual void SetSpriteAlpha( float alpha )
	{
		for ( int i = 0; i < sprites.Length; i++ )
		{
			sprites[i].alpha = alpha;
		}
	}

	public virtual void SetCollidersEnabled( bool enabled )
	{
		collider.enabled = enabled;
	}

	private IEnumerator Flash( float duration, float blinkDelay )
	{
		// The collider stays off while blinking. Each cycle hides and then shows the sprites for
		// blinkDelay each, so a duration of 1 with a delay of 0.1 gives about five cycles.
		// Afterwards the sprites end fully visible and the collider comes back on.
		collider.enabled = false;
		float timer = duration;

		while ( timer > 0f )
		{
			for ( int i = 0; i < sprites.Length; i++ )
			{
				sprites[i].alpha = 0f;
			}
			yield return new WaitForSeconds( blinkDelay );

			for ( int i = 0; i < sprites.Length; i++ )
			{
				sprites[i].alpha = 1f;
			}

			yield return new WaitForSeconds( blinkDelay );

			timer -= blinkDelay * 2f;
		}

		for ( int i = 0; i < sprites.Length; i++ )
		{
			sprites[i].alpha = 1f;
		}

		mFlashRoutine = null;

		collider.enabled = true;
	}
}

/*
 * Enemy that, once in range, faces toward the screen centre and keeps throwing pooled projectiles
 * at the nearer rope end until it drops below world y -1 or the game ends. Delay, speed, aim lead
 * and throw animation rate are interpolated between their min and max settings by current
 * difficulty. Fired projectiles are tracked so alpha and collider changes on the enemy pass on to
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThrowerEnemyController : EnemyController
{
	[SerializeField]
	[Header( "Thrower Enemy" )]
	private float minThrowDelay;
	[SerializeField]
	private float maxThrowDelay;

	[SerializeField]
	protected float minThrowFps;
	[SerializeField]
	protected float maxThrowFps;

	[SerializeField]
	private float minThrowSpeed;
	[SerializeField]
	private float maxThrowSpeed;

	[SerializeField]
	private float minShotLeadDistance;
	[SerializeField]
	private float maxShotLeadDistance;

	[SerializeField]
	private Transform projectileSpawnPosition;

	[SerializeField]
	private ThrowerProjectile projectilePrefab;

	[SerializeField]
	protected UISpriteAnimation throwAnimation;
	[SerializeField]
	protected int throwAnimationFrame = 1;

	protected VignettePulse mVigettePulse;

	/// <summary>
	/// Holds the projectiles fired since this enemy last left the pool. Only Clear removes entries,
	/// so copies already back in their pool stay listed and are skipped by the isEnabled checks.
	/// </summary>
	private List<ThrowerProjectile> mCurrentProjectiles;

	public override void Init()
	{
		base.Init();
		// The projectile pool has to exist before FireProjectile asks it for a copy.
		projectilePrefab.AddSelfToPool<ThrowerProjectile>( gameObject, 5, 2, true );
		mVigettePulse = FindObjectOfType<VignettePulse>();
		mCurrentProjectiles = new List<ThrowerProjectile>();
	}

	public override void OnEnterPool()
	{
		if ( throwAnimation != null )
			throwAnimation.enabled = false;

		Messenger.RemoveListener( "onGameOver", OnGameOver );

		mCurrentProjectiles.Clear();

		base.OnEnterPool();
	}

	public override void OnLeavePool()
	{
		base.OnLeavePool();
		if ( throwAnimation != null )
		{
			throwAnimation.enabled = true;
			throwAnimation.ResetToBeginning();
			throwAnimation.Pause();
		}

		// The handler is subscribed only while the enemy is out of the pool, and OnEnterPool
		// removes it.
		Messenger.AddListener( "onGameOver", OnGameOver );
	}

	protected override IEnumerator UpdateInRange()
	{
		if ( mCachedTransform.position.x < 0f )
		{
			if ( sprites[0].flip != UIBasicSprite.Flip.Nothing )
			{
				SetFlip( UIBasicSprite.Flip.Nothing );
				// Mirrors the spawn point along with the sprites, only when the facing changes.
				Vector3 pos = projectileSpawnPosition.localPosition;
				pos.x *= -1f;
				projectileSpawnPosition.localPosition = pos;
			}
		}
		else
		{
			if ( sprites[0].flip != UIBasicSprite.Flip.Horizontally )
			{
				SetFlip( UIBasicSprite.Flip.Horizontally );
				Vector3 pos = projectileSpawnPosition.localPosition;
				pos.x *= -1f;
				projectileSpawnPosition.localPosition = pos;
			}
		}

		while ( mCachedTransform.position.y > -1f )
		{
			// Scales difficulty to 0..1, so difficulty 2 with a maximum of 5 gives 0.5. Mathf.Lerp
			// clamps, so higher values act as 1.
			float lerpPercent = GameData.currentDifficulty / ( ( float ) GameManager.Instance.fieldSettings.maximumDifficulty - 1f );
			Vector3 leadShot = Vector3.up * Mathf.Lerp( minShotLeadDistance, maxShotLeadDistance, lerpPercent ) * UIRoot.list[0].transform.localScale.y;
			// Aim points are offset upward by the lead distance in world units. They are taken
			// before the throw animation plays, so the shot goes where the rope ends were at
			// wind-up.
			Vector3 toChar1 = Rope.Current.head.position + leadShot - mCachedTransform.position;
			Vector3 toChar2 = Rope.Current.tail.position + leadShot - mCachedTransform.position;

			yield return StartCoroutine( OnPlayThrowAnimation( lerpPercent ) );

			// Squared lengths pick the nearer end without a square root, and on a tie the tail is
			// targeted.
			if ( toChar1.sqrMagnitude < toChar2.sqrMagnitude )
			{
				FireProjectile( ( Vector2 ) toChar1.normalized, lerpPercent );
			}
			else
			{
				FireProjectile( ( Vector2 ) toChar2.normalized, lerpPercent );
			}

			yield return new WaitForSeconds( Random.Range( minThrowDelay, maxThrowDelay ) );
		}
		if ( inRangeSound != null )
		{
			inRangeSound.Stop();
		}

		mInRangeRoutine = null;
	}

	protected virtual IEnumerator OnPlayThrowAnimation( float lerpPercent )
	{
		float throwDelay = 0f;
		if ( throwAnimation != null )
		{
			throwAnimation.framesPerSecond = Mathf.RoundToInt( Mathf.Lerp( minThrowFps, maxThrowFps, lerpPercent ) );
			throwAnimation.ResetToBeginning();
			throwAnimation.Play();
			throwAnimation.onComplete = () => {
				throwAnimation.ResetToBeginning();
				throwAnimation.Pause();
			};

			// This is the time until the release frame. With fps lerped from 8 to 16 at 0.5, fps
			// is 12, so frame 4 releases after 0.25 s. With no throw animation the wait is zero.
			throwDelay = ( throwAnimationFrame - 1 ) / ( float ) throwAnimation.framesPerSecond;
		}
		yield return new WaitForSeconds( throwDelay );
	}

	private void FireProjectile( Vector2 direction, float lerpPercent )
	{
		var p = projectilePrefab.GetCopyFromPool<ThrowerProjectile>();
		// The projectile is parented beside the enemy, and NGUI is told the parent changed before
		// the world position is set.
		p.transform.parent = mCachedTransform.parent;
		NGUITools.MarkParentAsChanged( p.gameObject );
		p.transform.position = projectileSpawnPosition.position;
		p.vignettePulse = mVigettePulse;

		p.localVelocity = direction * Mathf.Lerp( minThrowSpeed, maxThrowSpeed, lerpPercent );
		p.FlipSprite( sprites[0].flip );

		// A projectile thrown while the enemy's collider is off or its sprites are faded starts
		// out the same way.
		if ( !collider.enabled )
		{
			p.collider.enabled = false;
		}

		p.sprite.alpha = sprites[0].alpha;

		mCurrentProjectiles.Add( p );

		AudioClipManager.Instance.PlayEffect( "nggs_rabbit_throweggv1", true );
	}

	public override void SetSpriteAlpha( float alpha )
	{
		base.SetSpriteAlpha( alpha );

		for ( int i = 0, count = mCurrentProjectiles.Count; i < count; i++ )
		{
			if ( mCurrentProjectiles[i].isEnabled )
			{
				mCurrentProjectiles[i].sprite.alpha = alpha;
			}
		}
	}

	public override void SetCollidersEnabled( bool enabled )
	{
		base.SetCollidersEnabled( enabled );

		for ( int i = 0, count = mCurrentProjectiles.Count; i < count; i++ )
		{
			if ( mCurrentProjectiles[i].isEnabled )
			{
				mCurrentProjectiles[i].collider.enabled = enabled;
			}
		}
	}

	private void OnGameOver()
	{
		if ( mInRangeRoutine != null )
		{
			StopCoroutine( mInRangeRoutine );
			mInRangeRoutine = null;
		}
	}
}

/*
 * Enemy that, once the rope comes within range, charges sideways toward the other side of the
 * screen, with dust and an optional sound. Its crossing speed comes from the current scroll speed.
 */
using System.Collections;
using UnityEngine;

[RequireComponent( typeof( Rigidbody2D ) )]
public class ChargerEnemyController : EnemyController
{
	[Range( 0, 1 )]
	[Header( "Charger Enemy" )]
	[SerializeField]
	private float percentScreenHeightForFullCharge = 0.5f;

	[SerializeField]
	private ParticleSystem dustEffect;

	[SerializeField]
	private AudioSource chargeSound;

	private float mScreenWidth;
	private SegmentScroller mScroller;

	public override void Init()
	{
		base.Init();
		// Screen width in UI units, scaled from manualWidth by the current aspect ratio relative
		// to 9:16.
		mScreenWidth = UIRoot.list[0].manualWidth * AspectRatio.floatValue / AspectRatio.GetFloatValue( AspectRatio.Ratio.r9x16 );
		mScroller = FindObjectOfType<SegmentScroller>();
	}

	public override void OnEnterPool()
	{
		dustEffect.Stop();
		if ( chargeSound != null )
		{
			chargeSound.Stop();
		}

		base.OnEnterPool();
	}

	public override void OnLeavePool()
	{
		base.OnLeavePool();
		dustEffect.Play();
	}

	protected override IEnumerator UpdateInRange()
	{
		Vector2 direction;
		// An enemy left of world x 0 charges right. The dust effect's x offset and z tilt are
		// mirrored only when the facing actually changes, so a repeat charge in the same direction
		// leaves it alone.
		if ( mCachedTransform.position.x < 0f )
		{
			direction = Vector2.right;
			if ( sprites[0].flip != UIBasicSprite.Flip.Nothing )
			{
				SetFlip( UIBasicSprite.Flip.Nothing );
				Vector3 pos = dustEffect.transform.localPosition;
				pos.x *= -1f;
				dustEffect.transform.localPosition = pos;
				pos = dustEffect.transform.localRotation.eulerAngles;
				pos.z *= -1f;
				dustEffect.transform.localRotation = Quaternion.Euler( pos );
			}
		}
		else
		{
			direction = Vector2.left;
			if ( sprites[0].flip != UIBasicSprite.Flip.Horizontally )
			{
				SetFlip( UIBasicSprite.Flip.Horizontally );
				Vector3 pos = dustEffect.transform.localPosition;
				pos.x *= -1f;
				dustEffect.transform.localPosition = pos;
				pos = dustEffect.transform.localRotation.eulerAngles;
				pos.z *= -1f;
				dustEffect.transform.localRotation = Quaternion.Euler( pos );
			}
		}

		// This is the time the scroller takes to cover the given share of screen height, and the
		// charge spans the screen width in that time. With manualHeight 1280, share 0.5, scroll
		// speed 320 and width 720, that gives 2 s at 360 per second, then a 3 s run.
		float runDuration = UIRoot.list[0].manualHeight * percentScreenHeightForFullCharge / mScroller.CurrentSpeed;
		float speed = mScreenWidth / runDuration;

		runDuration *= 1.5f;
		float timer = 0f;

		dustEffect.Play();
		if ( chargeSound != null && AudioClipManager.Instance.EffectVolume > 0f )
		{
			chargeSound.Play();
		}

		while ( timer < runDuration )
		{
			mCachedTransform.localPosition += (Vector3) direction * speed * Time.deltaTime;
			timer += Time.deltaTime;
			yield return 0;
		}

		if( chargeSound != null && chargeSound.isPlaying )
		{
			chargeSound.Stop();
		}

		mInRangeRoutine = null;
	}
}

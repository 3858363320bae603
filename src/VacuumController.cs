/*
 * Runs the vacuum power-up. On each physics step it pulls junk within a radius toward the rope's
 * center, and it raises the scroller's speed by a factor for as long as it is active. Init, when
 * the pickup is available, works out the radius in world units and places the visual effect on the
 * rope center. The effect blinks during the expiry warning.
 */
using UnityEngine;
using System.Collections;

public class VacuumController : TimedPowerupController
{
	[Header("VacuumController")]
	public int radius;
	public float force;
	public float speedMultiplier;

	public VacuumEffectController effectPrefab;

	private SegmentScroller mScroller;
	private float mWorldRadius;
	private FlashableEffectController mEffect;
	private float mSpeedIncreaseAmount;

	int mLayerMask = -1;

	Coroutine mFixedUpdateRoutine;
	Coroutine mFlashRoutine;

	protected override void Init ()
	{
		base.Init();

		mPickupType = Enums.PickupType.VACUUM;
		
		if((GameData.availablePickups & mPickupType) == mPickupType)
		{
			// Converts the radius from UI units to world units using the UI root's scale.
			mWorldRadius = UIRoot.list[0].transform.TransformVector(new Vector3(radius, 0f, 0f)).x;
			mLayerMask = 1 << LayerMask.NameToLayer("Field");
			mEffect = NGUITools.AddChild(Rope.Current.centerTransform.gameObject, effectPrefab.gameObject).GetComponent<FlashableEffectController>();
			mScroller = FindObjectOfType<SegmentScroller>();
		}
	}

	IEnumerator FixedUpdateVacuum()
	{
		RaycastHit2D[] hits = new RaycastHit2D[20];

		while(true)
		{
			yield return new WaitForFixedUpdate();

			// A cast with zero distance works as an overlap test; at most 20 hits are kept each
			// step.
			int hitCount = Physics2D.CircleCastNonAlloc(Rope.Current.centerTransform.position, mWorldRadius, Vector2.zero, hits, 0f, mLayerMask);

			for(int i = 0; i < hitCount; i++)
			{
				JunkController junk = hits[i].transform.GetComponent<JunkController>();
				if(junk != null)
				{
					Transform t = junk.transform;
					Vector3 toRope = Rope.Current.centerTransform.position - t.position;
					// Moves the offset into the junk's local space, where it is compared with the
					// unconverted radius.
					toRope = t.InverseTransformVector(toRope);

					if(toRope.sqrMagnitude < radius * radius)
					{
						// The pull falls off with squared distance. With radius 100 at distance
						// 50, the factor is 1 − 0.25 = 0.75 of force; at the edge it is 0. It is
						// also scaled by Time.timeScale.
						float f = (1f-(toRope.sqrMagnitude/(radius * radius))) * force * Time.timeScale;
						Vector3 localForce = toRope.normalized * f;
						junk.body.AddForce(t.TransformVector(localForce), ForceMode2D.Force);
					}
				}
			}
		}
	}

	protected override  void OnDeactivate ()
	{
		AudioClipManager.Instance.StopEffect(GameManager.Instance.vacuumLoopSound);

		// Subtracts the stored increase instead of resetting the value, so other changes made to
		// the multiplier meanwhile remain.
		mScroller.speedMultiplier -= mSpeedIncreaseAmount;
		StopCoroutine(mFixedUpdateRoutine);
		base.OnDeactivate();

		mEffect.StopEffects();
	}

	protected override void OnActivate ()
	{
		base.OnActivate();

		mEffect.PlayEffects();

		mFixedUpdateRoutine = StartCoroutine(FixedUpdateVacuum());

		// Turns the factor into an additive amount. For example, a current speed of 1.5 with
		// speedMultiplier 2 gives 1.5, so the speed becomes 3.
		mSpeedIncreaseAmount = mScroller.speedMultiplier * speedMultiplier - mScroller.speedMultiplier;

		mScroller.speedMultiplier += mSpeedIncreaseAmount;
		
		AudioClipManager.Instance.PlayEffect(GameManager.Instance.vacuumLoopSound, true);
	}

	protected override void StartExpireWarning ()
	{
		base.StartExpireWarning ();

		mFlashRoutine = StartCoroutine(FlashEffects());
	}

	protected override void StopExpireWarning ()
	{
		base.StopExpireWarning ();
		
		StopCoroutine(mFlashRoutine);
		mFlashRoutine = null;
		mEffect.SetRenderersEnabled(true);
	}

	IEnumerator FlashEffects()
	{
		while(true)
		{
			mEffect.SetRenderersEnabled(true);
			yield return new WaitForSeconds(0.1f);
			mEffect.SetRenderersEnabled(false);
			yield return new WaitForSeconds(0.1f);
		}
	}
}

/*
 * Runs the funnel powerup. A funnel sprite follows the rope's center at a fixed offset, and after
 * every physics step it pulls junk near it. Junk below the funnel and within 50 degrees of
 * straight down is pushed toward it. The force fades to zero at worldRadius, and the junk shrinks
 * as it moves. Junk that comes within 0.1 units is caught: its spring is disabled and its velocity
 * zeroed. During the expire warning the funnel blinks.
 */
using System.Collections;
using UnityEngine;

public class FunnelController : TimedPowerupController
{
    [Header("Funnel Controller")]
    [SerializeField] private float    worldRadius;
	[SerializeField] private float    force;
    [SerializeField] private Vector2  worldFunnelOffset;
	[SerializeField] private GameObject  funnelPrefab;
	[SerializeField] private GameObject  funnelParent;

    private Coroutine mFixedUpdateRoutine;
    private int       mLayerMask;
	private UISprite  mFunnelSprite;
	private Coroutine mFlashRoutine;
	private FunnelAnimator mFunnelAnimator;

    protected override void Init()
    {
        base.Init();
        // Set after base.Init. This works only because the inherited Init is empty and does not
        // read it.
        mPickupType = Enums.PickupType.FUNNEL;

        if ((GameData.availablePickups & mPickupType) == mPickupType)
        {
            mLayerMask = 1 << LayerMask.NameToLayer("Field");
			mFunnelSprite = NGUITools.AddChild(funnelParent, funnelPrefab).GetComponent<UISprite>();
			mFunnelAnimator = mFunnelSprite.GetComponent<FunnelAnimator>();
            
            // Keeps Update from moving the sprite until OnActivate enables the component.
            enabled = false;
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();
		mFunnelAnimator.SetRenderersEnabled(true);
		
		// Fades the funnel in from transparent over 0.1 seconds.
		mFunnelSprite.alpha = 0f;
		TweenAlpha.Begin(mFunnelSprite.cachedGameObject, 0.1f, 1f);
		
		mFunnelAnimator.PlayGlowAnimation();
		
        mFixedUpdateRoutine = StartCoroutine(FixedUpdateFunnel());
    }

    protected override void OnDeactivate()
    {
        StopCoroutine(mFixedUpdateRoutine);

		mFunnelAnimator.StopGlowAnimation();
        base.OnDeactivate();
		// Hidden after base.OnDeactivate has stopped the blink routine, so the funnel ends hidden
		// whichever blink phase it stopped in.
		mFunnelAnimator.SetRenderersEnabled(false);
    }

    void Update()
    {
      mFunnelSprite.cachedTransform.position =
            Rope.Current.centerTransform.position + (Vector3)worldFunnelOffset;
    }
    
    IEnumerator FixedUpdateFunnel()
    {
        RaycastHit2D[] hits = new RaycastHit2D[20];

        while (true)
        {
            // Runs right after each physics step, so the forces line up with FixedUpdate.
            yield return new WaitForFixedUpdate();

        	Vector3 funnelPos = mFunnelSprite.cachedTransform.position;
			// Zero direction and zero distance make the cast an overlap test of the circle around
			// the funnel. At most 20 hits are read.
			int hitCount = Physics2D.CircleCastNonAlloc(funnelPos,
                worldRadius, Vector2.zero, hits, 0f, mLayerMask);

            for (int i = 0; i < hitCount; ++i)
			{
                JunkController junk = hits[i].transform.GetComponent<JunkController>();

                // Junk whose spring is already disabled has been caught and is skipped.
                if (junk != null && junk.spring.enabled)
                {
						Vector3 toRope = funnelPos - junk.transform.position;

						float angle = Vector2.Angle(Vector2.down, toRope);

						// Within 0.1 units, written as 0.01 squared.
						if (toRope.sqrMagnitude < 0.01f)
                    {
							junk.spring.enabled = false;
							junk.body.velocity = Vector2.zero;
							mFunnelAnimator.PlayExpandAnimation();
                    }
						else if (toRope.y < 0f && angle < 50f && toRope.sqrMagnitude < worldRadius * worldRadius)
						{
                            // Example: with worldRadius 2, distance 0.5, force 10 and timeScale 1,
                            // this gives (1 - 0.25) * 10 = 7.5.
                            float forceMagnitude = (1f - toRope.magnitude / worldRadius) * force * Time.timeScale;
							junk.body.AddForce(toRope.normalized * forceMagnitude);
							// Shrinks 0.5 units per second on each axis. With fixedDeltaTime 0.02
							// that is 0.01 per step.
							junk.transform.localScale -= new Vector3(0.5f * Time.fixedDeltaTime, 0.5f * Time.fixedDeltaTime,
								0.5f * Time.fixedDeltaTime);
						}
					}
           }
        }
    }

    protected override void StartExpireWarning()
    {
        base.StartExpireWarning();
        mFlashRoutine = StartCoroutine(FlashFunnel());
    }

    protected override void StopExpireWarning()
    {
        if (mFlashRoutine != null)
            StopCoroutine(mFlashRoutine);

        mFlashRoutine = null;
        
        base.StopExpireWarning();
    }

    private IEnumerator FlashFunnel()
    {
        while (true)
        {
            mFunnelAnimator.SetRenderersEnabled(true);
            yield return new WaitForSeconds(0.1f);
            
            mFunnelAnimator.SetRenderersEnabled(false);
            yield return new WaitForSeconds(0.1f);
        }
    }
}

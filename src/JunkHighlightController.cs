/*
 * A pooled spotlight that scales in over targetJunk. Once that junk's first collider is disabled,
 * it scales back out and returns itself to the pool after the tween's duration.
 */
using UnityEngine;

public class JunkHighlightController : PoolableItem 
{
	[SerializeField]
	UISprite spotlight;
	[SerializeField]
	TweenScale tweenScale;

	float mInitialAlpha;

	public JunkController targetJunk { get; set; }


	public override void Init()
	{
		enabled = false;
		mInitialAlpha = spotlight.alpha;
		spotlight.alpha = 0f;
		tweenScale.enabled = false;
	}

	public override void OnEnterPool()
	{
		spotlight.alpha = 0f;
		base.OnEnterPool();
		enabled = false;
	}

	public override void OnLeavePool()
	{
		base.OnLeavePool();
		spotlight.alpha = mInitialAlpha;
		tweenScale.tweenFactor = 0f;
		tweenScale.PlayForward();
		// Update is turned on only after 30% of the scale-in has played, so the highlight cannot
		// start leaving before it has partly appeared.
		StartCoroutine(Extensions.DelayedAction(tweenScale.duration * 0.3f, () => enabled = true));
	}

	void Update()
	{
		if (targetJunk == null)
			return;

		if (!targetJunk.colliders[0].enabled)
		{
			tweenScale.PlayReverse();
			StartCoroutine(Extensions.DelayedAction(tweenScale.duration, () => ReturnCopyToPool(this)));
			// Turning Update off at once stops later frames from scheduling the return again.
			enabled = false;
		}
	}
}

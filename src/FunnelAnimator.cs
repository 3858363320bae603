/*
 * Animates a funnel sprite. An expand call swaps in the expanded sprite with a sound and reverts
 * to the default sprite after animationDelay seconds. A separate glow sprite animation can be
 * started and stopped. Start stops the glow and hides both sprites.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class FunnelAnimator : MonoBehaviour 
{
	[SerializeField]
	[SpriteName]
	string defaultSprite;
	[SerializeField]
	[SpriteName]
	string expandedSprite;
	[SerializeField]
	float animationDelay;
	[SerializeField]
	UISpriteAnimation glowAnimation;

	Coroutine mAnimationRoutine;

	UISprite mFunnelSprite;
	UISprite mGlowSprite;


	void Start()
	{
		mFunnelSprite = GetComponent<UISprite>();
		mGlowSprite = glowAnimation.GetComponent<UISprite>();
		glowAnimation.RebuildSpriteList();
		StopGlowAnimation();
		SetRenderersEnabled(false);
	}

	public void PlayExpandAnimation()
	{
		mFunnelSprite.spriteName = expandedSprite;
		AudioClipManager.Instance.PlayEffect("nggs_funnelthudv1", usePriorityPlayback : true);
		// A repeated expand cancels the pending revert, so the delay counts from the latest call.
		if (mAnimationRoutine != null)
			StopCoroutine(mAnimationRoutine);

		mAnimationRoutine = StartCoroutine(Extensions.DelayedAction(animationDelay, () => 
			{
				mFunnelSprite.spriteName = defaultSprite;
				mAnimationRoutine = null;
			}));
	}

	public void PlayGlowAnimation()
	{
		mGlowSprite.alpha = 1f;
		glowAnimation.enabled = true;
		glowAnimation.Play();
	}

	public void StopGlowAnimation()
	{
		glowAnimation.enabled = false;
		mGlowSprite.alpha = 0f;
	}

	/// <summary>
	/// Only alpha changes here, so the glow animation's enabled state is left as it was.
	/// </summary>
	public void SetRenderersEnabled(bool enabled)
	{
		float alpha = enabled ? 1f : 0f;
		mFunnelSprite.alpha = alpha;
		mGlowSprite.alpha = alpha;
	}
}

/*
 * Drives a repeating blink on a UISpriteAnimation. StartBlinking waits a random time between
 * minimumBlinkDelay and maximumBlinkDelay, then BlinkAfterSeconds switches to the blink animation.
 * ResetCurrentAnimationDelayed restores the original animation once the blink's length plus
 * unblinkDelay has passed, and schedules the next blink. The coroutines keep chaining until
 * StopBlinking stops them and restores the original animation. onComplete runs after every blink,
 * not just once.
 */
using UnityEngine;
using System.Collections;

public class Blinker : MonoBehaviour
{
	public UISpriteAnimation animator;
	public UISpriteAnimationInfo blinkAnimation;
	public float minimumBlinkDelay;
	public float maximumBlinkDelay;
	public float unblinkDelay;
	private float mBlinkDelay;

	private UISpriteAnimationInfo mOriginalAnimation;
	private bool mActive;

	public void StartBlinking(UISpriteAnimationInfo originalAnimation, Callback onComplete = null)
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		mOriginalAnimation = originalAnimation;

		// mActive stops a second call from starting a parallel chain, so a repeat call only
		// replaces the animation to restore.
		if (!mActive)
		{
			mBlinkDelay = Random.Range(minimumBlinkDelay, maximumBlinkDelay);
			mActive = true;
			StartCoroutine(BlinkAfterSeconds(mBlinkDelay, onComplete));
		}
	}

	public void StopBlinking()
	{
		if (mActive)
		{
			mActive = false;
			StopAllCoroutines();
			animator.SetAnimation(mOriginalAnimation);
		}
	}

	private IEnumerator ResetCurrentAnimationDelayed(float delay, Callback onBlinkEnd)
	{
		yield return new WaitForSeconds(delay + unblinkDelay);

		animator.SetAnimation(mOriginalAnimation);

		mBlinkDelay = Random.Range(minimumBlinkDelay, maximumBlinkDelay);
		StartCoroutine(BlinkAfterSeconds(mBlinkDelay, onBlinkEnd));

		if (onBlinkEnd != null)
		{
			onBlinkEnd();
		}
	}
	
	private IEnumerator BlinkAfterSeconds(float seconds, Callback onBlinkEnd)
	{
		yield return new WaitForSeconds(seconds);
		
		animator.SetAnimation(blinkAnimation);
		
		// Blink length in seconds. For example, 6 frames at 12 fps gives 0.5 s.
		float animationTime = (float)animator.frames / (float)animator.framesPerSecond;
		
		StartCoroutine(ResetCurrentAnimationDelayed(animationTime, onBlinkEnd));
	}
}

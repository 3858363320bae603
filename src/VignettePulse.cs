/*
 * Pulses a vignette sprite's colour toward a given colour with a TweenColor, once or looping,
 * using one of two curves. The tween starts from the vignette colour captured at Start. Game over
 * stops it by sampling the start and disabling the tweener.
 */
using UnityEngine;

public class VignettePulse : MonoBehaviour
{
	public UISprite vignette;
	public TweenColor tweener;

	public AnimationCurve pulseCurve;
	public AnimationCurve smoothPulseCurve;

	private Color mStartColor;

	// Use this for initialization
	void Start()
	{
		tweener.from = vignette.color;
		Messenger.AddListener(EventStrings.GAME_OVER, StopPulse);
	}

	void OnDestroy()
	{
		Messenger.RemoveListener(EventStrings.GAME_OVER, StopPulse);
	}

	public void PlayPulse(float duration, Color pulseColor, bool loop = false, bool smoothPulse = false)
	{
		tweener.to = pulseColor;
		tweener.duration = duration;
		tweener.style = loop ? UITweener.Style.Loop : UITweener.Style.Once;
		tweener.animationCurve = smoothPulse ? smoothPulseCurve : pulseCurve;

		tweener.ResetToBeginning();
		tweener.PlayForward();
	}

	public void StopPulse()
	{
		tweener.Sample(0f, true);
		tweener.enabled = false;
	}
}

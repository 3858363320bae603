/*
 * Plays a set of NGUI tweens and shows or hides a set of sprites through their alpha.
 */
using UnityEngine;

public class GenericTweenEffectController : FlashableEffectController 
{
	[SerializeField]
	UISprite[] sprites;
	[SerializeField]
	UITweener[] tweens;

	public float duration { get; private set; }


	void Start()
	{
		// duration becomes the largest duration plus delay among the tweens. For example, a 1 s
		// tween with a 0.5 s delay and a 2 s tween with no delay give 2. With no tweens it stays
		// float.MinValue.
		float duration = float.MinValue;
		for (int i = 0; i < tweens.Length; i++)
		{
			float tweenDuration = tweens[i].duration + tweens[i].delay;
			if (tweenDuration > duration) duration = tweenDuration;
		}
		this.duration = duration;
	}

	public override void StopEffects()
	{
		SetRenderersEnabled(false);
		for (int i = 0; i < tweens.Length; i++)
			tweens[i].enabled = false;
	}

	public override void PlayEffects()
	{
		SetRenderersEnabled(true);
		for (int i = 0; i < tweens.Length; i++)
		{
			// Each tween is set to play forward and is then restarted from its beginning.
			tweens[i].PlayForward();
			tweens[i].ResetToBeginning();
		}
	}

	public override void SetRenderersEnabled(bool enabled)
	{
		float alpha = enabled ? 1f : 0f;
		for (int i = 0; i < sprites.Length; i++)
			sprites[i].alpha = alpha;
	}
}

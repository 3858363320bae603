/*
 * A pooled sprite effect. Init records duration as the longest tween duration plus delay. Leaving
 * the pool shows the sprite, PlayEffect restarts every tween forward from its start, and entering
 * the pool hides the sprite and disables its tweens.
 */
using UnityEngine;

public class PlayTweenEffectController : PoolableItem 
{
	public UISprite sprite;
	[SerializeField]
	UITweener[] tweens;

	public float duration { get; private set; }


	public override void Init()
	{
		float duration = float.MinValue;
		for (int i = 0; i < tweens.Length; i++)
		{
			float tweenDuration = tweens[i].duration + tweens[i].delay;
			if (tweenDuration > duration) duration = tweenDuration;
		}
		this.duration = duration;
	}

	public override void OnEnterPool()
	{
		base.OnEnterPool();
		sprite.alpha = 0f;
		for (int i = 0; i < tweens.Length; i++)
			tweens[i].enabled = false;
	}

	public override void OnLeavePool()
	{
		base.OnLeavePool();
		sprite.alpha = 1f;
	}

	public void PlayEffect()
	{
		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].ResetToBeginning();
			tweens[i].PlayForward();
		}
	}
}

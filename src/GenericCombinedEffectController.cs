/*
 * Sends each play, stop and show/hide call to every tween-based controller first and then to every
 * particle-based one, so several parts act as one effect. Either array may be empty.
 */
using UnityEngine;

public class GenericCombinedEffectController : FlashableEffectController 
{
	[SerializeField]
	GenericTweenEffectController[] tweenControllers;
	[SerializeField]
	GenericParticleEffectController[] particleControllers;

	public override void PlayEffects()
	{
		for (int i = 0; i < tweenControllers.Length; i++)
			tweenControllers[i].PlayEffects();

		for (int i = 0; i < particleControllers.Length; i++)
			particleControllers[i].PlayEffects();
	}

	public override void StopEffects()
	{
		for (int i = 0; i < tweenControllers.Length; i++)
			tweenControllers[i].StopEffects();

		for (int i = 0; i < particleControllers.Length; i++)
			particleControllers[i].StopEffects();
	}

	public override void SetRenderersEnabled(bool enabled)
	{
		for (int i = 0; i < tweenControllers.Length; i++)
			tweenControllers[i].SetRenderersEnabled(enabled);

		for (int i = 0; i < particleControllers.Length; i++)
			particleControllers[i].SetRenderersEnabled(enabled);
	}
}

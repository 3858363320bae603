/*
 * Plays and stops a set of particle systems and switches their renderers on and off with them, so
 * a stopped effect disappears instead of showing its remaining particles. Renderers are cached in
 * Awake, so effectSystems must be set by then.
 */
using UnityEngine;

public class GenericParticleEffectController : FlashableEffectController 
{
	[SerializeField]
	ParticleSystem[] effectSystems;

	Renderer[] mParticleSystemRenderers;


	void Awake()
	{
		mParticleSystemRenderers = new Renderer[effectSystems.Length];
		for (int i = 0; i < effectSystems.Length; i++)
			mParticleSystemRenderers[i] = effectSystems[i].GetComponent<Renderer>();
	}

	public override void PlayEffects()
	{
		SetRenderersEnabled(true);
		for (int i = 0; i < effectSystems.Length; i++)
			effectSystems[i].Play();
	}

	public override void StopEffects()
	{
		SetRenderersEnabled(false);
		for (int i = 0; i < effectSystems.Length; i++)
			effectSystems[i].Stop();
	}

	public override void SetRenderersEnabled(bool enabled)
	{
		for (int i = 0; i < mParticleSystemRenderers.Length; i++)
			mParticleSystemRenderers[i].enabled = enabled;
	}
}

/*
 * Plays every emitter at once and returns this object to the pool under its GameObject name after
 * the longest emitter duration. For example, durations of 1 and 2.5 return it after 2.5 s, and an
 * empty emitters array returns it after 0 s.
 */
using UnityEngine;
using System.Collections;

public class ParticleBurstController : OneShotEffectController 
{
	public ParticleSystem[] emitters;

	public override void Init()
	{ }

	public override void Play()
	{
		float duration = 0f;

		for (int i = 0; i < emitters.Length; i++)
		{
			if (emitters[i].duration > duration)
				duration = emitters[i].duration;

			emitters[i].Play();
		}

		StartCoroutine(EffectComplete(duration));
	}

	IEnumerator EffectComplete(float delay)
	{
		yield return new WaitForSeconds(delay);
		ObjectPool.Instance.ReturnObject(gameObject.name, this);
	}
}

using UnityEngine;

/// <summary>
/// The results screen's assets: the confetti of a new best score.
/// </summary>
public static partial class Assets
{
	private static GameObject mConfettiPrefab;

	/// <summary>
	/// The confetti burst that the results screen scatters over itself for a new best score.
	/// </summary>
	public static GameObject Confetti
	{
		get
		{
			if (mConfettiPrefab == null)
			{
				mConfettiPrefab = ConfettiBurst(Prefab("Confetti")).gameObject;
			}
			return mConfettiPrefab;
		}
	}

	/// <summary>
	/// Makes the object a burst of two one-shot confetti emitters; the gift screen holds one too.
	/// </summary>
	public static ParticleBurstController ConfettiBurst(GameObject go)
	{
		ParticleSystem[] emitters = new ParticleSystem[2];
		for (int i = 0; i < emitters.Length; i++)
		{
			GameObject emitter = Stage.Child(go, "Emitter" + (i + 1));
			emitters[i] = ParticleEmitter(emitter, 1.5f);
		}
		ParticleBurstController burst = go.AddComponent<ParticleBurstController>();
		burst.emitters = emitters;
		return burst;
	}

	/// <summary>
	/// A one-shot particle system with its renderer, which the screens draw above their panels.
	/// </summary>
	public static ParticleSystem ParticleEmitter(GameObject go, float duration)
	{
		ParticleSystem particles = go.AddComponent<ParticleSystem>();
		particles.duration = duration;
		particles.loop = false;
		particles.startLifetime = duration;
		go.AddComponent<ParticleSystemRenderer>();
		return particles;
	}
}

/*
 * In each LateUpdate it reads the live particles, adds velocity toward the attractor in proportion
 * to their distance, frame time and acceleration, and writes them back.
 */
using UnityEngine;

public class ParticleAttractor : MonoBehaviour 
{
	[SerializeField]
	ParticleSystem particleSystem;
	[SerializeField]
	Transform attractor;
	[SerializeField]
	float acceleration;

	ParticleSystem.Particle[] mParticles;

	void Awake()
	{
		// The buffer is sized once, to maxParticles at Awake, and then reused every frame.
		mParticles = new ParticleSystem.Particle[particleSystem.maxParticles];
	}

	void LateUpdate()
	{
		int count = particleSystem.GetParticles(mParticles);

		Vector3 attractDirection;
		for (int i = 0; i < count; i++)
		{
			attractDirection = attractor.position - mParticles[i].position;
			mParticles[i].velocity += attractDirection * Time.deltaTime * acceleration;
		}

		particleSystem.SetParticles(mParticles, count);
	}
}

// Part of a plain stand-in of the Unity engine: the particle system (simulated, never drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Emits <see cref="emissionRate"/> particles a second while playing, for <see cref="duration"/>
	/// seconds (again and again when <see cref="loop"/>), after <see cref="startDelay"/>. Particles
	/// move by their velocity and die after their lifetime. Advanced each frame with Time.deltaTime
	/// (Engine.OnFrame) while its object is active; Simulate advances it by hand and pauses it.
	/// Positions are in world space.
	/// </summary>
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		/// <summary>One particle, as GetParticles / SetParticles exchange it.</summary>
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float startLifetime;
			public float remainingLifetime;
			public float startSize;
			public Color32 startColor;
		}

		private static readonly List<ParticleSystem> mSystems = new List<ParticleSystem>();

		public float duration = 5f;
		public bool loop = true;
		public float startDelay;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public Color startColor = Color.white;
		public float emissionRate = 10f;
		public int maxParticles = 1000;

		private readonly List<Particle> mParticles = new List<Particle>();
		private bool mPlaying;
		private bool mPaused;
		private float mTime;
		private float mDelayLeft;
		private float mToEmit;

		public ParticleSystem()
		{
			mSystems.Add(this);
		}

		/// <summary>Seconds into the current run of <see cref="duration"/>.</summary>
		public float time
		{
			get { return mTime; }
			set { mTime = value; }
		}

		/// <summary>Playing and not paused; a finished run without loop plays until its last particle dies.</summary>
		public bool isPlaying { get { return mPlaying && !mPaused; } }

		public int particleCount { get { return mParticles.Count; } }

		/// <summary>Starts (or resumes) this system and, with <paramref name="withChildren"/>, those below it.</summary>
		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem system in Family(withChildren))
			{
				if (!system.mPlaying)
				{
					system.mPlaying = true;
					system.mTime = 0f;
					system.mDelayLeft = system.startDelay;
					system.mToEmit = 0f;
				}
				system.mPaused = false;
			}
		}

		/// <summary>Stops emitting; living particles carry on until they die.</summary>
		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem system in Family(withChildren))
			{
				system.mPlaying = false;
				system.mPaused = false;
			}
		}

		/// <summary>Advances by <paramref name="t"/> seconds at once (from a cleared start with
		/// <paramref name="restart"/>), then pauses.</summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem system in Family(withChildren))
			{
				if (restart)
				{
					system.mParticles.Clear();
					system.mPlaying = false;
				}
				if (!system.mPlaying)
					system.Play(false);
				system.mPaused = false;
				system.Advance(t);
				system.mPaused = true;
			}
		}

		/// <summary>Emits <paramref name="count"/> particles with the start settings, in random directions.</summary>
		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				float angle = Random.Range(0f, 2f * Mathf.PI);
				Vector3 direction = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f);
				Emit(transform.position, direction * startSpeed, startSize, startLifetime, startColor);
			}
		}

		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			if (mParticles.Count >= maxParticles)
				return;
			mParticles.Add(new Particle
			{
				position = position,
				velocity = velocity,
				startLifetime = lifetime,
				remainingLifetime = lifetime,
				startSize = size,
				startColor = color,
			});
		}

		/// <summary>Copies the living particles into <paramref name="particles"/>; returns how many.</summary>
		public int GetParticles(Particle[] particles)
		{
			int count = Mathf.Min(particles.Length, mParticles.Count);
			mParticles.CopyTo(0, particles, 0, count);
			return count;
		}

		/// <summary>Replaces the living particles by the first <paramref name="size"/> of <paramref name="particles"/>.</summary>
		public void SetParticles(Particle[] particles, int size)
		{
			mParticles.Clear();
			for (int i = 0; i < size && i < maxParticles; i++)
			{
				if (particles[i].remainingLifetime > 0f)
					mParticles.Add(particles[i]);
			}
		}

		private IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
		}

		/// <summary>One step of <paramref name="dt"/> seconds: emission, ageing, motion.</summary>
		private void Advance(float dt)
		{
			if (mPaused)
				return;
			for (int i = mParticles.Count - 1; i >= 0; i--)
			{
				Particle p = mParticles[i];
				p.remainingLifetime -= dt;
				p.position += p.velocity * dt;
				if (p.remainingLifetime > 0f)
					mParticles[i] = p;
				else
					mParticles.RemoveAt(i);
			}
			if (!mPlaying)
				return;
			if (mDelayLeft > 0f)
			{
				mDelayLeft -= dt;
				return;
			}
			bool emitting = loop || mTime < duration;
			mTime += dt;
			if (loop && duration > 0f)
				mTime %= duration;
			else if (!loop)
				mTime = Mathf.Min(mTime, duration);
			if (emitting)
			{
				mToEmit += emissionRate * dt;
				int count = (int)mToEmit;
				mToEmit -= count;
				Emit(count);
			}
			else if (mParticles.Count == 0)
			{
				mPlaying = false;
			}
		}

		/// <summary>Advances every system on an active object by one frame of game time (Engine.OnFrame).</summary>
		internal static void AdvanceAll(float deltaTime)
		{
			mSystems.RemoveAll(s => s == null);
			foreach (ParticleSystem system in mSystems.ToArray())
			{
				if (system.gameObject != null && system.gameObject.activeInHierarchy && !system.gameObject.isPrefab)
					system.Advance(deltaTime);
			}
		}

		/// <summary>Forgets every system (Engine.Reset).</summary>
		internal static void Clear()
		{
			mSystems.Clear();
		}
	}
}

// Part of a plain stand-in of the Unity engine: the engine-media side of the frame loop (physics,
// audio, particles).

namespace UnityEngine
{
	public static partial class Engine
	{
		/// <summary>After FixedUpdate: bodies, joints and trigger messages.</summary>
		static partial void OnFixedStep(float step)
		{
			Physics2D.Step(step);
		}

		/// <summary>Once a frame: audio on real time, particles on game time.</summary>
		static partial void OnFrame(float unscaledDelta)
		{
			AudioSource.Advance(unscaledDelta);
			ParticleSystem.AdvanceAll(Time.deltaTime);
		}

		/// <summary>Engine.Reset: forget every registered collider, body, joint, source and system.</summary>
		static partial void OnReset()
		{
			Physics2D.Clear();
			AudioSource.Clear();
			ParticleSystem.Clear();
		}
	}
}

// Part of a plain stand-in of the Unity engine: Time, advanced by Engine.Step by a fixed frame length.
namespace UnityEngine
{
	/// <summary>
	/// The clock of the player. Every frame lasts Engine.frameTime of unscaled time; inside a fixed
	/// step, time and deltaTime are the fixed step's, as in Unity.
	/// </summary>
	public static class Time
	{
		internal static double sTime;
		internal static double sUnscaledTime;
		internal static double sFixedTime;
		internal static double sLevelLoadTime;
		internal static bool sInFixedStep;
		static float sDeltaTime;
		static float sUnscaledDeltaTime;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		/// <summary>Scaled seconds since the start (the fixed time inside a fixed step).</summary>
		public static float time
		{
			get { return (float)(sInFixedStep ? sFixedTime : sTime); }
		}

		public static float deltaTime
		{
			get { return sInFixedStep ? fixedDeltaTime : sDeltaTime; }
		}

		/// <summary>Frames have a fixed length, so the smoothed delta is the delta itself.</summary>
		public static float smoothDeltaTime
		{
			get { return sDeltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return sUnscaledDeltaTime; }
		}

		public static float unscaledTime
		{
			get { return (float)sUnscaledTime; }
		}

		public static float fixedTime
		{
			get { return (float)sFixedTime; }
		}

		/// <summary>The unscaled frame time added up since the start; not the wall clock.</summary>
		public static float realtimeSinceStartup
		{
			get { return (float)sUnscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(sTime - sLevelLoadTime); }
		}

		public static int frameCount { get; private set; }

		internal static void Advance(float frame)
		{
			frameCount++;
			sUnscaledDeltaTime = frame;
			sDeltaTime = frame * timeScale;
			sTime += sDeltaTime;
			sUnscaledTime += frame;
		}

		internal static void Reset()
		{
			sTime = sUnscaledTime = sFixedTime = sLevelLoadTime = 0;
			sDeltaTime = sUnscaledDeltaTime = 0f;
			sInFixedStep = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}

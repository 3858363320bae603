// Part of a plain stand-in of the Unity engine: Random, on a seedable System.Random.
namespace UnityEngine
{
	/// <summary>Random numbers; InitState makes a run repeatable.</summary>
	public static class Random
	{
		static System.Random sRandom = new System.Random();

		public static void InitState(int seed)
		{
			sRandom = new System.Random(seed);
		}

		/// <summary>An int from min to max, max excluded (min when max is not above it).</summary>
		public static int Range(int min, int max)
		{
			return max <= min ? min : sRandom.Next(min, max);
		}

		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>A float from 0 to 1, both included.</summary>
		public static float value
		{
			get { return (float)(sRandom.Next(0, 16777217) / 16777216.0); }
		}
	}
}

// Part of a plain stand-in of the Unity engine: AnimationCurve and Keyframe.
using System;

namespace UnityEngine
{
	/// <summary>A key of a curve: a value at a time, with the slopes on either side.</summary>
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	/// <summary>
	/// A curve through keys sorted by time, Hermite between keys (from their tangents) and held
	/// flat before the first and after the last. Serialized as {"mKeys": [Keyframe, ...]}.
	/// </summary>
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] mKeys;

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])mKeys.Clone(); }
			set
			{
				mKeys = (Keyframe[])value.Clone();
				Array.Sort(mKeys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length
		{
			get { return mKeys.Length; }
		}

		public float Evaluate(float time)
		{
			if (mKeys.Length == 0) return 0f;
			if (time <= mKeys[0].time) return mKeys[0].value;
			int i = 1;
			while (i < mKeys.Length && mKeys[i].time < time) i++;
			if (i == mKeys.Length) return mKeys[i - 1].value;
			Keyframe k0 = mKeys[i - 1], k1 = mKeys[i];
			float dt = k1.time - k0.time;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
		}

		/// <summary>From (timeStart, valueStart) to (timeEnd, valueEnd), flat at both ends.</summary>
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		/// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}
	}
}

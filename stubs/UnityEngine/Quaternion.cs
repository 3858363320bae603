// Part of a plain stand-in of the Unity engine: Quaternion, rotations with Unity's Euler order (Z, then X, then Y).
using System;

namespace UnityEngine
{
	/// <summary>A rotation. Euler angles are in degrees and apply about Z, then X, then Y.</summary>
	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			double half = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		/// <summary>The Euler angles of this rotation, each from 0 to 360.</summary>
		public Vector3 eulerAngles
		{
			get
			{
				float m02 = 2f * (x * z + w * y), m22 = 1f - 2f * (x * x + y * y);
				float m10 = 2f * (x * y + w * z), m11 = 1f - 2f * (x * x + z * z);
				float m12 = 2f * (y * z - w * x);
				float ax = (float)Math.Asin(Mathf.Clamp(-m12, -1f, 1f));
				float ay, az;
				if (Math.Abs(m12) < 0.9999f)
				{
					ay = (float)Math.Atan2(m02, m22);
					az = (float)Math.Atan2(m10, m11);
				}
				else
				{
					float m00 = 1f - 2f * (y * y + z * z), m20 = 2f * (x * z - w * y);
					ay = (float)Math.Atan2(-m20, m00);
					az = 0f;
				}
				return new Vector3(Mathf.Repeat(ax * Mathf.Rad2Deg, 360f), Mathf.Repeat(ay * Mathf.Rad2Deg, 360f), Mathf.Repeat(az * Mathf.Rad2Deg, 360f));
			}
			set { this = Euler(value); }
		}

		/// <summary>The rotation that turns direction from onto direction to.</summary>
		public static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			Vector3 a = from.normalized, b = to.normalized;
			float d = Vector3.Dot(a, b);
			if (d >= 0.999999f) return identity;
			if (d <= -0.999999f)
			{
				Vector3 axis = Vector3.Cross(Vector3.right, a);
				if (axis.sqrMagnitude < 1E-06f) axis = Vector3.Cross(Vector3.up, a);
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(a, b);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float n = Dot(q, q);
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		static Quaternion Normalize(Quaternion q)
		{
			float m = (float)Math.Sqrt(Dot(q, q));
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		/// <summary>The rotation b followed by a.</summary>
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		/// <summary>The point rotated.</summary>
		public static Vector3 operator *(Quaternion q, Vector3 p)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, p);
			return p + q.w * t + Vector3.Cross(u, t);
		}

		public static bool operator ==(Quaternion a, Quaternion b)
		{
			return Dot(a, b) > 0.999999f;
		}

		public static bool operator !=(Quaternion a, Quaternion b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			// Equals here uses the same dot-product test as ==, so two nearly equal rotations
			// count as equal; Unity's Equals instead compares the four components exactly.
			return other is Quaternion && this == (Quaternion)other;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}

// Part of a plain stand-in of the Unity engine: Rect and Bounds.
using System;

namespace UnityEngine
{
	/// <summary>A 2D rectangle from its corner (x, y) and its size.</summary>
	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	/// <summary>An axis-aligned box from its centre and its size.</summary>
	[Serializable]
	public struct Bounds
	{
		public Vector3 center;
		Vector3 mExtents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			mExtents = size * 0.5f;
		}

		public Vector3 min
		{
			get { return center - mExtents; }
		}

		public Vector3 max
		{
			get { return center + mExtents; }
		}

		public bool Intersects(Bounds other)
		{
			Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}
	}
}

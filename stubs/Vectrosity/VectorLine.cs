// Stand-in for the Vectrosity 5 line plug-in: lines keep their points and an optional edge collider,
// and draw nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	/// <summary>
	/// How the points of a line connect; the only kind used is one continuous line through them.
	/// </summary>
	public enum LineType
	{
		Continuous
	}

	/// <summary>
	/// How segments of a line meet; the only kind used welds them.
	/// </summary>
	public enum Joins
	{
		Weld
	}

	/// <summary>
	/// A line through <see cref="points3"/>, which are in the local space of the line's own
	/// GameObject (named after the line, with a RectTransform). Nothing is drawn; with
	/// <see cref="collider"/> on, an EdgeCollider2D on that object follows the points on each
	/// <see cref="Draw3D"/>.
	/// </summary>
	public class VectorLine
	{
		static Camera mCamera3D;

		readonly GameObject mGameObject;
		readonly RectTransform mRectTransform;
		EdgeCollider2D mCollider;
		bool mTrigger;

		/// <summary>
		/// The line's points, the list given to the constructor.
		/// </summary>
		public List<Vector3> points3;
		public Texture texture;
		public Material material;
		public float lineWidth;
		public float textureScale;
		public float maxWeldDistance;
		public Color32 color = new Color32(255, 255, 255, 255);

		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType, Joins joins)
		{
			mGameObject = new GameObject(name, typeof(RectTransform));
			mRectTransform = mGameObject.GetComponent<RectTransform>();
			points3 = points;
			this.texture = texture;
			lineWidth = width;
		}

		/// <summary>
		/// The transform of the line's GameObject.
		/// </summary>
		public RectTransform rectTransform
		{
			get
			{
				return mRectTransform;
			}
		}

		/// <summary>
		/// Whether the line's GameObject (and so its collider) is active.
		/// </summary>
		public bool active
		{
			get
			{
				return mGameObject.activeSelf;
			}
			set
			{
				mGameObject.SetActive(value);
			}
		}

		/// <summary>
		/// The layer of the line's GameObject.
		/// </summary>
		public int layer
		{
			get
			{
				return mGameObject.layer;
			}
			set
			{
				mGameObject.layer = value;
			}
		}

		/// <summary>
		/// Whether the line's collider is a trigger.
		/// </summary>
		public bool trigger
		{
			get
			{
				return mTrigger;
			}
			set
			{
				mTrigger = value;
				if (mCollider != null)
				{
					mCollider.isTrigger = value;
				}
			}
		}

		/// <summary>
		/// Whether the line has an enabled EdgeCollider2D along its points. Turning it on the first
		/// time adds the collider to the line's GameObject.
		/// </summary>
		public bool collider
		{
			get
			{
				return mCollider != null && mCollider.enabled;
			}
			set
			{
				if (value && mCollider == null)
				{
					mCollider = mGameObject.AddComponent<EdgeCollider2D>();
					mCollider.isTrigger = mTrigger;
					UpdateCollider();
				}
				if (mCollider != null)
				{
					mCollider.enabled = value;
				}
			}
		}

		/// <summary>
		/// Records the camera lines would be drawn with.
		/// </summary>
		public static void SetCamera3D(Camera camera)
		{
			mCamera3D = camera;
		}

		/// <summary>
		/// Destroys the line's GameObject and clears the reference; a null line is left alone.
		/// </summary>
		public static void Destroy(ref VectorLine line)
		{
			if (line != null)
			{
				Object.Destroy(line.mGameObject);
				line = null;
			}
		}

		/// <summary>
		/// Replaces the points with segments + 1 points of a Catmull-Rom spline through splinePoints
		/// (at least two), spread evenly over its spans; with loop the spline closes back to the first
		/// point.
		/// </summary>
		public void MakeSpline(Vector3[] splinePoints, int segments, bool loop = false)
		{
			int spans = loop ? splinePoints.Length : splinePoints.Length - 1;
			points3.Clear();
			for (int i = 0; i <= segments; i++)
			{
				float t = (float)i / segments * spans;
				int span = Mathf.Min((int)t, spans - 1);
				points3.Add(CatmullRom(SplinePoint(splinePoints, span - 1, loop), SplinePoint(splinePoints, span, loop),
					SplinePoint(splinePoints, span + 1, loop), SplinePoint(splinePoints, span + 2, loop), t - span));
			}
		}

		/// <summary>
		/// Nothing is drawn; brings the collider up to date with the points.
		/// </summary>
		public void Draw3D()
		{
			if (mCollider != null)
			{
				UpdateCollider();
			}
		}

		/// <summary>
		/// Length of the polyline through the points.
		/// </summary>
		public float GetLength()
		{
			float length = 0f;
			for (int i = 1; i < points3.Count; i++)
			{
				length += Vector3.Distance(points3[i - 1], points3[i]);
			}
			return length;
		}

		/// <summary>
		/// The point at that distance along the polyline from its first point, clamped to its ends.
		/// </summary>
		public Vector3 GetPoint3D(float distance)
		{
			for (int i = 1; i < points3.Count; i++)
			{
				float segment = Vector3.Distance(points3[i - 1], points3[i]);
				if (distance <= segment)
				{
					return segment > 0f ? Vector3.Lerp(points3[i - 1], points3[i], distance / segment) : points3[i - 1];
				}
				distance -= segment;
			}
			return points3[points3.Count - 1];
		}

		/// <summary>
		/// The point at that fraction (0 to 1) of the polyline's length.
		/// </summary>
		public Vector3 GetPoint3D01(float t)
		{
			return GetPoint3D(t * GetLength());
		}

		void UpdateCollider()
		{
			Vector2[] points = new Vector2[points3.Count];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = points3[i];
			}
			mCollider.points = points;
		}

		static Vector3 SplinePoint(Vector3[] points, int index, bool loop)
		{
			if (loop)
			{
				return points[(index + points.Length) % points.Length];
			}
			return points[Mathf.Clamp(index, 0, points.Length - 1)];
		}

		static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			float t2 = t * t;
			float t3 = t2 * t;
			return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
		}
	}
}

// Part of a plain stand-in of the NGUI plug-in: UIWidget, a rectangle with a colour and a depth.
using UnityEngine;

/// <summary>
/// A rectangle of <see cref="width"/> x <see cref="height"/> units placed on its transform by
/// its <see cref="pivot"/>, with a colour (whose alpha is the widget's <see cref="alpha"/>) and a
/// <see cref="depth"/> (higher is in front). It draws nothing.
/// </summary>
public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	/// <summary>The point of the rectangle that sits on the transform's position.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>Where the pivot lies in the rectangle: x 0 left to 1 right, y 0 bottom to 1 top.</summary>
	Vector2 pivotOffset
	{
		get
		{
			float x = (mPivot == Pivot.TopLeft || mPivot == Pivot.Left || mPivot == Pivot.BottomLeft) ? 0f :
				(mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) ? 1f : 0.5f;
			float y = (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) ? 0f :
				(mPivot == Pivot.TopLeft || mPivot == Pivot.Top || mPivot == Pivot.TopRight) ? 1f : 0.5f;
			return new Vector2(x, y);
		}
	}

	/// <summary>Corners in the transform's space: bottom-left, top-left, top-right, bottom-right.</summary>
	Vector3[] localCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	/// <summary>The <see cref="localCorners"/> in world space.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			for (int i = 0; i < 4; ++i)
			{
				corners[i] = transform.TransformPoint(corners[i]);
			}
			return corners;
		}
	}

	/// <summary>Enabled, on an active object, and not faded out (<see cref="UIRect.finalAlpha"/> above 0).</summary>
	public bool isVisible
	{
		get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; }
	}

	/// <summary>Puts the widget on whole units (its local position is rounded).</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		transform.localPosition = pos;
	}

	/// <summary>
	/// Moves and sizes the widget so that each edge whose anchor has a target sits where the
	/// anchor says; on an axis with only one such edge the widget keeps its size. Sizes are taken
	/// in the parent's space, so an anchored widget is assumed unscaled and unrotated.
	/// </summary>
	public void UpdateAnchors()
	{
		Transform parentTransform = transform.parent;
		Vector3[] corners = worldCorners;
		Vector3 min = ToParentSpace(parentTransform, corners[0]);
		Vector3 max = ToParentSpace(parentTransform, corners[2]);
		Vector2 offset = pivotOffset;
		Vector3 pos = transform.localPosition;
		if (leftAnchor.target != null || rightAnchor.target != null)
		{
			float left = AnchoredEdge(leftAnchor, parentTransform, true, min.x);
			float right = AnchoredEdge(rightAnchor, parentTransform, true, max.x);
			if (leftAnchor.target == null)
			{
				left = right - mWidth;
			}
			else if (rightAnchor.target == null)
			{
				right = left + mWidth;
			}
			mWidth = Mathf.RoundToInt(right - left);
			pos.x = left + offset.x * (right - left);
		}
		if (bottomAnchor.target != null || topAnchor.target != null)
		{
			float bottom = AnchoredEdge(bottomAnchor, parentTransform, false, min.y);
			float top = AnchoredEdge(topAnchor, parentTransform, false, max.y);
			if (bottomAnchor.target == null)
			{
				bottom = top - mHeight;
			}
			else if (topAnchor.target == null)
			{
				top = bottom + mHeight;
			}
			mHeight = Mathf.RoundToInt(top - bottom);
			pos.y = bottom + offset.y * (top - bottom);
		}
		transform.localPosition = pos;
	}

	/// <summary>The edge an anchor asks for in the parent's space, or <paramref name="current"/> without a target.</summary>
	static float AnchoredEdge(AnchorPoint anchor, Transform parentTransform, bool horizontal, float current)
	{
		if (anchor.target == null)
		{
			return current;
		}
		Vector3 min;
		Vector3 max;
		UIWidget targetWidget = anchor.target.GetComponent<UIWidget>();
		if (targetWidget != null)
		{
			Vector3[] corners = targetWidget.worldCorners;
			min = ToParentSpace(parentTransform, corners[0]);
			max = ToParentSpace(parentTransform, corners[2]);
		}
		else
		{
			min = max = ToParentSpace(parentTransform, anchor.target.position);
		}
		float from = horizontal ? min.x : min.y;
		float to = horizontal ? max.x : max.y;
		return from + (to - from) * anchor.relative + anchor.absolute;
	}

	static Vector3 ToParentSpace(Transform parentTransform, Vector3 world)
	{
		return parentTransform != null ? parentTransform.InverseTransformPoint(world) : world;
	}
}

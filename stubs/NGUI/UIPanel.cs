// Part of a plain stand-in of the NGUI plug-in: UIPanel, the group that widgets under it belong to.
using UnityEngine;

/// <summary>
/// Groups the widgets under it: its <see cref="alpha"/> fades them all. Keeps its draw
/// <see cref="depth"/> (higher panels are in front) and the offset of its clipping area.
/// </summary>
public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Vector2 mClipOffset;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>How far the clipping area is moved from the panel's position.</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}
}

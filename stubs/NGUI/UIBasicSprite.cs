// Part of a plain stand-in of the NGUI plug-in: UIBasicSprite, a widget that shows an image.
using UnityEngine;

/// <summary>A widget showing an image, which may be mirrored (<see cref="flip"/>).</summary>
public abstract class UIBasicSprite : UIWidget
{
	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both,
	}

	[SerializeField] protected Flip mFlip = Flip.Nothing;

	public Flip flip
	{
		get { return mFlip; }
		set { mFlip = value; }
	}
}

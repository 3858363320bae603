// Part of a plain stand-in of the NGUI plug-in: UILabel, a widget showing text.
using UnityEngine;

/// <summary>
/// Keeps its <see cref="text"/>, font and overflow setting; no text is laid out, so the size
/// stays what it was set to.
/// </summary>
public class UILabel : UIWidget
{
	/// <summary>What a label would do with text that does not fit its size.</summary>
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string mText = "";
	[SerializeField] Font mTrueTypeFont;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set { mTrueTypeFont = value; }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { mOverflow = value; }
	}
}

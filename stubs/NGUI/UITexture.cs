// Part of a plain stand-in of the NGUI plug-in: UITexture, a widget showing a whole texture.
using UnityEngine;

/// <summary>Shows the <see cref="uvRect"/> part of <see cref="mainTexture"/> (nothing is drawn).</summary>
public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	/// <summary>The part of the texture shown, in 0..1 texture coordinates.</summary>
	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}

	/// <summary>Rounds the position and takes the texture's size in pixels.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null)
		{
			mWidth = mTexture.width;
			mHeight = mTexture.height;
		}
	}
}

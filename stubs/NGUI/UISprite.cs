// Part of a plain stand-in of the NGUI plug-in: UISprite, a widget showing one sprite of an atlas.
using UnityEngine;

/// <summary>Shows the sprite named <see cref="spriteName"/> from <see cref="atlas"/> (nothing is drawn).</summary>
public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	/// <summary>
	/// Whether there is a sprite to show. Atlas art is blank here, so an atlas holds every name:
	/// the sprite is valid when it has an atlas and a non-empty name.
	/// </summary>
	public bool isValid
	{
		get { return mAtlas != null && !string.IsNullOrEmpty(mSpriteName); }
	}
}

// Part of a plain stand-in of the NGUI plug-in: UIAtlas, a texture holding many sprites.
using UnityEngine;

/// <summary>
/// An atlas, kept as a component on a prefab. A reference atlas forwards to its
/// <see cref="replacement"/> (the one loaded for the current quality), so swapping the
/// replacement changes the atlas of every sprite that uses the reference.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	[SerializeField] UIAtlas mReplacement;
	[SerializeField] Texture mTexture;

	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { mReplacement = value; }
	}

	/// <summary>The atlas texture (the replacement's when there is one).</summary>
	public Texture texture
	{
		get { return mReplacement != null ? mReplacement.texture : mTexture; }
		set { mTexture = value; }
	}
}

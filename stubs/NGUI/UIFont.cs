// Part of a plain stand-in of the NGUI plug-in: UIFont, a bitmap font.
using UnityEngine;

/// <summary>
/// A bitmap font, kept as a component on a prefab. A reference font forwards to its
/// <see cref="replacement"/>, so swapping the replacement changes the font of every label
/// that uses the reference.
/// </summary>
public class UIFont : MonoBehaviour
{
	[SerializeField] UIFont mReplacement;

	public UIFont replacement
	{
		get { return mReplacement; }
		set { mReplacement = value; }
	}
}

/*
 * Serializable pairing of a sprite name with its atlas.
 */
using System;

[Serializable]
public struct SpriteInfo
{
	public string name;
	public UIAtlas atlas;
}

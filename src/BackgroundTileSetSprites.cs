using System;

/// <summary>
/// The ground sprites of a tile set: the atlas they live in, the tiles a segment may use, and the
/// seam sprites drawn between two different tiles.
/// </summary>
[Serializable]
public class BackgroundTileSetSprites
{
	/// <summary>
	/// A seam sprite drawn where tile "from" meets tile "to" above it.
	/// </summary>
	[Serializable]
	public class Transition
	{
		public string from;
		public string to;
		[SpriteName]
		public string sprite;
	}

	public Enums.Atlases atlas;
	[SpriteName]
	public string[] tiles;
	public Transition[] transitions;

	/// <summary>
	/// The seam sprite between two tiles, or "" when they need none.
	/// </summary>
	public string GetTransitionSpriteForTiles(string from, string to)
	{
		if (transitions != null)
		{
			for (int i = 0; i < transitions.Length; i++)
			{
				if (transitions[i].from == from && transitions[i].to == to)
				{
					return transitions[i].sprite;
				}
			}
		}
		return string.Empty;
	}
}

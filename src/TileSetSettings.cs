using UnityEngine;

/// <summary>
/// One environment: its ground tiles, the tile set of its bonus area, the junk it spawns and the
/// colour of text drawn over it. Loaded from Resources/Tilesets by name.
/// </summary>
public class TileSetSettings : ScriptableObject
{
	public BackgroundTileSetSprites tileSprites;
	/// <summary>
	/// Tile set of the bonus area entered from this environment; null for a bonus area itself.
	/// </summary>
	public TileSetSettings bonusAreaTileSet;
	/// <summary>
	/// Junk prefabs, each carrying a JunkController, spawned by powerups.
	/// </summary>
	public GameObject[] itemPrefabs;
	public Color textColor = Color.white;

	/// <summary>
	/// Loads the tile atlas into its reference atlas.
	/// </summary>
	public void LoadAssets()
	{
		AtlasManager.Instance.LoadAtlas(tileSprites.atlas);
	}

	/// <summary>
	/// Releases the tile atlas.
	/// </summary>
	public void UnloadAssets()
	{
		AtlasManager.Instance.UnloadAtlas(tileSprites.atlas);
	}
}

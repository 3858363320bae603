/*
 * Groups shared enums for texture atlases, pickup types, fonts and asset quality tiers.
 */
using UnityEngine;

public class Enums
{	
	#region Atlases
	public enum Atlases
	{
		Ingame1,
		Goats1,
		Prelim,
		TileSet_Alaska,
		Goats1MainScreen,
		Wearables,
		TileSet_Jurassic,
		TileSet_PostApocalyptic,
		Environment_Animation,
		Splash_Screen,
		TileSet_Moon,
		TileSet_Tokyo,
		TileSet_Mansion
	}
	#endregion
	
	#region Pickup type

	/// <summary>
	/// Each pickup is a separate bit, so a set of pickups fits in one value. For example, BOOST |
	/// NET = 257. Membership is tested as (set &amp; type) == type.
	/// </summary>
	[System.Flags]
	public enum PickupType
	{
		/// <summary>
		/// NONE is the empty set. PowerupSpawnManager disables itself when
		/// GameData.availablePickups equals it.
		/// </summary>
		NONE = 0,
		BOOST = 1,
		CONVERT = 2,
		FUNNEL = 4,
		GHOST = 8,
		HOVER = 16,
		ITEM_FRENZY = 32,
		KNOCKBACK = 64,
		MULTIPLIER = 128,
		NET = 256,
		ROPE_UPGRADE = 512,
		SLOW = 1024,
		SPAWN_ITEMS = 2048,
		UNLOCK = 4096,
		VACUUM = 8192
	}
	#endregion

	#region Fonts
	/// <summary>
	/// Indexes AtlasManager.fonts, so the list holds one entry per value in this order.
	/// </summary>
	public enum Fonts
	{
		Main,
		Title
	}
	#endregion

	#region AssetQuality
	public enum AssetQuality
	{
		SD,
		HD,
		SHD
	}
	#endregion
}

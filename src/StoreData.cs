using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The store's stock, read from Resources/StoreData by LoadData: environments, goats and the three
/// kinds of wearables, each table keyed by item name. The tables are null until LoadData runs.
/// </summary>
public static class StoreData
{
	#region Types
	public enum ItemType
	{
		ENVIRONMENT,
		GOAT,
		EYEWEAR,
		HEADWEAR,
		MISC
	}

	public class ItemInfo
	{
		/// <summary>
		/// Unique item name, the base of its "_locked" key: a goat's CharacterData name (so buying
		/// it unlocks the character), an environment's ENV_ localization key, a wearable's icon.
		/// </summary>
		public string name;
		/// <summary>
		/// Button sprite; for a goat its CharacterData name, for a wearable the sprite it puts on.
		/// </summary>
		public string icon;
		/// <summary>
		/// Sprite shown by the purchase screen.
		/// </summary>
		public string largeIcon;
		/// <summary>
		/// TileSetSettings name of an environment; empty for every other item.
		/// </summary>
		public string tileset;
		public int priceToUnlock;

		public ItemInfo(string name, string icon, string largeIcon, string tileset, int priceToUnlock)
		{
			this.name = name;
			this.icon = icon;
			this.largeIcon = largeIcon;
			this.tileset = tileset;
			this.priceToUnlock = priceToUnlock;
		}

		/// <summary>
		/// Free items are never locked; priced ones stay locked until bought.
		/// </summary>
		public bool locked
		{
			get
			{
				return priceToUnlock > 0 && SecurePlayerPrefs.GetBool(name + "_locked", true, "SECURE_PREFS_KEY_PLACEHOLDER");
			}
		}

		public bool canAfford
		{
			get
			{
				return GameData.coins >= priceToUnlock;
			}
		}
	}
	#endregion

	#region Variables
	public static Dictionary<string, ItemInfo> Environments;
	public static Dictionary<string, ItemInfo> Goats;
	public static Dictionary<string, ItemInfo> EyewearWearables;
	public static Dictionary<string, ItemInfo> HeadwearWearables;
	public static Dictionary<string, ItemInfo> MiscWearables;
	#endregion

	#region Public
	/// <summary>
	/// Whether some locked item costs no more than the coins in the bank.
	/// </summary>
	public static bool CanAffordSomething
	{
		get
		{
			return CanAffordIn(Environments) || CanAffordIn(Goats) || CanAffordIn(EyewearWearables) || CanAffordIn(HeadwearWearables) || CanAffordIn(MiscWearables);
		}
	}

	public static void LoadData()
	{
		JSONNode data = JSON.Parse(Resources.Load<TextAsset>("StoreData").text);

		Environments = ReadItems(data["Environments"]);
		Goats = ReadItems(data["Goats"]);
		EyewearWearables = ReadItems(data["EyewearWearables"]);
		HeadwearWearables = ReadItems(data["HeadwearWearables"]);
		MiscWearables = ReadItems(data["MiscWearables"]);
	}
	#endregion

	#region Private
	private static Dictionary<string, ItemInfo> ReadItems(JSONNode list)
	{
		int length = list.Count;
		Dictionary<string, ItemInfo> items = new Dictionary<string, ItemInfo>(length);
		for (int i = 0; i < length; i++)
		{
			JSONNode node = list[i];
			string name = node["name"].Value;
			items[name] = new ItemInfo(name, node["icon"].Value, node["largeIcon"].Value, node["tileset"].Value, node["priceToUnlock"].AsInt);
		}
		return items;
	}

	private static bool CanAffordIn(Dictionary<string, ItemInfo> items)
	{
		foreach (ItemInfo item in items.Values)
		{
			if (item.locked && item.canAfford)
			{
				return true;
			}
		}
		return false;
	}
	#endregion
}

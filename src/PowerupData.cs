/*
 * Loads power-up definitions from the PowerupData JSON text asset into a dictionary keyed by
 * localized name, plus an array of those names in file order. LoadData must run before any lookup,
 * because both statics stay null until then. Each PowerupInfo keeps its locked state in
 * SecurePlayerPrefs under a key built from its pickup flag value, and PrizeData writes that same
 * key when a prize unlocks.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class PowerupData {

	public static string[] PowerupNames;
	public static Dictionary<string, PowerupInfo> Powerups;

	public class PowerupInfo {
		public string name;
		public string description;
		public string icon;
		public Enums.PickupType type;
		public int priceToUnlock;

		public PowerupInfo(string name, string description, string icon, Enums.PickupType type, int priceToUnlock=0) {
			this.name = name;
			this.description = description;
			this.icon = icon;
			this.type = type;
			this.priceToUnlock = priceToUnlock;
		}

		public bool canAfford {
			get {
				// Reads GameData.coins, which loads the saved balance on first use; an exactly
				// equal balance counts as affordable.
				return GameData.coins >= priceToUnlock;
			}
		}
		
		public bool locked {
			get {
				// The key is the numeric flag value, so a type of 8 reads "8_locked"; with nothing
				// saved, every power-up starts locked.
				return SecurePlayerPrefs.GetBool((int)type + "_locked", true, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
			} set {
				SecurePlayerPrefs.SetBool((int)type + "_locked", false, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
			}
		}
	}

	public static PowerupInfo GetPowerupdata(Enums.PickupType? type) {
		// Linear scan that returns the first match; a null type returns null.
		foreach (KeyValuePair<string, PowerupInfo> info in Powerups) {
			if (info.Value.type == type && type != null) {
				return info.Value;
			}
		}
		return null;
	}

	public static void UnlockAll() {
		foreach (KeyValuePair<string, PowerupInfo> pair in Powerups) {
			pair.Value.locked = false;
		}
	}

	///<summary>
	/// Default values may be overwritten
	///</summary>
	public static void LoadData() {
		TextAsset powerupData = Resources.Load<TextAsset>("PowerupData");
		JSONNode powerupJson = JSON.Parse(powerupData.text);
		int powerupsCount = powerupJson["Powerups"].Count;
		
		PowerupNames = new string[powerupsCount];
		Powerups = new Dictionary<string, PowerupInfo>(powerupsCount);
		for (int i=0; i < powerupsCount; i++) {
			JSONNode powerupNode = powerupJson["Powerups"][i];

			string name = Localization.Get(powerupNode["name"].Value);
			PowerupNames[i] = name;
			// The JSON type is a bit position turned into a flag, so type 3 gives 1 << 3 = 8. A
			// name repeated after localization replaces the earlier dictionary entry, while
			// PowerupNames keeps both.
			Powerups[name] = new PowerupInfo(   name,
												Localization.Get(powerupNode["description"].Value),
												powerupNode["icon"].Value,
												(Enums.PickupType)(1 << powerupNode["type"].AsInt),
												powerupNode["priceToUnlock"].AsInt);
		}
	}
}

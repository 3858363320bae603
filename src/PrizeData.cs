/*
 * Loads prize tiers from the PrizeData JSON text asset into a list sorted by ascending junkNeeded,
 * and tracks each tier's locked state in SecurePlayerPrefs. GetNextToUnlock relies on that order
 * to return the cheapest tier that is still locked. Setting a prize that grants a power-up also
 * writes the lock key that PowerupInfo.locked reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;

public class PrizeData {

	public static List<PrizeInfo> Prizes;

	public class PrizeInfo {
		public string icon;
		public int junkNeeded;
		public Enums.PickupType? powerupEarned;
		public int minCoinsEarned;
		public int maxCoinsEarned;
		public bool repeating;

		public PrizeInfo(string icon, int junkNeeded, Enums.PickupType? powerupEarned, int minCoinsEarned, int maxCoinsEarned, bool repeating) {
			this.icon = icon;
			this.junkNeeded = junkNeeded;
			this.powerupEarned = powerupEarned;
			this.minCoinsEarned = minCoinsEarned;
			this.maxCoinsEarned = maxCoinsEarned;
			this.repeating = repeating;
		}
		
		public bool locked {
			get {
				// The key combines threshold and reward: 50 junk with flag 4 gives "50 4_locked",
				// and a coins-only prize gives "50 coins_only_locked". A prize with nothing saved
				// is locked.
				string key = powerupEarned == null ? "coins_only" : ((int)powerupEarned).ToString();
				return SecurePlayerPrefs.GetBool(junkNeeded + " " + key + "_locked", true, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
			} set {
				string key = powerupEarned == null ? "coins_only" : ((int)powerupEarned).ToString();
				// The second write in each branch uses the bare "4_locked" form that PowerupInfo
				// reads, so the granted power-up follows this prize's state. A repeating prize is
				// written as unlocked whatever value is assigned.
				if (repeating) {
					SecurePlayerPrefs.SetBool(junkNeeded + " " + key + "_locked", false, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
					SecurePlayerPrefs.SetBool(key + "_locked", false, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
				} else {
					SecurePlayerPrefs.SetBool(junkNeeded + " " + key + "_locked", value, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
					SecurePlayerPrefs.SetBool(key + "_locked", value, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
				}
			}
		}
	}

	public static PrizeInfo GetNextToUnlock() {
		// Returns the first locked entry of the sorted list, or null when every prize is unlocked.
		for (int i=0; i < Prizes.Count; i++) {
			if (Prizes[i].locked) {
				return Prizes[i];
			}
		}
		return null;
	}

	///<summary>
	/// Lock all prizes - the prize with junk needed of 0 will remain unlocked
	///</summary>
	public static void LockAll() {
		for (int i = 0; i < Prizes.Count; i++) {
			// Each tier with a nonzero threshold is set to locked, which also relocks its power-up
			// key; repeating tiers still end up unlocked through the setter.
			Prizes[i].locked = Prizes[i].junkNeeded == 0 ? false : true;
		}
	}

	///<summary>
	// Default values may be overwritten
	///</summary>
	public static void LoadData() {
		TextAsset prizeData = Resources.Load<TextAsset>("PrizeData");
		JSONNode prizesJson = JSON.Parse(prizeData.text);
		int prizeCount = prizesJson["Prizes"].Count;
		
		Prizes = new List<PrizeInfo>();
		for (int i=0; i < prizeCount; i++) {
			JSONNode prizeNode = prizesJson["Prizes"][i];
			// A powerupEarned of -1 marks a coins-only prize (null); any other n becomes flag 1 <<
			// n, so 2 gives 4.
			PrizeInfo prize = new PrizeInfo( prizeNode["icon"].Value,
											 prizeNode["junkNeeded"].AsInt,
											 prizeNode["powerupEarned"].AsInt == -1 ? null : (Enums.PickupType?)(1 << prizeNode["powerupEarned"].AsInt),
											 prizeNode["minCoinsEarned"].AsInt,
											 prizeNode["maxCoinsEarned"].AsInt,
											 prizeNode["repeating"].AsBool);
			// Zero-junk prizes are written as unlocked on every load, so the first tier is
			// available from the start.
			if (prize.junkNeeded == 0) {
				prize.locked = false;
			}
			Prizes.Add(prize);
		}
		// Sorting after loading lets the JSON list tiers in any order; OrderBy keeps file order
		// for equal thresholds.
		Prizes = Prizes.OrderBy(o => o.junkNeeded).ToList();
	}
}

/*
 * Loads character definitions from the CharacterData JSON resource into static lookups and exposes
 * each character's sprite names, lock state and price. LoadData must run before any other member.
 * It fills the shared suffix fields that every sprite property appends to a character's prefix,
 * CharacterNames in file order and Characters keyed by name. GetRandomCharacterInfo picks among
 * unlocked characters, and partner resolves through the same dictionary.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class CharacterData 
{
	public class CharacterInfo
	{
		#region Variables
		string mNameKey;
		string mPartnerKey;

		int mPriceToUnlock;

		/// <summary>
		/// These suffixes are shared by all characters and set only by LoadData; for example,
		/// prefix A and suffix _sad give the sprite name A_sad.
		/// </summary>
		static internal string blinkSuffix, happySuffix, defaultSuffix, hotSuffix, sadSuffix, smileSuffix,
		chewSuffix, bleatSuffix, storeSmileSuffix, scaredSuffix;

		public string prefix;
		#endregion

		#region Public
		public CharacterInfo(string nameKey, string partnerKey, string prefix, int priceToUnlock = 0)
		{
			mNameKey = nameKey;
			mPartnerKey = partnerKey;
			this.prefix = prefix;
			mPriceToUnlock = priceToUnlock;
		}

		public CharacterInfo partner {
			get {
				// Throws KeyNotFoundException if the partner name read from JSON is not a loaded
				// character.
				return Characters[mPartnerKey];
			}
		}

		public string name {
			get {
				return mNameKey;
			}
		}

		public bool locked
		{
			get
			{
				// The stored flag defaults to true when it was never written, and a price of zero
				// or less makes the character unlocked whatever the flag says.
				bool b = SecurePlayerPrefs.GetBool(mNameKey + "_locked", true, "SECURE_PREFS_KEY_PLACEHOLDER");
				return b && mPriceToUnlock > 0;
			}
		}

		public bool canAfford
		{
			get
			{
				// A balance equal to the price counts as affordable.
				return GameData.coins >= mPriceToUnlock;
			}
		}

		public string defaultSprite
		{
			get
			{
				return prefix + defaultSuffix;
			}
		}

		public string blinkAnim
		{
			get
			{
				return prefix + blinkSuffix;
			}
		}

		public string happySprite
		{
			get
			{
				return prefix + happySuffix;
			}
		}

		public string sadSprite
		{
			get
			{
				return prefix + sadSuffix;
			}
		}

		public string hotSprite
		{
			get
			{
				return prefix + hotSuffix;
			}
		}

		public string smileSprite
		{
			get
			{
				return prefix + smileSuffix;
			}
		}

		public string chewSprite
		{
			get
			{
				return prefix + chewSuffix;
			}
		}

		public string bleatSprite
		{
			get
			{
				return prefix + bleatSuffix;
			}
		}

		public string storeSmileSprite
		{
			get
			{
				return prefix + storeSmileSuffix;
			}
		}

		public string scaredSprite
		{
			get
			{
				return prefix + scaredSuffix;
			}
		}
		#endregion
	}

	#region Variables
	public static string[] CharacterNames;

	public static Dictionary<string, CharacterInfo> Characters;
	#endregion

	#region Public
	public static void LoadData()
	{
		JSONNode data = JSON.Parse(Resources.Load<TextAsset>("CharacterData").text);

        CharacterInfo.defaultSuffix = data["CharacterInfo"]["defaultSuffix"].Value;
		CharacterInfo.blinkSuffix = data["CharacterInfo"]["blinkSuffix"].Value;
		CharacterInfo.happySuffix = data["CharacterInfo"]["happySuffix"].Value;
		CharacterInfo.sadSuffix = data["CharacterInfo"]["sadSuffix"].Value;
		CharacterInfo.hotSuffix = data["CharacterInfo"]["hotSuffix"].Value;
		CharacterInfo.smileSuffix = data["CharacterInfo"]["smileSuffix"].Value;
		CharacterInfo.chewSuffix = data["CharacterInfo"]["chewSuffix"].Value;
		CharacterInfo.bleatSuffix = data["CharacterInfo"]["bleatSuffix"].Value;
		CharacterInfo.storeSmileSuffix = data["CharacterInfo"]["storeSmileSuffix"].Value;
		CharacterInfo.scaredSuffix = data["CharacterInfo"]["scaredSuffix"].Value;

		// Both collections are sized by the entry count. A duplicate name overwrites the earlier
		// dictionary entry, while CharacterNames keeps both.
		int length = data["Characters"].Count;
		CharacterNames = new string[length];
		Characters = new Dictionary<string, CharacterInfo>(length);
		for (int i = 0; i < length; i++)
		{
			JSONNode node = data["Characters"][i];
			CharacterNames[i] = node["name"];
			Characters[node["name"]] = new CharacterInfo(node["name"], node["partnerName"].Value, node["spritePrefix"].Value, node["priceToUnlock"].AsInt);
		}
	}

	public static CharacterInfo GetRandomCharacterInfo()
	{
		List<CharacterInfo> characters = new List<CharacterInfo>();
		for(int i = 0; i < CharacterNames.Length; i++)
		{
			CharacterInfo c = Characters[CharacterNames[i]];
			if(!c.locked)
				characters.Add(c);
		}

		// The list is empty when every character is locked.
		return characters.GetRandomElement();
	}

	public static CharacterInfo GetCharacterInfo(string name)
	{
		// Throws KeyNotFoundException for an unknown name rather than returning null.
		return Characters[name];
	}
	#endregion
}

/*
 * Loads the character, power-up and prize tables after a fresh start. It then checks that the
 * entries it gets back read their lock and price state live, from the saved preferences and the
 * coin count.
 */
using UnityEngine;
using Xunit;

public class DataTableTests
{
	[Fact]
	public void TablesFillFromTheShippedFilesAndFollowSavesAndCoins()
	{
		// The fresh start comes first so the three loads see empty saved data and first static
		// values, and nothing an earlier test unlocked.
		Fresh.Start();
		CharacterData.LoadData();
		PowerupData.LoadData();
		PrizeData.LoadData();

		Assert.Equal(6, CharacterData.CharacterNames.Length);
		CharacterData.CharacterInfo free = CharacterData.GetCharacterInfo("goat01");
		CharacterData.CharacterInfo priced = CharacterData.GetCharacterInfo("goat03");
		// The partner is the very object that lookup by name returns, not a copy.
		Assert.Same(CharacterData.GetCharacterInfo("goat02"), free.partner);
		Assert.False(free.locked);
		Assert.True(priced.locked);
		Assert.False(priced.canAfford);
		// The info fetched earlier now reports it can be afforded, so canAfford is worked out on
		// each read from the current coins.
		GameData.coins = 250;
		Assert.True(priced.canAfford);
		// Writing the saved flag directly changes the info already in hand, so locked reads the
		// save each time.
		SecurePlayerPrefs.SetBool("goat03_locked", false, "SECURE_PREFS_KEY_PLACEHOLDER");
		Assert.False(priced.locked);

		PowerupData.PowerupInfo vacuum = PowerupData.GetPowerupdata(Enums.PickupType.VACUUM);
		Assert.Equal(Localization.Get("POWERUP_VACUUM_NAME"), vacuum.name);
		Assert.True(vacuum.locked);
		vacuum.locked = false;
		Assert.False(vacuum.locked);

		// Prizes are sorted by junk needed; the free one is unlocked on load and unlocks its power-up.
		Assert.Equal(0, PrizeData.Prizes[0].junkNeeded);
		Assert.False(PowerupData.GetPowerupdata(PrizeData.Prizes[0].powerupEarned).locked);
		// With Prizes[1] unlocked, the next one to unlock moves on to Prizes[2] in the sorted
		// order.
		PrizeData.PrizeInfo next = PrizeData.GetNextToUnlock();
		Assert.Same(PrizeData.Prizes[1], next);
		next.locked = false;
		Assert.Same(PrizeData.Prizes[2], PrizeData.GetNextToUnlock());
	}
}

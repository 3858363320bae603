/*
 * Loads the store tables from the data file and checks what they hold. It then shows that
 * affordability follows GameData.coins, and that an item's locked flag reads secure prefs when
 * asked, so a later SetBool changes an ItemInfo that was already fetched.
 */
using Xunit;

public class StoreDataTests
{
	[Fact]
	public void ItemTablesComeFromTheDataFileAndFollowLocksAndCoins()
	{
		Fresh.Start();
		StoreData.LoadData();

		Assert.Equal(5, StoreData.Environments.Count);
		// When CharacterNames is null, the six default goat names are expected. Assert.Equal on
		// sequences also checks their order.
		Assert.Equal(CharacterData.CharacterNames ?? new[] { "goat01", "goat02", "goat03", "goat04", "goat05", "goat06" }, StoreData.Goats.Keys);
		StoreData.ItemInfo moon = StoreData.Environments["ENV_MOON"];
		Assert.Equal("MoonTileSet", moon.tileset);
		Assert.True(moon.locked);
		Assert.False(StoreData.Environments["ENV_ARCTIC"].locked);
		Assert.True(StoreData.EyewearWearables.ContainsKey("acc_glasses01"));

		GameData.coins = 0;
		Assert.False(StoreData.CanAffordSomething);
		// Coins equal to the price are enough to afford it: 1,000 coins pays for the moon exactly.
		GameData.coins = moon.priceToUnlock;
		Assert.True(moon.canAfford);
		Assert.True(StoreData.CanAffordSomething);
		SecurePlayerPrefs.SetBool("ENV_MOON_locked", false, "SECURE_PREFS_KEY_PLACEHOLDER");
		Assert.False(moon.locked);
	}
}

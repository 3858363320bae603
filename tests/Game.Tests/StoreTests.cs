/*
 * Drives the store scene through a GameHost by clicking grid items and buttons, touching points
 * and pressing keys. The tests check scene loads, music, the purchase panel, the coin bank and
 * what ends up in secure prefs. Each test starts from a new profile built by Store, which seeds
 * coins and owned items before booting the store scene. mLog captures game logging from
 * construction until Dispose, so a test can assert that nothing logged an error over its whole
 * run. Grid items are named by a category prefix, " - " and the item name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class StoreTests : IDisposable
{
	/// <summary>
	/// Secure prefs key for each goat's chosen character and wearables. Lock flags use LockKey and
	/// the environment uses EnvironmentKey, and a read must pass the key its value was written
	/// with.
	/// </summary>
	private const string PrefsKey = "PREFS_HASH_KEY_PLACEHOLDER";
	private const string LockKey = "SECURE_PREFS_KEY_PLACEHOLDER";
	private const string EnvironmentKey = "SAVEDATA_PASSWORD_PLACEHOLDER";
	/// <summary>
	/// Goats carry the 11111 prefix in the grid, environments 00000 and wearables 22222.
	/// </summary>
	private const string Goat03 = "11111 - goat03";
	private const string Goat05 = "11111 - goat05";

	/// <summary>
	/// What the game logs during the test.
	/// </summary>
	private readonly StringWriter mLog = Play.Capture();

	public void Dispose()
	{
		mLog.Dispose();
	}

	[Fact]
	public void TheMenuStoreButtonOpensTheStoreToItsStingerAndEscapeLeadsBackToTheMenu()
	{
		GameHost host = Menu();
		Assert.True(host.Click("StoreButton"));
		// The store is reached through the loading scene within 1.5 seconds.
		Assert.Equal(new[] { "main", "loading", "store" }, Loads(host, 1.5f));
		// Entering the store plays the splash stinger first, and the menu music comes back only
		// after two more seconds.
		Assert.True(Music(Assets.SplashStinger).isPlaying);
		Assert.False(Music(Assets.MenuMusic).isPlaying);
		host.Wait(2f);
		Assert.True(Music(Assets.MenuMusic).isPlaying);
		host.Key(KeyCode.Escape);
		Assert.Equal(new[] { "store", "loading", "main" }, Loads(host, 1.5f));

		// After a results screen, Escape leads to the menu, also once a new environment has
		// reloaded the store.
		GameManager.Instance.LoadLevel("gameover");
		host.Wait(1.5f);
		GameManager.Instance.LoadLevel("store");
		host.Wait(1.5f);
		// Choosing an environment reloads the store scene itself, the case where Escape must still
		// lead to the menu.
		Assert.True(host.Click("00000 - ENV_ARCTIC"));
		Assert.Equal(new[] { "store", "loading", "store" }, Loads(host, 1.5f));
		host.Key(KeyCode.Escape);
		Assert.Equal(new[] { "store", "loading", "main" }, Loads(host, 1.5f));
		// Checked over everything logged since the test began, because mLog has captured from
		// construction.
		Assert.DoesNotContain("Error:", mLog.ToString());
		Assert.DoesNotContain("Warning: AudioClipManager", mLog.ToString());
	}

	[Fact]
	public void TheGridListsEveryItemOfTheDataFileWithItsPriceOrItsTick()
	{
		// 35 coins is below every locked price shown, so the panel that opens below has yes turned
		// off.
		GameHost host = Store(35);

		string[] environments = { "ENV_ARCTIC", "ENV_JURASSIC", "ENV_MOON", "ENV_TOKYO", "ENV_WASTELAND" };
		string[] wearables = { "acc_glasses01", "acc_hat01", "acc_mask01", "wear_eye01", "wear_eye02", "wear_head01", "wear_head02", "wear_misc01", "wear_misc02" };
		// Expected order: environments, then characters in the order of CharacterData, then
		// wearables.
		List<string> expected = environments.Select(name => "00000 - " + name).ToList();
		expected.AddRange(CharacterData.Characters.Keys.Select(name => "11111 - " + name));
		expected.AddRange(wearables.Select(name => "22222 - " + name));
		List<Transform> grid = UnityEngine.Object.FindObjectOfType<UIGrid>().GetChildList();
		Assert.Equal(expected, grid.Select(item => item.name));
		// Each item must sit at its own screen point, or a click by position could reach the wrong
		// one.
		Assert.Equal(grid.Count, grid.Select(item => GameHost.ScreenPointOf(item.gameObject)).Distinct().Count());
		foreach (StoreData.ItemInfo environment in StoreData.Environments.Values)
		{
			// Each environment's tileset name must load as a TileSetSettings asset under Tilesets.
			Assert.NotNull(Resources.Load("Tilesets/" + environment.tileset) as TileSetSettings);
		}

		// Show renders the scene as indented text, with sprite names in brackets, labels in quotes
		// and hidden parts marked, and the checks below match against it.
		string shown = host.Show();
		// A locked environment shows its name, a hidden checkmark, a lock and a price with a
		// thousands separator.
		Assert.Contains("00000 - ENV_MOON\n          Plate [item_plate]\n          Icon [env_moon]\n          Name \"Moon\"\n"
			+ "          Checkmark [checkmark] (hidden)\n          Price\n            Lock [icon_lock]\n            PriceLabel \"1,000\"\n", shown);
		// Goats hide their name label but still show a price and a lock.
		Assert.Contains("11111 - goat04\n          Plate [item_plate]\n          Icon [goat04]\n          Name \"\" (hidden)\n"
			+ "          Checkmark [checkmark] (hidden)\n          Price\n            Lock [icon_lock]\n            PriceLabel \"250\"\n", shown);
		// Free items are owned from the start; the default environment and wearables are worn.
		Assert.Contains("00000 - ENV_ARCTIC\n          Plate [item_plate_selected]\n          Icon [env_alaska]\n          Name \"Arctic\"\n"
			+ "          Checkmark [checkmark]\n        ", shown);
		Assert.Contains("22222 - acc_glasses01\n          Plate [item_plate_selected]\n          Icon [acc_glasses01]\n          Name \"\" (hidden)\n"
			+ "          Checkmark [checkmark]\n        ", shown);
		Assert.Contains("CoinsBankLabel \"35\"", shown);

		// An item the coins can't pay asks all the same, with yes turned off.
		Assert.True(host.Click(Goat03));
		// Too few coins plays the no-money sound.
		Assert.True(AudioClipManager.Instance.IsEffectPlaying("nggs_nomoneyv1"));
		Assert.Equal(1f, PurchaseScreen.alpha);
		Assert.False(GameObject.Find("YesButton").GetComponent<UIButton>().isEnabled);
		Assert.DoesNotContain("Error:", mLog.ToString());
	}

	[Fact]
	public void YesPaysForALockedItemUnlocksItSavesAndWearsItAndNoChargesNothing()
	{
		// 300 coins pays for goat03 at 250, leaving 50.
		GameHost host = Store(300);

		Assert.True(host.Click(Goat03));
		Assert.True(AudioClipManager.Instance.IsEffectPlaying("store_item_select"));
		// The preview shows the clicked goat before it is bought.
		Assert.Equal("goat03", GameObject.Find("PreviewGoat").GetComponent<Character>().info.name);
		Assert.Equal("250", Label("ItemPurchaseScreen/PriceLabel"));
		// No closes the panel and changes nothing: the coins, the lock and the worn goat all stay
		// as they were.
		Assert.True(host.Click("NoButton"));
		Assert.Equal(0f, PurchaseScreen.alpha);
		Assert.Equal(300, GameData.coins);
		Assert.True(StoreData.Goats["goat03"].locked);
		Assert.NotEqual("goat03", Goat1.info.name);

		Assert.True(host.Click(Goat03));
		// With no goat clicked first, the purchase goes on the first goat and is saved as
		// character1.
		Assert.True(host.Click("YesButton"));
		Assert.Equal(0f, PurchaseScreen.alpha);
		Assert.Equal(50, GameData.coins);
		Assert.Equal("50", Label("CoinsBankLabel"));
		// Once owned, the item has no active Price node left.
		Assert.Null(GameObject.Find(Goat03 + "/Price"));
		Assert.True(GameObject.Find(Goat03 + "/Checkmark").GetComponent<UISprite>().enabled);
		Assert.Equal("item_plate_selected", Sprite(Goat03 + "/Plate"));
		Assert.Equal("goat03", Goat1.info.name);

		// Quitting and starting again finds the coins paid and the goat owned and worn.
		host.Execute("quit");
		Fresh.Restart();
		Assert.Equal(50, GameData.coins);
		// The default here is true, so false can only come from the stored unlock.
		Assert.False(SecurePlayerPrefs.GetBool("goat03_locked", true, LockKey));
		Assert.Equal("goat03", SecurePlayerPrefs.GetString("character1", string.Empty, PrefsKey));
		Assert.DoesNotContain("Error:", mLog.ToString());
	}

	[Fact]
	public void ChosenGoatsWearablesAndEnvironmentAreSavedForTheMenuAndTheNextRound()
	{
		// wear_head01 and the Jurassic environment are owned from the start, so both can be chosen
		// with no coins.
		GameHost host = Store(0, "wear_head01", "ENV_JURASSIC");

		// A click on the second goat makes the choices its own.
		Click(host, Goat2);
		// The second goat becomes the current character, and the glow moves over its spawn point.
		Assert.Same(Goat2, StoreScreen.CurrentCharacter);
		Assert.Equal(GameObject.Find("SpawnPoint2").transform.position.x, GameObject.Find("SectionGlow").transform.position.x);
		Assert.True(host.Click("11111 - goat01"));
		Assert.True(host.Click("22222 - wear_head01"));
		Assert.Equal("goat01", Goat2.info.name);
		Assert.Equal("goat01", SecurePlayerPrefs.GetString("character2", string.Empty, PrefsKey));
		Assert.Equal("wear_head01", SecurePlayerPrefs.GetString("character2-headwear", string.Empty, PrefsKey));
		Assert.Equal("item_plate_selected", Sprite("22222 - wear_head01/Plate"));
		// Choosing a goat plays a generic voice line first and the goat's own line about a second
		// later.
		Assert.True(AudioClipManager.Instance.IsEffectPlaying("VO-Character"));
		host.Wait(1f);
		Assert.True(AudioClipManager.Instance.IsEffectPlaying("VO-Goat01"));

		Assert.True(host.Click("00000 - ENV_JURASSIC"));
		Assert.Equal(new[] { "store", "loading", "store" }, Loads(host, 1.5f));
		// The environment is saved as its tileset name, under EnvironmentKey rather than PrefsKey.
		Assert.Equal("JurassicTileSet", SecurePlayerPrefs.GetString("environment", string.Empty, EnvironmentKey));
		Assert.Equal("JurassicTileSet", GameManager.Instance.fieldSettings.tileSet.name);
		Assert.Equal("item_plate_selected", Sprite("00000 - ENV_JURASSIC/Plate"));
		Assert.Equal("item_plate", Sprite("00000 - ENV_ARCTIC/Plate"));
		// The second goat's hat survives the store reload, and below it also survives the menu and
		// the game.
		Assert.Equal("wear_head01", Hat(Goat2));

		host.Key(KeyCode.Escape);
		Assert.Equal(new[] { "store", "loading", "main" }, Loads(host, 1.5f));
		Assert.Equal("goat01", Goat2.info.name);
		Assert.Equal("wear_head01", Hat(Goat2));

		Assert.True(host.Click("PlayButton"));
		Assert.Equal(new[] { "main", "loading", "game" }, Loads(host, 1.5f));
		Assert.Equal("goat01", Goat2.info.name);
		Assert.Equal("wear_head01", Hat(Goat2));
		// The first segment of the game field uses the Jurassic ground tiles.
		Assert.StartsWith("jurassic_tile", Ground());
		Assert.DoesNotContain("Error:", mLog.ToString());
	}

	[Fact]
	public void NothingIsBoughtWithoutItsCoins()
	{
		GameHost host = Store(300);

		// Escape answers no.
		Assert.True(host.Click(Goat03));
		host.Key(KeyCode.Escape);
		Assert.Equal(0f, PurchaseScreen.alpha);
		// Escape with the panel open plays the slide sound and stays in the store, instead of
		// leading to the menu.
		Assert.True(AudioClipManager.Instance.IsEffectPlaying("nggs_slide_selectionv2"));
		host.Wait(1f);
		Assert.Equal("store", Application.loadedLevelName);

		// Yes asks the bank again: coins spent since the question was put pay for nothing.
		Assert.True(host.Click(Goat03));
		// Coins fall below the 250 price after the panel has opened.
		GameData.coins = 200;
		Assert.True(host.Click("YesButton"));
		// The panel stays open, nothing is charged and the goat stays locked.
		Assert.Equal(1f, PurchaseScreen.alpha);
		Assert.Equal(200, GameData.coins);
		Assert.True(StoreData.Goats["goat03"].locked);

		// A dearer item than the coins: yes is off and the shade takes the click.
		host.Key(KeyCode.Escape);
		Assert.True(host.Click(Goat05));
		Assert.False(host.Click("YesButton"));
		Assert.Equal(200, GameData.coins);
		Assert.True(StoreData.Goats["goat05"].locked);
		Assert.NotEqual("goat05", Goat1.info.name);
	}

	[Fact]
	public void AWearableGoesOnTheChosenGoatAndComesOffWhenChosenAgain()
	{
		// 300 coins covers the eyewear below. It costs 100, since the bank goes from 300 to 200.
		GameHost host = Store(300);
		Click(host, Goat2);

		// The question shows the item on the chosen goat.
		Assert.True(host.Click("22222 - wear_eye01"));
		Character preview = GameObject.Find("PreviewGoat").GetComponent<Character>();
		// The preview shares the second goat's info object, so the item is shown on the goat that
		// is in use.
		Assert.Same(Goat2.info, preview.info);
		Assert.Equal("wear_eye01", GameObject.Find("PreviewGoat/Glasses").GetComponent<UISprite>().spriteName);
		Assert.True(host.Click("YesButton"));
		Assert.Equal(200, GameData.coins);
		Assert.Equal("wear_eye01", SecurePlayerPrefs.GetString("character2-eyewear", string.Empty, PrefsKey));
		// Only the current goat's slot changes, and the first goat's eyewear reads back as the
		// default.
		Assert.Equal(Character.DEFAULT_GLASSES_SPRITE, SecurePlayerPrefs.GetString("character1-eyewear", Character.DEFAULT_GLASSES_SPRITE, PrefsKey));

		// Owned now: a click wears it no more, for nothing.
		Assert.True(host.Click("22222 - wear_eye01"));
		Assert.Equal(0f, PurchaseScreen.alpha);
		Assert.Equal(200, GameData.coins);
		Assert.True(AudioClipManager.Instance.IsEffectPlaying("nggs_selectionv6"));
		// Taking it off saves an empty string instead of removing the key, since the "none"
		// default is not what comes back.
		Assert.Equal(string.Empty, SecurePlayerPrefs.GetString("character2-eyewear", "none", PrefsKey));
		Assert.False(GoatPart(Goat2, "Glasses").enabled);
		// The plate goes back to unselected once the item is no longer worn.
		Assert.Equal("item_plate", Sprite("22222 - wear_eye01/Plate"));
	}

	/// <summary>
	/// A new player with that many coins and those items bought, in the store.
	/// </summary>
	private static GameHost Store(int coins, params string[] owned)
	{
		// Writes coins straight to secure prefs and clears each named item's lock flag before
		// booting, so the store reads them when it loads. It waits half a second after the boot
		// before returning the host.
		Fresh.Start();
		// Same name and password as the coins GameData saves, as SavedProgressTests decrypts them.
		SecurePlayerPrefs.SetInt("coins_earned", coins, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
		foreach (string name in owned)
		{
			SecurePlayerPrefs.SetBool(name + "_locked", false, LockKey);
		}
		GameHost host = new GameHost();
		host.Boot("store");
		host.Wait(0.5f);
		return host;
	}

	/// <summary>
	/// Both goats share a name, so the second is clicked where it stands.
	/// </summary>
	private static void Click(GameHost host, Character goat)
	{
		// A touch and release at the goat's screen point make a click by position rather than by
		// name.
		host.Touch(GameHost.ScreenPointOf(goat.gameObject));
		host.Release();
	}

	private static UIPanel PurchaseScreen
	{
		get
		{
			// Tests read alpha 1 as the purchase question shown and 0 as closed.
			return GameObject.Find("ItemPurchaseScreen").GetComponent<UIPanel>();
		}
	}

	private static AudioSource Music(ExtendedAudioClip clip)
	{
		// Music is looked up by the clip's reference name.
		return AudioClipManager.Instance.GetMusic(clip.referenceName);
	}

	private static UISprite GoatPart(Character goat, string part)
	{
		// Looks up only a direct child by name. If the part is missing, Find returns null and
		// GetComponent throws.
		return goat.transform.Find(part).GetComponent<UISprite>();
	}

	/// <summary>
	/// The hat a goat shows: its sprite's name, or "" when it wears none.
	/// </summary>
	private static string Hat(Character goat)
	{
		UISprite hat = GoatPart(goat, "Hat");
		return hat.enabled ? hat.spriteName : string.Empty;
	}

	/// <summary>
	/// The ground sprite of the field's first segment.
	/// </summary>
	private static string Ground()
	{
		// Only the first segment is read, which is the one the game field starts on.
		return UnityEngine.Object.FindObjectOfType<SegmentScroller>().segments[0].field.spriteName;
	}
}

/*
 * These tests cover the power-up select screen. They check when the menu's Play reaches it, how
 * clicking grid buttons fills slots and lowers the shown coins, how clicking a filled slot gives
 * the pick back, and what Play and Escape write to GameData. Menu(bool) boots a new player, sets
 * whether the tutorial was seen, and counts onNewGameStart broadcasts in mRoundStarts. Open builds
 * on Menu: it sets the coins, unlocks the given power-ups, and clicks Play to load the screen.
 * GridNames sorts the grid's children by x position, so the order checks follow what the player
 * sees rather than the hierarchy order.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Play;

public class PowerupSelectTests
{
	/// <summary>
	/// These are the grid buttons' object names, which host.Click and GameObject.Find use as they
	/// stand.
	/// </summary>
	private const string Boost = "0000000025 - Boost";
	private const string Coin = "0000000010 - Coin";
	private const string Vacuum = "0000000050 - Vacuum";
	private const string Net = "0000000100 - Net";

	/// <summary>
	/// xUnit builds a new instance of the class for each test, so this count always starts at zero.
	/// </summary>
	private int mRoundStarts;

	[Fact]
	public void OnceTheTutorialIsSeenTheMenuPlayButtonOpensTheSelectScreen()
	{
		GameHost host = Menu(true);

		Assert.True(host.Click("PlayButton"));
		host.Wait(1.5f);

		Assert.Equal("powerupselect", Application.loadedLevelName);
		Assert.Equal(0, mRoundStarts);
		// With nothing unlocked, the grid holds only the free Boost. A new player's 35 coins are
		// shown.
		Assert.Equal(new[] { Boost }, GridNames());
		Assert.Equal("35", Label("CoinsLabel"));
		AudioSource stinger = AudioClipManager.Instance.GetMusic(Assets.SplashStinger.referenceName);
		AudioSource menuMusic = AudioClipManager.Instance.GetMusic(Assets.MenuMusic.referenceName);
		Assert.True(stinger.isPlaying);
		Assert.False(menuMusic.isPlaying);
		// After another 1.5 s the stinger has ended and the menu music has taken over again.
		host.Wait(1.5f);
		Assert.False(stinger.isPlaying);
		Assert.True(menuMusic.isPlaying);
	}

	[Fact]
	public void BeforeTheTutorialIsSeenTheMenuPlayButtonStartsARoundAtOnce()
	{
		GameHost host = Menu(false);

		Assert.True(host.Click("PlayButton"));
		host.Wait(2f);

		Assert.Equal("game", Application.loadedLevelName);
		Assert.Equal(1, mRoundStarts);
	}

	[Fact]
	public void ChoosingFillsTheNextSlotAndPaysWithTheCoinsShown()
	{
		GameHost host = Open(35, Enums.PickupType.UNLOCK, Enums.PickupType.VACUUM, Enums.PickupType.NET);
		// The UNLOCK power-up's button is the one named Coin; the grid is ordered by x.
		Assert.Equal(new[] { Coin, Boost, Vacuum, Net }, GridNames());
		Assert.Equal("50", GameObject.Find(Vacuum + "/Price/PriceLabel").GetComponent<UILabel>().text);

		// Boost costs 25, so the shown coins go from 35 to 10, and CostLabel totals the picks.
		host.Click(Boost);
		host.Wait(0.5f);
		Assert.Equal("Run at top speed and crash through anything in your way.", Label("DescriptionLabel"));
		Assert.Equal("powerup_boost", Icon(0).spriteName);
		// The chosen icon moves onto the first empty slot's position.
		Assert.Equal(GameObject.Find("Slot0").transform.position, Icon(0).transform.position);
		Assert.Equal("10", Label("CoinsLabel"));
		Assert.Equal("25", Label("CostLabel"));
		// Coin costs 10, so the shown coins go from 10 to 0 and its icon fills slot 1.
		host.Click(Coin);
		Assert.Equal("powerup_unlock", Icon(1).spriteName);
		Assert.Equal("0", Label("CoinsLabel"));

		// Vacuum costs 50 with 0 shown. The not-enough panel opens, slot 2 stays empty and the
		// coins are unchanged.
		host.Click(Vacuum);
		Assert.Equal(1f, NotEnoughPanel().alpha);
		Assert.Equal(string.Empty, Icon(2).spriteName);
		Assert.Equal("0", Label("CoinsLabel"));
		Assert.True(host.Click("OkButton"));
		Assert.Equal(0f, NotEnoughPanel().alpha);

		// Clicking the filled Slot0 frees the Boost pick. This gives back 25 (0 → 25) and leaves
		// only the Coin's 10 in CostLabel.
		Assert.True(host.Click("Slot0"));
		Assert.Equal(string.Empty, Icon(0).spriteName);
		Assert.Equal("25", Label("CoinsLabel"));
		Assert.Equal("10", Label("CostLabel"));
		Assert.Equal("powerup_button", GameObject.Find("slot_0").GetComponent<UISprite>().spriteName);
		Assert.NotNull(GameObject.Find("slot_0/Price"));
		// The saved coins are still 35. The labels only keep a running total until Play.
		Assert.Equal(35, GameData.coins);
	}

	[Fact]
	public void PlayingWritesTheChoiceSavesTheCoinsLeftAndStartsTheRound()
	{
		GameHost host = Open(35, Enums.PickupType.UNLOCK);
		host.Click(Boost);
		host.Click(Coin);
		// Freeing the Coin pick gives back its 10: 35 − 25 − 10 + 10 = 10.
		Assert.True(host.Click("slot_1"));
		Assert.Equal("10", Label("CoinsLabel"));

		Assert.True(host.Click("PlayButton"));
		host.Wait(2f);

		Assert.Equal("game", Application.loadedLevelName);
		Assert.Equal(1, mRoundStarts);
		// Only the pick that remained reaches availablePickups. The 10 coins left are saved and
		// survive a restart.
		Assert.Equal(Enums.PickupType.BOOST, GameData.availablePickups);
		Assert.Equal(10, GameData.coins);
		Fresh.Restart();
		Assert.Equal(10, GameData.coins);
	}

	[Fact]
	public void EscapeFirstClosesTheNotEnoughPanelThenLeavesForTheMenuWithoutPaying()
	{
		GameHost host = Open(35, Enums.PickupType.VACUUM);
		host.Click(Vacuum);
		Assert.Equal(1f, NotEnoughPanel().alpha);
		// While the not-enough panel is up, grid clicks are not taken.
		Assert.False(host.Click(Boost));

		// The first Escape only closes the panel and the screen stays loaded.
		host.Key(KeyCode.Escape);
		host.Wait(1f);
		Assert.Equal(0f, NotEnoughPanel().alpha);
		Assert.Equal("powerupselect", Application.loadedLevelName);
		host.Click(Boost);
		Assert.Equal("10", Label("CoinsLabel"));

		// The second Escape returns to the menu. Nothing is charged and no power-up is set.
		host.Key(KeyCode.Escape);
		host.Wait(2f);

		Assert.Equal("main", Application.loadedLevelName);
		Assert.Equal(35, GameData.coins);
		Assert.Equal(Enums.PickupType.NONE, GameData.availablePickups);
	}

	[Fact]
	public void APickIsIgnoredWhileEverySlotIsFullAndAFreedSlotIsFilledFirst()
	{
		GameHost host = Open(500, Enums.PickupType.UNLOCK, Enums.PickupType.VACUUM, Enums.PickupType.NET);
		host.Click(Coin);
		host.Click(Boost);
		host.Click(Vacuum);

		// All three slots are full (500 − 10 − 25 − 50 = 415), so Net is ignored. Its price stays
		// on its button.
		host.Click(Net);
		Assert.Equal("415", Label("CoinsLabel"));
		Assert.NotNull(GameObject.Find(Net + "/Price"));

		// Freeing Slot1 returns Boost's 25 (440), and Net then fills that freed slot for 100,
		// leaving 340.
		host.Click("Slot1");
		host.Click(Net);
		Assert.Equal("powerup_net", Icon(1).spriteName);
		Assert.Equal("340", Label("CoinsLabel"));
		host.Click("PlayButton");
		host.Wait(2f);
		// The picked types are combined as flags.
		Assert.Equal(Enums.PickupType.UNLOCK | Enums.PickupType.VACUUM | Enums.PickupType.NET, GameData.availablePickups);
		Assert.Equal(340, GameData.coins);
	}

	/// <summary>
	/// A new player at the menu, with the tutorial seen or not, counting the rounds started.
	/// </summary>
	private GameHost Menu(bool tutorialViewed)
	{
		GameHost host = Fresh.Boot("main");
		GameData.tutorialViewed = tutorialViewed;
		// The listener is added after boot, so it counts every round start from the menu on.
		Messenger.AddListener("onNewGameStart", () => mRoundStarts++);
		host.Wait(0.5f);
		return host;
	}

	/// <summary>
	/// The select screen reached from the menu with that many coins, and these power-ups unlocked
	/// besides the free one.
	/// </summary>
	private GameHost Open(int coins, params Enums.PickupType[] unlocked)
	{
		GameHost host = Menu(true);
		GameData.coins = coins;
		foreach (Enums.PickupType type in unlocked)
		{
			// Power-ups are unlocked before Play, so the select screen builds its grid with them.
			PowerupData.GetPowerupdata(type).locked = false;
		}
		host.Click("PlayButton");
		host.Wait(2f);
		Assert.Equal("powerupselect", Application.loadedLevelName);
		return host;
	}

	/// <summary>
	/// The names of the grid's buttons, left to right.
	/// </summary>
	private static string[] GridNames()
	{
		List<Transform> buttons = new List<Transform>();
		foreach (Transform child in GameObject.Find("Grid").transform)
		{
			buttons.Add(child);
		}
		// Buttons are ordered by world x, left to right on screen.
		buttons.Sort((a, b) => a.position.x.CompareTo(b.position.x));
		return buttons.ConvertAll(b => b.name).ToArray();
	}

	private static UISprite Icon(int slot)
	{
		return GameObject.Find("Icon" + slot).GetComponent<UISprite>();
	}

	private static UIPanel NotEnoughPanel()
	{
		return GameObject.Find("NotEnoughCoinsPanel").GetComponent<UIPanel>();
	}
}

/*
 * These tests drive the main menu through a GameHost that starts from Play.Menu as a new player,
 * then check what each button and the Escape key does. They cover the music and sound switches,
 * the options, credits and exit panels, How to Play, the offline More Games check, and the play
 * and store routes. Restart boots a second host on the same player's saved data, so a setting must
 * survive that to pass. Heard subscribes to Messenger events before the click that should raise
 * them, and Play.Loads records the scenes the host passes through frame by frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Play;

public class MainMenuTests
{
	/// <summary>
	/// The same player's main menu after a restart of the host.
	/// </summary>
	private static GameHost Restart()
	{
		// Fresh.Restart runs before the new host is built, so the asserts after it read what the
		// previous host saved, not a new player's defaults.
		Fresh.Restart();
		GameHost host = new GameHost();
		host.Boot("main");
		// The same half-second wait as Play.Menu gives the menu's objects time to start before the
		// first click or assert.
		host.Wait(0.5f);
		return host;
	}

	private static float Alpha(string panel)
	{
		// Tests treat alpha 1 as shown and 0 as hidden. GameObject.Find returns only active
		// objects, so a hidden panel must stay active at alpha 0 or this line throws.
		return GameObject.Find(panel).GetComponent<UIPanel>().alpha;
	}

	/// <summary>
	/// The events heard from now on, in order.
	/// </summary>
	private static List<string> Heard(params string[] events)
	{
		List<string> heard = new List<string>();
		foreach (string name in events)
		{
			// Each foreach pass gets its own name variable, so every listener appends its own
			// event. The list therefore records broadcasts in the order they arrive.
			Messenger.AddListener(name, () => heard.Add(name));
		}
		return heard;
	}

	/// <summary>
	/// A button of another screen, on an object of its own over everything else: a sprite with a
	/// 2D click area and a UIButton wired to the component's method.
	/// </summary>
	private static T Place<T>(string name, string method) where T : MonoBehaviour
	{
		GameObject panel = Stage.Panel(null, name + "Panel", 1f, 1000).gameObject;
		// This puts the placed button on the same layer as the menu's own UI.
		panel.layer = Stage.UILayer;
		UISprite sprite = Stage.Sprite(panel, name, "btn_other", 0f, -800f, 300, 120);
		// Without a collider the sprite cannot take the host's clicks. The collider is sized to
		// the sprite's 300 × 120 so a click anywhere on it counts.
		sprite.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(300f, 120f);
		T component = sprite.gameObject.AddComponent<T>();
		// This wires the button to call the named method on the component, for example
		// BroadcastMessages on the BroadcastMessage component.
		Stage.OnClick(sprite.gameObject.AddComponent<UIButton>(), component, method);
		return component;
	}

	[Fact]
	public void TheMusicSwitchSilencesTheMusicAndComesBackAfterARestart()
	{
		GameHost host = Menu();
		// The music switch sits on the options panel, so options must be opened first.
		host.Click("OptionsButton");
		host.Click("MusicButton");
		Assert.Equal(0f, AudioClipManager.Instance.MusicVolume);
		// The menu music's AudioSource is checked as well as the stored volume, so the switch must
		// also silence the music already playing.
		Assert.Equal(0f, AudioClipManager.Instance.GetMusic(Assets.MenuMusic.referenceName).volume);
		Assert.Equal("btn_music_off", Sprite("MusicButton"));

		host = Restart();

		Assert.Equal(0f, AudioClipManager.Instance.MusicVolume);
		// In host.Show() a sprite name appears in brackets and a label's text in quotes. The off
		// sprite is expected straight after boot, before options is opened.
		Assert.Contains("MusicButton [btn_music_off]", host.Show());
		host.Click("OptionsButton");
		host.Click("MusicButton");
		// A second click turns the music back on, to volume 1.
		Assert.Equal(1f, AudioClipManager.Instance.MusicVolume);
		Assert.Equal("btn_music_on", Sprite("MusicButton"));
	}

	[Fact]
	public void TheSoundSwitchSilencesTheEffectsAndComesBackAfterARestart()
	{
		GameHost host = Menu();
		host.Click("OptionsButton");
		host.Click("SFXButton");
		Assert.Equal(0f, AudioClipManager.Instance.EffectVolume);
		Assert.Equal(0f, AudioClipManager.Instance.GetEffect("nggs_selectionv7").volume);
		// Music is still at volume 1, so the sound switch leaves the music switch alone.
		Assert.Equal(1f, AudioClipManager.Instance.MusicVolume);

		host = Restart();

		Assert.Equal(0f, AudioClipManager.Instance.EffectVolume);
		Assert.Contains("SFXButton [btn_sfx_off]", host.Show());
		host.Click("OptionsButton");
		host.Click("SFXButton");
		Assert.Equal(1f, AudioClipManager.Instance.EffectVolume);
		Assert.Equal("btn_sfx_on", Sprite("SFXButton"));
	}

	[Fact]
	public void OptionsAndCreditsOpenAndCloseAndEscapeClicksTheCloseButtonOfTheShownPanel()
	{
		GameHost host = Menu();
		host.Click("OptionsButton");
		// Credits opens on top of options, and both panels are at alpha 1 together.
		host.Click("CreditsButton");
		Assert.Equal(1f, Alpha("OptionsPanel"));
		Assert.Equal(1f, Alpha("CreditsPanel"));

		// The path picks the credits panel's own CloseButton, because more than one panel has a
		// CloseButton.
		host.Click("CreditsPanel/CloseButton");
		Assert.Equal(0f, Alpha("CreditsPanel"));
		Assert.Equal(1f, Alpha("OptionsPanel"));

		// With options the only panel shown, Escape closes options and does not open the exit
		// prompt.
		host.Key(KeyCode.Escape);
		Assert.Equal(0f, Alpha("OptionsPanel"));
		Assert.Equal(0f, Alpha("ExitPrompt"));
	}

	[Fact]
	public void HowToPlayForcesTheTutorialForTheNextRoundWithoutPowerups()
	{
		GameHost host = Menu();
		// Power-ups are set beforehand so that the check below proves the button clears them.
		GameData.availablePickups = Enums.PickupType.BOOST | Enums.PickupType.NET;
		host.Click("OptionsButton");
		host.Click("HowToPlayButton");
		Assert.True(GameData.forcedTutorial);
		Assert.Equal(Enums.PickupType.NONE, GameData.availablePickups);
	}

	[Fact]
	public void EscapeAsksBeforeQuittingAndYesEndsTheHost()
	{
		GameHost host = Menu();
		host.Key(KeyCode.Escape);
		Assert.Equal(1f, Alpha("ExitPrompt"));
		Assert.True(AudioClipManager.Instance.IsEffectPlaying("nggs_selectionv7"));
		host.Click("NoButton");
		Assert.Equal(0f, Alpha("ExitPrompt"));
		// The first Escape opens the prompt and the second closes it as No would, so the prompt
		// ends hidden and the host keeps running.
		host.Key(KeyCode.Escape);
		host.Key(KeyCode.Escape);
		Assert.Equal(0f, Alpha("ExitPrompt"));
		Assert.False(host.finished);

		host.Key(KeyCode.Escape);
		host.Click("YesButton");
		Assert.True(host.finished);
	}

	[Fact]
	public void MoreGamesShowsNoInternetOfflineAndItsCloseButtonHidesThePanel()
	{
		GameHost host = Menu();
		// The button is fetched before the click so the test can see it disabled while the check
		// runs and enabled again after Close.
		UIButton button = GameObject.Find("MoreGamesButton").GetComponent<UIButton>();
		host.Click("MoreGamesButton");
		Assert.False(button.isEnabled);

		// The check gives up after 10 s of game time at the latest, sooner when the request fails.
		host.Wait(10.5f);
		Assert.Equal(1f, Alpha("MoreGamesPanel"));
		Assert.Contains("ErrorLabel \"No internet connection. Please try again later.\"", host.Show());
		// No billboard is prepared while offline; the check looks for any recorded call starting
		// with that text.
		Assert.DoesNotContain(Upsight.calls, call => call.StartsWith("prepareBillboard:more"));

		host.Click("MoreGamesPanel/CloseButton");
		// This gives the close time to act before the alpha is read.
		host.Wait(0.3f);
		Assert.Equal(0f, Alpha("MoreGamesPanel"));
		Assert.True(button.isEnabled);
	}

	[Fact]
	public void PlayStartsTheTutorialRoundFirstAndThePowerupSelectOnceTheTutorialIsSeen()
	{
		GameHost host = Menu();
		List<string> heard = Heard("onNewGameStart");
		host.Click("PlayButton");
		// A new player has not seen the tutorial, so Play goes straight through loading to the
		// game. Exactly one onNewGameStart is heard.
		Assert.Equal(new[] { "main", "loading", "game" }, Loads(host, 2f));
		Assert.Single(heard);

		host = Menu();
		// This is set after Menu, so only this second Play sees it. The route then ends on the
		// power-up select screen, and no round starts yet.
		GameData.tutorialViewed = true;
		heard = Heard("onNewGameStart");
		host.Click("PlayButton");
		host.Wait(0.1f);
		Assert.True(AudioClipManager.Instance.GetMusic(Assets.SplashStinger.referenceName).isPlaying);
		Assert.Equal(new[] { "main", "loading", "powerupselect" }, Loads(host, 2f));
		Assert.Empty(heard);
	}

	[Fact]
	public void TheStoreBadgeShowsWhatCanBeBoughtAndTheStoresHomeButtonGoesBack()
	{
		GameHost host = Menu();
		// A new player's menu shows no badge at first.
		Assert.DoesNotContain("Badge", host.Show());
		List<string> heard = Heard("onNewGameStart");
		host.Click("StoreButton");
		host.Wait(0.1f);
		Assert.True(AudioClipManager.Instance.GetMusic(Assets.SplashStinger.referenceName).isPlaying);
		Assert.Equal(new[] { "main", "loading", "store" }, Loads(host, 2f));
		Assert.Single(heard);

		// The coins are raised while the store is open, so the menu built on the way back has
		// something to show as buyable.
		GameData.coins = 100;
		Assert.True(host.Click("HomeButton"));
		Assert.Equal(new[] { "store", "loading", "main" }, Loads(host, 2f));
		Assert.Contains("Badge [badge_new]", host.Show());
	}

	[Fact]
	public void TheOtherScreensButtonsBroadcastAndLoadTheirScenes()
	{
		GameHost host = Menu();
		List<string> heard = Heard("onGamePaused", "onNewGameStart");
		Place<BroadcastMessage>("BroadcastButton", "BroadcastMessages").messages = new[] { "onGamePaused", "onNewGameStart" };
		host.Click("BroadcastButton");
		Assert.Equal(new[] { "onGamePaused", "onNewGameStart" }, heard);

		Place<HomeButton>("ResultsHomeButton", "OnButtonClicked");
		host.Click("ResultsHomeButton");
		// A second click straight after the first is not taken. Loads starts from "main" and adds
		// a scene only when the name changes, so the single reload reads main, loading, main.
		Assert.False(host.Click("ResultsHomeButton"));
		Assert.Equal(new[] { "main", "loading", "main" }, Loads(host, 2f));

		// The list is cleared so only the results play button's broadcast is counted below.
		heard.Clear();
		Place<PlayButton>("ResultsPlayButton", "OnButtonClicked");
		host.Click("ResultsPlayButton");
		// The tutorial is still unseen here, so this play button also goes straight to the game
		// and starts one round.
		Assert.Equal(new[] { "main", "loading", "game" }, Loads(host, 2f));
		Assert.Equal(new[] { "onNewGameStart" }, heard);
	}
}

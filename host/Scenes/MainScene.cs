/*
 * Builds the main menu from code. It sets up the game manager, asset loader and menu music, then
 * the exit prompt and three hidden panels (options, credits, more games), then the menu itself:
 * title art, play and store buttons, the roped goats, and the options and more-games buttons.
 * Components are wired with Stage.Set and Stage.OnClick, which name fields and methods as strings,
 * so renaming one of those members is not caught at compile time. Font localization comes last and
 * is shared by the credits text and the error label.
 */
using UnityEngine;

/// <summary>
/// The main menu: the localized title art, the chosen goats, play, store, options (music, sound
/// effects, credits, how to play, the privacy page), more games and the exit prompt.
/// </summary>
public static class MainScene
{
	public static void Build()
	{
		GameObject root = Stage.Root();
		Assets.GameManager();
		Assets.AssetLoader();
		MusicLoader music = Stage.Child(null, "Music").AddComponent<MusicLoader>();
		music.backgroundMusic = Assets.MenuMusic;
		// Both flags are set here; the power-up select and results scenes list this same MenuMusic
		// clip in their own AudioLoaders.
		music.keepPlayingBetweenLoads = true;
		music.dontPlayIfAlreadyPlaying = true;
		music.fadeInTime = 0.3f;
		AudioLoader audio = Stage.Child(null, "Audio").AddComponent<AudioLoader>();
		// An empty array rather than null: this AudioLoader carries only the selection sound, and
		// the music comes from the MusicLoader above.
		Stage.Set(audio, "music", new ExtendedAudioClip[0]);
		Stage.Set(audio, "soundEffects", Assets.Clips("nggs_selectionv7"));

		// The prompt checks Escape before the panels' close buttons do, so one Escape never both
		// closes a panel and opens the prompt.
		ExitGamePrompt exit = Stage.Child(root, "ExitGamePrompt").AddComponent<ExitGamePrompt>();
		UIPanel options = Stage.Panel(root, "OptionsPanel", 0f, 10);
		UIPanel credits = Stage.Panel(root, "CreditsPanel", 0f, 11);
		UIPanel moreGames = Stage.Panel(root, "MoreGamesPanel", 0f, 12);
		exit.promptPanel = Stage.Panel(root, "ExitPrompt", 0f, 20);
		// The prompt is given all three panels; at depth 20 it draws above options (10), credits
		// (11) and more games (12).
		exit.otherPanels = new UIPanel[] { options, credits, moreGames };
		Stage.Label(exit.promptPanel.gameObject, "Question", "?", 0f, 200f);
		Stage.OnClick(Stage.Button(exit.promptPanel.gameObject, "YesButton", "btn_yes", -200f, 0f), exit, "OnYesClicked");
		Stage.OnClick(Stage.Button(exit.promptPanel.gameObject, "NoButton", "btn_no", 200f, 0f), exit, "OnNoClicked");

		GameObject menu = Stage.Panel(root, "Menu").gameObject;
		TitleImage(menu);
		UIButton play = Stage.Button(menu, "PlayButton", "btn_play", 0f, 300f, 500, 200);
		PowerupSelectButton playSelect = play.gameObject.AddComponent<PowerupSelectButton>();
		playSelect.stingerSound = Assets.SplashStinger;
		Stage.OnClick(play, playSelect, "OnButtonClicked");

		UIButton store = Stage.Button(menu, "StoreButton", "btn_store", 0f, 0f, 500, 200);
		StoreButton storeButton = store.gameObject.AddComponent<StoreButton>();
		storeButton.stingerSound = Assets.SplashStinger;
		// The badge is a depth-4 child of the store button, handed to the StoreButton through its
		// "badge" field.
		Stage.Set(storeButton, "badge", Stage.Sprite(store.gameObject, "Badge", "badge_new", 200f, 80f, 80, 80, 4).gameObject);
		Stage.OnClick(store, storeButton, "OnButtonClicked");

		// The chosen goats in their wearables, tied by the rope, between the store and options.
		AudioClipManager.Instance.AddEffect(Assets.GoatBleats());
		Assets.Rope(menu);
		CharacterSpawner goats = Stage.Child(menu, "CharacterSpawner").AddComponent<CharacterSpawner>();
		goats.characterPrefab = Assets.MenuGoat;
		// Unlike the round's spawner, these are bare widgets 500 apart with no movableArea.
		goats.character1SpawnPoint = Stage.Child(goats.gameObject, "SpawnPoint1", -250f, -320f).AddComponent<UIWidget>();
		goats.character2SpawnPoint = Stage.Child(goats.gameObject, "SpawnPoint2", 250f, -320f).AddComponent<UIWidget>();

		UIButton optionsButton = Stage.Button(menu, "OptionsButton", "btn_options", -300f, -600f, 200, 200);
		OptionsButton optionsOpener = optionsButton.gameObject.AddComponent<OptionsButton>();
		Stage.Set(optionsOpener, "optionsPanel", options);
		Stage.OnClick(optionsButton, optionsOpener, "OpenPanel");

		UIButton more = Stage.Button(menu, "MoreGamesButton", "btn_more", 300f, -600f, 200, 200);
		MoreNickButton moreButton = more.gameObject.AddComponent<MoreNickButton>();
		// The more-games panel doubles as the error panel: the box starts at alpha 0 and is passed
		// to the button with its label below.
		UIWidget errorBox = Stage.Sprite(moreGames.gameObject, "ErrorBox", "error_box", 0f, 200f, 800, 400, 11);
		errorBox.alpha = 0f;
		Stage.Set(moreButton, "errorPanel", moreGames);
		Stage.Set(moreButton, "errorBox", errorBox);
		UILabel errorLabel = Stage.Label(errorBox.gameObject, "ErrorLabel", "", 0f, 0f, 12);
		Stage.Set(moreButton, "errorLabel", errorLabel);
		Stage.OnClick(more, moreButton, "OnButtonPressed");
		// The same MoreNickButton that opens the panel also closes it.
		Closer(moreGames.gameObject, moreButton, "ClosePanel");

		UIButton musicButton = Stage.Button(options.gameObject, "MusicButton", "btn_music_on", -200f, 400f, 200, 200);
		MusicButton musicSwitch = musicButton.gameObject.AddComponent<MusicButton>();
		musicSwitch.offSpriteDefault = "btn_music_off";
		musicSwitch.offSpriteTouched = "btn_music_off_pressed";
		Stage.OnClick(musicButton, musicSwitch, "OnButtonClicked");
		UIButton sfxButton = Stage.Button(options.gameObject, "SFXButton", "btn_sfx_on", 200f, 400f, 200, 200);
		SFXButton sfxSwitch = sfxButton.gameObject.AddComponent<SFXButton>();
		sfxSwitch.offSpriteDefault = "btn_sfx_off";
		sfxSwitch.offSpriteTouched = "btn_sfx_off_pressed";
		Stage.OnClick(sfxButton, sfxSwitch, "OnButtonClicked");
		UIButton creditsButton = Stage.Button(options.gameObject, "CreditsButton", "btn_credits", 0f, 150f, 400, 150);
		OpenPanelButton creditsOpener = creditsButton.gameObject.AddComponent<OpenPanelButton>();
		Stage.Set(creditsOpener, "creditsPanel", credits);
		Stage.OnClick(creditsButton, creditsOpener, "OnButtonClicked");
		UIButton howToPlay = Stage.Button(options.gameObject, "HowToPlayButton", "btn_howtoplay", 0f, -100f, 400, 150);
		Stage.OnClick(howToPlay, howToPlay.gameObject.AddComponent<HowToPlayButton>(), "OnButtonClicked");
		UIButton privacy = Stage.Button(options.gameObject, "PrivacyButton", "btn_privacy", 0f, -350f, 400, 150);
		PageUpdater page = privacy.gameObject.AddComponent<PageUpdater>();
		page.pageName = "privacy.html";
		// The page name and the remote base URL are kept separate; the click calls UpdatePage.
		page.remoteURL = GameHost.pageURL;
		Stage.OnClick(privacy, page, "UpdatePage");
		// As with more games, the opener component also serves as the closer.
		Closer(options.gameObject, optionsOpener, "ClosePanel");

		UILabel creditsText = Stage.Label(credits.gameObject, "CreditsText", "Made by a small team.", 0f, 300f);
		// An empty child only holds the ClosePanelButton; the clickable button is made by Closer,
		// which calls its OnButtonClicked.
		ClosePanelButton creditsCloser = Stage.Child(credits.gameObject, "CreditsCloser").AddComponent<ClosePanelButton>();
		Stage.Set(creditsCloser, "creditsPanel", credits);
		Closer(credits.gameObject, creditsCloser, "OnButtonClicked");

		// Labels take a font with the language's letters; the error text is body text, the rest of
		// the title screen takes the title look.
		FontLocalizationSettings fonts = ScriptableObject.CreateInstance<FontLocalizationSettings>();
		// Both labels share this one settings object, and French is its only entry.
		FontLocalizationSettings.LanguageFont french = new FontLocalizationSettings.LanguageFont();
		french.language = "French";
		french.font = Resources.Load<Font>("Fonts/FrenchBody");
		french.titleScreenFont = Resources.Load<Font>("Fonts/FrenchTitle");
		fonts.languages.Add(french);
		// The flag is false for the credits text and true for the error label.
		Localize(creditsText, fonts, false);
		Localize(errorLabel, fonts, true);
	}

	/// <summary>
	/// The title art, loaded for the language from Resources (SD/Localized/&lt;language&gt;/title);
	/// the longer French title sits a little lower.
	/// </summary>
	private static void TitleImage(GameObject menu)
	{
		GameObject title = Stage.Child(menu, "TitleImage", 0f, 650f);
		UITexture texture = title.AddComponent<UITexture>();
		texture.width = 800;
		texture.height = 300;
		texture.depth = 1;
		LocalizeImage image = title.AddComponent<LocalizeImage>();
		image.imageName = "title";
		image.resourcePath = "Localized";
		image.makePixelPerfect = false;
		// The title sits at y 650, so the French offset of -40 places it at y 610, while English
		// keeps 650.
		image.languageOptions = new LocalizeImage.LanguageOptions[]
		{
			new LocalizeImage.LanguageOptions { language = "English", localPositionOffset = Vector3.zero },
			new LocalizeImage.LanguageOptions { language = "French", localPositionOffset = new Vector3(0f, -40f, 0f) },
		};
	}

	/// <summary>
	/// Adds a LocalizeFont to the label and sets its shared settings and title-screen flag by field
	/// name.
	/// </summary>
	private static void Localize(UILabel label, FontLocalizationSettings fonts, bool ignoreTitleScreen)
	{
		LocalizeFont localize = label.gameObject.AddComponent<LocalizeFont>();
		Stage.Set(localize, "fontSettings", fonts);
		Stage.Set(localize, "ignoreTitleScreen", ignoreTitleScreen);
	}

	/// <summary>
	/// The close button of a panel, which Escape also clicks while the panel shows.
	/// </summary>
	private static void Closer(GameObject panel, MonoBehaviour target, string method)
	{
		// Every panel's close button sits at (400, 800), 150 by 150; OnClickOnEscape makes Escape
		// click it too.
		UIButton close = Stage.Button(panel, "CloseButton", "btn_close", 400f, 800f, 150, 150);
		close.gameObject.AddComponent<OnClickOnEscape>();
		Stage.OnClick(close, target, method);
	}
}

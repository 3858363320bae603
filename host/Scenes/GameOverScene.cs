using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The results screen after a round: the round's junk, candy, net and combo count up into the
/// score, the score turns into coins that fly into the bank, a new best score is celebrated, the
/// round's junk fills the crate meter and a full meter opens the gift screen. Buttons lead home,
/// to the store and into the next round; the first view shows the power-up tutorial.
/// </summary>
public static class GameOverScene
{
	public static void Build()
	{
		GameObject root = Stage.Root();
		Assets.GameManager();
		LoadSounds();

		GameObject screen = Stage.Panel(root, "Results").gameObject;
		FinalScoreDisplay display = screen.AddComponent<FinalScoreDisplay>();
		display.currentScoreLabel = Stage.Label(screen, "Score", "0", 0f, 650f);
		display.highScoreLabel = Stage.Label(screen, "BestScore", "", 0f, 500f);
		// The stamp starts large and shrinks onto the best score.
		display.newBestScoreLabel = Stage.Label(screen, "NewBest", "New best!", 0f, 500f, 4);
		display.newBestScoreLabel.transform.localScale = Vector3.one * 4f;
		display.highScoreRibbon = Stage.Sprite(screen, "BestRibbon", "ribbon_best", 300f, 500f, 160, 80, 3);

		// Each tally line comes in from the right, stops in the middle and leaves to the left.
		display.coinsEarnedLabel = Stage.Label(screen, "Tally", "", 1080f, 250f);
		display.currencySprite = Stage.Sprite(display.coinsEarnedLabel.gameObject, "TallyCoin", "coin", -150f, 0f, 80, 80, 3);
		display.skipAnimationGameObject = Stage.Label(screen, "SkipHint", "Press back to skip", 0f, -500f).gameObject;

		UISprite bankBackground = Stage.Sprite(screen, "Bank", "bank_back", 300f, 850f, 400, 100);
		UISprite bankCoin = Stage.Sprite(screen, "BankCoin", "coin", 160f, 850f, 80, 80, 2);
		bankCoin.gameObject.AddComponent<CoinBankCoinSprite>();
		UILabel bankLabel = Stage.Label(screen, "BankCoins", "", 330f, 850f);
		display.coinsBankLabel = bankLabel.gameObject.AddComponent<CoinsBankLabel>();
		display.coinParticleBurst = Assets.ParticleEmitter(Stage.Child(bankCoin.gameObject, "CoinBurst"), 0.5f);
		display.flyCoin = display.currencySprite.gameObject.AddComponent<FlyCopyTo>();
		display.flyCoin.target = bankCoin.transform;

		Stage.Sprite(screen, "CrateMeter", "meter_back", 0f, 50f, 620, 60);
		display.prizeBar = Stage.Sprite(screen, "CrateMeterFill", "meter_fill", 0f, 50f, 600, 40, 2);
		display.giftBox = Stage.Sprite(screen, "Crate", "crate", 380f, 50f, 120, 120, 3).gameObject.AddComponent<UIButton>();
		display.confettiPrefab = Assets.Confetti;
		display.fireworkSounds = Assets.Clips("fireworks1", "fireworks2");

		UIButton home = Button(screen, "HomeButton", "btn_home", -350f, -750f);
		Stage.OnClick(home, home.gameObject.AddComponent<HomeButton>(), "OnButtonClicked");
		display.homeButton = home;

		// Play again leads through the power-up choice, which starts each round's coins afresh,
		// or straight into a round while the game's tutorial is still to be seen.
		UIButton again = Button(screen, "PlayAgainButton", "btn_play_again", 0f, -750f);
		PowerupSelectButton select = again.gameObject.AddComponent<PowerupSelectButton>();
		select.stingerSound = Assets.SplashStinger;
		Stage.OnClick(again, select, "OnButtonClicked");
		Pulse(again.gameObject.AddComponent<TweenWidth>());
		Pulse(again.gameObject.AddComponent<TweenHeight>());
		display.playAgainButton = again;

		UIButton store = Button(screen, "StoreButton", "btn_store", 350f, -750f);
		StoreButton storeButton = store.gameObject.AddComponent<StoreButton>();
		storeButton.stingerSound = Assets.SplashStinger;
		Stage.OnClick(store, storeButton, "OnButtonClicked");
		display.storeButton = store;

		// The tutorial points at the store button, whose collider it turns on and clicks on Escape.
		display.tutorialPanel = Stage.Panel(root, "PowerupTutorial", 0f, 20);
		Stage.Label(display.tutorialPanel.gameObject, "TutorialText", "Power-ups help in every round: find them in the store!", 0f, -450f);
		Stage.Sprite(display.tutorialPanel.gameObject, "TutorialArrow", "arrow_down", 350f, -600f);
		display.tutorialStoreButtonCollider = store.GetComponent<Collider2D>();
		display.tutorialVO = Assets.Clip("VO-PowerupTutorial", 2f);

		display.openGiftScreen = GiftScreen(root, bankBackground, bankCoin, bankLabel);
	}

	/// <summary>
	/// The sounds the results screen plays by name. The crate meter's sound is taken in
	/// FinalScoreDisplay's Awake, before any loader of this scene starts, so it is registered as
	/// the scene is built.
	/// </summary>
	private static void LoadSounds()
	{
		AudioClipManager.Instance.AddEffect(Assets.Clip("nggs_mysterycrate_energymeterv1", 1f, true));
		AudioLoader audio = Stage.Child(null, "Audio").AddComponent<AudioLoader>();
		Stage.Set(audio, "music", new ExtendedAudioClip[] { Assets.Clip(Assets.Title + "s round complete fanfare", 4f), Assets.MenuMusic });
		List<ExtendedAudioClip> effects = new List<ExtendedAudioClip>();
		effects.Add(Assets.Clip(Assets.Title + "s stinger special fanfarev2", 3f));
		effects.AddRange(Assets.Clips("nggs_mysterycrate_achivedv1", "nggs_mysterycrate_achivedv2", "nggs_mysterycrate_achivedv3", "nggs_mysterycrate_achivedv4"));
		effects.AddRange(Assets.Clips(Announcer.HIGH_SCORE));
		effects.AddRange(Assets.Clips(Announcer.ALMOST_HIGH_SCORE));
		effects.AddRange(Assets.Clips(Announcer.SCORE_TALLY_COMPLETE));
		Stage.Set(audio, "soundEffects", effects.ToArray());
	}

	/// <summary>
	/// The gift screen over the results: the crate opens at a click (or Escape) to show its prize,
	/// whose coins fly into the screen's own bank; the close button appears once they have landed.
	/// </summary>
	private static OpenGiftScreen GiftScreen(GameObject root, UISprite bankBackground, UISprite bankCoin, UILabel bankLabel)
	{
		UIPanel panel = Stage.Panel(root, "GiftScreen", 0f, 50);
		GameObject go = panel.gameObject;
		OpenGiftScreen gift = go.AddComponent<OpenGiftScreen>();
		Stage.Set(gift, "panel", panel);
		Stage.Set(gift, "gameOverScreenCoinBankBackgroundSprite", bankBackground);
		Stage.Set(gift, "gameOverScreenCoinBankCoinSprite", bankCoin);
		Stage.Set(gift, "gameOverScreenCoinBankLabel", bankLabel);

		// The shade takes the touches meant for the results below.
		Stage.Sprite(go, "Shade", "shade", 0f, 0f, 1080, 1920, 0).gameObject.AddComponent<BoxCollider>().size = new Vector3(1080f, 1920f, 1f);
		Stage.Set(gift, "powerupBurstSprite", Stage.Sprite(go, "PrizeBurst", "burst", 0f, 200f, 600, 600));
		UIButton crate = Stage.Button(go, "GiftCrate", "crate", 0f, 200f, 400, 400, 3);
		Stage.OnClick(crate, gift, "ShowGift");
		Stage.Set(gift, "giftIconSprite", crate.GetComponent<UISprite>());
		TweenRotation wiggle = crate.gameObject.AddComponent<TweenRotation>();
		wiggle.to = new Vector3(0f, 0f, 8f);
		wiggle.from = -wiggle.to;
		wiggle.duration = 0.3f;
		wiggle.style = UITweener.Style.PingPong;
		wiggle.enabled = false;
		Stage.Set(gift, "giftWiggleTween", wiggle);
		TweenScale open = crate.gameObject.AddComponent<TweenScale>();
		open.to = Vector3.one * 1.4f;
		open.duration = 0.5f;
		open.enabled = false;
		Stage.Set(gift, "openGiftAnimations", new UITweener[] { open });
		Stage.Set(gift, "powerupIconSprite", Stage.Sprite(go, "PrizePowerup", "", 0f, 200f, 300, 300, 2));
		Stage.Set(gift, "coinGiftSprite", Stage.Sprite(go, "PrizeCoins", "prize_coins", 0f, 200f, 300, 300, 2));
		Stage.Set(gift, "itemNameLabel", Stage.Label(go, "PrizeName", "", 0f, -100f));

		UISprite giftBankCoin = Stage.Sprite(go, "GiftBankCoin", "coin", 160f, 850f, 80, 80);
		Stage.Set(gift, "coinsBankLabel", Stage.Label(go, "GiftBankCoins", "", 330f, 850f).gameObject.AddComponent<CoinsBankLabel>());
		UISprite prizeCoin = Stage.Sprite(go, "PrizeCoin", "coin", -120f, -250f, 80, 80);
		Stage.Set(gift, "coinsEarnedSprite", prizeCoin);
		Stage.Set(gift, "coinsEarnedLabel", Stage.Label(go, "PrizeCoinCount", "", 40f, -250f));
		FlyCopyTo fly = prizeCoin.gameObject.AddComponent<FlyCopyTo>();
		fly.target = giftBankCoin.transform;
		Stage.Set(gift, "flyCopyTo", fly);

		UIButton close = Stage.Button(go, "CloseButton", "btn_close", 0f, -600f);
		Stage.OnClick(close, gift, "Hide");
		Stage.Set(gift, "closeButton", close.gameObject);

		Stage.Set(gift, "confettiBurst", Assets.ConfettiBurst(Stage.Child(go, "GiftConfetti", 0f, 200f)));
		gift.coinParticleBurst = Assets.ParticleEmitter(Stage.Child(giftBankCoin.gameObject, "CoinBurst"), 0.5f);
		Stage.Set(gift, "coinBurstOpenGiftEffect", Assets.ParticleEmitter(Stage.Child(go, "OpenBurst", 0f, 200f), 1f));
		Stage.Set(gift, "onShowVO", Assets.Clips("VO-WhatsInside"));
		Stage.Set(gift, "onGetPowerupVO", Assets.Clips("VO-NewPowerup"));
		Stage.Set(gift, "onGetCoinsVO", Assets.Clips("VO-MoreCoins"));
		return gift;
	}

	/// <summary>
	/// A button whose click area is a 2D box, as the results screen's buttons have.
	/// </summary>
	private static UIButton Button(GameObject parent, string name, string spriteName, float x, float y)
	{
		UISprite sprite = Stage.Sprite(parent, name, spriteName, x, y, 300, 150, 3);
		sprite.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(300f, 150f);
		UIButton button = sprite.gameObject.AddComponent<UIButton>();
		button.normalSprite = spriteName;
		button.pressedSprite = spriteName + "_pressed";
		return button;
	}

	/// <summary>
	/// Makes the size tween a gentle endless pulse of the button's size.
	/// </summary>
	private static void Pulse(TweenWidth tween)
	{
		tween.from = 300;
		tween.to = 330;
		tween.duration = 0.6f;
		tween.style = UITweener.Style.PingPong;
	}

	private static void Pulse(TweenHeight tween)
	{
		tween.from = 150;
		tween.to = 165;
		tween.duration = 0.6f;
		tween.style = UITweener.Style.PingPong;
	}
}

using UnityEngine;

/// <summary>
/// The power-up select screen before a round: the unlocked power-ups in a scrolling row sorted by
/// price, three slots that the picks fill in order, the coins left, the cost of the picks, the
/// play button, and the panel that says the coins are not enough. Escape goes back to the menu.
/// </summary>
public static class PowerupSelectScene
{
	public const int SlotCount = 3;

	public static void Build()
	{
		GameObject root = Stage.Root();
		Assets.GameManager();
		Assets.AssetLoader();

		// Before the screen, whose Start looks the stinger up and then plays the menu music.
		AudioLoader audio = Stage.Child(null, "Audio").AddComponent<AudioLoader>();
		Stage.Set(audio, "music", new ExtendedAudioClip[] { Assets.SplashStinger, Assets.MenuMusic });
		Stage.Set(audio, "soundEffects", Assets.Clips("nggs_select_powerupv1", "nggs_selectionv6", "nggs_nomoneyv1", "nggs_slide_selectionv1"));

		GameObject screenObject = Stage.Panel(root, "PowerupSelectScreen").gameObject;
		PowerupSelectScreen screen = screenObject.AddComponent<PowerupSelectScreen>();

		UIPanel scrollPanel = Stage.Panel(screenObject, "ScrollView", 1f, 1);
		scrollPanel.transform.localPosition = new Vector3(0f, 300f, 0f);
		UIScrollView scrollView = scrollPanel.gameObject.AddComponent<UIScrollView>();
		GameObject gridObject = Stage.Child(scrollPanel.gameObject, "Grid", -440f, 0f);
		UIGrid grid = gridObject.AddComponent<UIGrid>();
		grid.cellWidth = 200f;
		gridObject.AddComponent<UICenterOnChild>();
		UIWrapContent wrap = gridObject.AddComponent<UIWrapContent>();
		wrap.itemSize = 200;

		CoinsBankLabel coins = Stage.Label(screenObject, "CoinsLabel", "", 300f, 850f).gameObject.AddComponent<CoinsBankLabel>();
		UILabel description = Stage.Label(screenObject, "DescriptionLabel", "", 0f, 550f);
		UILabel cost = Stage.Label(screenObject, "CostLabel", "", 0f, -420f);

		// The slot's index is the last character of its name.
		UISprite[] icons = new UISprite[SlotCount];
		UIWidget[] slots = new UIWidget[SlotCount];
		for (int i = 0; i < SlotCount; i++)
		{
			UISprite slot = Stage.Sprite(screenObject, "Slot" + i, "powerup_slot", -300f + 300f * i, -200f, 200, 200, 1);
			slot.gameObject.AddComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f);
			slot.gameObject.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(screen, "RemovePowerup"));
			slots[i] = slot;
			icons[i] = Stage.Sprite(slot.gameObject, "Icon" + i, string.Empty, 0f, 0f, 160, 160, 2);
		}

		UIButton play = Stage.Button(screenObject, "PlayButton", "btn_play", 0f, -650f, 500, 200);
		Stage.OnClick(play, screen, "PlayUsingPowerups");
		Stage.OnClick(play, play.gameObject.AddComponent<PlayButton>(), "OnButtonClicked");

		// Over everything while it shows, so that nothing under it takes a touch.
		UIPanel notEnough = Stage.Panel(root, "NotEnoughCoinsPanel", 0f, 10);
		UISprite backdrop = Stage.Sprite(notEnough.gameObject, "Backdrop", "dim", 0f, 0f, 1080, 1920, 0);
		backdrop.gameObject.AddComponent<BoxCollider>().size = new Vector3(1080f, 1920f, 1f);
		Stage.Sprite(notEnough.gameObject, "Box", "popup_box", 0f, 0f, 800, 500, 1);
		Stage.Label(notEnough.gameObject, "Message", "Not enough coins!", 0f, 100f);
		UIButton ok = Stage.Button(notEnough.gameObject, "OkButton", "btn_ok", 0f, -120f, 300, 120);
		ClosePanelButton closer = ok.gameObject.AddComponent<ClosePanelButton>();
		Stage.Set(closer, "creditsPanel", notEnough);
		Stage.OnClick(ok, closer, "OnButtonClicked");

		Stage.Set(screen, "powerupPrefab", Assets.PowerupButtonPrefab);
		Stage.Set(screen, "powerupGrid", grid);
		Stage.Set(screen, "notEnoughCurrencyScreen", notEnough);
		Stage.Set(screen, "descriptionLabel", description);
		Stage.Set(screen, "costLabel", cost);
		Stage.Set(screen, "coinBankLevel", coins);
		Stage.Set(screen, "gridWrapContent", wrap);
		Stage.Set(screen, "scrollView", scrollView);
		Stage.Set(screen, "selectedPowerupIcons", icons);
		Stage.Set(screen, "selectedPowerupSlots", slots);
		Stage.Set(screen, "selectPowerupVO", Assets.Clips("VO-LetsGetGoating", "VO-GoGoGoats", "VO-BringItOn"));
	}
}

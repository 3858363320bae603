using UnityEngine;

/// <summary>
/// The store: the two goats tied by the rope (a click on one chooses whom the goats and wearables
/// are for), the coins in the bank, a grid of every environment, goat and wearable with its price
/// or its tick, and the screen that asks before buying. The home button and Escape leave for the
/// menu. Only the UI layer takes touches (the goats' hit areas lie on the Character layer).
/// </summary>
public static class StoreScene
{
	public static void Build()
	{
		GameObject root = Stage.Root();
		root.GetComponentInChildren<UICamera>().eventReceiverMask = 1 << Stage.UILayer;
		Assets.GameManager();
		Assets.AssetLoader();

		// Before the screen, whose Start looks the stinger up and then plays the menu music.
		AudioLoader audio = Stage.Child(null, "Audio").AddComponent<AudioLoader>();
		Stage.Set(audio, "music", new ExtendedAudioClip[] { Assets.SplashStinger, Assets.MenuMusic });
		Stage.Set(audio, "soundEffects", Assets.Clips("nggs_nomoneyv1", "nggs_selectionv6", "nggs_slide_selectionv2"));
		AudioClipManager.Instance.AddEffect(Assets.GoatBleats());

		UIPanel characters = Stage.Panel(root, "Characters", 1f, 0);
		GameObject glow = Stage.Sprite(characters.gameObject, "SectionGlow", "section_glow", -250f, 500f, 360, 360, 0).gameObject;
		Assets.Rope(characters.gameObject);
		GameObject spawnerObject = Stage.Child(characters.gameObject, "CharacterSpawner");
		CharacterSpawner spawner = spawnerObject.AddComponent<CharacterSpawner>();
		spawner.characterPrefab = Assets.StoreGoat;
		spawner.character1SpawnPoint = Stage.Widget(spawnerObject, "SpawnPoint1", -250f, 500f, 10);
		spawner.character2SpawnPoint = Stage.Widget(spawnerObject, "SpawnPoint2", 250f, 500f, 20);

		GameObject screenObject = Stage.Panel(root, "Store", 1f, 2).gameObject;
		StoreScreen screen = screenObject.AddComponent<StoreScreen>();
		Stage.Sprite(screenObject, "BankCoin", "coin", 160f, 850f, 80, 80);
		CoinsBankLabel coins = Stage.Label(screenObject, "CoinsBankLabel", string.Empty, 330f, 850f).gameObject.AddComponent<CoinsBankLabel>();
		UISprite home = Stage.Sprite(screenObject, "HomeButton", "btn_home", -420f, 850f, 150, 150, 3);
		home.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(150f, 150f);
		UIButton homeButton = home.gameObject.AddComponent<UIButton>();
		Stage.OnClick(homeButton, home.gameObject.AddComponent<HomeButton>(), "OnButtonClicked");

		// Five items a row from the left, sorted by name: environments, goats, wearables.
		UIPanel items = Stage.Panel(screenObject, "Items", 1f, 3);
		UIScrollView scrollView = items.gameObject.AddComponent<UIScrollView>();
		scrollView.movement = UIScrollView.Movement.Vertical;
		UIGrid grid = Stage.Child(items.gameObject, "Grid", -400f, 150f).AddComponent<UIGrid>();
		grid.maxPerLine = 5;
		grid.sorting = UIGrid.Sorting.Alphabetic;

		Stage.Set(screen, "itemPrefab", Assets.ItemButtonPrefab);
		Stage.Set(screen, "itemsGrid", grid);
		Stage.Set(screen, "itemsPanel", items);
		Stage.Set(screen, "itemsScrollView", scrollView);
		Stage.Set(screen, "confirmPurchaseScreen", PurchaseScreen(root, coins));
		Stage.Set(screen, "coinBankLevel", coins);
		Stage.Set(screen, "sectionGlow", glow);
		screen.itemSelectedSound = Assets.Clip("store_item_select", 0.3f);
		screen.environmentPrefix = Assets.Clip("VO-Environment", 1f);
		screen.characterPrefix = Assets.Clip("VO-Character", 1f);
		screen.tundraVO = Assets.Clip("VO-Tundra", 1f);
		screen.jurassicVO = Assets.Clip("VO-Jurassic", 1f);
		screen.postApocalypticVO = Assets.Clip("VO-Wasteland", 1f);
		screen.moonVO = Assets.Clip("VO-Moon", 1f);
		screen.tokyoVO = Assets.Clip("VO-Tokyo", 1f);
		screen.characterVO = Assets.Clips("VO-Goat01", "VO-Goat02", "VO-Goat03", "VO-Goat04", "VO-Goat05", "VO-Goat06");
	}

	/// <summary>
	/// The screen that asks before buying, over everything while it shows: a shade that takes the
	/// touches meant for the store below, the item (a goat in the item, or the environment's
	/// picture), its price, and yes (off while the coins can't pay) and no.
	/// </summary>
	private static ItemPurchaseScreen PurchaseScreen(GameObject root, CoinsBankLabel coins)
	{
		UIPanel panel = Stage.Panel(root, "ItemPurchaseScreen", 0f, 10);
		GameObject go = panel.gameObject;
		UISprite shade = Stage.Sprite(go, "Shade", "shade", 0f, 0f, 1080, 1920, 0);
		shade.gameObject.AddComponent<BoxCollider>().size = new Vector3(1080f, 1920f, 1f);
		Stage.Sprite(go, "Box", "popup_box", 0f, 0f, 900, 1100, 1);
		GameObject preview = NGUITools.AddChild(go, Assets.StoreGoat);
		preview.name = "PreviewGoat";
		preview.transform.localPosition = new Vector3(0f, 250f, 0f);
		UISprite environment = Stage.Sprite(go, "EnvironmentSprite", string.Empty, 0f, 250f, 400, 400, 2);
		Stage.Sprite(go, "PriceCoin", "coin", -80f, -100f, 80, 80, 2);
		UILabel price = Stage.Label(go, "PriceLabel", string.Empty, 40f, -100f, 3);
		UIButton yes = Stage.Button(go, "YesButton", "btn_yes", -200f, -350f);
		UIButton no = Stage.Button(go, "NoButton", "btn_no", 200f, -350f);

		ItemPurchaseScreen screen = go.AddComponent<ItemPurchaseScreen>();
		Stage.Set(screen, "priceLabel", price);
		Stage.Set(screen, "purchaseButton", yes);
		Stage.Set(screen, "bankLabel", coins);
		Stage.Set(screen, "buySound", Assets.Clip("store_buy", 0.5f));
		Stage.Set(screen, "character", preview.GetComponent<Character>());
		Stage.Set(screen, "characterObject", preview);
		Stage.Set(screen, "environmentSprite", environment);
		Stage.OnClick(yes, screen, "YesButtonPressed");
		Stage.OnClick(no, screen, "NoButtonPressed");
		Stage.OnClick(no, screen, "Hide");
		return screen;
	}
}

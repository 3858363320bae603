using UnityEngine;

/// <summary>
/// The round: the scrolling field of segments with their junk, the two goats on the rope, the
/// farmer behind them, the score and combo, and the overlay that holds the game paused until a
/// goat is touched. On a first round the tutorial's tip segments come first.
/// </summary>
/// <remarks>
/// The round's code measures the world as NGUI lays a 1920-high screen out: 2 units high with
/// (0, 0) in its middle (a goat below y -1 is off screen). So the root scales UI pixels by
/// 2 / 1920 (once everything is under it) and the camera shows 2 units; positions below are UI
/// pixels from the middle.
/// Only the UI layer takes touches: the goats' touch areas, the tap area and the overlay.
/// </remarks>
public static class GameScene
{
	private const float UnitsPerPixel = 2f / 1920f;

	public static void Build()
	{
		GameObject root = Stage.Root();
		root.GetComponentInChildren<Camera>().orthographicSize = 1f;
		root.GetComponentInChildren<UICamera>().eventReceiverMask = 1 << Stage.UILayer;
		Assets.GameManager();
		Assets.AssetLoader();
		Audio();
		Stage.Child(null, "Announcer").AddComponent<Announcer>();

		UIPanel field = Stage.Panel(root, "Field", 1f, 0);
		UIPanel characters = Stage.Panel(root, "Characters", 1f, 1);
		SegmentScroller scroller = Assets.SegmentScroller(field.gameObject, characters, ComboBreaker(characters.gameObject));
		ReadyPrompt(scroller.segments[0]);
		Assets.Rope(characters.gameObject);
		CharacterSpawner spawner = Spawner(characters.gameObject);
		FarmerController farmer = Assets.Farmer(characters.gameObject, scroller, -1150f);
		TapArea(field.gameObject, spawner);
		Score(root);
		Vignette(root);
		Overlay(root, spawner, scroller);

		PowerupSpawnManager powerups = Stage.Child(null, "PowerupSpawnManager").AddComponent<PowerupSpawnManager>();
		Stage.Set(powerups, "scroller", scroller);
		Stage.Set(powerups, "farmer", farmer);
		Assets.Powerups(root, characters.gameObject, scroller, spawner, farmer, powerups);
		Stage.Child(null, "MarimbaWatcher").AddComponent<MarimbaWatcher>().marimbaSound = Assets.Clip("marimba_loop", 4f, true);

		// Scaled last: a child placed under a scaled parent would keep its world scale instead.
		root.transform.localScale = Vector3.one * UnitsPerPixel;
	}

	/// <summary>
	/// The round's clips and music: the stinger of a broken rope and the music loop.
	/// </summary>
	private static void Audio()
	{
		AudioLoader audio = Stage.Child(null, "Audio").AddComponent<AudioLoader>();
		Stage.Set(audio, "music", new ExtendedAudioClip[] { Assets.GameStinger });
		Stage.Set(audio, "soundEffects", Assets.RoundSounds());
		MusicLoader music = Stage.Child(null, "Music").AddComponent<MusicLoader>();
		music.backgroundMusic = Assets.GameMusic;
		music.fadeInTime = 0.3f;
	}

	/// <summary>
	/// A wide trigger below the screen: junk that reaches it was missed, which ends the combo. Its
	/// top is low enough that the farmer, climbing back, has left it before his contacts count.
	/// </summary>
	private static GameObject ComboBreaker(GameObject parent)
	{
		GameObject breaker = Stage.Child(parent, "ComboBreaker", 0f, -2075f);
		breaker.layer = Assets.FieldLayer;
		BoxCollider2D box = breaker.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2(3000f, 1850f);
		breaker.SetActive(false);
		return breaker;
	}

	/// <summary>
	/// "Ready", then "Go" once a goat is touched, on the first segment, which scrolls it away.
	/// </summary>
	private static void ReadyPrompt(Segment segment)
	{
		GameObject prompt = Stage.Child(segment.gameObject, "ReadyPrompt", 0f, 1300f);
		prompt.AddComponent<ReadyPrompt>().countSprite = Stage.Sprite(prompt, "Count", "header_intro_ready", 0f, 0f, 600, 200, 12);
	}

	/// <summary>
	/// The spawner of the two goats, one behind the other as they run, and the area a held goat
	/// may be dragged in.
	/// </summary>
	private static CharacterSpawner Spawner(GameObject parent)
	{
		GameObject go = Stage.Child(parent, "CharacterSpawner");
		CharacterSpawner spawner = go.AddComponent<CharacterSpawner>();
		spawner.characterPrefab = Assets.Goat;
		spawner.character1SpawnPoint = Stage.Widget(go, "SpawnPoint1", 0f, -250f, 40);
		spawner.character2SpawnPoint = Stage.Widget(go, "SpawnPoint2", 0f, -800f, 50);
		spawner.movableArea = Stage.Widget(go, "MovableArea", 0f, -150f, 0);
		spawner.movableArea.width = 1000;
		spawner.movableArea.height = 1500;
		return spawner;
	}

	/// <summary>
	/// The ground under everything: a touch there takes hold of the nearest goat that is free.
	/// </summary>
	private static void TapArea(GameObject parent, CharacterSpawner spawner)
	{
		GameObject area = Stage.Child(parent, "TapArea");
		area.AddComponent<BoxCollider2D>().size = new Vector2(1080f, 1920f);
		area.AddComponent<GameplayTapController>().characterSpawner = spawner;
	}

	/// <summary>
	/// The score (junk eaten) and the combo at the top, the final combo when one ends, and the
	/// first tip of a first round.
	/// </summary>
	private static void Score(GameObject root)
	{
		UIPanel panel = Stage.Panel(root, "Score", 1f, 2);
		ScoreLabel score = panel.gameObject.AddComponent<ScoreLabel>();
		score.scoreLabel = Stage.Label(panel.gameObject, "ScoreText", "0", 0f, 860f);
		score.comboLabel = Stage.Label(panel.gameObject, "ComboText", string.Empty, 0f, 780f);
		score.comboTween = score.comboLabel.gameObject.AddComponent<TweenScale>();
		score.comboTween.duration = 0.2f;
		score.comboTween.enabled = false;
		score.finalComboLabel = Stage.Label(panel.gameObject, "FinalComboText", string.Empty, 0f, 200f);
		score.finalComboLabel.alpha = 0f;
		score.finalComboTween = score.finalComboLabel.gameObject.AddComponent<TweenScale>();
		score.finalComboTween.from = Vector3.one * 1.5f;
		score.finalComboTween.to = Vector3.zero;
		score.finalComboTween.duration = 1.5f;
		score.finalComboTween.enabled = false;
		score.showComboLabelAt = 3;
		score.minComboScale = 1f;
		score.maxComboScale = 2f;
		score.maxComboForScale = 30;
		Stage.Label(panel.gameObject, "TutorialMessage", string.Empty, 0f, 300f).gameObject.AddComponent<InitialTutorialMessage>();
	}

	/// <summary>
	/// The screen's edge, which hazards and power-ups pulse; found by name.
	/// </summary>
	private static void Vignette(GameObject root)
	{
		UIPanel panel = Stage.Panel(root, "Vignette", 1f, 3);
		UISprite sprite = Stage.Sprite(panel.gameObject, "VignetteSprite", "vignette", 0f, 0f, 1080, 1920, 0);
		sprite.color = new Color(1f, 1f, 1f, 0f);
		TweenColor tween = sprite.gameObject.AddComponent<TweenColor>();
		tween.enabled = false;
		VignettePulse pulse = panel.gameObject.AddComponent<VignettePulse>();
		pulse.vignette = sprite;
		pulse.tweener = tween;
		pulse.pulseCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		pulse.smoothPulseCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f, 0f, 0f), new Keyframe(1f, 0f));
	}

	/// <summary>
	/// The overlay over a paused round: a shade, the prompt, the way home, and a screen-wide catch
	/// for the touch that goes on (on only while paused).
	/// </summary>
	private static void Overlay(GameObject root, CharacterSpawner spawner, SegmentScroller scroller)
	{
		UIPanel panel = Stage.Panel(root, "NoTouchOverlay", 1f, 5);
		UISprite shade = Stage.Sprite(panel.gameObject, "Shade", "overlay_shade", 0f, 0f, 1080, 1920, 0);
		shade.alpha = 0.5f;
		UILabel prompt = Stage.Label(panel.gameObject, "Prompt", "Touch a goat to run", 0f, 0f);
		prompt.alpha = 0f;
		UISprite home = Stage.Sprite(panel.gameObject, "HomeButton", "btn_home", -420f, 820f, 150, 150, 3);
		home.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(150f, 150f);
		UIButton button = home.gameObject.AddComponent<UIButton>();
		button.normalSprite = "btn_home";
		Stage.OnClick(button, home.gameObject.AddComponent<HomeButton>(), "OnButtonClicked");
		GameObject input = Stage.Child(panel.gameObject, "InputCatcher");
		BoxCollider2D inputCollider = input.AddComponent<BoxCollider2D>();
		inputCollider.size = new Vector2(1080f, 1920f);

		NoTouchOverlay overlay = panel.gameObject.AddComponent<NoTouchOverlay>();
		overlay.overlayContainer = panel.gameObject;
		overlay.homeButton = home.gameObject;
		overlay.inputCollider = inputCollider;
		overlay.characterSpawner = spawner;
		overlay.promptLabel = prompt;
		overlay.scroller = scroller;
	}
}

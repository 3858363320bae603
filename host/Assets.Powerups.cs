using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The power-ups of a round: a pickup prefab for each (PowerupSettings.generalPowerups and
/// knockbackPowerup, each with its sound in <see cref="PickupSounds"/>), the prefabs their
/// controllers spawn, the controllers themselves, the counter they share with the bonus area,
/// and the bonus area (its entrance, its coins and the transition into it). Sizes are UI pixels,
/// world values are units of the round's 2-unit-high screen.
/// </summary>
/// <remarks>
/// Colliders keep to the round's scheme: pickups, coins, the bonus entrance and the lotion splat
/// are solid, so that they meet the goats' hit areas and the rope (triggers) and nothing else.
/// </remarks>
public static partial class Assets
{
	/// <summary>
	/// The sprite the shared counter shows in the bonus area; the coins fly to it.
	/// </summary>
	public const string CoinCounterSprite = "counter_coin";

	private static readonly Dictionary<string, GameObject> mPowerupPrefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// The pickups of every power-up after the rope upgrade's, their sounds, and the hover board
	/// of the round's goat. Part of the round's assets.
	/// </summary>
	private static void BuildPowerupAssets()
	{
		mPickupSounds.boostPickupSound = Clip("pickup_boost");
		mPickupSounds.convertPickupSound = Clip("pickup_convert");
		mPickupSounds.funnelPickupSound = Clip("pickup_funnel");
		mPickupSounds.ghostPickupSound = Clip("pickup_ghost");
		mPickupSounds.hoverPickupSound = Clip("pickup_hover");
		mPickupSounds.KnockbackPickupSound = Clip("pickup_knockback");
		mPickupSounds.MultiplierPickupSound = Clip("pickup_multiplier");
		mPickupSounds.netPickupSound = Clip("pickup_net");
		mPickupSounds.slowPickupSound = Clip("pickup_slow");
		mPickupSounds.spawnItemsPickupSound = Clip("pickup_spawn_items");
		mPickupSounds.unlockPickupSound = Clip("pickup_unlock");
		mPickupSounds.vacuumPickupSound = Clip("pickup_vacuum");

		List<GameObject> pickups = new List<GameObject>(mPowerupSettings.generalPowerups);
		pickups.Add(Pickup<BoostPickupController>("BoostPickup", Enums.PickupType.BOOST).gameObject);
		pickups.Add(Pickup<ConvertPickupController>("ConvertPickup", Enums.PickupType.CONVERT).gameObject);
		pickups.Add(Pickup<FunnelPickupController>("FunnelPickup", Enums.PickupType.FUNNEL).gameObject);
		pickups.Add(Pickup<GhostPickupController>("GhostPickup", Enums.PickupType.GHOST).gameObject);
		pickups.Add(Pickup<HoverPickupController>("HoverPickup", Enums.PickupType.HOVER).gameObject);
		pickups.Add(Pickup<ItemFrenzyPickupController>("ItemFrenzyPickup", Enums.PickupType.ITEM_FRENZY).gameObject);
		pickups.Add(Pickup<MultiplierPickupController>("MultiplierPickup", Enums.PickupType.MULTIPLIER).gameObject);
		pickups.Add(Pickup<NetPickupController>("NetPickup", Enums.PickupType.NET).gameObject);
		pickups.Add(Pickup<SlowPickupController>("SlowPickup", Enums.PickupType.SLOW).gameObject);
		pickups.Add(SpawnItemsPickup());
		pickups.Add(Pickup<UnlockPickupController>("UnlockPickup", Enums.PickupType.UNLOCK).gameObject);
		pickups.Add(Pickup<VacuumPickupController>("VacuumPickup", Enums.PickupType.VACUUM).gameObject);
		mPowerupSettings.generalPowerups = pickups.ToArray();

		KnockbackPickupController knockback = Pickup<KnockbackPickupController>("KnockbackPickup", Enums.PickupType.KNOCKBACK);
		Stage.Set(knockback, "lotionPrefab", LotionSplat());
		mPowerupSettings.knockbackPowerup = knockback.gameObject;

		Stage.Set(mGoat.GetComponent<Character>(), "hoverboardController", Hoverboard(mGoat));
	}

	/// <summary>
	/// The round's power-up controllers (each on its own object under the characters' panel), the
	/// counter that the candy, the net and the bonus coins share, the sounds they play by name, and
	/// the bonus area's transition. Called by the round's builder once the field, the goats, the
	/// farmer, the vignette, the score and the spawn manager are in place.
	/// </summary>
	public static void Powerups(GameObject root, GameObject characters, SegmentScroller scroller, CharacterSpawner spawner, FarmerController farmer, PowerupSpawnManager spawnManager)
	{
		VignettePulse vignette = root.transform.Find("Vignette").GetComponent<VignettePulse>();
		GameObject parent = Stage.Child(characters, "Powerups");
		PowerupAudio();

		// Top left, under the score; hidden until a power-up or the bonus area shows it.
		UIPanel counter = Stage.Panel(root, "Counter", 0f, 4);
		counter.transform.localPosition = new Vector3(-380f, 840f, 0f);
		UISprite counterIcon = Stage.Sprite(counter.gameObject, "CounterIcon", string.Empty, 0f, 0f, 80, 80, 1);
		counterIcon.gameObject.AddComponent<CoinBankCoinSprite>();
		UILabel counterLabel = Stage.Label(counter.gameObject, "CounterText", string.Empty, 100f, 0f);

		BoostController boost = Timed<BoostController>(parent, "Boost", 8f);
		Stage.Set(boost, "effectPrefab", ParticleEffect("BoostFlames", "Flames", "Smoke"));
		Stage.Set(boost, "spawnOffset", new Vector3(0f, -90f, 0f));
		Stage.Set(boost, "scroller", scroller);
		Stage.Set(boost, "speedCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 1f), new Keyframe(0.85f, 1f), new Keyframe(1f, 0f)));
		Stage.Set(boost, "vignettePulse", vignette);
		Stage.Set(boost, "pulseColor", new Color(1f, 0.5f, 0f, 0.6f));

		ConvertController convert = Timed<ConvertController>(parent, "Convert", 8f);
		Stage.Set(convert, "effectPrefab", ParticleEffect("ConvertSparks", "Sparks"));
		Stage.Set(convert, "scroller", scroller);
		Stage.Set(convert, "lightningEffect", Lightning());
		Stage.Set(convert, "sideBoltPrefab", SideBolt());
		Stage.Set(convert, "vignettePulse", vignette);
		Stage.Set(convert, "screenFlashDuration", 0.3f);
		Stage.Set(convert, "screenFlashColor", new Color(1f, 1f, 1f, 0.8f));

		FunnelController funnel = Timed<FunnelController>(parent, "Funnel", 8f);
		Stage.Set(funnel, "worldRadius", 0.6f);
		Stage.Set(funnel, "force", 600f);
		Stage.Set(funnel, "funnelPrefab", Funnel());
		Stage.Set(funnel, "funnelParent", characters);

		GhostController ghost = Timed<GhostController>(parent, "Ghost", 8f);
		Stage.Set(ghost, "scroller", scroller);

		HoverController hover = Timed<HoverController>(parent, "Hover", 8f);
		hover.spawner = spawner;
		hover.scroller = scroller;

		ItemFrenzyController frenzy = Timed<ItemFrenzyController>(parent, "ItemFrenzy", 8f);
		Stage.Set(frenzy, "scroller", scroller);
		Stage.Set(frenzy, "farmer", farmer);
		Stage.Set(frenzy, "spawnManager", spawnManager);
		Stage.Set(frenzy, "discoFloorPrefab", DanceFloor());
		Stage.Set(frenzy, "highlightPrefab", JunkSpotlight());

		MultiplierController multiplier = Timed<MultiplierController>(parent, "Multiplier", 8f);
		Stage.Set(multiplier, "effectPrefab", CandyAura());
		Stage.Set(multiplier, "spawnOffset", new Vector3(0f, 40f, 0f));
		Stage.Set(multiplier, "scroller", scroller);
		Stage.Set(multiplier, "counterPanel", counter);
		Stage.Set(multiplier, "counterLabel", counterLabel);
		Stage.Set(multiplier, "counterSprite", counterIcon);
		Stage.Set(multiplier, "counterSpriteName", "counter_candy");
		Stage.Set(multiplier, "candyPrefab", Candy);

		NetController net = Timed<NetController>(parent, "Net", 8f);
		GameObject netMesh = Stage.Child(net.gameObject, "NetMesh");
		Stage.Set(net, "meshFilter", netMesh.AddComponent<MeshFilter>());
		Stage.Set(net, "meshRenderer", netMesh.AddComponent<MeshRenderer>());
		Stage.Set(net, "secondRopeSettings", RopeSettings);
		Stage.Set(net, "waterfallPrefab", NetSparkles());
		Stage.Set(net, "renderQueue", 3005);
		Stage.Set(net, "counterPanel", counter);
		Stage.Set(net, "counterSprite", counterIcon);
		Stage.Set(net, "counterSpriteName", "counter_net");
		Stage.Set(net, "counterLabel", counterLabel);
		Stage.Set(net, "effectSoundLoop", Clip("net_loop", 2f, true));

		RopeUpgradeController ropeUpgrade = Stage.Child(parent, "RopeUpgrade").AddComponent<RopeUpgradeController>();
		Stage.Set(ropeUpgrade, "chainLinkSprites", new GameObject[] { ChainLink("ChainLinkA", "chain_link01"), ChainLink("ChainLinkB", "chain_link02") });
		Stage.Set(ropeUpgrade, "animationParent", Stage.Child(characters, "ChainLinks"));

		SlowdownController slow = Timed<SlowdownController>(parent, "Slow", 8f);
		Stage.Set(slow, "scrollSpeedMultiplier", 0.5f);
		Stage.Set(slow, "scroller", scroller);
		Stage.Set(slow, "speedCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 1f), new Keyframe(0.85f, 1f), new Keyframe(1f, 0f)));
		Stage.Set(slow, "farmer", farmer);
		Stage.Set(slow, "transitionSoundEffect", Clip("slow_transition"));
		Stage.Set(slow, "slowMusic", new ExtendedAudioClip[] { Clip("slow_music01", 8f, true), Clip("slow_music02", 8f, true) });
		Stage.Set(slow, "layerCount", 4);
		Stage.Set(slow, "spawnDelay", 0.08f);
		Stage.Set(slow, "minimumAlpha", 0.1f);
		Stage.Set(slow, "maximumAlpha", 0.5f);

		SpawnItemsController spawnItems = Timed<SpawnItemsController>(parent, "SpawnItems", 8f);
		Stage.Set(spawnItems, "scroller", scroller);

		VacuumController vacuum = Timed<VacuumController>(parent, "Vacuum", 8f);
		vacuum.radius = 500;
		vacuum.force = 400000f;
		vacuum.speedMultiplier = 1.5f;
		vacuum.effectPrefab = VacuumEffect();

		BonusAreaTransition(root, scroller, spawnManager, counter, counterIcon, counterLabel);
	}

	/// <summary>
	/// The clips the power-ups and the bonus area play by name, and the disco loops of the game
	/// manager, which the item frenzy plays as music.
	/// </summary>
	private static void PowerupAudio()
	{
		AudioLoader audio = Stage.Child(null, "PowerupAudio").AddComponent<AudioLoader>();
		Stage.Set(audio, "music", Clips("nggs_discoloop1v1", "nggs_discoloop2v1"));
		Stage.Set(audio, "soundEffects", new ExtendedAudioClip[]
		{
			Clip("nggs_poerup_end_warningv1", 1f, true),
			Clip("nggs_pepper_rocketblastsoffv1", 1f),
			Clip("nggs_Pepper_rocketflyingloopv1", 2f, true),
			Clip("nggs_funnelthudv1", 0.5f),
			Clip("nggs_collectcoinv1", 0.5f)
		});
	}

	/// <summary>
	/// A timed power-up's controller on its own object: it lasts duration seconds, the last two
	/// with the expire warning.
	/// </summary>
	private static T Timed<T>(GameObject parent, string name, float duration) where T : TimedPowerupController
	{
		T controller = Stage.Child(parent, name).AddComponent<T>();
		controller.duration = duration;
		controller.expireWarningThreshold = 2f;
		return controller;
	}

	/// <summary>
	/// The fade into the bonus area and back: a disc of colour that grows from the entrance over
	/// the screen, then the panel fades away. The shared counter shows the coins in there.
	/// </summary>
	private static void BonusAreaTransition(GameObject root, SegmentScroller scroller, PowerupSpawnManager spawnManager, UIPanel counter, UISprite counterIcon, UILabel counterLabel)
	{
		UIPanel panel = Stage.Panel(root, "BonusTransition", 0f, 6);
		UITexture disc = Stage.Child(panel.gameObject, "TransitionDisc").AddComponent<UITexture>();
		disc.mainTexture = Resources.Load<Texture>("Textures/bonus_disc");
		disc.width = 200;
		disc.height = 200;
		TweenScale grow = Grow(disc.gameObject);
		TweenScale growBack = Grow(disc.gameObject);
		TweenAlpha fade = panel.gameObject.AddComponent<TweenAlpha>();
		fade.from = 1f;
		fade.to = 0f;
		fade.duration = 0.4f;
		fade.enabled = false;
		ParticleSystem burst = Stage.Child(counter.gameObject, "CoinBurst").AddComponent<ParticleSystem>();
		burst.duration = 0.3f;
		burst.loop = false;

		BonusAreaTransition transition = Stage.Child(null, "BonusAreaTransition").AddComponent<BonusAreaTransition>();
		grow.onFinished.Add(new EventDelegate(transition, "OnTransitionInComplete"));
		growBack.onFinished.Add(new EventDelegate(transition, "OnTransitionInComplete"));
		fade.onFinished.Add(new EventDelegate(transition, "OnTransitionOutComplete"));
		Stage.Set(transition, "scroller", scroller);
		Stage.Set(transition, "transitionPanel", panel);
		Stage.Set(transition, "transitionInTween", grow);
		Stage.Set(transition, "transitionInTween2", growBack);
		Stage.Set(transition, "transitionOutTween", fade);
		Stage.Set(transition, "enterColour", new Color(1f, 0.85f, 0.3f, 1f));
		Stage.Set(transition, "exitColour", Color.white);
		Stage.Set(transition, "transitionSprite", disc);
		Stage.Set(transition, "powerupManager", spawnManager);
		Stage.Set(transition, "comboBreaker", scroller.comboBreaker.GetComponent<Collider2D>());
		Stage.Set(transition, "enterSound", Clip("bonus_enter", 1f));
		Stage.Set(transition, "exitSound", Clip("bonus_exit", 1f));
		Stage.Set(transition, "bgMusic", Clip("bonus_music", 20f, true));
		Stage.Set(transition, "scoreLabelContainer", root.transform.Find("Score").gameObject);
		Stage.Set(transition, "coinsBankGameObject", counter.gameObject);
		Stage.Set(transition, "coinsBankLabel", counterLabel.gameObject.AddComponent<CoinsBankLabel>());
		Stage.Set(transition, "coinParticleBurst", burst);
		Stage.Set(transition, "coinCounterSprite", counterIcon);
		Stage.Set(transition, "coinCounterSpriteName", CoinCounterSprite);
	}

	/// <summary>
	/// Grows the transition's disc from nothing to over the whole screen.
	/// </summary>
	private static TweenScale Grow(GameObject disc)
	{
		TweenScale grow = disc.AddComponent<TweenScale>();
		grow.from = new Vector3(0f, 0f, 1f);
		grow.to = new Vector3(24f, 24f, 1f);
		grow.duration = 0.5f;
		grow.enabled = false;
		return grow;
	}

	/// <summary>
	/// A pickup: a sprite on a spring at a power-up node, with the solid circle that a goat or the
	/// rope touches, tagged with its power-up.
	/// </summary>
	private static T Pickup<T>(string name, Enums.PickupType type) where T : PickupController
	{
		GameObject pickup = Prefab(name);
		OwnSprite(pickup, ReferenceAtlas(Enums.Atlases.Ingame1), "pickup_" + type.ToString().ToLowerInvariant(), 100, 100, 6);
		pickup.AddComponent<CircleCollider2D>().radius = 45f;
		pickup.AddComponent<PickupType>().type = type;
		T controller = pickup.AddComponent<T>();
		controller.springSettings = new SpringAttacher();
		controller.soundSettings = mPickupSounds;
		return controller;
	}

	/// <summary>
	/// The bag of junk: once touched its sprite bursts open, frame by frame, and 30 pieces of junk
	/// fly out of it.
	/// </summary>
	private static GameObject SpawnItemsPickup()
	{
		SpawnItemsPickupController bag = Pickup<SpawnItemsPickupController>("SpawnItemsPickup", Enums.PickupType.SPAWN_ITEMS);
		UISpriteAnimation burst = bag.gameObject.AddComponent<UISpriteAnimation>();
		burst.namePrefix = "fx_bagburst0";
		burst.frameCount = 6;
		burst.framesPerSecond = 20;
		burst.loop = false;
		burst.ignoreTimeScale = false;
		burst.enabled = false;
		Stage.Set(bag, "burstAnimation", burst);
		return bag.gameObject;
	}

	/// <summary>
	/// The splat of lotion a knockback pickup leaves on the ground: the farmer who runs into it is
	/// stuck on it, and pushed back once it has scrolled off the screen.
	/// </summary>
	private static GameObject LotionSplat()
	{
		return Cached("LotionSplat", () =>
		{
			GameObject splat = Prefab("LotionSplat");
			OwnSprite(splat, ReferenceAtlas(Enums.Atlases.Ingame1), "lotion_splat", 400, 300, 4);
			BoxCollider2D box = splat.AddComponent<BoxCollider2D>();
			box.size = new Vector2(400f, 300f);
			TweenScale pop = splat.AddComponent<TweenScale>();
			pop.from = Vector3.one * 0.2f;
			pop.duration = 0.2f;
			pop.enabled = false;
			LotionEffectController lotion = splat.AddComponent<LotionEffectController>();
			Stage.Set(lotion, "tweens", new UITweener[] { pop });
			Stage.Set(lotion, "collider", box);
			return splat;
		});
	}

	/// <summary>
	/// The hover board under a goat (its HoverEffectController): the board, its glow and the dust
	/// it blows up, all hidden until a hover plays them.
	/// </summary>
	private static HoverEffectController Hoverboard(GameObject goat)
	{
		GameObject hover = Stage.Child(goat, "Hover", 0f, -95f);
		UISprite board = AtlasSprite(hover, "Board", ReferenceAtlas(Enums.Atlases.Ingame1), "hoverboard", 0f, 0f, 190, 60, -1);
		board.alpha = 0f;
		ParticleSystem glow = Stage.Child(hover, "Glow").AddComponent<ParticleSystem>();
		ParticleSystem dust = Stage.Child(hover, "Dust", 0f, -20f).AddComponent<ParticleSystem>();
		HoverEffectController controller = hover.AddComponent<HoverEffectController>();
		Stage.Set(controller, "hoverboardSprite", board);
		Stage.Set(controller, "hoverParticles", glow);
		Stage.Set(controller, "backgroundParticles", dust);
		return controller;
	}

	/// <summary>
	/// An effect of particle systems that a timed power-up puts on each goat.
	/// </summary>
	private static GenericParticleEffectController ParticleEffect(string name, params string[] systems)
	{
		return Cached(name, () =>
		{
			GameObject effect = Prefab(name);
			ParticleSystem[] emitters = Array.ConvertAll(systems, system => Stage.Child(effect, system).AddComponent<ParticleSystem>());
			Stage.Set(effect.AddComponent<GenericParticleEffectController>(), "effectSystems", emitters);
			return effect;
		}).GetComponent<GenericParticleEffectController>();
	}

	/// <summary>
	/// The bolt that strikes a bad item as the convert turns it into junk; pooled.
	/// </summary>
	private static PlayTweenEffectController Lightning()
	{
		return Cached("Lightning", () =>
		{
			GameObject bolt = Prefab("Lightning");
			UISprite sprite = OwnSprite(bolt, ReferenceAtlas(Enums.Atlases.Ingame1), "fx_lightning", 120, 400, 0);
			sprite.pivot = UIWidget.Pivot.Bottom;
			TweenAlpha fade = bolt.AddComponent<TweenAlpha>();
			fade.from = 1f;
			fade.to = 0f;
			fade.duration = 0.4f;
			fade.ignoreTimeScale = false;
			fade.enabled = false;
			PlayTweenEffectController effect = bolt.AddComponent<PlayTweenEffectController>();
			effect.sprite = sprite;
			Stage.Set(effect, "tweens", new UITweener[] { fade });
			return bolt;
		}).GetComponent<PlayTweenEffectController>();
	}

	/// <summary>
	/// A bolt down one side of the screen that flashes with each conversion.
	/// </summary>
	private static GameObject SideBolt()
	{
		return Cached("SideBolt", () =>
		{
			GameObject bolt = Prefab("SideBolt");
			OwnSprite(bolt, ReferenceAtlas(Enums.Atlases.Ingame1), "fx_side_bolt", 160, 1920, 0);
			TweenAlpha flash = bolt.AddComponent<TweenAlpha>();
			flash.from = 0f;
			flash.to = 1f;
			flash.duration = 0.4f;
			flash.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(1f, 0f));
			flash.enabled = false;
			return bolt;
		});
	}

	/// <summary>
	/// The funnel that sits on the middle of the rope: it swells as it swallows junk; its glow
	/// turns while the funnel lasts.
	/// </summary>
	private static GameObject Funnel()
	{
		return Cached("Funnel", () =>
		{
			GameObject funnel = Prefab("Funnel");
			UISprite glow = AtlasSprite(funnel, "Glow", ReferenceAtlas(Enums.Atlases.Ingame1), "funnel_glow1", 0f, 0f, 260, 260, 7);
			UISpriteAnimation turn = glow.gameObject.AddComponent<UISpriteAnimation>();
			turn.namePrefix = "funnel_glow";
			turn.frameCount = 4;
			turn.framesPerSecond = 12;
			OwnSprite(funnel, ReferenceAtlas(Enums.Atlases.Ingame1), "funnel", 200, 200, 8);
			FunnelAnimator animator = funnel.AddComponent<FunnelAnimator>();
			Stage.Set(animator, "defaultSprite", "funnel");
			Stage.Set(animator, "expandedSprite", "funnel_expanded");
			Stage.Set(animator, "animationDelay", 0.15f);
			Stage.Set(animator, "glowAnimation", turn);
			return funnel;
		});
	}

	/// <summary>
	/// The glow and sparkle of the multiplier on each goat: a pulsing halo (tweens) with candy
	/// sparks (NGUI sprites) over it, and sugar dust (particles).
	/// </summary>
	private static GenericCombinedEffectController CandyAura()
	{
		return Cached("CandyAura", () =>
		{
			GameObject aura = Prefab("CandyAura");
			UISprite halo = AtlasSprite(aura, "Halo", ReferenceAtlas(Enums.Atlases.Ingame1), "candy_halo", 0f, 0f, 220, 220, 0);
			TweenScale pulse = halo.gameObject.AddComponent<TweenScale>();
			pulse.from = Vector3.one * 0.9f;
			pulse.to = Vector3.one * 1.1f;
			pulse.duration = 0.5f;
			pulse.style = UITweener.Style.PingPong;
			pulse.enabled = false;
			CandySparks(halo.gameObject);
			ParticleSystem dust = Stage.Child(aura, "SugarDust").AddComponent<ParticleSystem>();

			GenericTweenEffectController glow = halo.gameObject.AddComponent<GenericTweenEffectController>();
			Stage.Set(glow, "sprites", new UISprite[] { halo });
			Stage.Set(glow, "tweens", new UITweener[] { pulse });
			GenericParticleEffectController sugar = dust.gameObject.AddComponent<GenericParticleEffectController>();
			Stage.Set(sugar, "effectSystems", new ParticleSystem[] { dust });
			GenericCombinedEffectController combined = aura.AddComponent<GenericCombinedEffectController>();
			Stage.Set(combined, "tweenControllers", new GenericTweenEffectController[] { glow });
			Stage.Set(combined, "particleControllers", new GenericParticleEffectController[] { sugar });
			return aura;
		}).GetComponent<GenericCombinedEffectController>();
	}

	/// <summary>
	/// Sparks of candy that rise and fade over the halo (an NGUIParticleSystem); they show while
	/// the halo does.
	/// </summary>
	private static void CandySparks(GameObject halo)
	{
		GameObject go = Stage.Child(halo, "Sparks");
		UIWidget area = go.AddComponent<UIWidget>();
		area.width = 160;
		area.height = 160;
		NGUIParticleSystem sparks = go.AddComponent<NGUIParticleSystem>();
		SpriteInfo sprite = new SpriteInfo();
		sprite.name = "candy_spark";
		sprite.atlas = ReferenceAtlas(Enums.Atlases.Ingame1);
		sparks.sprite = sprite;
		sparks.depth = 1;
		sparks.minimumLifetime = 0.4f;
		sparks.maximumLifetime = 0.8f;
		sparks.forcePixelPerfect = false;
		Stage.Set(sparks, "emissionRate", 8f);
		Stage.Set(sparks, "maxParticles", 6);
		foreach (string module in new[] { "emitterComponent", "velocityComponent", "gravityComponent", "rotationComponent", "colorComponent", "alphaComponent", "sizeComponent" })
		{
			object component = Activator.CreateInstance(sparks.GetType().GetField(module, BindingFlags.Instance | BindingFlags.NonPublic).FieldType, true);
			Stage.Set(sparks, module, component);
		}
		object rise = Stage.Get(sparks, "velocityComponent");
		Stage.Set(rise, "enabled", true);
		Stage.Set(rise, "minimumVelocity", new Vector2(-20f, 60f));
		Stage.Set(rise, "maximumVelocity", new Vector2(20f, 120f));
		Stage.Set(Stage.Get(sparks, "emitterComponent"), "enabled", true);
		Stage.Set(Stage.Get(sparks, "alphaComponent"), "enabled", true);
		Stage.Set(Stage.Get(sparks, "alphaComponent"), "alphaOverLifetime", AnimationCurve.Linear(0f, 1f, 1f, 0f));
		object size = Stage.Get(sparks, "sizeComponent");
		Stage.Set(size, "enabled", true);
		Stage.Set(size, "minimumSize", new Vector2(16f, 16f));
		Stage.Set(size, "maximumSize", new Vector2(32f, 32f));
		Stage.Set(size, "interpolate", true);
	}

	/// <summary>
	/// The sparkles that the net's rope sheds while it lasts (emitted by hand, in world units).
	/// </summary>
	private static GameObject NetSparkles()
	{
		return Cached("NetSparkles", () =>
		{
			GameObject sparkles = Prefab("NetSparkles");
			ParticleSystem system = sparkles.AddComponent<ParticleSystem>();
			system.startSpeed = 0.2f;
			system.startSize = 0.02f;
			system.startLifetime = 0.5f;
			system.emissionRate = 0f;
			system.maxParticles = 400;
			return sparkles;
		});
	}

	/// <summary>
	/// A link of the rope upgrade's chain: it flies in from the edge of the screen, spinning, to a
	/// node of the rope, and tumbles away when the chain breaks.
	/// </summary>
	private static GameObject ChainLink(string name, string spriteName)
	{
		return Cached(name, () =>
		{
			GameObject link = Prefab(name);
			OwnSprite(link, ReferenceAtlas(Enums.Atlases.Ingame1), spriteName, 40, 60, 40);
			TweenRotation spin = link.AddComponent<TweenRotation>();
			spin.to = new Vector3(0f, 0f, 720f);
			spin.duration = 0.6f;
			spin.ignoreTimeScale = false;
			TweenTransformPosition fly = link.AddComponent<TweenTransformPosition>();
			fly.duration = 0.6f;
			fly.ignoreTimeScale = false;
			link.AddComponent<Rigidbody2D>();
			return link;
		});
	}

	/// <summary>
	/// The vacuum's effect on the middle of the rope: dust drawn into it.
	/// </summary>
	private static VacuumEffectController VacuumEffect()
	{
		return Cached("VacuumEffect", () =>
		{
			GameObject effect = Prefab("VacuumEffect");
			ParticleSystem dust = Stage.Child(effect, "Dust").AddComponent<ParticleSystem>();
			dust.startSpeed = 0.3f;
			dust.startLifetime = 0.6f;
			GenericParticleEffectController particles = dust.gameObject.AddComponent<GenericParticleEffectController>();
			Stage.Set(particles, "effectSystems", new ParticleSystem[] { dust });
			ParticleAttractor attractor = dust.gameObject.AddComponent<ParticleAttractor>();
			Stage.Set(attractor, "particleSystem", dust);
			Stage.Set(attractor, "attractor", effect.transform);
			Stage.Set(attractor, "acceleration", 5f);
			VacuumEffectController controller = effect.AddComponent<VacuumEffectController>();
			Stage.Set(controller, "particleController", particles);
			Stage.Set(controller, "particleAttractor", attractor);
			return effect;
		}).GetComponent<VacuumEffectController>();
	}

	/// <summary>
	/// The floor of the item frenzy, over the field: a grid of tiles that light up in patterns,
	/// a background that fades from colour to colour and spotlights that sweep over it.
	/// </summary>
	private static GameObject DanceFloor()
	{
		return Cached("DanceFloor", () =>
		{
			GameObject floor = Prefab("DanceFloor");
			UISprite background = AtlasSprite(floor, "Background", ReferenceAtlas(Enums.Atlases.Ingame1), "disco_background", 0f, 0f, 1080, 1920, 1);
			background.alpha = 0.6f;
			TweenColor fade = background.gameObject.AddComponent<TweenColor>();
			fade.duration = 1f;
			fade.ignoreTimeScale = false;
			fade.enabled = false;
			DiscoFloor disco = floor.AddComponent<DiscoFloor>();
			fade.onFinished.Add(new EventDelegate(disco, "OnBackgroundColorFadeComplete"));
			Stage.Set(disco, "gridWidth", 9);
			Stage.Set(disco, "gridHeight", 16);
			Stage.Set(disco, "tileAtlas", Enums.Atlases.Ingame1);
			Stage.Set(disco, "tileSpriteName", "disco_tile_lit");
			Stage.Set(disco, "defaultTileSpriteName", "disco_tile");
			Stage.Set(disco, "tileWidth", 121);
			Stage.Set(disco, "tileHeight", 121);
			Stage.Set(disco, "backgroundSprite", background);
			Stage.Set(disco, "backgroundColorTween", fade);
			Stage.Set(disco, "spotlightPrefab", DiscoSpotlight());
			Stage.Set(disco, "numSpotlights", 4);
			disco.defaultColor = new Color(0.2f, 0.2f, 0.25f, 1f);
			Stage.Set(disco, "colors", new Color[] { Color.red, new Color(0f, 1f, 0f, 1f), new Color(0f, 0.4f, 1f, 1f), new Color(1f, 0.9f, 0f, 1f), new Color(1f, 0f, 1f, 1f), new Color(0f, 1f, 1f, 1f) });
			return floor;
		});
	}

	/// <summary>
	/// A spotlight of the dance floor, swept along half circles.
	/// </summary>
	private static GameObject DiscoSpotlight()
	{
		return Cached("DiscoSpotlight", () =>
		{
			GameObject light = Prefab("DiscoSpotlight");
			UISprite sprite = OwnSprite(light, ReferenceAtlas(Enums.Atlases.Ingame1), "disco_spotlight", 500, 500, 3);
			sprite.alpha = 0.4f;
			TweenCirclePosition sweep = light.AddComponent<TweenCirclePosition>();
			sweep.duration = 4f;
			sweep.style = UITweener.Style.PingPong;
			sweep.ignoreTimeScale = false;
			sweep.enabled = false;
			return light;
		});
	}

	/// <summary>
	/// The spotlight on a piece of frenzy junk; it shrinks away once the junk is eaten. Pooled.
	/// </summary>
	private static JunkHighlightController JunkSpotlight()
	{
		return Cached("JunkSpotlight", () =>
		{
			GameObject light = Prefab("JunkSpotlight");
			UISprite sprite = OwnSprite(light, ReferenceAtlas(Enums.Atlases.Ingame1), "junk_spotlight", 160, 160, 4);
			sprite.alpha = 0.8f;
			TweenScale grow = light.AddComponent<TweenScale>();
			grow.from = Vector3.zero;
			grow.duration = 0.3f;
			grow.ignoreTimeScale = false;
			grow.enabled = false;
			JunkHighlightController highlight = light.AddComponent<JunkHighlightController>();
			Stage.Set(highlight, "spotlight", sprite);
			Stage.Set(highlight, "tweenScale", grow);
			return light;
		}).GetComponent<JunkHighlightController>();
	}

	/// <summary>
	/// The entrance of the bonus area (Segment.bonusEntrancePrefabs), at the bonus nodes of a
	/// segment: a glowing hole that takes a goat that touches it in, from its middle.
	/// </summary>
	private static GameObject BonusEntrance()
	{
		return Cached("BonusEntrance", () =>
		{
			UIAtlas atlas = ReferenceAtlas(Enums.Atlases.Ingame1);
			GameObject entrance = Prefab("BonusEntrance");
			UISprite glow = AtlasSprite(entrance, "Glow", atlas, "bonus_entrance_glow", 0f, 0f, 320, 220, 4);
			TweenAlpha pulse = glow.gameObject.AddComponent<TweenAlpha>();
			pulse.from = 0.3f;
			pulse.duration = 0.8f;
			pulse.style = UITweener.Style.PingPong;
			pulse.enabled = false;
			GameObject entry = Stage.Child(entrance, "EntryPoint");
			OwnSprite(entrance, atlas, "bonus_entrance", 260, 180, 5);
			entrance.AddComponent<CircleCollider2D>().radius = 90f;
			BonusAreaPickup pickup = entrance.AddComponent<BonusAreaPickup>();
			pickup.springSettings = new SpringAttacher();
			pickup.transitionEntryPoint = entry.transform;
			pickup.glowTweens = new UITweener[] { pulse };
			return entrance;
		});
	}

	/// <summary>
	/// A coin of the bonus area (Segment.bonusItemPrefabs[0]): a goat that touches it sends it
	/// flying to the counter's coin, where it counts.
	/// </summary>
	private static GameObject BonusCoin()
	{
		return Cached("BonusCoin", () =>
		{
			UIAtlas atlas = ReferenceAtlas(Enums.Atlases.Ingame1);
			GameObject coin = Prefab("BonusCoin");
			UISprite shadow = AtlasSprite(coin, "Shadow", atlas, "junk_shadow", 0f, -40f, 70, 20, 4);
			OwnSprite(coin, atlas, "coin", 80, 80, 5);
			coin.AddComponent<CircleCollider2D>().radius = 40f;

			// The first tween's end counts the coin.
			TweenTransformPosition toBank = coin.AddComponent<TweenTransformPosition>();
			TweenWidth width = coin.AddComponent<TweenWidth>();
			TweenHeight height = coin.AddComponent<TweenHeight>();
			UITweener[] tweens = new UITweener[] { toBank, width, height };
			foreach (UITweener tween in tweens)
			{
				tween.duration = 0.5f;
				tween.ignoreTimeScale = false;
				tween.enabled = false;
			}
			coin.AddComponent<JunkFlyingController>().tweens = tweens;
			BonusJunkController controller = coin.AddComponent<BonusJunkController>();
			controller.springSettings = new SpringAttacher();
			controller.shadowSprite = shadow;
			controller.coinVOCallouts = Clips(Announcer.VO_SWEET, Announcer.VO_WOOO_YEAH);
			return coin;
		});
	}

	/// <summary>
	/// The prefab of that name, built again once Engine.Reset has destroyed the last one.
	/// </summary>
	private static GameObject Cached(string name, Func<GameObject> build)
	{
		GameObject prefab;
		if (!mPowerupPrefabs.TryGetValue(name, out prefab) || prefab == null)
		{
			prefab = build();
			mPowerupPrefabs[name] = prefab;
		}
		return prefab;
	}
}

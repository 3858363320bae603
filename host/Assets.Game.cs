using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The round's assets: the goats (for the round, the menus and the store), the junk the tile sets
/// name as Prefabs/Junk1..3, the candy the power-ups spawn, the fence, the rope's settings and
/// the pieces of the field (segments with their tip boxes, the rope, the farmer). Sizes are UI
/// pixels. Prefabs are made with the shared assets and live until Engine.Reset.
/// </summary>
/// <remarks>
/// Later parts add to these: hazards fill the Segment prefab arrays (bad items, obstacles, side
/// objects, clutter, chargers, throwers) in <see cref="Segment"/>; power-ups add theirs to
/// PowerupSettings.generalPowerups (which holds the rope upgrade's pickup) and to
/// <see cref="PickupSounds"/> in <see cref="BuildRoundAssets"/>, and use <see cref="Candy"/>;
/// the store and the menus instantiate <see cref="StoreGoat"/> and <see cref="MenuGoat"/>.
/// </remarks>
public static partial class Assets
{
	/// <summary>
	/// Layer of the goats' hit areas, which obstacles, enemies and the fence test for.
	/// </summary>
	public const int CharacterLayer = 8;
	/// <summary>
	/// Layer of the field's segments and of everything they spawn.
	/// </summary>
	public const int FieldLayer = 10;

	private static GameObject mGoat;
	private static GameObject mMenuGoat;
	private static GameObject mStoreGoat;
	private static GameObject mCandy;
	private static GameObject mFence;
	private static GameObject mJunkHitEffect;
	private static RopeSettings mRopeSettings;
	private static PickupSoundSettings mPickupSounds;

	/// <summary>
	/// The goat the round's CharacterSpawner spawns, twice.
	/// </summary>
	public static GameObject Goat
	{
		get
		{
			EnsureBuilt();
			return mGoat;
		}
	}

	/// <summary>
	/// The goat as a menu shows it (loadAsMenuItem): animated from the start, touch areas off; its
	/// parent's TweenPositionIndependant tweens bob it.
	/// </summary>
	public static GameObject MenuGoat
	{
		get
		{
			EnsureBuilt();
			return mMenuGoat;
		}
	}

	/// <summary>
	/// The goat as the store shows it (loadAsStoreItem).
	/// </summary>
	public static GameObject StoreGoat
	{
		get
		{
			EnsureBuilt();
			return mStoreGoat;
		}
	}

	/// <summary>
	/// The candy that power-ups put in place of items and bad items (MultiplierController.candyPrefab);
	/// whoever spawns it sets its counterLabel.
	/// </summary>
	public static GameObject Candy
	{
		get
		{
			EnsureBuilt();
			return mCandy;
		}
	}

	/// <summary>
	/// The round's rope (and the net's second rope).
	/// </summary>
	public static RopeSettings RopeSettings
	{
		get
		{
			EnsureBuilt();
			return mRopeSettings;
		}
	}

	/// <summary>
	/// The field's tuning, which the game manager hands out (scroll speed, difficulty ramp).
	/// </summary>
	public static FieldSettings FieldSettings
	{
		get
		{
			EnsureBuilt();
			return mFieldSettings;
		}
	}

	/// <summary>
	/// The pickup sounds the power-up prefabs share; the power-ups add theirs.
	/// </summary>
	public static PickupSoundSettings PickupSounds
	{
		get
		{
			EnsureBuilt();
			return mPickupSounds;
		}
	}

	/// <summary>
	/// The clip of the round's music loop, named as PlayButton names it.
	/// </summary>
	public static ExtendedAudioClip GameMusic
	{
		get
		{
			return Clip(Title.ToLowerInvariant().Replace(' ', '_') + "s_musicloopv1", 30f, true);
		}
	}

	/// <summary>
	/// The stinger the rope plays when it breaks at the end of a round.
	/// </summary>
	public static ExtendedAudioClip GameStinger
	{
		get
		{
			return Clip(Title + " gameplay stingerv1", 2f);
		}
	}

	/// <summary>
	/// The bleats every goat plays by name now and then (Character's own name fields); a scene
	/// with goats registers them, e.g. through its AudioLoader.
	/// </summary>
	public static ExtendedAudioClip[] GoatBleats()
	{
		return Array.ConvertAll(StaticNames(typeof(Character), "VO_GOAT_"), name => Clip(name, 0.8f));
	}

	/// <summary>
	/// Every clip the round's code plays by name: the announcer's and the farmer's lines (from the
	/// code's own name fields), the goats' bleats, the fence, the pit and the hazards.
	/// </summary>
	public static ExtendedAudioClip[] RoundSounds()
	{
		List<ExtendedAudioClip> clips = new List<ExtendedAudioClip>(GoatBleats());
		foreach (string name in StaticNames(typeof(Announcer), "VO_"))
		{
			clips.Add(Clip(name, 1.5f));
		}
		foreach (string name in StaticNames(typeof(FarmerController), "VO_"))
		{
			clips.Add(Clip(name, 1.5f));
		}
		clips.Add(Clip("nggs_fencebreaksv1"));
		clips.Add(Clip("nggs_fallinholev2"));
		clips.AddRange(HazardSounds());
		return clips.ToArray();
	}

	/// <summary>
	/// The values of a type's static string fields whose names start with prefix.
	/// </summary>
	private static string[] StaticNames(Type type, string prefix)
	{
		List<string> names = new List<string>();
		foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (field.FieldType == typeof(string) && field.Name.StartsWith(prefix, StringComparison.Ordinal))
			{
				names.Add((string)field.GetValue(null));
			}
		}
		return names.ToArray();
	}

	/// <summary>
	/// Builds the round's prefabs with the shared assets. The junk is registered under the paths the
	/// tile sets name, before the game manager first loads a tile set.
	/// </summary>
	private static void BuildRoundAssets()
	{
		mJunkHitEffect = JunkHitEffect();
		for (int i = 1; i <= 3; i++)
		{
			Resources.Register("Prefabs/Junk" + i, Junk(i));
		}
		mCandy = CandyPrefab();
		mFence = Fence();
		mGoat = GoatPrefab("Goat", false, false);
		mMenuGoat = GoatPrefab("MenuGoat", true, false);
		mStoreGoat = GoatPrefab("StoreGoat", false, true);
		mRopeSettings = RopeSettingsAsset();

		// The tutorial's last tip hands out a power-up whatever the player has unlocked, at least
		// the rope upgrade (PowerupSpawnManager.SpawnRandomPowerup); the other power-ups come with
		// theirs.
		mPickupSounds = ScriptableObject.CreateInstance<PickupSoundSettings>();
		mPickupSounds.ropeUpgradePickupSound = Clip("pickup_rope_upgrade");
		mPowerupSettings.generalPowerups = new GameObject[] { RopeUpgradePickup() };
		BuildPowerupAssets();
	}

	private static UIAtlas ReferenceAtlas(Enums.Atlases atlas)
	{
		return mAtlases[(int)atlas].referenceAtlas;
	}

	/// <summary>
	/// A sprite of an atlas on the object itself (a prefab's root).
	/// </summary>
	private static UISprite OwnSprite(GameObject go, UIAtlas atlas, string spriteName, int width, int height, int depth)
	{
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		sprite.width = width;
		sprite.height = height;
		sprite.depth = depth;
		return sprite;
	}

	/// <summary>
	/// A sprite of an atlas under parent.
	/// </summary>
	private static UISprite AtlasSprite(GameObject parent, string name, UIAtlas atlas, string spriteName, float x, float y, int width, int height, int depth = 0)
	{
		UISprite sprite = Stage.Sprite(parent, name, spriteName, x, y, width, height, depth);
		sprite.atlas = atlas;
		return sprite;
	}

	/// <summary>
	/// The burst a piece of junk leaves once eaten (JunkController.hitEffect).
	/// </summary>
	private static GameObject JunkHitEffect()
	{
		GameObject effect = Prefab("JunkHitEffect");
		ParticleSystem burst = Stage.Child(effect, "Burst").AddComponent<ParticleSystem>();
		burst.duration = 0.5f;
		burst.loop = false;
		effect.AddComponent<ParticleBurstController>().emitters = new ParticleSystem[] { burst };
		return effect;
	}

	/// <summary>
	/// Junk n of the tile sets: a sprite on a spring at its spot on the ground, with a solid
	/// circle that the goats' hit areas and the rope (both triggers) meet; once eaten it flies to
	/// the nearer goat, shrinking, and bursts.
	/// </summary>
	private static GameObject Junk(int n)
	{
		GameObject junk = Prefab("Junk" + n);
		UISprite shadow = JunkParts(junk, "junk0" + n);
		JunkSettings(junk.AddComponent<JunkController>(), shadow);
		return junk;
	}

	/// <summary>
	/// The candy: junk that sparkles and counts towards GameData.collectedCandy.
	/// </summary>
	private static GameObject CandyPrefab()
	{
		GameObject candy = Prefab("Candy");
		UISprite shadow = JunkParts(candy, "candy01");
		ParticleSystem sparkle = Stage.Child(candy, "Sparkle").AddComponent<ParticleSystem>();
		CandyJunkController controller = candy.AddComponent<CandyJunkController>();
		JunkSettings(controller, shadow);
		Stage.Set(controller, "sparkleEffect", sparkle);
		return candy;
	}

	/// <summary>
	/// The sprite, collider and eating tweens of a piece of junk; returns its shadow.
	/// </summary>
	private static UISprite JunkParts(GameObject junk, string spriteName)
	{
		UIAtlas atlas = ReferenceAtlas(Enums.Atlases.Ingame1);
		OwnSprite(junk, atlas, spriteName, 90, 90, 5);
		UISprite shadow = AtlasSprite(junk, "Shadow", atlas, "junk_shadow", 0f, -40f, 80, 24, 4);
		junk.AddComponent<CircleCollider2D>().radius = 40f;

		// The first tween's end returns the junk to its pool.
		TweenTransformPosition toGoat = junk.AddComponent<TweenTransformPosition>();
		toGoat.duration = 0.3f;
		TweenWidth width = junk.AddComponent<TweenWidth>();
		width.from = 90;
		width.to = 0;
		width.duration = 0.3f;
		TweenHeight height = junk.AddComponent<TweenHeight>();
		height.from = 90;
		height.to = 0;
		height.duration = 0.3f;
		UITweener[] tweens = new UITweener[] { toGoat, width, height };
		foreach (UITweener tween in tweens)
		{
			tween.ignoreTimeScale = false;
			tween.enabled = false;
		}
		junk.AddComponent<JunkEatingController>().tweens = tweens;
		return shadow;
	}

	private static void JunkSettings(JunkController controller, UISprite shadow)
	{
		controller.springSettings = new SpringAttacher();
		controller.hitEffect = mJunkHitEffect.GetComponent<ParticleBurstController>();
		controller.hitEffectPoolValues.capacity = 40;
		controller.hitEffectPoolValues.increment = 2;
		controller.shadowSprite = shadow;
	}

	/// <summary>
	/// The rope upgrade's pickup: a sprite on a spring that a goat or the rope collects.
	/// </summary>
	private static GameObject RopeUpgradePickup()
	{
		GameObject pickup = Prefab("RopeUpgradePickup");
		OwnSprite(pickup, ReferenceAtlas(Enums.Atlases.Ingame1), "pickup_rope_upgrade", 100, 100, 6);
		pickup.AddComponent<CircleCollider2D>().radius = 45f;
		pickup.AddComponent<PickupType>().type = Enums.PickupType.ROPE_UPGRADE;
		RopeUpgradePickupController controller = pickup.AddComponent<RopeUpgradePickupController>();
		controller.springSettings = new SpringAttacher();
		controller.soundSettings = mPickupSounds;
		return pickup;
	}

	/// <summary>
	/// The fence across the first segment (SegmentScroller.fencePrefab): the goats break it, which
	/// sets the farmer going once the tutorial has been seen.
	/// </summary>
	private static GameObject Fence()
	{
		GameObject fence = Prefab("Fence");
		UISprite sprite = OwnSprite(fence, ReferenceAtlas(Enums.Atlases.Ingame1), "fence", 1080, 80, 3);
		BoxCollider2D collider = fence.AddComponent<BoxCollider2D>();
		collider.size = new Vector2(1080f, 60f);
		ParticleSystem smoke = Stage.Child(fence, "Smoke").AddComponent<ParticleSystem>();
		ParticleSystem left = Stage.Child(fence, "ImpactLeft", -270f, 0f).AddComponent<ParticleSystem>();
		ParticleSystem right = Stage.Child(fence, "ImpactRight", 270f, 0f).AddComponent<ParticleSystem>();
		FenceBreakController controller = fence.AddComponent<FenceBreakController>();
		Stage.Set(controller, "smokeParticleSystem", smoke);
		Stage.Set(controller, "impactParticleSystems", new ParticleSystem[] { left, right });
		Stage.Set(controller, "fenceSprite", sprite);
		Stage.Set(controller, "fenceCollider", collider);
		return fence;
	}

	/// <summary>
	/// A goat: the body and head parts the character data's sprite prefixes name, the three
	/// wearables, a touch area (the root's circle, on the spawner's layer, which the UI camera
	/// hears) and a hit area (a trigger on the Character layer, which meets junk, the fence,
	/// the farmer and the hazards). The root carries the body the rope ties to.
	/// </summary>
	private static GameObject GoatPrefab(string name, bool menuItem, bool storeItem)
	{
		UIAtlas goats = ReferenceAtlas(Enums.Atlases.Goats1);
		UIAtlas wearables = ReferenceAtlas(Enums.Atlases.Wearables);
		GameObject goat = Prefab(name);
		Stage.Child(goat, "background");
		UISprite shadow = AtlasSprite(goat, "Shadow", goats, "goat_shadow", 0f, -80f, 150, 40);
		UISprite body = AtlasSprite(goat, "Body", goats, "goat01_body_default", 0f, 0f, 160, 180);
		UISprite hair = AtlasSprite(goat, "Hair", goats, "goat01_smile_hair", 0f, 60f, 120, 80);
		UISprite horns = AtlasSprite(goat, "Horns", goats, "goat01_smile_horns", 0f, 90f, 120, 60);
		UISprite head = AtlasSprite(goat, "Head", goats, "goat01_smile_head", 0f, 50f, 140, 120);
		GameObject leftEar = Stage.Child(goat, "LeftEarPivot", -60f, 70f);
		UISprite leftEarSprite = AtlasSprite(leftEar, "LeftEar", goats, "goat01_smile_earleft", -20f, 0f, 50, 40);
		GameObject rightEar = Stage.Child(goat, "RightEarPivot", 60f, 70f);
		UISprite rightEarSprite = AtlasSprite(rightEar, "RightEar", goats, "goat01_smile_earright", 20f, 0f, 50, 40);
		UISprite hat = AtlasSprite(goat, "Hat", wearables, Character.DEFAULT_HAT_SPRITE, 0f, 110f, 120, 80);
		UISprite eyes = AtlasSprite(goat, "Eyes", goats, "goat01_smile_eyes_open", 0f, 60f, 100, 40);
		UISprite glasses = AtlasSprite(goat, "Glasses", wearables, Character.DEFAULT_GLASSES_SPRITE, 0f, 60f, 110, 50);
		UISprite mask = AtlasSprite(goat, "Mask", wearables, Character.DEFAULT_MASK_SPRITE, 0f, 30f, 110, 60);
		UISprite ghostMask = AtlasSprite(goat, "GhostMask", goats, "goat_ghost_mask", 0f, 40f, 180, 200, 20);
		hat.enabled = glasses.enabled = mask.enabled = false;

		UISpriteAnimation bodyAnimation = body.gameObject.AddComponent<UISpriteAnimation>();
		bodyAnimation.frameCount = 8;
		UISpriteAnimation headAnimation = head.gameObject.AddComponent<UISpriteAnimation>();
		headAnimation.frameCount = 4;
		headAnimation.enabled = false;

		GameObject hitArea = Stage.Child(goat, "HitArea");
		hitArea.layer = CharacterLayer;
		CircleCollider2D hit = hitArea.AddComponent<CircleCollider2D>();
		hit.isTrigger = true;
		hit.radius = 60f;

		KinematicBody(goat);
		CircleCollider2D touch = goat.AddComponent<CircleCollider2D>();

		Character character = goat.AddComponent<Character>();
		character.touchCollider = touch;
		character.loadAsMenuItem = menuItem;
		character.loadAsStoreItem = storeItem;
		character.ghostMaskSprite = ghostMask;
		character.fallTweens = FallTweens(goat);
		character.minimumBlinkDelay = 2f;
		character.maximumBlinkDelay = 5f;
		character.unblinkDelay = 0.15f;
		Stage.Set(character, "bodyAnimation", bodyAnimation);
		Stage.Set(character, "headAnimation", headAnimation);
		Stage.Set(character, "bodySprite", body);
		Stage.Set(character, "hairSprite", hair);
		Stage.Set(character, "hornsSprite", horns);
		Stage.Set(character, "hatSprite", hat);
		Stage.Set(character, "headSprite", head);
		Stage.Set(character, "leftEarRotationPoint", leftEar);
		Stage.Set(character, "leftEarSprite", leftEarSprite);
		Stage.Set(character, "rightEarRotationPoint", rightEar);
		Stage.Set(character, "rightEarSprite", rightEarSprite);
		Stage.Set(character, "eyesSprite", eyes);
		Stage.Set(character, "maskSprite", mask);
		Stage.Set(character, "glassesSprite", glasses);
		Stage.Set(character, "shadowSprite", shadow);
		Stage.Set(character, "chewSound", Clip("goat_chew", 1f, true));
		Stage.Set(character, "hitSounds", Clips("goat_hit"));
		Stage.Set(character, "fallSounds", Clips("goat_fall"));
		Stage.Set(character, "earTwitchSounds", Clips("goat_ear_twitch"));
		Stage.Set(character, "blinkSounds", Clips("goat_blink"));
		character.menuItemClickSound = Clip("goat_menu_click");
		return goat;
	}

	/// <summary>
	/// Eight links of rope with a little slack; lengths are world units (the round's screen is 2
	/// high), widths UI pixels.
	/// </summary>
	private static RopeSettings RopeSettingsAsset()
	{
		RopeSettings settings = ScriptableObject.CreateInstance<RopeSettings>();
		settings.segments = 8;
		settings.slack = 0.1f;
		settings.width = 24f;
		settings.texture = Resources.Load<Texture>("Rope/rope");
		settings.chainTexture = Resources.Load<Texture>("Rope/chain");
		settings.material = new Material();
		settings.snapSoundEffect = Clip("rope_snap");
		return settings;
	}

	/// <summary>
	/// The rope that ties the spawner's goats together; it must wake before the spawner does.
	/// </summary>
	public static Rope Rope(GameObject parent)
	{
		Rope rope = Stage.Child(parent, "Rope").AddComponent<Rope>();
		rope.settings = RopeSettings;
		rope.renderQueue = 3010;
		return rope;
	}

	/// <summary>
	/// The scroller with its two segments (each with its transition strip and tip box) on the
	/// Field layer, the fence it puts across the first one and the combo breaker it switches on.
	/// The scroller is made after the segments and tip boxes, so they wake before it.
	/// </summary>
	public static SegmentScroller SegmentScroller(GameObject parent, UIPanel uiPanel, GameObject comboBreaker)
	{
		GameObject go = Stage.Child(parent, "SegmentScroller");
		go.layer = FieldLayer;
		Segment first = Segment(go, "Segment0", -960f);
		Segment second = Segment(go, "Segment1", 1600f);
		SegmentScroller scroller = go.AddComponent<SegmentScroller>();
		scroller.segments = new Segment[] { first, second };
		scroller.uiPanel = uiPanel;
		scroller.comboBreaker = comboBreaker;
		scroller.fencePrefab = mFence;
		return scroller;
	}

	/// <summary>
	/// A segment: its ground (pivoted at the bottom, at the origin), its transition strip, its
	/// tip box and the prefabs of its hazards.
	/// </summary>
	private static Segment Segment(GameObject scroller, string name, float y)
	{
		GameObject go = Stage.Child(scroller, name, 0f, y);
		Segment segment = go.AddComponent<Segment>();
		segment.field = Ground(go, 2400);
		GameObject strip = Stage.Child(go, "Transition", 0f, 2400f);
		segment.transitionSegment = strip.AddComponent<Segment>();
		segment.transitionSegment.field = Ground(strip, 160);
		segment.tipBox = TipBox(go, segment);
		Hazards(segment);
		segment.bonusEntrancePrefabs = new GameObject[] { BonusEntrance() };
		segment.bonusItemPrefabs = new GameObject[] { BonusCoin() };
		return segment;
	}

	private static UISprite Ground(GameObject segment, int height)
	{
		UISprite ground = Stage.Sprite(segment, "Ground", string.Empty, 0f, 0f, 1080, height, 0);
		ground.pivot = UIWidget.Pivot.Bottom;
		return ground;
	}

	/// <summary>
	/// The tutorial tip of a segment: hidden until the scroller gives it a tip, it slides away
	/// once it scrolls into the lower quarter of the screen.
	/// </summary>
	private static TipBox TipBox(GameObject segment, Segment parentSegment)
	{
		UISprite box = Stage.Sprite(segment, "TipBox", "tip_box", 0f, 348f, 900, 260, 10);
		box.alpha = 0f;
		UILabel label = Stage.Label(box.gameObject, "TipText", string.Empty, 0f, 0f, 11);
		TweenPosition slide = box.gameObject.AddComponent<TweenPosition>();
		slide.duration = 0.5f;
		slide.enabled = false;
		TipBox tip = box.gameObject.AddComponent<TipBox>();
		Stage.Set(tip, "parentSegment", parentSegment);
		Stage.Set(tip, "label", label);
		Stage.Set(tip, "worldSlideTriggerHeight", -0.5f);
		Stage.Set(tip, "tweenPosition", slide);
		tip.tutorialVO = Clips("vo_tutorial_0", "vo_tutorial_1", "vo_tutorial_2", "vo_tutorial_3", "vo_tutorial_4");
		return tip;
	}

	/// <summary>
	/// The farmer, below the goats: a body that runs, a head, clippers, the hand that takes the
	/// rope's ends, and a solid circle that meets the goats' hit areas and the rope. He is on the
	/// Default layer, which the UI camera does not hear.
	/// </summary>
	public static FarmerController Farmer(GameObject parent, SegmentScroller scroller, float y)
	{
		UIAtlas atlas = ReferenceAtlas(Enums.Atlases.Ingame1);
		GameObject farmer = Stage.Child(parent, "Farmer", 0f, y);
		farmer.layer = 0;
		UIWidget widget = farmer.AddComponent<UIWidget>();
		widget.width = 240;
		widget.height = 320;
		widget.depth = 30;
		UISprite body = AtlasSprite(farmer, "Body", atlas, "farmer_body_run1", 0f, 0f, 240, 260, 30);
		UISpriteAnimation bodyAnimation = body.gameObject.AddComponent<UISpriteAnimation>();
		UISprite head = AtlasSprite(farmer, "Head", atlas, "farmer_head_angry", 0f, 140f, 160, 140, 31);
		UISprite clippers = AtlasSprite(farmer, "Clippers", atlas, "farmer_clippers", 60f, 20f, 120, 80, 32);
		UIWidget hand = Stage.Child(farmer, "HandAnchor", -70f, -126f).AddComponent<UIWidget>();
		ParticleSystem dust = Stage.Child(farmer, "Dust", 0f, -130f).AddComponent<ParticleSystem>();
		KinematicBody(farmer);
		farmer.AddComponent<CircleCollider2D>().radius = 100f;

		FarmerController controller = farmer.AddComponent<FarmerController>();
		controller.minimumBlinkDelay = 2f;
		controller.maximumBlinkDelay = 5f;
		controller.unblinkDelay = 0.15f;
		Stage.Set(controller, "scroller", scroller);
		Stage.Set(controller, "bodyAnimation", bodyAnimation);
		Stage.Set(controller, "headSprite", head);
		Stage.Set(controller, "clippersSprite", clippers);
		Stage.Set(controller, "handAnchorWidget", hand);
		Stage.Set(controller, "dustEffect", dust);
		return controller;
	}
}

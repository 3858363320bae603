using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The hazards and the scenery that the round's segments spawn: bad items, obstacles (pit, tar
/// pool, chasm with a bridge, river with a boat and a bridge), charging and throwing enemies with
/// their projectiles, side objects, ground clutter and the tile detail. Sizes are UI pixels. Each
/// prefab is built on first use and again after Engine.Reset.
/// </summary>
/// <remarks>
/// The physics stand-in has no layer matrix, so the hazards keep to the round's scheme: their
/// colliders are solid, and meet only triggers (the goats' hit areas on the Character layer, the
/// rope, the combo breaker), never the farmer's solid circle. A part that must be heard apart from
/// its obstacle (a bridge, the boat) carries a kinematic body of its own, so its contacts are not
/// passed on to the obstacle's body. The data's obstacle sub-lists 0 to 3 are the pit, the tar
/// pool, the chasm and the river; a pit and a chasm are holes (ObstacleType.PIT), a tar pool and a
/// river are liquid (ObstacleType.POOL, whose splash plays GameManager.environmentHazardJurassic).
/// </remarks>
public static partial class Assets
{
	/// <summary>
	/// What ThrowerEnemyController plays by name on each throw.
	/// </summary>
	private const string ThrowSound = "nggs_rabbit_throweggv1";
	/// <summary>
	/// What the river's bridge plays while a goat is on it.
	/// </summary>
	private const string BridgeSound = "river_bridge_creak";

	private static GameObject mCactus;
	private static GameObject mGopher;
	private static GameObject mPit;
	private static GameObject mTarPool;
	private static GameObject mSplash;
	private static GameObject mChasm;
	private static GameObject mRiver;
	private static GameObject mRam;
	private static GameObject mPig;
	private static GameObject mRabbit;
	private static GameObject mEgg;
	private static GameObject mNinja;
	private static GameObject mShuriken;
	private static GameObject mYeti;
	private static GameObject mSnowball;
	private static GameObject mTree;
	private static GameObject mSignpost;
	private static GameObject mGrass;
	private static GameObject mPebbles;
	private static GameObject mBush;
	private static GameObject mTileDetail;

	/// <summary>
	/// Fills a segment's prefab arrays of hazards and scenery (the bonus area's are the power-ups').
	/// </summary>
	public static void Hazards(Segment segment)
	{
		segment.badItemPrefabs = new GameObject[] { Cactus(), Gopher() };
		segment.obstaclePrefabs = new GameObject[] { Pit(), TarPool(), Chasm(), River() };
		segment.sideObjectPrefabs = new GameObject[] { Tree(), Signpost() };
		segment.clutterPrefabs = new GameObject[] { Grass(), Pebbles(), Bush() };
		segment.chargerEnemyPrefabs = new GameObject[] { Ram(), Pig() };
		segment.throwerEnemyPrefabs = new GameObject[] { Rabbit(), Ninja(), Yeti() };
		segment.tileDetailPrefab = TileDetail();
	}

	/// <summary>
	/// The clips the hazards play by name, for the round's AudioLoader.
	/// </summary>
	public static ExtendedAudioClip[] HazardSounds()
	{
		return new ExtendedAudioClip[] { Clip(ThrowSound, 0.5f), Clip(BridgeSound, 1f, true) };
	}

	/// <summary>
	/// A goat's fall into a hole (Character.fallTweens): it spins and shrinks away.
	/// </summary>
	public static UITweener[] FallTweens(GameObject goat)
	{
		TweenScale shrink = goat.AddComponent<TweenScale>();
		shrink.from = Vector3.one;
		shrink.to = Vector3.one * 0.2f;
		shrink.duration = 0.6f;
		TweenRotation spin = goat.AddComponent<TweenRotation>();
		spin.to = new Vector3(0f, 0f, 360f);
		spin.duration = 0.6f;
		UITweener[] tweens = new UITweener[] { shrink, spin };
		foreach (UITweener tween in tweens)
		{
			tween.ignoreTimeScale = false;
			tween.enabled = false;
		}
		return tweens;
	}

	/// <summary>
	/// A bad item: a cactus on a spring that slows the goats when they touch it and is knocked
	/// away.
	/// </summary>
	public static GameObject Cactus()
	{
		if (mCactus != null)
		{
			return mCactus;
		}
		mCactus = HazardPrefab("Cactus", Enums.Atlases.Ingame1, "bad_cactus", 90, 110, 5);
		AtlasSprite(mCactus, "Shadow", ReferenceAtlas(Enums.Atlases.Ingame1), "junk_shadow", 0f, -50f, 80, 24, 4);
		mCactus.AddComponent<CircleCollider2D>().radius = 40f;
		mCactus.AddComponent<BadItemController>().springSettings = new SpringAttacher();
		return mCactus;
	}

	/// <summary>
	/// A bad item with a face: a gopher that blinks and chomps, and pops off with a red flash of
	/// the vignette when hit. Its sprite names are prefix + part + state, the prefix being the
	/// first three parts of the body's name.
	/// </summary>
	public static GameObject Gopher()
	{
		if (mGopher != null)
		{
			return mGopher;
		}
		UIAtlas atlas = ReferenceAtlas(Enums.Atlases.Ingame1);
		mGopher = HazardPrefab("Gopher", Enums.Atlases.Ingame1, "critter_gopher_01_bodydefault", 120, 120, 5);
		UISprite eyes = AtlasSprite(mGopher, "Eyes", atlas, "critter_gopher_01_eyesopen", 0f, 20f, 80, 30, 6);
		UISprite mouth = AtlasSprite(mGopher, "Mouth", atlas, "critter_gopher_01_mouthclosed", 0f, -20f, 60, 30, 6);
		UISpriteAnimation chomp = Animation(mouth, "critter_gopher_01_mouthchomp0", 3, 12, true);
		mGopher.AddComponent<CircleCollider2D>().radius = 50f;
		CritterBadItemController critter = mGopher.AddComponent<CritterBadItemController>();
		critter.springSettings = new SpringAttacher();
		critter.minimumBlinkDelay = 2f;
		critter.maximumBlinkDelay = 5f;
		critter.unblinkDelay = 0.15f;
		critter.minimumChompDelay = 1f;
		critter.maximumChompDelay = 3f;
		critter.stopChompDelay = 1f;
		Stage.Set(critter, "bodySprite", mGopher.GetComponent<UISprite>());
		Stage.Set(critter, "eyesSprite", eyes);
		Stage.Set(critter, "mouthSprite", mouth);
		Stage.Set(critter, "mouthSpriteAnimation", chomp);
		Stage.Set(critter, "screenFlashDuration", 0.4f);
		Stage.Set(critter, "screenFlashColor", new Color(1f, 0f, 0f, 0.6f));
		Stage.Set(critter, "hitSounds", Clips("critter_hit01", "critter_hit02"));
		return mGopher;
	}

	/// <summary>
	/// Obstacle sub-list 0: a hole a goat falls down.
	/// </summary>
	public static GameObject Pit()
	{
		if (mPit != null)
		{
			return mPit;
		}
		mPit = HazardPrefab("Pit", Enums.Atlases.Environment_Animation, "pit", 260, 200, 2);
		mPit.AddComponent<CircleCollider2D>().radius = 100f;
		ObstacleController pit = mPit.AddComponent<ObstacleController>();
		pit.springSettings = new SpringAttacher();
		Stage.Set(pit, "type", ObstacleController.ObstacleType.PIT);
		return mPit;
	}

	/// <summary>
	/// Obstacle sub-list 1: a pool of tar that bubbles now and then; a goat sinks in with a splash.
	/// </summary>
	public static GameObject TarPool()
	{
		if (mTarPool != null)
		{
			return mTarPool;
		}
		UIAtlas atlas = ReferenceAtlas(Enums.Atlases.Environment_Animation);
		mTarPool = HazardPrefab("TarPool", Enums.Atlases.Environment_Animation, "tar_pool", 300, 220, 2);
		UISprite left = AtlasSprite(mTarPool, "Bubble1", atlas, "tar_bubble_1", -60f, 20f, 60, 60, 3);
		UISprite right = AtlasSprite(mTarPool, "Bubble2", atlas, "tar_bubble_1", 70f, -30f, 60, 60, 3);
		mTarPool.AddComponent<CircleCollider2D>().radius = 110f;
		AnimatedObstacleController pool = mTarPool.AddComponent<AnimatedObstacleController>();
		pool.springSettings = new SpringAttacher();
		pool.animations = new UISpriteAnimation[] { Animation(left, "tar_bubble_", 6, 12, false), Animation(right, "tar_bubble_", 6, 12, false) };
		Stage.Set(pool, "type", ObstacleController.ObstacleType.POOL);
		Stage.Set(pool, "splashPrefab", Splash());
		return mTarPool;
	}

	/// <summary>
	/// The splash a goat leaves in a liquid obstacle (ObstacleController.splashPrefab).
	/// </summary>
	public static UISpriteAnimation Splash()
	{
		if (mSplash == null)
		{
			mSplash = HazardPrefab("Splash", Enums.Atlases.Environment_Animation, "splash_1", 240, 240, 8);
			Animation(mSplash.GetComponent<UISprite>(), "splash_", 8, 20, false);
		}
		return mSplash.GetComponent<UISpriteAnimation>();
	}

	/// <summary>
	/// Obstacle sub-list 2: a chasm across the field, its two sides (where rocks tumble down)
	/// crossed by a bridge in the middle (tagged Bridge, with a body of its own) that the marimba
	/// plays over; mist drifts sideways in its depths.
	/// </summary>
	public static GameObject Chasm()
	{
		if (mChasm != null)
		{
			return mChasm;
		}
		UIAtlas atlas = ReferenceAtlas(Enums.Atlases.Environment_Animation);
		mChasm = HazardPrefab("Chasm", Enums.Atlases.Environment_Animation, "chasm", 1080, 240, 2);
		UISprite left = AtlasSprite(mChasm, "Left", atlas, "chasm_rocks_1", -345f, 0f, 390, 200, 3);
		left.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(390f, 200f);
		UISprite right = AtlasSprite(mChasm, "Right", atlas, "chasm_rocks_1", 345f, 0f, 390, 200, 3);
		right.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(390f, 200f);
		UISprite bridge = AtlasSprite(mChasm, "Bridge", atlas, "chasm_bridge", 0f, 0f, 300, 360, 4);
		bridge.gameObject.tag = "Bridge";
		BoxCollider2D bridgeCollider = bridge.gameObject.AddComponent<BoxCollider2D>();
		bridgeCollider.size = new Vector2(300f, 360f);
		KinematicBody(bridge.gameObject);
		GameObject depths = Stage.Child(mChasm, "Depths");
		NGUIParallaxLayer mist = new NGUIParallaxLayer();
		mist.layer = AtlasSprite(depths, "Mist", atlas, "chasm_mist", 0f, 0f, 1080, 200, 3);
		mist.direction = 90f;
		mist.layerWidth = 1080f;
		ParallaxController parallax = depths.AddComponent<ParallaxController>();
		parallax.defaultSpeed = 30f;
		parallax.layers = new NGUIParallaxLayer[] { mist };

		ChasmObstacleController chasm = mChasm.AddComponent<ChasmObstacleController>();
		chasm.springSettings = new SpringAttacher();
		chasm.animations = new UISpriteAnimation[] { Animation(left, "chasm_rocks_", 6, 12, false), Animation(right, "chasm_rocks_", 6, 12, false) };
		Stage.Set(chasm, "type", ObstacleController.ObstacleType.PIT);
		Stage.Set(chasm, "bridgeCollider", bridgeCollider);
		return mChasm;
	}

	/// <summary>
	/// Obstacle sub-list 3: a river across the field, its water flowing sideways. A goat is safe
	/// on the bridge (right) or on the boat (left), which ferries the goats over once both are
	/// aboard; both are longer than the river is wide, so a goat steps on before the water.
	/// </summary>
	public static GameObject River()
	{
		if (mRiver != null)
		{
			return mRiver;
		}
		UIAtlas atlas = ReferenceAtlas(Enums.Atlases.Environment_Animation);
		mRiver = HazardPrefab("River", Enums.Atlases.Environment_Animation, "river_banks", 1080, 600, 1);
		UITexture water = Stage.Child(mRiver, "Water").AddComponent<UITexture>();
		water.mainTexture = Resources.Load<Texture2D>("River/water");
		water.width = 1080;
		water.height = 500;
		water.depth = 2;
		water.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1080f, 500f);
		ScrollTextureUVX flow = water.gameObject.AddComponent<ScrollTextureUVX>();
		Stage.Set(flow, "texture", water);
		Stage.Set(flow, "scrollSpeed", 0.25f);

		UISprite boatSprite = AtlasSprite(mRiver, "Boat", atlas, "river_boat", -300f, -100f, 240, 700, 4);
		CharacterCollidedFlag boatFlag = Flag(boatSprite.gameObject);
		RiverBoat boat = boatSprite.gameObject.AddComponent<RiverBoat>();
		Stage.Set(boat, "collidedFlag", boatFlag);
		Stage.Set(boat, "endYPosition", 150f);
		Stage.Set(boat, "audioLoop", Clip("river_boat_oars", 1f, true));

		UISprite bridge = AtlasSprite(mRiver, "Bridge", atlas, "river_bridge", 300f, 0f, 240, 700, 3);
		CharacterCollidedFlag bridgeFlag = Flag(bridge.gameObject);
		Stage.Set(bridge.gameObject.AddComponent<PlaySoundWhileCharacterIsInside>(), "sound", BridgeSound);

		RiverBoatObstacleController river = mRiver.AddComponent<RiverBoatObstacleController>();
		river.springSettings = new SpringAttacher();
		Stage.Set(river, "type", ObstacleController.ObstacleType.POOL);
		Stage.Set(river, "splashPrefab", Splash());
		Stage.Set(river, "boat", boat);
		Stage.Set(river, "boatFlag", boatFlag);
		Stage.Set(river, "bridgeFlag", bridgeFlag);
		return mRiver;
	}

	/// <summary>
	/// A charger: a ram that, once the goats come near, runs across the field in a cloud of dust.
	/// </summary>
	public static GameObject Ram()
	{
		if (mRam == null)
		{
			mRam = Charger<ChargerEnemyController>("Ram", "ram");
		}
		return mRam;
	}

	/// <summary>
	/// A charger that bobs as it runs: a pig.
	/// </summary>
	public static GameObject Pig()
	{
		if (mPig == null)
		{
			mPig = Charger<PigEnemyController>("Pig", "pig");
			BobbingAnimationController bobbing = mPig.GetComponent<BobbingAnimationController>();
			Stage.Set(bobbing, "bobbingSprites", mPig.GetComponentsInChildren<UISprite>());
			Stage.Set(bobbing, "bobDistance", 16f);
			Stage.Set(bobbing, "bobDuration", 0.15f);
		}
		return mPig;
	}

	/// <summary>
	/// A thrower: a rabbit that throws eggs, winding up with its throw animation.
	/// </summary>
	public static GameObject Rabbit()
	{
		if (mRabbit != null)
		{
			return mRabbit;
		}
		mRabbit = Thrower<ThrowerEnemyController>("Rabbit", "rabbit", Egg());
		UISprite body = mRabbit.transform.Find("Body").GetComponent<UISprite>();
		Stage.Set(mRabbit.GetComponent<ThrowerEnemyController>(), "throwAnimation", Animation(body, "rabbit_throw_", 4, 12, false));
		return mRabbit;
	}

	/// <summary>
	/// A thrower that idles in a loop and leaves a whoosh as it throws shuriken: a ninja.
	/// </summary>
	public static GameObject Ninja()
	{
		if (mNinja != null)
		{
			return mNinja;
		}
		mNinja = Thrower<NinjaEnemyController>("Ninja", "ninja", Shuriken());
		UISprite body = mNinja.transform.Find("Body").GetComponent<UISprite>();
		UISprite whoosh = AtlasSprite(mNinja, "Whoosh", ReferenceAtlas(Enums.Atlases.Ingame1), "whoosh_1", 60f, 40f, 120, 120, 7);
		NinjaEnemyController ninja = mNinja.GetComponent<NinjaEnemyController>();
		Stage.Set(ninja, "idleAnimation", Animation(body, "ninja_idle_", 4, 8, true));
		Stage.Set(ninja, "throwAnimation", Animation(body, "ninja_throw_", 4, 12, false));
		Stage.Set(ninja, "whooshSprite", whoosh);
		Stage.Set(ninja, "whooshAnimation", Animation(whoosh, "whoosh_", 5, 20, false));
		return mNinja;
	}

	/// <summary>
	/// A thrower drawn by frame tables (CustomSpriteAnimationSequence) for its body and arm: a yeti
	/// that throws snowballs.
	/// </summary>
	public static GameObject Yeti()
	{
		if (mYeti != null)
		{
			return mYeti;
		}
		mYeti = Thrower<ThrowerCustomAnimatedEnemy>("Yeti", "yeti", Snowball());
		UISprite body = mYeti.transform.Find("Body").GetComponent<UISprite>();
		UISprite arm = AtlasSprite(mYeti, "Arm", ReferenceAtlas(Enums.Atlases.Ingame1), "yeti_arm_down", 70f, 30f, 80, 120, 7);
		ThrowerCustomAnimatedEnemy yeti = mYeti.GetComponent<ThrowerCustomAnimatedEnemy>();
		Stage.Set(yeti, "sprites", new UISprite[] { body, arm });
		string[] frames = new string[] { "yeti_body_1", "yeti_body_2", "yeti_arm_down", "yeti_arm_up" };
		CustomSpriteAnimationSequence idle = Sequence(mYeti, frames, 4f, true, body, new int[] { 0, 1 }, arm, new int[] { 2, 2 });
		CustomSpriteAnimationSequence toss = Sequence(mYeti, frames, 10f, false, body, new int[] { 0, 0, 1 }, arm, new int[] { 3, 3, 2 });
		Stage.Set(yeti, "customIdleAnimation", idle);
		Stage.Set(yeti, "customThrowAnimation", toss);
		return mYeti;
	}

	/// <summary>
	/// The rabbit's projectile.
	/// </summary>
	public static GameObject Egg()
	{
		if (mEgg == null)
		{
			mEgg = Projectile("Egg", "egg");
		}
		return mEgg;
	}

	/// <summary>
	/// The ninja's projectile.
	/// </summary>
	public static GameObject Shuriken()
	{
		if (mShuriken == null)
		{
			mShuriken = Projectile("Shuriken", "shuriken");
		}
		return mShuriken;
	}

	/// <summary>
	/// The yeti's projectile.
	/// </summary>
	public static GameObject Snowball()
	{
		if (mSnowball == null)
		{
			mSnowball = Projectile("Snowball", "snowball");
		}
		return mSnowball;
	}

	/// <summary>
	/// Side object sub-list 0: a tree beside the field, one of three at random.
	/// </summary>
	public static GameObject Tree()
	{
		if (mTree == null)
		{
			mTree = SideObject("Tree", "tree01", "tree02", "tree03");
		}
		return mTree;
	}

	/// <summary>
	/// Side object sub-list 1: a signpost whose painted words take the tile set's text colour.
	/// </summary>
	public static GameObject Signpost()
	{
		if (mSignpost == null)
		{
			mSignpost = SideObject("Signpost", "sign01", "sign02");
			Stage.Label(mSignpost, "Words", "No goats", 0f, 20f, 4).gameObject.AddComponent<SetUIWidgetTintBasedOnTileset>();
		}
		return mSignpost;
	}

	/// <summary>
	/// Clutter sub-list 0: a tuft of grass.
	/// </summary>
	public static GameObject Grass()
	{
		if (mGrass == null)
		{
			mGrass = Clutter("Grass", "clutter_grass", 80, 50);
		}
		return mGrass;
	}

	/// <summary>
	/// Clutter sub-list 1: a few pebbles.
	/// </summary>
	public static GameObject Pebbles()
	{
		if (mPebbles == null)
		{
			mPebbles = Clutter("Pebbles", "clutter_pebbles", 70, 40);
		}
		return mPebbles;
	}

	/// <summary>
	/// Clutter sub-list 2: a bush whose springy top (CustomSpring, on a child so that its rest
	/// spot stays the same within the bush) gives way to a goat and springs back.
	/// </summary>
	public static GameObject Bush()
	{
		if (mBush != null)
		{
			return mBush;
		}
		mBush = Clutter("Bush", "clutter_bush_base", 120, 60);
		UISprite top = AtlasSprite(mBush, "Top", ReferenceAtlas(Enums.Atlases.Environment_Animation), "clutter_bush_top", 0f, 30f, 110, 90, 3);
		top.gameObject.AddComponent<CircleCollider2D>().radius = 45f;
		top.gameObject.AddComponent<CustomSpring>().springStrength = 8f;
		return mBush;
	}

	/// <summary>
	/// The detail laid over a segment's ground, one sprite per background tile of a tile set.
	/// </summary>
	public static GameObject TileDetail()
	{
		if (mTileDetail != null)
		{
			return mTileDetail;
		}
		EnsureBuilt();
		UIAtlas atlas = ReferenceAtlas(Enums.Atlases.Environment_Animation);
		mTileDetail = Prefab("TileDetail");
		UISprite[] sprites = new UISprite[2];
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i] = AtlasSprite(mTileDetail, "Detail" + (i + 1), atlas, "tile_detail0" + (i + 1), 0f, 0f, 1080, 1920, 1);
			sprites[i].pivot = UIWidget.Pivot.Bottom;
		}
		mTileDetail.AddComponent<TileDetailController>().sprites = sprites;
		return mTileDetail;
	}

	/// <summary>
	/// A prefab whose root is a sprite of an atlas.
	/// </summary>
	private static GameObject HazardPrefab(string name, Enums.Atlases atlas, string spriteName, int width, int height, int depth)
	{
		EnsureBuilt();
		GameObject prefab = Prefab(name);
		OwnSprite(prefab, ReferenceAtlas(atlas), spriteName, width, height, depth);
		return prefab;
	}

	/// <summary>
	/// A sprite animation of frames prefix1..prefixN on a sprite's object.
	/// </summary>
	private static UISpriteAnimation Animation(UISprite sprite, string prefix, int frames, int fps, bool loop)
	{
		UISpriteAnimation animation = sprite.gameObject.AddComponent<UISpriteAnimation>();
		animation.namePrefix = prefix;
		animation.frameCount = frames;
		animation.framesPerSecond = fps;
		animation.loop = loop;
		return animation;
	}

	private static void KinematicBody(GameObject go)
	{
		Rigidbody2D body = go.AddComponent<Rigidbody2D>();
		body.isKinematic = true;
		body.gravityScale = 0f;
	}

	/// <summary>
	/// A part of the river that tells which goat stands on it, heard apart from the water.
	/// </summary>
	private static CharacterCollidedFlag Flag(GameObject part)
	{
		UIWidget widget = part.GetComponent<UIWidget>();
		part.AddComponent<BoxCollider2D>().size = new Vector2(widget.width, widget.height);
		KinematicBody(part);
		return part.AddComponent<CharacterCollidedFlag>();
	}

	/// <summary>
	/// An enemy: a body and a head (both flipped to face where it goes), an idle loop on the body,
	/// a solid circle on a kinematic body of its own, and a sound when the goats come in range.
	/// </summary>
	private static T Enemy<T>(string name, string prefix, float triggerDistance) where T : EnemyController
	{
		EnsureBuilt();
		UIAtlas atlas = ReferenceAtlas(Enums.Atlases.Ingame1);
		GameObject enemy = Prefab(name);
		UISprite body = AtlasSprite(enemy, "Body", atlas, prefix + "_body_1", 0f, 0f, 200, 180, 6);
		UISprite head = AtlasSprite(enemy, "Head", atlas, prefix + "_head", 70f, 40f, 100, 90, 7);
		AudioSource inRange = Stage.Child(enemy, "InRangeSound").AddComponent<AudioSource>();
		inRange.clip = Clip(prefix + "_call").clip;
		enemy.AddComponent<CircleCollider2D>().radius = 80f;
		KinematicBody(enemy);
		T controller = enemy.AddComponent<T>();
		Stage.Set(controller, "triggerDistance", triggerDistance);
		Stage.Set(controller, "collider", enemy.GetComponent<CircleCollider2D>());
		Stage.Set(controller, "sprites", new UISprite[] { body, head });
		Stage.Set(controller, "inRangeSound", inRange);
		return controller;
	}

	/// <summary>
	/// A charger, which starts its run once it is 450 UI pixels above a goat: it crosses the screen
	/// while the field scrolls half a screen (960), so from the edge to the middle the field
	/// scrolls about that far and it runs into the goats' path.
	/// </summary>
	private static GameObject Charger<T>(string name, string prefix) where T : ChargerEnemyController
	{
		GameObject charger = Enemy<T>(name, prefix, 450f).gameObject;
		ParticleSystem dust = Stage.Child(charger, "Dust", -90f, -70f).AddComponent<ParticleSystem>();
		AudioSource charge = Stage.Child(charger, "ChargeSound").AddComponent<AudioSource>();
		charge.clip = Clip(prefix + "_charge", 2f).clip;
		T controller = charger.GetComponent<T>();
		Stage.Set(controller, "idleAnimation", Animation(charger.transform.Find("Body").GetComponent<UISprite>(), prefix + "_body_", 4, 12, true));
		Stage.Set(controller, "percentScreenHeightForFullCharge", 0.5f);
		Stage.Set(controller, "dustEffect", dust);
		Stage.Set(controller, "chargeSound", charge);
		return charger;
	}

	/// <summary>
	/// A thrower of projectile, woken as it comes onto the screen (1100 UI pixels above a goat): it
	/// throws every 1 to 2 s, faster and harder and leading its aim further as the difficulty
	/// rises, from a hand above its shoulder.
	/// </summary>
	private static GameObject Thrower<T>(string name, string prefix, GameObject projectile) where T : ThrowerEnemyController
	{
		T thrower = Enemy<T>(name, prefix, 1100f);
		GameObject hand = Stage.Child(thrower.gameObject, "Hand", 60f, 60f);
		Stage.Set(thrower, "minThrowDelay", 1f);
		Stage.Set(thrower, "maxThrowDelay", 2f);
		Stage.Set(thrower, "minThrowFps", 8f);
		Stage.Set(thrower, "maxThrowFps", 16f);
		Stage.Set(thrower, "minThrowSpeed", 500f);
		Stage.Set(thrower, "maxThrowSpeed", 900f);
		Stage.Set(thrower, "minShotLeadDistance", 100f);
		Stage.Set(thrower, "maxShotLeadDistance", 300f);
		Stage.Set(thrower, "projectileSpawnPosition", hand.transform);
		Stage.Set(thrower, "projectilePrefab", projectile.GetComponent<ThrowerProjectile>());
		Stage.Set(thrower, "throwAnimationFrame", 2);
		return thrower.gameObject;
	}

	/// <summary>
	/// A spinning projectile with a solid circle on a kinematic body of its own; a hit flashes the
	/// screen's edge pale yellow.
	/// </summary>
	private static GameObject Projectile(string name, string spriteName)
	{
		GameObject prefab = HazardPrefab(name, Enums.Atlases.Ingame1, spriteName, 50, 50, 7);
		CircleCollider2D circle = prefab.AddComponent<CircleCollider2D>();
		circle.radius = 25f;
		KinematicBody(prefab);
		ThrowerProjectile projectile = prefab.AddComponent<ThrowerProjectile>();
		projectile.sprite = prefab.GetComponent<UISprite>();
		projectile.collider = circle;
		Stage.Set(projectile, "rotationSpeed", 360f);
		Stage.Set(projectile, "screenFlashDuration", 0.3f);
		Stage.Set(projectile, "screenFlashColor", new Color(1f, 0.9f, 0.6f, 0.6f));
		return prefab;
	}

	/// <summary>
	/// A frame table for a body and an arm: one frame name index of each per frame, fully opaque.
	/// </summary>
	private static CustomSpriteAnimationSequence Sequence(GameObject enemy, string[] names, float fps, bool looping, UISprite body, int[] bodyFrames, UISprite arm, int[] armFrames)
	{
		CustomSpriteAnimationSequence sequence = enemy.AddComponent<CustomSpriteAnimationSequence>();
		sequence.fps = fps;
		sequence.looping = looping;
		Stage.Set(sequence, "animationFrameNames", names);
		Stage.Set(sequence, "frameCount", bodyFrames.Length);
		Stage.Set(sequence, "animations", new CustomSpriteAnimationSequence.EnemyAnimationSequence[] { Frames(body, bodyFrames), Frames(arm, armFrames) });
		return sequence;
	}

	private static CustomSpriteAnimationSequence.EnemyAnimationSequence Frames(UISprite sprite, int[] ids)
	{
		CustomSpriteAnimationSequence.EnemyAnimationSequence sequence = new CustomSpriteAnimationSequence.EnemyAnimationSequence();
		sequence.sprite = sprite;
		sequence.frames = Array.ConvertAll(ids, id => new CustomSpriteAnimationSequence.EnemyAnimationFrame { frameId = id, alpha = 1f });
		return sequence;
	}

	private static GameObject SideObject(string name, params string[] spriteNames)
	{
		GameObject side = HazardPrefab(name, Enums.Atlases.Environment_Animation, spriteNames[0], 220, 300, 3);
		Stage.Set(side.AddComponent<SideObjectController>(), "randomSprites", spriteNames);
		return side;
	}

	private static GameObject Clutter(string name, string spriteName, int width, int height)
	{
		GameObject clutter = HazardPrefab(name, Enums.Atlases.Environment_Animation, spriteName, width, height, 1);
		clutter.AddComponent<ClutterController>();
		return clutter;
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// The hazards of a round: each is spawned through its segment's pool a little ahead of the held
/// goat, and the scrolling field (or the goat, dragged by the pointer) brings them together.
/// </summary>
public class HazardTests
{
	/// <summary>
	/// Where the pointer holds the first goat.
	/// </summary>
	private static Vector2 mTouch;

	[Fact]
	public void BadItemsSlowTheFieldAndSpeedTheFarmerUpOrBreakAChainThenGoBackToTheirPool()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = RunningRound();
			int collected = 0;
			Messenger.AddListener("onBadItemCollected", () => collected++);

			BadItemController cactus = (BadItemController)Spawn(segment => segment.badItemCollection, Assets.Cactus(), 0f, 0.2f);
			WaitUntil(host, () => collected == 1, 1f);
			Assert.Equal(Assets.FieldSettings.badItemSlowdownMultiplier, Scroller.speedMultiplier, 3);
			Assert.Contains(1f / Assets.FieldSettings.badItemSlowdownMultiplier, FarmerController.instance.speedMultipliersY.multipliers);
			Assert.DoesNotContain(cactus, cactus.parentSegment.badItemCollection.spawnedItems);
			Assert.Same(GameObject.Find("Characters").transform, cactus.transform.parent);

			// A critter pops off with a red flash of the screen's edge and a cry.
			CritterBadItemController gopher = (CritterBadItemController)Spawn(segment => segment.badItemCollection, Assets.Gopher(), 0f, 0.2f);
			WaitUntil(host, () => collected == 2, 1.5f);
			TweenColor flash = GameObject.Find("VignetteSprite").GetComponent<TweenColor>();
			Assert.True(flash.enabled);
			Assert.Equal(Color.red.r, flash.to.r);
			Assert.Contains("Gopher [critter_gopher_01_bodypopoff]", host.Show());
			Assert.True(AudioClipManager.Instance.IsEffectPlaying("critter_hit01") || AudioClipManager.Instance.IsEffectPlaying("critter_hit02"));

			// Knocked-off items are back in their pool two seconds later.
			WaitUntil(host, () => !cactus.isEnabled && !gopher.isEnabled, 2.5f);
			Assert.Same(cactus, ObjectPool.Instance.GetObject<ItemController>("Cactus"));

			// A chain takes the knock instead: it breaks and the item stays.
			int breaks = 0;
			Messenger.AddListener("onChainBroken", () => breaks++);
			Rope.Current.ActivateChain();
			BadItemController chained = (BadItemController)Spawn(segment => segment.badItemCollection, Assets.Cactus(), 0f, 0.2f);
			WaitUntil(host, () => breaks == 1, 1.5f);
			Assert.Equal(2, collected);
			Assert.Contains(chained, chained.parentSegment.badItemCollection.spawnedItems);
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	[Fact]
	public void AGoatThatFallsIntoAPitOrSinksIntoAPoolEndsTheRoundAndTheFarmerCollectsTheGoats()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = RunningRound();
			bool over = false;
			Messenger.AddListener("onGameOver", () => over = true);
			Spawn(segment => segment.obstacleCollection, Assets.Pit(), 0f, 0.3f);
			WaitUntil(host, () => over, 1.5f);
			Assert.True(Goat1.didHitObstacle);
			Assert.False(Goat2.didHitObstacle);
			Assert.False(Rope.Current.line.active);
			Assert.True(AudioClipManager.Instance.IsEffectPlaying("nggs_fallinholev2"));
			Assert.True(AudioClipManager.Instance.IsEffectPlaying(GameManager.Instance.environmentHazardPit.referenceName));
			host.Wait(0.3f);
			Assert.InRange(Goat1.transform.localScale.x, 0.2f, 0.9f);

			// At the bottom the goat is out of sight; the farmer takes the rope's ends and has a
			// word about the trip.
			host.Wait(0.5f);
			Assert.Equal(0f, Goat1.transform.Find("Body").GetComponent<UISprite>().alpha);
			WaitUntil(host, () => Array.Exists(Announcer.VO_OBSTACLE_CALLOUTS, AudioClipManager.Instance.IsEffectPlaying), 6f);
			WaitUntil(host, () => Application.loadedLevelName == "gameover", 5f);

			// A pool of tar, bubbling now and then, swallows the goat with a splash.
			host = RunningRound();
			over = false;
			Messenger.AddListener("onGameOver", () => over = true);
			AnimatedObstacleController pool = (AnimatedObstacleController)Spawn(segment => segment.obstacleCollection, Assets.TarPool(), 0f, 0.4f);
			host.Wait(0.1f);
			Assert.True(Array.Exists(pool.animations, bubble => bubble.isPlaying));
			WaitUntil(host, () => over, 1.5f);
			Assert.True(Goat1.didHitObstacle);
			Assert.Equal(0f, Goat1.transform.Find("Body").GetComponent<UISprite>().alpha);
			Assert.NotNull(pool.transform.Find("Splash(Clone)"));
			Assert.True(AudioClipManager.Instance.IsEffectPlaying(GameManager.Instance.environmentHazardJurassic.referenceName));
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	[Fact]
	public void GoatsCrossAChasmOnItsBridgeToTheMarimbaAndFallInBesideIt()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = RunningRound();
			bool over = false;
			Messenger.AddListener("onGameOver", () => over = true);
			AudioSource marimba = AudioClipManager.Instance.GetEffect("marimba_loop");
			ItemController bridged = Spawn(segment => segment.obstacleCollection, Assets.Chasm(), -Goat1.transform.position.x, 0.4f);
			// Only the bridges of chasms out of the pool are watched.
			Assert.Same(bridged.transform.Find("Bridge").GetComponent<Collider2D>(), Assert.Single(UnityEngine.Object.FindObjectOfType<MarimbaWatcher>().watchedColliders));
			// The tune plays while the first goat is on the bridge, then while the second is.
			for (int goat = 0; goat < 2; goat++)
			{
				WaitUntil(host, () => marimba.isPlaying, 2f);
				WaitUntil(host, () => !marimba.isPlaying, 2f);
			}
			Assert.False(over);

			// Off the bridge, the goat falls towards the side it stepped on.
			ItemController chasm = Spawn(segment => segment.obstacleCollection, Assets.Chasm(), -Goat1.transform.position.x, 0.4f);
			host.Drag(mTouch + new Vector2(330f, 0f));
			WaitUntil(host, () => over, 1.5f);
			Assert.False(marimba.isPlaying);
			Assert.True(Goat1.didHitObstacle);
			Assert.IsType<CharacterRunState>(Goat1.stateMachine.currentState);
			host.Wait(0.2f);
			Assert.True(Goat1.transform.position.x > chasm.transform.position.x);
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	[Fact]
	public void GoatsCrossARiverOnTheBridgeOrTheBoatAndSinkAnywhereElse()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = RunningRound();
			bool over = false;
			Messenger.AddListener("onGameOver", () => over = true);

			// On the bridge (right) the boards creak from the first goat on to the last one off.
			Vector2 touch = mTouch;
			host.Drag(touch + new Vector2(300f, 0f));
			ItemController river = Spawn(segment => segment.obstacleCollection, Assets.River(), -Goat1.transform.position.x, 0.5f);
			WaitUntil(host, () => AudioClipManager.Instance.IsEffectPlaying("river_bridge_creak"), 2f);
			WaitUntil(host, () => !AudioClipManager.Instance.IsEffectPlaying("river_bridge_creak"), 4f);
			Assert.True(Goat2.transform.position.y > river.transform.position.y + 0.3f);
			Assert.False(over);

			// The boat (left) waits for both goats, then ferries them over.
			host.Drag(touch + new Vector2(-300f, 0f));
			host.Wait(0.5f);
			river = Spawn(segment => segment.obstacleCollection, Assets.River(), -Goat1.transform.position.x, 0.8f);
			Transform boat = river.transform.Find("Boat");
			float moored = boat.localPosition.y;
			WaitUntil(host, () => AudioClipManager.Instance.IsEffectPlaying("river_boat_oars"), 3f);
			Assert.True(boat.GetComponent<CharacterCollidedFlag>().char1Collided && boat.GetComponent<CharacterCollidedFlag>().char2Collided);
			host.Wait(0.5f);
			Assert.True(boat.localPosition.y > moored + 100f);
			WaitUntil(host, () => !AudioClipManager.Instance.IsEffectPlaying("river_boat_oars"), 3f);
			host.Wait(1f);
			Assert.False(over);

			// Anywhere else the goat goes under with a splash.
			host.Drag(touch);
			host.Wait(0.5f);
			river = Spawn(segment => segment.obstacleCollection, Assets.River(), -Goat1.transform.position.x, 0.5f);
			WaitUntil(host, () => over, 1.5f);
			Assert.True(Goat1.didHitObstacle);
			Assert.Equal(0f, Goat1.transform.Find("Body").GetComponent<UISprite>().alpha);
			Assert.NotNull(river.transform.Find("Splash(Clone)"));
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	[Fact]
	public void ChargersRunAcrossOnceTheGoatsComeNearAndHitLikeABadItem()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = RunningRound();
			int inRange = 0;
			int collected = 0;
			Messenger.AddListener("onEnemyInRange", () => inRange++);
			Messenger.AddListener("onBadItemCollected", () => collected++);
			EnemyController ram = Spawn(segment => segment.chargerEnemyCollection, Assets.Ram(), -0.45f, 0.9f);
			float start = ram.transform.localPosition.x;
			host.Wait(0.1f);
			Assert.Equal(0, inRange);

			// Near enough, it charges across, raising dust.
			WaitUntil(host, () => inRange == 1, 1f);
			Assert.Contains("Head [" + Goat1.info.scaredSprite + "_head]", host.Show());
			host.Wait(0.3f);
			Assert.True(ram.transform.localPosition.x > start + 100f);
			Assert.True(ram.transform.Find("Dust").GetComponent<ParticleSystem>().isPlaying);
			Assert.True(ram.transform.Find("ChargeSound").GetComponent<AudioSource>().isPlaying);

			// Running into a goat (or the rope) counts as a bad item; it flashes, untouchable.
			WaitUntil(host, () => collected == 1, 2f);
			Assert.Equal(Color.red, GameObject.Find("VignetteSprite").GetComponent<TweenColor>().to);
			Assert.False(ram.GetComponent<Collider2D>().enabled);

			// A pig bobs as it runs, the other way from the right.
			EnemyController pig = Spawn(segment => segment.chargerEnemyCollection, Assets.Pig(), 0.45f, 0.5f);
			Transform body = pig.transform.Find("Body");
			float x = pig.transform.localPosition.x;
			float low = body.localPosition.y, high = low;
			for (int i = 0; i < 10; i++)
			{
				host.Wait(0.05f);
				low = Mathf.Min(low, body.localPosition.y);
				high = Mathf.Max(high, body.localPosition.y);
			}
			Assert.True(pig.transform.localPosition.x < x - 100f);
			Assert.True(high - low > 10f);
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	[Fact]
	public void ThrowersThrowProjectilesFromTheirPoolThatHitLikeABadItemOrBreakAChain()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = RunningRound();
			int collected = 0;
			int breaks = 0;
			Messenger.AddListener("onBadItemCollected", () => collected++);
			Messenger.AddListener("onChainBroken", () => breaks++);
			Spawn(segment => segment.throwerEnemyCollection, Assets.Rabbit(), 0.4f, 0.9f);
			EnemyController ninja = Spawn(segment => segment.throwerEnemyCollection, Assets.Ninja(), -0.4f, 1f);
			EnemyController yeti = Spawn(segment => segment.throwerEnemyCollection, Assets.Yeti(), 0.4f, 1.2f);
			UISprite whoosh = ninja.transform.Find("Whoosh").GetComponent<UISprite>();
			UISprite arm = yeti.transform.Find("Arm").GetComponent<UISprite>();

			// Each throws from its own pool: the ninja with a whoosh, the yeti swinging its arm.
			ThrowerProjectile egg = null, shuriken = null, snowball = null;
			bool whooshed = false, swung = false;
			WaitUntil(host, () =>
			{
				egg = egg ?? Thrown("Egg");
				shuriken = shuriken ?? Thrown("Shuriken");
				snowball = snowball ?? Thrown("Snowball");
				whooshed |= whoosh.enabled;
				swung |= arm.spriteName == "yeti_arm_up";
				return egg != null && shuriken != null && snowball != null;
			}, 3f);
			Assert.True(whooshed);
			Assert.True(swung);

			// A hit counts as a bad item; a projectile that hits or leaves the screen goes back to its
			// pool.
			WaitUntil(host, () => collected > 0, 2f);
			Assert.Equal(new Color(1f, 0.9f, 0.6f, 0.6f), GameObject.Find("VignetteSprite").GetComponent<TweenColor>().to);
			ThrowerProjectile[] thrown = new ThrowerProjectile[] { egg, shuriken, snowball };
			ThrowerProjectile back = null;
			WaitUntil(host, () => (back = Array.Find(thrown, projectile => !projectile.isEnabled)) != null, 2f);
			Assert.Same(back, ObjectPool.Instance.GetObject<ThrowerProjectile>(back.name));

			// With a chain on, a hit breaks it instead.
			Rope.Current.ActivateChain();
			int before = collected;
			WaitUntil(host, () => breaks == 1, 3f);
			Assert.Equal(before, collected);
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	[Fact]
	public void TheFenceAtTheStartBreaksUnderTheGoatsAndTheFarmerTauntsAndSetsOff()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = Round();
			FenceBreakController fence = UnityEngine.Object.FindObjectOfType<FenceBreakController>();
			UISprite boards = fence.GetComponent<UISprite>();
			WaitUntil(host, () => AudioClipManager.Instance.IsEffectPlaying("nggs_fencebreaksv1"), 4f);
			Assert.True(FarmerController.IsTaunting);
			Assert.True(FarmerController.instance.enabled);
			Assert.True(fence.transform.Find("Smoke").GetComponent<ParticleSystem>().isPlaying);
			Assert.True(fence.transform.Find("ImpactLeft").GetComponent<ParticleSystem>().isPlaying);
			Assert.Equal(1f, boards.alpha);

			// The boards vanish behind the dust, and the fence is gone once the smoke has cleared.
			host.Wait(0.35f);
			Assert.Equal(0f, boards.alpha);
			Assert.False(fence.GetComponent<Collider2D>().enabled);
			host.Wait(3f);
			Assert.True(fence == null);
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	[Fact]
	public void ATauntThatAPauseCatchesStillEnds()
	{
		GameHost host = Round();
		WaitUntil(host, () => FarmerController.IsTaunting, 4f);
		Messenger.Broadcast("onGamePaused");
		host.Wait(1.5f);
		Messenger.Broadcast("onGameUnpaused");
		host.Wait(0.1f);
		Assert.False(FarmerController.IsTaunting);
	}

	[Fact]
	public void SegmentsLayOutTheirSceneryFromTheDataInTheTileSetsLook()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = RunningRound();
			Segment next = Scroller.NextSegment;
			SegmentData data = next.LoadedData;
			TileSetSettings tileSet = GameManager.Instance.fieldSettings.tileSet;

			// Side objects, one per entry of the data, each in a look of its own kind.
			int sideObjects = 0;
			foreach (List<Vector2> list in data.sideObjects)
			{
				sideObjects += list.Count;
			}
			Assert.Equal(sideObjects, next.sideObjectCollection.spawnedItems.Count);
			foreach (PoolableItem side in next.sideObjectCollection.spawnedItems)
			{
				Assert.StartsWith(side.name == "Tree" ? "tree0" : "sign0", side.GetComponent<UISprite>().spriteName);
			}
			UILabel words = next.sideObjectCollection.spawnedItems.Find(side => side.name == "Signpost").GetComponentInChildren<UILabel>();
			Assert.Equal(tileSet.textColor, words.color);

			// Clutter of each sub-list, and the ground detail of the segment's tile alone.
			string[] clutter = new string[] { "Grass", "Pebbles", "Bush" };
			for (int i = 0; i < clutter.Length; i++)
			{
				int count = 0;
				foreach (ClutterController piece in next.GetComponentsInChildren<ClutterController>())
				{
					count += piece.name == clutter[i] && piece.isEnabled ? 1 : 0;
				}
				Assert.Equal(data.groundClutter[i].Count, count);
			}
			TileDetailController detail = next.GetComponentInChildren<TileDetailController>();
			for (int i = 0; i < detail.sprites.Length; i++)
			{
				Assert.Equal(tileSet.tileSprites.tiles[i] == next.field.spriteName, detail.sprites[i].enabled);
			}

			// Mist drifts along a chasm (in two copies, one behind the other) and a river's water flows.
			Transform depths = GameObject.Find("Chasm/Depths").transform;
			UITexture water = GameObject.Find("River/Water").GetComponent<UITexture>();
			float x = depths.GetChild(0).localPosition.x;
			float flow = water.uvRect.x;
			host.Wait(0.5f);
			Assert.Equal(15f, depths.GetChild(0).localPosition.x - x, 0);
			Assert.Equal(2, depths.childCount);
			Assert.True(water.uvRect.x > flow);

			// A bush's top gives way to a goat and springs back to its place.
			Transform bush = Array.Find(next.GetComponentsInChildren<ClutterController>(), piece => piece.name == "Bush" && piece.isEnabled).transform;
			Transform top = bush.Find("Top");
			Vector3 rest = top.localPosition;
			host.Drag(mTouch + new Vector2((bush.position.x - Goat1.transform.position.x) * 960f, 0f));
			WaitUntil(host, () => top.localPosition != rest, 5f);
			host.Wait(0.1f);
			Vector3 goat = Goat1.transform.position;
			Assert.True(Vector3.Distance(top.position, goat) > Vector3.Distance(bush.TransformPoint(rest), goat) + 0.03f);
			WaitUntil(host, () => top.localPosition == rest, 2f);
			Assert.False(top.GetComponent<CustomSpring>().enabled);
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	private static SegmentScroller Scroller
	{
		get
		{
			return UnityEngine.Object.FindObjectOfType<SegmentScroller>();
		}
	}

	/// <summary>
	/// A round of a player who has seen the tutorial, with the first goat held.
	/// </summary>
	private static GameHost Round()
	{
		Fresh.Start();
		GameData.tutorialViewed = true;
		GameData.Save();
		Fresh.Restart();
		GameHost host = new GameHost();
		host.Boot("game");
		mTouch = GameHost.ScreenPointOf(Goat1.gameObject);
		host.Touch(mTouch);
		return host;
	}

	/// <summary>
	/// A round under way: the fence is broken and the farmer on his way.
	/// </summary>
	private static GameHost RunningRound()
	{
		GameHost host = Round();
		WaitUntil(host, () => FarmerController.instance.enabled, 5f);
		// Up the field, away from the farmer.
		mTouch += new Vector2(0f, 500f);
		host.Drag(mTouch);
		host.Wait(0.5f);
		return host;
	}

	/// <summary>
	/// A projectile of that name in flight, if any.
	/// </summary>
	private static ThrowerProjectile Thrown(string name)
	{
		foreach (ThrowerProjectile projectile in UnityEngine.Object.FindObjectsOfType<ThrowerProjectile>())
		{
			if (projectile.name == name && projectile.isEnabled)
			{
				return projectile;
			}
		}
		return null;
	}

	/// <summary>
	/// Spawns a copy of prefab from a list of the next segment at a point right of and ahead of
	/// the first goat (world units), which the field then scrolls down onto the goats.
	/// </summary>
	private static T Spawn<T>(Func<Segment, SpawnablePooledItemCollection<T>> list, GameObject prefab, float right, float ahead) where T : PoolableItem
	{
		Segment segment = Scroller.NextSegment;
		Vector3 point = Goat1.transform.position + new Vector3(right, ahead, 0f);
		T spawned = list(segment).SpawnItem(prefab, segment.transform.InverseTransformPoint(point));
		Assert.NotNull(spawned);
		return spawned;
	}
}

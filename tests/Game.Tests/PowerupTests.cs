/*
 * Drives real rounds of the game through a GameHost and checks what each power-up does to the
 * field, the goats, the farmer, the sounds and the sprites. Most tests call Round to boot a round
 * offering one pickup type, then Collect to steer the held goat under that pickup, then assert the
 * effects, then WaitThrough to time the expire warning and the end, then NoTrouble to scan the log
 * gathered during the test. The five fields are shared state, filled by the Messenger listeners
 * that Round registers, so Collect and WaitThrough only mean something after Round has run. xUnit
 * builds a new instance of the class for each test, so the lists start empty in every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static Play;

public class PowerupTests
{
	/// <summary>
	/// Name of the expire-warning effect that WaitThrough polls for and then waits to fall silent.
	/// </summary>
	private const string Warning = "nggs_poerup_end_warningv1";

	/// <summary>
	/// Every type reported by "onPowerupCollected"; UnlockGivesOneCoin relies on it staying empty
	/// for an unlock.
	/// </summary>
	private readonly List<Enums.PickupType> mCollected = new List<Enums.PickupType>();
	private readonly List<Enums.PickupType> mStarted = new List<Enums.PickupType>();
	private readonly List<Enums.PickupType> mEnded = new List<Enums.PickupType>();
	/// <summary>
	/// Time.time of the latest "onPowerupStart" and "onPowerupEnd"; each overwrites the last, so
	/// WaitThrough times only the most recent power-up.
	/// </summary>
	private float mStartTime;
	private float mEndTime;

	[Fact]
	public void BoostRacesTheFieldOnThroughAnythingUntilItRunsOut()
	{
		using (StringWriter log = Capture())
		{
			// The controller is looked up before collecting, so WaitThrough can read its duration
			// and warning threshold.
			GameHost host = Round(Enums.PickupType.BOOST);
			BoostController boost = UnityEngine.Object.FindObjectOfType<BoostController>();
			Collect(host, Enums.PickupType.BOOST);

			// Exactly one start is recorded, so collecting set off nothing else.
			Assert.Equal(new[] { Enums.PickupType.BOOST }, mStarted.ToArray());
			Assert.True(Goat1.ignoresObstacleCollisions && Goat2.ignoresEnemyCollisions);
			Assert.True(AudioClipManager.Instance.IsEffectPlaying("nggs_pepper_rocketblastsoffv1"));
			host.Wait(2f);
			// Two seconds in, the field runs at more than three times its normal speed.
			Assert.True(Scroller.speedMultiplier > 3f);
			Assert.True(AudioClipManager.Instance.IsEffectPlaying("nggs_Pepper_rocketflyingloopv1"));
			Assert.Contains("Head [" + Goat1.info.hotSprite + "_head]", host.Show());

			WaitThrough(host, boost, Enums.PickupType.BOOST);
			// When it ends, the speed goes back to exactly 1, with no leftover factor.
			Assert.Equal(1f, Scroller.speedMultiplier);
			Assert.False(Goat1.ignoresObstacleCollisions || Goat2.ignoresEnemyCollisions);
			Assert.False(AudioClipManager.Instance.IsEffectPlaying("nggs_Pepper_rocketflyingloopv1"));
			NoTrouble(log);
		}
	}

	[Fact]
	public void ConvertStrikesTheBadItemsAheadIntoJunk()
	{
		using (StringWriter log = Capture())
		{
			BadItemController bad = null;
			// setUp runs inside Round before the goat is touched, so bad is set by the time the
			// next lines read its segment.
			GameHost host = Round(Enums.PickupType.CONVERT, () => bad = PlaceBadItem(0f));
			ConvertController convert = UnityEngine.Object.FindObjectOfType<ConvertController>();
			Segment segment = bad.parentSegment;
			Collect(host, Enums.PickupType.CONVERT);

			// The bad item counts as struck once it leaves its segment's bad-item list; this waits
			// up to 5 seconds for that.
			WaitUntil(host, () => !segment.badItemCollection.spawnedItems.Contains(bad), 5f);
			// The replacement is found as the segment item within 1 unit of the bad item's local
			// position, so only junk that stands where the bad item stood passes.
			ItemController junk = segment.itemCollection.spawnedItems.Find(item => (item.transform.localPosition - bad.transform.localPosition).magnitude < 1f);
			Assert.IsType<JunkController>(junk);
			// The junk has to land in a narrow band of world heights, between 0.7 and 0.85.
			Assert.InRange(junk.transform.position.y, 0.7f, 0.85f);
			Assert.True(AudioClipManager.Instance.IsEffectPlaying(GameManager.Instance.lightningSound.referenceName));
			Assert.Contains("Lightning [fx_lightning]\n", host.Show());

			WaitThrough(host, convert, Enums.PickupType.CONVERT);
			NoTrouble(log);
		}
	}

	[Fact]
	public void FunnelSwallowsTheJunkAboveTheRope()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = Round(Enums.PickupType.FUNNEL);
			FunnelController funnel = UnityEngine.Object.FindObjectOfType<FunnelController>();
			Collect(host, Enums.PickupType.FUNNEL);

			UISprite sprite = GameObject.Find("Funnel(Clone)").GetComponent<UISprite>();
			Assert.True(sprite.isVisible);
			host.Wait(0.1f);
			// After 0.1 seconds the funnel sprite sits on the rope's centre to within 0.01.
			Assert.True((sprite.transform.position - Rope.Current.centerTransform.position).magnitude < 0.01f);
			// Off to the side, the funnel still swallows the junk in reach above it, with a thud.
			host.Drag(new Vector2(940f, GameHost.ScreenPointOf(Goat1.gameObject).y));
			int eaten = GameData.collectedJunk;
			bool thud = false;
			// Eighty steps of 0.05 seconds, 4 seconds in all; thud latches true if any single step
			// has the thud sound playing while the sprite shows its expanded frame.
			for (float waited = 0f; waited < 4f; waited += 0.05f)
			{
				host.Wait(0.05f);
				thud |= AudioClipManager.Instance.IsEffectPlaying("nggs_funnelthudv1") && sprite.spriteName == "funnel_expanded";
			}
			Assert.True(thud);
			// More than four, so at least five pieces eaten in those 4 seconds.
			Assert.True(GameData.collectedJunk > eaten + 4);

			WaitThrough(host, funnel, Enums.PickupType.FUNNEL);
			Assert.False(sprite.isVisible);
			NoTrouble(log);
		}
	}

	[Fact]
	public void GhostFadesTheBadItemsSoTheyStopHurtingUntilItRunsOut()
	{
		using (StringWriter log = Capture())
		{
			BadItemController bad = null;
			GameHost host = Round(Enums.PickupType.GHOST, () => bad = PlaceBadItem(0f));
			GhostController ghost = UnityEngine.Object.FindObjectOfType<GhostController>();
			int hurt = 0;
			// Each bad-item hit is counted, so the test can assert none happened while the ghost
			// runs.
			Messenger.AddListener("onBadItemCollected", () => hurt++);
			Collect(host, Enums.PickupType.GHOST);

			Assert.True(bad.isFadedOut);
			// Faded bad items are drawn at exactly 0.4 alpha.
			Assert.Equal(0.4f, bad.sprite.alpha);
			Assert.True(Goat1.ghostMaskSprite.isVisible && Goat2.ghostMaskSprite.isVisible);
			// The goat runs through it unhurt.
			float y = GameHost.ScreenPointOf(Goat1.gameObject).y;
			for (float waited = 0f; waited < 5f && bad.transform.position.y > Goat2.transform.position.y; waited += 0.05f)
			{
				host.Drag(new Vector2(UICamera.mainCamera.WorldToScreenPoint(bad.transform.position).x, y));
				host.Wait(0.05f);
			}
			Assert.True(bad.transform.position.y < Goat2.transform.position.y);
			Assert.Equal(0, hurt);

			WaitThrough(host, ghost, Enums.PickupType.GHOST);
			// Checks the mask is disabled, not only hidden.
			Assert.False(Goat1.ghostMaskSprite.enabled);
			NoTrouble(log);
		}
	}

	[Fact]
	public void HoverLiftsTheGoatsOnBoardsOverObstaclesWithAShortBurstOfSpeed()
	{
		using (StringWriter log = Capture())
		{
			// A bad item at x 480 in the next segment gives the hover something to lift the goats
			// over.
			GameHost host = Round(Enums.PickupType.HOVER, () => PlaceBadItem(480f));
			HoverController hover = UnityEngine.Object.FindObjectOfType<HoverController>();
			Collect(host, Enums.PickupType.HOVER);

			Assert.True(Goat1.hoverEffectController.boardSprite.isVisible && Goat2.hoverEffectController.boardSprite.isVisible);
			// Obstacles and critters are ignored while on boards, but enemies still are not.
			Assert.True(Goat1.ignoresObstacleCollisions && Goat2.ignoresCritterCollisions);
			Assert.False(Goat1.ignoresEnemyCollisions);
			host.Wait(0.1f);
			// The goat's body plays a numbered default frame while hovering, matched by regex.
			Assert.Matches("Body \\[" + Goat1.info.prefix + "body_default[0-9]+\\]", host.Show());
			Assert.True(AudioClipManager.Instance.IsEffectPlaying(GameManager.Instance.hoverLoopSound.referenceName));
			// The short burst: 0.1 seconds in the speed is between 1.8 and 2, and 2.5 seconds
			// later it is back to 1, compared to 3 decimal places.
			Assert.InRange(Scroller.speedMultiplier, 1.8f, 2f);
			host.Wait(2.5f);
			Assert.Equal(1f, Scroller.speedMultiplier, 3);

			WaitThrough(host, hover, Enums.PickupType.HOVER);
			Assert.False(Goat1.hoverEffectController.boardSprite.isVisible);
			Assert.False(Goat1.ignoresObstacleCollisions);
			host.Wait(0.1f);
			// Once off the board, the body is back on its numbered run frames.
			Assert.Matches("Body \\[" + Goat1.info.prefix + "body_run[0-9]+\\]", host.Show());
			Assert.False(AudioClipManager.Instance.IsEffectPlaying(GameManager.Instance.hoverLoopSound.referenceName));
			NoTrouble(log);
		}
	}

	[Fact]
	public void ItemFrenzyStopsTheFieldForADiscoOfJunkWhileTheFarmerIsHeldBack()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = Round(Enums.PickupType.ITEM_FRENZY);
			ItemFrenzyController frenzy = UnityEngine.Object.FindObjectOfType<ItemFrenzyController>();
			FarmerController farmer = FarmerController.instance;
			Collect(host, Enums.PickupType.ITEM_FRENZY);
			// The frenzy holds the farmer itself, once it has pushed him back.
			HoldFarmer(false);
			host.Wait(1f);

			// The field stands still for the whole disco.
			Assert.Equal(0f, Scroller.speedMultiplier);
			Assert.False(farmer.collider.enabled);
			// Either of the two disco loops may be picked, so both are accepted.
			Assert.True(AudioClipManager.Instance.GetMusic("nggs_discoloop1v1").isPlaying || AudioClipManager.Instance.GetMusic("nggs_discoloop2v1").isPlaying);
			Assert.False(AudioClipManager.Instance.GetMusic(Assets.GameMusic.referenceName).isPlaying);
			GameObject floor = GameObject.Find("DanceFloor(Clone)");
			Assert.True(floor.transform.Find("Background").GetComponent<UISprite>().isVisible);
			host.Wait(1f);
			Assert.Contains(floor.GetComponentsInChildren<UISprite>(), tile => tile.spriteName == "disco_tile_lit" && tile.isVisible);
			Assert.Contains(floor.GetComponentsInChildren<UISprite>(), light => light.spriteName == "disco_spotlight" && light.isVisible);
			// Junk showers over the floor, each piece in a spotlight, and the goats eat it.
			List<JunkController> shower = new List<JunkController>(floor.GetComponentsInChildren<JunkController>());
			// More than five pieces of junk, found as children of the dance floor.
			Assert.True(shower.Count > 5);
			Assert.Contains(floor.GetComponentsInChildren<UISprite>(), light => light.spriteName == "junk_spotlight" && light.isVisible);
			int eaten = GameData.collectedJunk;
			JunkController target = shower[0];
			// Steers straight at one piece until its first collider turns off, meaning it was
			// eaten, or 2 seconds pass.
			for (float waited = 0f; waited < 2f && target.colliders[0].enabled; waited += 0.05f)
			{
				host.Drag(UICamera.mainCamera.WorldToScreenPoint(target.transform.position));
				host.Wait(0.05f);
			}
			Assert.True(GameData.collectedJunk > eaten);
			// The frenzy pushes the farmer back below a local y of -1200.
			WaitUntil(host, () => farmer.transform.localPosition.y < -1200f, 3f);
			Assert.Contains(0f, farmer.speedMultipliersY.multipliers);

			WaitThrough(host, frenzy, Enums.PickupType.ITEM_FRENZY);
			// The speed may take up to 3 seconds to climb back to 1 after the end message.
			WaitUntil(host, () => Scroller.speedMultiplier == 1f, 3f);
			Assert.True(farmer.collider.enabled);
			Assert.DoesNotContain(0f, farmer.speedMultipliersY.multipliers);
			Assert.False(floor.transform.Find("Background").GetComponent<UISprite>().isVisible);
			host.Wait(0.5f);
			Assert.True(AudioClipManager.Instance.GetMusic(Assets.GameMusic.referenceName).isPlaying);
			// No junk on the floor is left enabled once the frenzy is over.
			Assert.DoesNotContain(floor.GetComponentsInChildren<JunkController>(), junk => junk.isEnabled);
			NoTrouble(log);
		}
	}

	[Fact]
	public void KnockbackLeavesLotionThatTheFarmerSticksToUntilItPushesHimBack()
	{
		using (StringWriter log = Capture())
		{
			// The farmer is left free here, since he has to come close for the lotion to spawn.
			GameHost host = Round(Enums.PickupType.KNOCKBACK, holdFarmer: false);
			FarmerController farmer = FarmerController.instance;
			// Held high, the goats leave the farmer room to come near, which brings the lotion.
			host.Drag(new Vector2(940f, 1400f));
			// The lotion pickup may take up to 15 seconds to show up ahead of the goats.
			WaitUntil(host, () => Spawned(Enums.PickupType.KNOCKBACK) != null, 15f);
			// It only spawned once the farmer stood above the spawn threshold from the power-up
			// settings.
			Assert.True(farmer.transform.localPosition.y > GameManager.Instance.powerupSettings.knockBackSpawnThresholdPosition);
			// He waits while the goats fetch the lotion, so that he does not catch them first.
			HoldFarmer(true);
			ItemController pickup = Collect(host, Enums.PickupType.KNOCKBACK);
			HoldFarmer(false);

			LotionEffectController lotion = UnityEngine.Object.FindObjectOfType<LotionEffectController>();
			// The lotion is placed under the same parent as the collected pickup.
			Assert.Same(pickup.transform.parent, lotion.transform.parent);
			Assert.True(lotion.GetComponent<UISprite>().isVisible);
			// A disabled collider is the sign that the farmer is stuck on the lotion.
			WaitUntil(host, () => !farmer.collider.enabled, 5f);
			Assert.Contains("Head [farmer_head_shocked]", host.Show());
			// The offset taken here must hold to within 0.01 half a second later, so the farmer
			// moves with the lotion.
			Vector3 offset = farmer.transform.position - lotion.transform.position;
			host.Wait(0.5f);
			Assert.True((farmer.transform.position - lotion.transform.position - offset).magnitude < 0.01f);

			// Once the lotion has gone off the screen, he is pushed right back.
			WaitUntil(host, () => lotion.transform.position.y < -1f, 5f);
			WaitUntil(host, () => farmer.collider.enabled, 5f);
			// Pushed back to a local y between -1280 and -1240, and no longer held by a zero
			// factor.
			Assert.InRange(farmer.transform.localPosition.y, -1280f, -1240f);
			Assert.DoesNotContain(0f, farmer.speedMultipliersY.multipliers);
			NoTrouble(log);
		}
	}

	[Fact]
	public void MultiplierTurnsTheJunkAheadIntoCandyThatTheCounterCounts()
	{
		using (StringWriter log = Capture())
		{
			BadItemController bad = null;
			GameHost host = Round(Enums.PickupType.MULTIPLIER, () => bad = PlaceBadItem(0f));
			MultiplierController multiplier = UnityEngine.Object.FindObjectOfType<MultiplierController>();
			Segment segment = bad.parentSegment;
			// The counter panel is found before collecting, so its alpha can be followed.
			UIPanel counter = GameObject.Find("Counter").GetComponent<UIPanel>();
			Collect(host, Enums.PickupType.MULTIPLIER);
			host.Wait(0.5f);

			// Only enabled items between world y -1 and 1.1 in the current and next segments count
			// as ahead.
			List<ItemController> ahead = OnScreen(Scroller.CurrentSegment.itemCollection.spawnedItems);
			ahead.AddRange(OnScreen(Scroller.NextSegment.itemCollection.spawnedItems));
			Assert.NotEmpty(ahead);
			Assert.All(ahead, item => Assert.IsType<CandyJunkController>(item));
			Assert.Equal(1f, counter.alpha);
			string shown = host.Show();
			Assert.Contains("CounterIcon [counter_candy]", shown);
			// The counter starts from "0" for candy.
			Assert.Contains("CounterText \"0\"", shown);
			Assert.Contains("Halo [candy_halo]\n", shown);
			Assert.Contains("Sprite [candy_spark]\n", shown);

			// Candy is eaten like junk, and counted.
			CandyJunkController candy = (CandyJunkController)ahead.Find(item => item.transform.position.y > Goat1.transform.position.y);
			float y = GameHost.ScreenPointOf(Goat1.gameObject).y;
			for (float waited = 0f; waited < 5f && GameData.collectedCandy == 0; waited += 0.05f)
			{
				host.Drag(new Vector2(UICamera.mainCamera.WorldToScreenPoint(candy.transform.position).x, y));
				host.Wait(0.05f);
			}
			Assert.True(GameData.collectedCandy > 0);
			// The label text has to match GameData.collectedCandy exactly.
			Assert.Equal(GameData.collectedCandy.ToString(), Label("CounterText"));
			// So do the bad items.
			WaitUntil(host, () => !segment.badItemCollection.spawnedItems.Contains(bad), 5f);
			// The bad item is found again by nearness to its old local position, as in the convert
			// test.
			Assert.IsType<CandyJunkController>(segment.itemCollection.spawnedItems.Find(item => (item.transform.localPosition - bad.transform.localPosition).magnitude < 1f));

			WaitThrough(host, multiplier, Enums.PickupType.MULTIPLIER);
			// The counter fades out within 10 seconds of the end.
			WaitUntil(host, () => counter.alpha == 0f, 10f);
			NoTrouble(log);
		}
	}

	[Fact]
	public void NetHoldsTheJunkItCatchesAndTheGoatsEatItAllWhenItEnds()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = Round(Enums.PickupType.NET);
			NetController net = UnityEngine.Object.FindObjectOfType<NetController>();
			// Long enough to catch more junk than the goats' bursts go round when they eat it.
			net.duration = 14f;
			UIPanel counter = GameObject.Find("Counter").GetComponent<UIPanel>();
			Collect(host, Enums.PickupType.NET);
			int eaten = GameData.collectedJunk;

			Assert.True(Rope.Current.netActive && NetPowerupRope.Current.line.active);
			Assert.True(AudioClipManager.Instance.IsEffectPlaying("net_loop"));
			// The net closes on the tail: its last triangle is the last pair of nodes and the tail.
			Mesh mesh = GameObject.Find("NetMesh").GetComponent<MeshFilter>().mesh;
			// With n vertices the tail is n - 1; for 10 vertices the last triangle must be {7, 9,
			// 8}.
			int tail = mesh.vertices.Length - 1;
			Assert.Equal(new[] { tail - 2, tail, tail - 1 }, mesh.triangles[^3..]);
			// Swept from side to side, it fills up, and the goats eat none of it yet.
			float y = GameHost.ScreenPointOf(Goat1.gameObject).y;
			// 100 steps of 0.1 seconds, 10 seconds in all; i % 4 < 2 keeps the goat at x 290 for
			// two steps, then 790 for two, so it switches sides every 0.2 seconds.
			for (int i = 0; i < 100; i++)
			{
				host.Drag(new Vector2(i % 4 < 2 ? 290f : 790f, y));
				host.Wait(0.1f);
			}
			int caught = GameData.currentCollectedInNet;
			Assert.True(caught > 10);
			Assert.Equal(1f, counter.alpha);
			Assert.Contains("CounterIcon [counter_net]", host.Show());
			Assert.Equal(caught.ToString(), Label("CounterText"));
			// The eaten count has not moved while the net holds its catch.
			Assert.Equal(eaten, GameData.collectedJunk);

			// When it ends, they eat the whole catch at once.
			WaitThrough(host, net, Enums.PickupType.NET);
			// The end records the catch as the largest net haul, at least what was counted before,
			// and resets the running count to 0.
			Assert.True(GameData.mostCollectedInNetAtOnce >= caught);
			Assert.Equal(0, GameData.currentCollectedInNet);
			Assert.False(Rope.Current.netActive || NetPowerupRope.Current.line.active);
			// The whole catch is eaten within 1 second, raising the junk count by at least that
			// record.
			WaitUntil(host, () => GameData.collectedJunk >= eaten + GameData.mostCollectedInNetAtOnce, 1f);
			WaitUntil(host, () => counter.alpha == 0f, 1f);
			NoTrouble(log);
		}
	}

	[Fact]
	public void RopeUpgradeFliesAChainOntoTheRopeThatAHitBreaksInsteadOfTheRope()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = Round(Enums.PickupType.ROPE_UPGRADE);
			int breaks = 0;
			bool over = false;
			// Chain breaks and a game over are counted by listeners, so a hit can be told apart
			// from a lost rope.
			Messenger.AddListener("onChainBroken", () => breaks++);
			Messenger.AddListener("onGameOver", () => over = true);
			Collect(host, Enums.PickupType.ROPE_UPGRADE);

			Assert.Equal(new[] { Enums.PickupType.ROPE_UPGRADE }, mStarted.ToArray());
			Assert.Contains(Links(), link => link.isVisible);
			WaitUntil(host, () => Rope.Current.chainActive, 1f);
			// The upgrade ends as soon as the chain is on, which is why WaitThrough is not used
			// for it.
			Assert.Equal(new[] { Enums.PickupType.ROPE_UPGRADE }, mEnded.ToArray());
			host.Wait(0.1f);
			// The flying links are hidden 0.1 seconds later.
			Assert.DoesNotContain(Links(), link => link.isVisible);

			// The farmer is let go so that he can hit the rope.
			HoldFarmer(false);
			WaitUntil(host, () => breaks > 0, 15f);
			Assert.False(over);
			// After the break the rope no longer uses the chain texture.
			Assert.False(Rope.Current.line.texture == Rope.Current.settings.chainTexture);
			// The broken links fall as physics bodies, shown by visible links that are no longer
			// kinematic.
			Assert.Contains(Links(), link => link.isVisible && !link.GetComponent<Rigidbody2D>().isKinematic);
			// They are all hidden again within 2.1 seconds.
			host.Wait(2.1f);
			Assert.DoesNotContain(Links(), link => link.isVisible);
			NoTrouble(log);
		}
	}

	[Fact]
	public void SlowSlowsTheFieldAndTheFarmerToSlowMusicWithAfterimagesOfTheGoats()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = Round(Enums.PickupType.SLOW);
			SlowdownController slow = UnityEngine.Object.FindObjectOfType<SlowdownController>();
			Collect(host, Enums.PickupType.SLOW);
			host.Wait(1f);

			// Half speed for the field, compared to 3 decimal places, and a 0.5 factor on both
			// farmer axes.
			Assert.Equal(0.5f, Scroller.speedMultiplier, 3);
			Assert.Contains(0.5f, FarmerController.instance.speedMultipliersY.multipliers);
			Assert.Contains(0.5f, FarmerController.instance.speedMultipliersX.multipliers);
			Assert.False(AudioClipManager.Instance.GetMusic(Assets.GameMusic.referenceName).isPlaying);
			// Either slow track may play, so both are accepted.
			Assert.True(AudioClipManager.Instance.GetMusic("slow_music01").isPlaying || AudioClipManager.Instance.GetMusic("slow_music02").isPlaying);
			// An afterimage counts if it is visible and its sprite name starts with the goat's
			// prefix plus "body", compared ordinally.
			Assert.Contains(Afterimages(), sprite => sprite.isVisible && sprite.spriteName.StartsWith(Goat1.info.prefix + "body", StringComparison.Ordinal));

			WaitThrough(host, slow, Enums.PickupType.SLOW);
			Assert.Equal(1f, Scroller.speedMultiplier);
			Assert.DoesNotContain(0.5f, FarmerController.instance.speedMultipliersY.multipliers);
			host.Wait(1f);
			Assert.True(AudioClipManager.Instance.GetMusic(Assets.GameMusic.referenceName).isPlaying);
			Assert.False(AudioClipManager.Instance.GetMusic("slow_music01").isPlaying || AudioClipManager.Instance.GetMusic("slow_music02").isPlaying);
			Assert.DoesNotContain(Afterimages(), sprite => sprite.isVisible);
			NoTrouble(log);
		}
	}

	[Fact]
	public void SpawnItemsBurstsTheBagIntoJunkAndRainsMoreJunkUntilItRunsOut()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = Round(Enums.PickupType.SPAWN_ITEMS);
			SpawnItemsController spawnItems = UnityEngine.Object.FindObjectOfType<SpawnItemsController>();
			// The bag is the collected pickup itself, which stays enabled to play its burst.
			ItemController bag = Collect(host, Enums.PickupType.SPAWN_ITEMS);

			Assert.True(bag.isEnabled);
			// The burst frames share the "fx_bagburst0" prefix.
			Assert.StartsWith("fx_bagburst0", bag.sprite.spriteName);
			host.Wait(0.6f);
			Assert.False(bag.isEnabled);
			// After 0.6 seconds the bag is gone and exactly 30 pieces fly loose.
			Assert.Equal(30, Flying().Count);
			// Items present now are kept so that junk dropped in later can be told apart.
			List<ItemController> before = Items();
			host.Wait(1.5f);
			// 1.5 seconds later nothing is flying loose any more.
			Assert.Empty(Flying());
			// New junk keeps dropping in at the top of the screen.
			Assert.True(Items().FindAll(item => !before.Contains(item) && item.transform.position.y < 1.15f).Count > 5);

			WaitThrough(host, spawnItems, Enums.PickupType.SPAWN_ITEMS);
			NoTrouble(log);
		}
	}

	[Fact]
	public void UnlockGivesOneCoin()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = Round(Enums.PickupType.UNLOCK);
			int coins = GameData.coins;
			Collect(host, Enums.PickupType.UNLOCK);

			// Exactly one coin more, with the unlock sound playing.
			Assert.Equal(coins + 1, GameData.coins);
			Assert.True(AudioClipManager.Instance.IsEffectPlaying(Assets.PickupSounds.unlockPickupSound.referenceName));
			// An unlock sends no "onPowerupCollected" message.
			Assert.Empty(mCollected);
			NoTrouble(log);
		}
	}

	[Fact]
	public void VacuumDrawsTheJunkAroundIntoTheRopeAndSpeedsTheFieldUp()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = Round(Enums.PickupType.VACUUM);
			VacuumController vacuum = UnityEngine.Object.FindObjectOfType<VacuumController>();
			Collect(host, Enums.PickupType.VACUUM);

			// The vacuum sets the field to 1.5 times speed, compared to 3 decimal places.
			Assert.Equal(1.5f, Scroller.speedMultiplier, 3);
			Assert.True(AudioClipManager.Instance.IsEffectPlaying(GameManager.Instance.vacuumLoopSound.referenceName));
			// Off to the side, the goats still get the junk that passes within reach.
			host.Drag(new Vector2(1000f, GameHost.ScreenPointOf(Goat1.gameObject).y));
			int eaten = GameData.collectedJunk;
			host.Wait(4f);
			// More than eight pieces gathered in 4 seconds.
			Assert.True(GameData.collectedJunk > eaten + 8);

			WaitThrough(host, vacuum, Enums.PickupType.VACUUM);
			Assert.Equal(1f, Scroller.speedMultiplier, 3);
			Assert.False(AudioClipManager.Instance.IsEffectPlaying(GameManager.Instance.vacuumLoopSound.referenceName));
			NoTrouble(log);
		}
	}

	[Fact]
	public void ABonusEntranceLeadsToAFieldOfCoinsAndBackToWhereTheRoundWas()
	{
		using (StringWriter log = Capture())
		{
			// NONE is passed so that no pickups are offered and the bonus entrance is the only
			// thing to chase.
			GameHost host = Round(Enums.PickupType.NONE);
			SegmentScroller scroller = Scroller;
			Segment segment = scroller.NextSegment;
			// The entrance is spawned from the first prefab at (0, 200) in the next segment.
			ItemController entrance = segment.bonusEntranceCollection.SpawnItem(segment.bonusEntrancePrefabs[0], new Vector2(0f, 200f));
			// Segments are identified by file name plus index, so the test can check the round
			// comes back to the same two.
			string current = scroller.CurrentSegment.LoadedData.fileName + scroller.CurrentSegment.LoadedData.index;
			string next = scroller.NextSegment.LoadedData.fileName + scroller.NextSegment.LoadedData.index;
			bool entered = false;
			Messenger.AddListener("onEnterBonusArea", () => entered = true);
			float y = GameHost.ScreenPointOf(Goat1.gameObject).y;
			// Steers under the entrance until "onEnterBonusArea" fires or 10 seconds pass.
			for (float waited = 0f; waited < 10f && !entered; waited += 0.05f)
			{
				host.Drag(new Vector2(UICamera.mainCamera.WorldToScreenPoint(entrance.transform.position).x, y));
				host.Wait(0.05f);
			}
			Assert.True(entered);
			// During the transition the scroller is off and the fade panel is fully opaque.
			Assert.False(scroller.enabled);
			UIPanel transition = GameObject.Find("BonusTransition").GetComponent<UIPanel>();
			Assert.Equal(1f, transition.alpha);

			// Behind the fade, the bonus area: its tiles, its music, and the counter for its coins.
			WaitUntil(host, () => BonusAreaTransition.InBonusArea, 1f);
			// The next segment is loaded from the bonus area's segment file.
			Assert.Equal(SegmentDataLoader.GetBonusAreaSegment().fileName, scroller.NextSegment.LoadedData.fileName);
			Assert.StartsWith("bonus_tile", scroller.CurrentSegment.field.spriteName);
			// The score text is removed while in the bonus area.
			Assert.Null(GameObject.Find("ScoreText"));
			// Play resumes once the scroller is back on and the fade has cleared, within 2
			// seconds.
			WaitUntil(host, () => scroller.enabled && transition.alpha == 0f, 2f);
			Assert.True(AudioClipManager.Instance.GetMusic("bonus_music").isPlaying);
			Assert.False(AudioClipManager.Instance.GetMusic(Assets.GameMusic.referenceName).isPlaying);
			string shown = host.Show();
			Assert.Contains("CounterIcon [" + Assets.CoinCounterSprite + "]\n", shown);
			// The counter shows the coin icon and the current coin total.
			Assert.Contains("CounterText \"" + GameData.coins + "\"\n", shown);

			// Each coin a goat touches flies to the counter and counts.
			int coins = GameData.coins;
			bool flew = false;
			// Over 8 seconds each step chases the first enabled coin, with its collider on, more
			// than 0.05 above the goat; flew latches once that coin is tweening to the bank coin
			// while the coin sound plays.
			for (float waited = 0f; waited < 8f; waited += 0.05f)
			{
				ItemController coin = Items().Find(item => item.isEnabled && item is BonusJunkController && item.colliders[0].enabled && item.transform.position.y > Goat1.transform.position.y + 0.05f);
				if (coin != null)
				{
					host.Drag(new Vector2(UICamera.mainCamera.WorldToScreenPoint(coin.transform.position).x, y));
				}
				host.Wait(0.05f);
				TweenTransformPosition flight = coin != null ? coin.GetComponent<TweenTransformPosition>() : null;
				flew |= flight != null && flight.enabled && flight.to == CoinBankCoinSprite.Current.transform && AudioClipManager.Instance.IsEffectPlaying("nggs_collectcoinv1");
			}
			Assert.True(flew);
			// More than five coins gathered.
			Assert.True(GameData.coins > coins + 5);
			Assert.Equal(GameData.coins.ToString(), Label("CounterText"));

			// At its end, the round goes on where it was.
			WaitUntil(host, () => !BonusAreaTransition.InBonusArea, 20f);
			Assert.Equal(current, scroller.CurrentSegment.LoadedData.fileName + scroller.CurrentSegment.LoadedData.index);
			Assert.Equal(next, scroller.NextSegment.LoadedData.fileName + scroller.NextSegment.LoadedData.index);
			// The field's tiles are back to the round's own.
			Assert.StartsWith("alaska_tile", scroller.CurrentSegment.field.spriteName);
			WaitUntil(host, () => scroller.enabled, 2f);
			Assert.NotNull(GameObject.Find("ScoreText"));
			Assert.True(AudioClipManager.Instance.GetMusic(Assets.GameMusic.referenceName).isPlaying);
			// The counter is hidden again after coming back.
			Assert.Equal(0f, GameObject.Find("Counter").GetComponent<UIPanel>().alpha);
			NoTrouble(log);
		}
	}

	[Fact]
	public void TheRoundSpawnsThePowerupsChosenOnTheSelectScreenAndOnlyThose()
	{
		// This test starts from the main scene, not from Round, so it goes through the select
		// screen.
		GameHost host = Fresh.Boot("main");
		GameData.tutorialViewed = true;
		// 100 coins, with vacuum and unlock unlocked, so both can be chosen on the select screen.
		GameData.coins = 100;
		PowerupData.GetPowerupdata(Enums.PickupType.VACUUM).locked = false;
		PowerupData.GetPowerupdata(Enums.PickupType.UNLOCK).locked = false;
		host.Wait(0.5f);
		Assert.True(host.Click("PlayButton"));
		host.Wait(2f);
		// Select-screen buttons are clicked by their object names.
		Assert.True(host.Click("0000000010 - Coin"));
		Assert.True(host.Click("0000000050 - Vacuum"));
		// Set before play, so the round stays at the first difficulty.
		Assets.FieldSettings.timeToMaxDifficulty = 1000f;
		Assert.True(host.Click("PlayButton"));
		host.Wait(2f);
		// The second click on play loads the "game" level.
		Assert.Equal("game", Application.loadedLevelName);

		// A long round at the first difficulty, the goats off to the side where they touch none of them.
		GameManager.Instance.powerupSettings.generalSpawnTime = 1f;
		GameManager.Instance.powerupSettings.generalSpawnTimeVariance = 0f;
		HoldFarmer(true);
		// The goat is grabbed, then dragged out to x 990.
		host.Touch(GameHost.ScreenPointOf(Goat1.gameObject));
		host.Drag(new Vector2(990f, GameHost.ScreenPointOf(Goat1.gameObject).y));
		HashSet<ItemController> onField = new HashSet<ItemController>();
		List<Enums.PickupType> spawned = new List<Enums.PickupType>();
		// Runs up to 90 seconds, stopping early once at least four spawns are seen and both chosen
		// types are among them.
		for (float waited = 0f; waited < 90f && (spawned.Count < 4 || !spawned.Contains(Enums.PickupType.UNLOCK) || !spawned.Contains(Enums.PickupType.VACUUM)); waited += 0.1f)
		{
			host.Wait(0.1f);
			HashSet<ItemController> now = new HashSet<ItemController>();
			foreach (Segment segment in Scroller.segments)
			{
				// Enabled pickups of every segment are gathered each step.
				now.UnionWith(segment.powerupCollection.spawnedItems.FindAll(pickup => pickup.isEnabled));
			}
			foreach (ItemController pickup in now)
			{
				// A pickup not seen in the step before counts as a new spawn; the set is then
				// replaced by this step's.
				if (!onField.Contains(pickup))
				{
					spawned.Add(pickup.GetComponent<PickupType>().type);
				}
			}
			onField = now;
		}
		Assert.Contains(Enums.PickupType.UNLOCK, spawned);
		Assert.Contains(Enums.PickupType.VACUUM, spawned);
		Assert.True(spawned.Count >= 4);
		// Every spawn seen is one of the two chosen types.
		Assert.All(spawned, type => Assert.True(type == Enums.PickupType.UNLOCK || type == Enums.PickupType.VACUUM));
	}

	[Fact]
	public void AFrenzyDuringThePopUpEndsThePopUpSoTheFarmerPopsUpAgainAfterIt()
	{
		GameHost host = Round(Enums.PickupType.ITEM_FRENZY);
		FarmerController farmer = FarmerController.instance;
		// One spawn a second, with no variance, so a second frenzy soon follows the first.
		GameManager.Instance.powerupSettings.generalSpawnTime = 1f;
		GameManager.Instance.powerupSettings.generalSpawnTimeVariance = 0f;
		// The goats let the first frenzy pass by, while the farmer is held off the screen long
		// enough to pop up as soon as he is let go, just before they take the next one.
		ItemController pickup = null;
		WaitUntil(host, () => (pickup = Spawned(Enums.PickupType.ITEM_FRENZY)) != null, 5f);
		// The goat moves to the side away from the pickup: x 90 if the pickup is right of 0, else
		// x 990.
		host.Drag(new Vector2(pickup.transform.position.x > 0f ? 90f : 990f, GameHost.ScreenPointOf(Goat1.gameObject).y));
		// Spawned only sees pickups above the goat, so null here means the first frenzy has
		// passed.
		WaitUntil(host, () => Spawned(Enums.PickupType.ITEM_FRENZY) == null, 10f);
		WaitUntil(host, () => (pickup = Spawned(Enums.PickupType.ITEM_FRENZY)) != null, 30f);
		// The goat waits until the second frenzy is within 0.5 above it.
		WaitUntil(host, () => pickup.transform.position.y < Goat1.transform.position.y + 0.5f, 10f);
		// No power-up has started yet, so the first frenzy was never collected.
		Assert.Empty(mStarted);
		HoldFarmer(false);
		// A factor of 2 on the Y axis marks the farmer popping up; it has to show within 1 second
		// of release.
		WaitUntil(host, () => farmer.speedMultipliersY.multipliers.Contains(2f), 1f);
		bool popping = false;
		// Before each steering step, popping records whether the pop-up factor is still on, so
		// after the loop it holds the value from the last step before collection.
		Collect(host, Enums.PickupType.ITEM_FRENZY, () => popping = farmer.speedMultipliersY.multipliers.Contains(2f));
		Assert.True(popping);

		// After the frenzy, which held him off the screen, he pops up again.
		WaitUntil(host, () => mEnded.Count > 0, 10f);
		WaitUntil(host, () => farmer.collider.enabled, 3f);
		host.Wait(0.1f);
		// After the frenzy ends and his collider is back, the pop-up factor is on again.
		Assert.Contains(2f, farmer.speedMultipliersY.multipliers);
	}

	[Fact]
	public void ASecondFrenzyLeavesTheJunkOfTheFirstWhereItNowIs()
	{
		GameHost host = Round(Enums.PickupType.ITEM_FRENZY);
		PowerupSettings settings = GameManager.Instance.powerupSettings;
		settings.generalSpawnTime = 1f;
		settings.generalSpawnTimeVariance = 0f;
		// No spawn-time increase, so the second frenzy comes as soon as the first.
		settings.increasePerPowerupSpawned = 0f;
		// Two frenzies in a row; the junk of the first goes back to the pools, and the segments
		// take it out again.
		List<ItemController> ground = null;
		for (int frenzy = 1; frenzy <= 2; frenzy++)
		{
			Collect(host, Enums.PickupType.ITEM_FRENZY);
			// Released after each collect, since the frenzy holds him itself.
			HoldFarmer(false);
			host.Wait(7f);
			// The junk on the ground ahead, out of the goats' reach.
			ground = Items().FindAll(item => item.isEnabled && item.colliders[0].enabled && item.transform.parent.GetComponent<Segment>() != null && item.transform.position.y > Goat1.transform.position.y + 0.3f);
			// Waits for the end of this pass's frenzy, counted by mEnded.
			WaitUntil(host, () => mEnded.Count == frenzy, 10f);
			// Held again so that he does not catch the goats between frenzies.
			HoldFarmer(true);
			WaitUntil(host, () => Scroller.speedMultiplier == 1f, 3f);
		}
		// None of those items was disabled or lost its collider when the second frenzy ended.
		Assert.DoesNotContain(ground, item => !item.isEnabled || !item.colliders[0].enabled);
	}

	private static SegmentScroller Scroller
	{
		get
		{
			// Looked up on every access rather than kept, so it always finds the scroller of the
			// scene now loaded.
			return UnityEngine.Object.FindObjectOfType<SegmentScroller>();
		}
	}

	/// <summary>
	/// A round of a returning player with these power-ups available, the first goat held and the
	/// farmer held back (so that he catches no one while a power-up runs), recording the power-ups
	/// collected, started and ended.
	/// </summary>
	private GameHost Round(Enums.PickupType available, Action setUp = null, bool holdFarmer = true)
	{
		Fresh.Start();
		GameData.tutorialViewed = true;
		GameData.Save();
		Fresh.Restart();
		// Set between the restart and the boot, so the booted round offers only this type.
		GameData.availablePickups = available;
		GameHost host = new GameHost();
		host.Boot("game");
		// The listeners are added after the boot; each records the type, and start and end also
		// record Time.time for WaitThrough.
		Messenger.AddListener<Enums.PickupType>("onPowerupCollected", mCollected.Add);
		Messenger.AddListener<Enums.PickupType>("onPowerupStart", type =>
		{
			mStarted.Add(type);
			mStartTime = Time.time;
		});
		Messenger.AddListener<Enums.PickupType>("onPowerupEnd", type =>
		{
			mEnded.Add(type);
			mEndTime = Time.time;
		});
		// The farmer hold is put on before setUp, so a bad item placed there meets a held farmer.
		if (holdFarmer)
		{
			HoldFarmer(true);
		}
		if (setUp != null)
		{
			setUp();
		}
		// Touching the goat makes it the held one that Collect drags.
		host.Touch(GameHost.ScreenPointOf(Goat1.gameObject));
		return host;
	}

	/// <summary>
	/// The junk flying loose over the field (out of every segment's list), as the bag throws it.
	/// </summary>
	private static List<JunkController> Flying()
	{
		List<JunkController> flying = new List<JunkController>();
		foreach (JunkController junk in Scroller.GetComponentsInChildren<JunkController>())
		{
			// Enabled junk whose parent is the scroller itself, not a segment, counts as flying.
			if (junk.isEnabled && junk.transform.parent == Scroller.transform)
			{
				flying.Add(junk);
			}
		}
		return flying;
	}

	/// <summary>
	/// The goats' afterimages, which the slow leaves over the field.
	/// </summary>
	private static List<UISprite> Afterimages()
	{
		List<UISprite> sprites = new List<UISprite>();
		// Only the scroller's direct children are looked at.
		foreach (Transform child in Scroller.transform)
		{
			UISprite sprite = child.GetComponent<UISprite>();
			// A sprite child without an ItemController counts as an afterimage.
			if (sprite != null && child.GetComponent<ItemController>() == null)
			{
				sprites.Add(sprite);
			}
		}
		return sprites;
	}

	/// <summary>
	/// The links of the rope upgrade's chain.
	/// </summary>
	private static UISprite[] Links()
	{
		return GameObject.Find("ChainLinks").GetComponentsInChildren<UISprite>();
	}

	/// <summary>
	/// The items of the current and next segments.
	/// </summary>
	private static List<ItemController> Items()
	{
		// A new list is built, so adding the next segment's items leaves the segment lists
		// untouched.
		List<ItemController> items = new List<ItemController>(Scroller.CurrentSegment.itemCollection.spawnedItems);
		items.AddRange(Scroller.NextSegment.itemCollection.spawnedItems);
		return items;
	}

	/// <summary>
	/// The items that are on the screen (below its top, 1.1 with their size, and above its bottom).
	/// </summary>
	private static List<ItemController> OnScreen(List<ItemController> items)
	{
		return items.FindAll(item => item.isEnabled && item.transform.position.y < 1.1f && item.transform.position.y > -1f);
	}

	/// <summary>
	/// Puts a plain bad item of the tests' own near the top of the next segment, before the goat
	/// is touched, so that the power-ups that wait for bad items ahead may spawn.
	/// </summary>
	private static BadItemController PlaceBadItem(float x)
	{
		GameObject prefab = GameObject.CreatePrefab("TestBadItem");
		UISprite sprite = prefab.AddComponent<UISprite>();
		sprite.spriteName = "bad_item";
		sprite.width = 90;
		sprite.height = 90;
		// A 40-unit collider on a 90 by 90 sprite.
		prefab.AddComponent<CircleCollider2D>().radius = 40f;
		BadItemController bad = prefab.AddComponent<BadItemController>();
		bad.springSettings = new SpringAttacher();
		bad.AddSelfToPool<ItemController>(Scroller.gameObject, 1, 1, true);
		Segment segment = Scroller.NextSegment;
		// Placed 300 below the top of the next segment's field; the spawned item is cast back to
		// the bad-item type.
		return (BadItemController)segment.badItemCollection.SpawnItem(prefab, new Vector2(x, segment.field.height - 300f));
	}

	/// <summary>
	/// Holds the farmer where he is, as the tutorial does, or lets him go again.
	/// </summary>
	private static void HoldFarmer(bool hold)
	{
		// Each hold adds one zero to both axes and each release removes one, so holds stack: after
		// two holds one release still leaves a zero, and he stays held.
		foreach (FarmerController.MultiplierSet set in new[] { FarmerController.instance.speedMultipliersX, FarmerController.instance.speedMultipliersY })
		{
			if (hold)
			{
				set.multipliers.Add(0f);
			}
			else
			{
				// Releasing when no zero is there leaves the set unchanged.
				set.multipliers.Remove(0f);
			}
		}
	}

	/// <summary>
	/// Waits for the spawn manager to put a pickup of that type on a power-up node ahead, then
	/// steers the held goat under it until it is collected (calling eachStep before each step);
	/// returns the pickup.
	/// </summary>
	private static ItemController Collect(GameHost host, Enums.PickupType type, Action eachStep = null)
	{
		ItemController pickup = null;
		// The lambda keeps the last lookup in pickup; if none appears within 15 seconds, the step
		// below would use a null pickup.
		WaitUntil(host, () => (pickup = Spawned(type)) != null, 15f);
		float y = GameHost.ScreenPointOf(Goat1.gameObject).y;
		// Steers for up to 20 seconds, until the pickup is disabled or its first collider is off.
		for (float waited = 0f; waited < 20f && pickup.isEnabled && pickup.colliders[0].enabled; waited += 0.05f)
		{
			if (eachStep != null)
			{
				eachStep();
			}
			// Only x follows the pickup; y stays at the goat's starting screen height.
			host.Drag(new Vector2(UICamera.mainCamera.WorldToScreenPoint(pickup.transform.position).x, y));
			host.Wait(0.05f);
		}
		// Fails if after 20 seconds the pickup is still enabled with its collider on.
		Assert.False(pickup.isEnabled && pickup.colliders[0].enabled);
		return pickup;
	}

	/// <summary>
	/// The pickup of that type on the ground ahead of the goats, in the current or next segment,
	/// if any.
	/// </summary>
	private static ItemController Spawned(Enums.PickupType type)
	{
		// The current segment is searched before the next, and the first match is returned.
		foreach (Segment segment in new[] { Scroller.CurrentSegment, Scroller.NextSegment })
		{
			foreach (ItemController item in segment.powerupCollection.spawnedItems)
			{
				// Only pickups above the goat count, so one already passed is not found.
				if (item.isEnabled && item.GetComponent<PickupType>().type == type && item.transform.position.y > Goat1.transform.position.y)
				{
					return item;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Waits through the rest of a timed power-up: the expire warning sounds for its last seconds,
	/// then it ends on time (in game time from its start).
	/// </summary>
	private void WaitThrough(GameHost host, TimedPowerupController controller, Enums.PickupType type)
	{
		// -1 means no warning heard; it then falls outside the range checked below.
		float warned = -1f;
		// Steps one frame at a time for at most duration plus 1 second, stopping once this type's
		// end is recorded.
		for (float waited = 0f; waited < controller.duration + 1f && !mEnded.Contains(type); waited += Engine.frameTime)
		{
			host.Wait(Engine.frameTime);
			if (warned < 0f && AudioClipManager.Instance.IsEffectPlaying(Warning))
			{
				// The warning time is measured from the power-up's start.
				warned = Time.time - mStartTime;
			}
		}
		float lasted = mEndTime - mStartTime;
		// With a duration of 10 and a threshold of 3, the warning must begin between 6.95 and 7.05
		// seconds after the start.
		Assert.InRange(warned, controller.duration - controller.expireWarningThreshold - 0.05f, controller.duration - controller.expireWarningThreshold + 0.05f);
		// The same 0.05 tolerance applies to the run, which for 10 seconds must last between 9.95
		// and 10.05.
		Assert.InRange(lasted, controller.duration - 0.05f, controller.duration + 0.05f);
		// The warning stops once the power-up has wound down (at once for most).
		WaitUntil(host, () => !AudioClipManager.Instance.IsEffectPlaying(Warning), 1f);
	}

	/// <summary>
	/// The game logged no error and no warning (a sound played by a name nobody registered is one).
	/// </summary>
	private static void NoTrouble(StringWriter log)
	{
		// Checks the logged text for the substrings "Error:" and "Warning:".
		Assert.DoesNotContain("Error:", log.ToString());
		Assert.DoesNotContain("Warning:", log.ToString());
	}
}

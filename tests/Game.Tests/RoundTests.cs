/*
 * These tests play rounds in the "game" scene. They cover the first round's tip segments and
 * tutorial flag, the difficulty and speed ramp, the goat pair and its saved wearables, the
 * touch-to-run pause, eating junk and candy, the farmer's chase and catch, and the chain.
 * ReturningPlayer saves a seen tutorial and restarts before booting, so the round starts without
 * tips; it can also tune FieldSettings first. Hold keeps the pointer down on a goat, and NextJunk
 * picks the next target to drag toward. Several tests capture the log and assert that nothing was
 * logged with "Error:".
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Play;

public class RoundTests
{
	/// <summary>
	/// Every SecurePlayerPrefs read and write here uses this key. The later-run test depends on the
	/// game reading back what is written with it.
	/// </summary>
	private const string PrefsKey = "PREFS_HASH_KEY_PLACEHOLDER";

	[Fact]
	public void AFirstRoundRunsTheTipSegmentsFirstAndMarksTheTutorialSeenWhenTheyEnd()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = Fresh.Boot("game");
			SegmentScroller scroller = UnityEngine.Object.FindObjectOfType<SegmentScroller>();
			Assert.Equal("Tips", scroller.CurrentSegment.LoadedData.fileName);
			// The round starts in the Tips file, and the next segment is its second one, at index
			// 1.
			Assert.Equal(1, scroller.NextSegment.LoadedData.index);
			Assert.NotEmpty(scroller.CurrentSegment.itemCollection.spawnedItems);
			string shown = host.Show();
			Assert.Contains("TutorialMessage \"" + Localization.Get("TUTORIAL_TEXT_0") + "\"", shown);
			Assert.Contains("TipText \"" + Localization.Get("TUTORIAL_TEXT_1") + "\"", shown);
			Assert.Contains("Count [header_intro_ready]", shown);
			Assert.True(AudioClipManager.Instance.IsEffectPlaying("vo_tutorial_0"));

			// Holding a goat starts the count. After 1.5 s it shows go, the tutorial message is
			// gone and the scroll is at its starting speed.
			Hold(host, Goat1);
			host.Wait(1.5f);
			Assert.Contains("Count [header_intro_go]", host.Show());
			Assert.Null(GameObject.Find("TutorialMessage"));
			Assert.Equal(Assets.FieldSettings.scrollSpeedStart, scroller.CurrentSpeed);

			// Each tip's voice plays as its box scrolls onto the screen.
			bool[] heard = new bool[SegmentDataLoader.tipSegmentCount];
			// The loop polls every 0.1 s, for up to 40 s, until the tutorial is marked seen. The
			// |= keeps a voice once it has been heard, since a clip can end before the next poll.
			// Index 0 is skipped because it was checked at the start.
			for (float waited = 0f; waited < 40f && GameData.tutorialViewed != true; waited += 0.1f)
			{
				host.Wait(0.1f);
				for (int i = 1; i < heard.Length; i++)
				{
					heard[i] |= AudioClipManager.Instance.IsEffectPlaying("vo_tutorial_" + i);
				}
			}
			Assert.True(GameData.tutorialViewed);
			// Only indexes 1 to the end are checked.
			Assert.DoesNotContain(false, new ArraySegment<bool>(heard, 1, heard.Length - 1));
			Assert.Equal("Tips", scroller.CurrentSegment.LoadedData.fileName);
			// When the flag is set the last tip is current, and the first difficulty segment
			// follows.
			Assert.Equal(SegmentDataLoader.tipSegmentCount - 1, scroller.CurrentSegment.LoadedData.index);
			Assert.Equal("Difficulty1", scroller.NextSegment.LoadedData.fileName);
			// The last tip hands out a power-up, the rope upgrade when nothing is unlocked.
			ItemController pickup = Assert.Single(scroller.CurrentSegment.powerupCollection.spawnedItems);
			// With nothing unlocked, the last tip's single power-up is the rope upgrade.
			Assert.Equal(Enums.PickupType.ROPE_UPGRADE, pickup.GetComponent<PickupType>().type);
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	[Fact]
	public void ARoundScrollsSegmentsOfRisingDifficultyEverFaster()
	{
		using (StringWriter log = Capture())
		{
			// The whole ramp in 8 s instead of two minutes.
			GameHost host = ReturningPlayer(settings => settings.timeToMaxDifficulty = 8f);
			SegmentScroller scroller = UnityEngine.Object.FindObjectOfType<SegmentScroller>();
			// A returning player's first segment holds no junk, and the next segment has no tip
			// box.
			Assert.Empty(scroller.CurrentSegment.itemCollection.spawnedItems);
			Assert.Null(scroller.NextSegment.tipBox);
			Assert.Equal("Difficulty1", scroller.NextSegment.LoadedData.fileName);
			Assert.Null(GameObject.Find("TutorialMessage"));

			Hold(host, Goat1);
			// Six seconds of the 8 s ramp raise the difficulty above 1 and the speed by more than
			// 10.
			host.Wait(6f);

			Assert.True(GameData.currentDifficulty > 1);
			// The next segment is never easier than the current difficulty.
			Assert.True(scroller.NextSegment.LoadedData.difficulty >= GameData.currentDifficulty);
			Assert.StartsWith("Difficulty", scroller.NextSegment.LoadedData.fileName);
			Assert.True(scroller.CurrentSpeed > Assets.FieldSettings.scrollSpeedStart + 10f);
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	[Fact]
	public void AFirstRunTiesAGoatAndItsPartnerTogetherAndKeepsThePair()
	{
		GameHost host = Fresh.Boot("game");
		Character first = Goat1;
		Character second = Goat2;

		// The second goat is the first one's partner.
		Assert.Same(first.info.partner, second.info);
		Assert.Equal(first.info.name, SecurePlayerPrefs.GetString("character1", string.Empty, PrefsKey));
		Assert.Equal(second.info.name, SecurePlayerPrefs.GetString("character2", string.Empty, PrefsKey));
		// The default passed is true, so this passes only if the game wrote false.
		Assert.False(SecurePlayerPrefs.GetBool("first_run", true, PrefsKey));
		Assert.IsType<CharacterDroppedState>(first.stateMachine.currentState);
		Assert.IsType<CharacterDroppedState>(second.stateMachine.currentState);
		Assert.Contains("Body [" + first.info.prefix + "body_default]", host.Show());
		// The default hat sprite is present but hidden.
		Assert.Contains("Hat [" + Character.DEFAULT_HAT_SPRITE + "] (hidden)", host.Show());

		Assert.Same(first.transform, Rope.Current.head);
		Assert.Same(second.transform, Rope.Current.tail);
		// A short wait lets the rope's line catch up. Its first and last points must then lie
		// within 0.01 of the two goats.
		host.Wait(0.1f);
		Vector2[] line = Rope.Current.line.rectTransform.GetComponent<EdgeCollider2D>().points;
		Assert.True((line[0] - (Vector2)first.transform.position).magnitude < 0.01f);
		Assert.True((line[line.Length - 1] - (Vector2)second.transform.position).magnitude < 0.01f);
	}

	[Fact]
	public void ALaterRunBringsTheSavedGoatsInTheirSavedWearables()
	{
		// The prefs are written and saved to disk between Start and Restart, so the next boot
		// reads them as a later run.
		Fresh.Start();
		SecurePlayerPrefs.SetBool("first_run", false, PrefsKey);
		SecurePlayerPrefs.SetString("character1", "goat03", PrefsKey);
		SecurePlayerPrefs.SetString("character2", "goat06", PrefsKey);
		SecurePlayerPrefs.SetString("character1-headwear", "wear_head02", PrefsKey);
		SecurePlayerPrefs.SetString("character2-eyewear", "wear_eye01", PrefsKey);
		SecurePlayerPrefs.SetString("character2-misc", "wear_misc01", PrefsKey);
		PlayerPrefs.Save();
		Fresh.Restart();
		GameHost host = new GameHost();
		host.Boot("game");

		Assert.Equal("goat03", Goat1.info.name);
		Assert.Equal("goat06", Goat2.info.name);
		string shown = host.Show();
		Assert.Contains("Hat [wear_head02]\n", shown);
		Assert.Contains("Glasses [wear_eye01]\n", shown);
		Assert.Contains("Mask [wear_misc01]\n", shown);
		// Goat one has no eyewear saved, so its default glasses stay hidden.
		Assert.Contains("Glasses [" + Character.DEFAULT_GLASSES_SPRITE + "] (hidden)", shown);
	}

	[Fact]
	public void TouchingAGoatPlaysTheRoundAndLettingGoEasesItIntoAPause()
	{
		GameHost host = ReturningPlayer();
		SegmentScroller scroller = UnityEngine.Object.FindObjectOfType<SegmentScroller>();
		UIPanel overlay = GameObject.Find("NoTouchOverlay").GetComponent<UIPanel>();
		host.Wait(1f);
		// Before any touch the field does not scroll, and the prompt is shown.
		Assert.False(scroller.enabled);
		Assert.Contains("Prompt \"Touch a goat to run\"\n", host.Show());
		// Focus comes as the player starts; a touch still takes the one goat.
		overlay.SendMessage("OnApplicationFocus", true);

		// The point comes from the goat's screen position, so the touch lands on the goat.
		Vector2 point = GameHost.ScreenPointOf(Goat1.gameObject);
		host.Touch(point);
		Assert.IsType<CharacterGrabbedState>(Goat1.stateMachine.currentState);
		Assert.True(scroller.enabled);
		// Dragging 200 px to the right moves the held goat, and the other goat follows.
		host.Drag(point + new Vector2(200f, 0f));
		host.Wait(1.2f);
		Assert.Equal(0f, overlay.alpha);
		Assert.True(Goat1.transform.localPosition.x > 150f);
		Assert.IsType<CharacterFollowState>(Goat2.stateMachine.currentState);

		// On release, time eases down rather than stopping at once: it is between 0.1 and 0.9
		// after 0.5 s, and at 0 after 1.2 s.
		host.Release();
		host.Wait(0.5f);
		Assert.InRange(Time.timeScale, 0.1f, 0.9f);
		host.Wait(0.7f);
		Assert.Equal(0f, Time.timeScale);
		Assert.IsType<CharacterPausedState>(Goat1.stateMachine.currentState);
		Assert.IsType<CharacterPausedState>(Goat2.stateMachine.currentState);
		Assert.False(scroller.enabled);
		Assert.Equal(1f, overlay.alpha);
		// The ground's position is taken while paused, and it has not moved a second later.
		Vector3 ground = scroller.CurrentSegment.transform.position;
		host.Wait(1f);
		Assert.Equal(ground, scroller.CurrentSegment.transform.position);

		// The screen-wide catch takes a touch anywhere and gives it to the nearer goat.
		host.Touch(new Vector2(900f, 1500f));
		// A touch far from both goats still grabs the first goat and restarts the scroll.
		Assert.IsType<CharacterGrabbedState>(Goat1.stateMachine.currentState);
		Assert.True(scroller.enabled);
		host.Wait(1.1f);
		// Time is back to full speed within 1.1 s.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0f, overlay.alpha);
	}

	[Fact]
	public void ADraggedGoatEatsJunkAndCandyForScoreAndCombo()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = Fresh.Boot("game");
			SegmentScroller scroller = UnityEngine.Object.FindObjectOfType<SegmentScroller>();
			Vector2 point = GameHost.ScreenPointOf(Goat1.gameObject);
			host.Touch(point);
			bool announced = false;
			int bestCombo = 0;
			// The loop runs for up to 10 s or until 10 junk are eaten. Each step drags the goat to
			// the next junk's screen x, keeping the touch's y.
			for (float time = 0f; time < 10f && GameData.collectedJunk < 10; time += 0.1f)
			{
				ItemController junk = NextJunk(scroller);
				if (junk != null)
				{
					host.Drag(new Vector2(UICamera.mainCamera.WorldToScreenPoint(junk.transform.position).x, point.y));
				}
				host.Wait(0.1f);
				// Both samples are kept across steps, because the voice can end and the combo can
				// reset before the loop finishes.
				announced |= AudioClipManager.Instance.IsEffectPlaying(Announcer.VO_10_JUNK);
				bestCombo = Math.Max(bestCombo, ScoreLabel.Current.currentCombo);
			}
			host.Wait(0.4f);
			Assert.True(GameData.collectedJunk >= 10);
			Assert.True(announced);
			Assert.True(AudioClipManager.Instance.IsEffectPlaying("goat_chew"));
			string shown = host.Show();
			Assert.Contains("ScoreText \"" + GameData.collectedJunk + "\"", shown);
			Assert.Contains("ComboText \"x" + ScoreLabel.Current.currentCombo + "\"", shown);

			// Candy, as the power-ups put it on the ground, is eaten the same way and counted too.
			UILabel counter = new GameObject("CandyCounter").AddComponent<UILabel>();
			Assets.Candy.GetComponent<ItemController>().AddSelfToPool<ItemController>(scroller.gameObject, 2, 1, true);
			Segment segment = scroller.CurrentSegment;
			// The candy is spawned 0.15 world units above the goat, converted into the segment's
			// local coordinates, so the goat reaches it almost at once.
			CandyJunkController candy = (CandyJunkController)segment.SpawnItem(Assets.Candy, segment.transform.InverseTransformPoint(Goat1.transform.position + Vector3.up * 0.15f));
			// The candy writes its count to this label, which the test reads back.
			candy.counterLabel = counter;
			host.Wait(0.5f);
			Assert.Equal(1, GameData.collectedCandy);
			Assert.Equal("1", counter.text);
			Assert.False(candy.isEnabled);

			// Junk that gets past the goats ends the combo, which the score shows as it goes.
			host.Drag(new Vector2(40f, point.y));
			// Dragging to x 40 takes the goat away from the junk. Junk that gets past the goats
			// drops the combo to 0.
			WaitUntil(host, () => ScoreLabel.Current.currentCombo == 0, 10f);
			Assert.Contains("FinalComboText \"" + Localization.Get("COMBO") + " x", host.Show());
			// The saved best combo is at least the highest one sampled during the loop.
			Assert.True(GameData.highestCombo >= bestCombo);
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	[Fact]
	public void TheFarmerChasesTheNearerGoatAndCatchingItEndsTheRound()
	{
		using (StringWriter log = Capture())
		{
			GameHost host = ReturningPlayer();
			FarmerController farmer = FarmerController.instance;
			SegmentScroller scroller = UnityEngine.Object.FindObjectOfType<SegmentScroller>();
			Vector2 point = GameHost.ScreenPointOf(Goat1.gameObject);
			host.Touch(point);
			// The farmer stays disabled until the round has gone on for a while.
			Assert.False(farmer.enabled);

			// Breaking the fence sets him going: a taunt, and back off the screen first.
			WaitUntil(host, () => farmer.enabled, 5f);
			Assert.True(FarmerController.IsTaunting);
			// He first taunts, then moves below local y −1250 before he chases.
			WaitUntil(host, () => farmer.transform.localPosition.y < -1250f, 1f);

			// He heads for the goat behind, which follows the one held to the right.
			host.Drag(point + new Vector2(300f, 0f));
			// Dragging 300 px right leaves the second goat behind, and the farmer moves toward it.
			host.Wait(2f);
			Assert.True(farmer.transform.localPosition.x > 100f);
			Assert.True(farmer.transform.localPosition.y > -1200f);

			// A bad item speeds him up and slows the field for a while.
			Messenger.Broadcast("onBadItemCollected");
			// His speed gets the reciprocal of the field's slowdown. For example, a slowdown of
			// 0.5 would put 2 in his list.
			Assert.Contains(1f / Assets.FieldSettings.badItemSlowdownMultiplier, farmer.speedMultipliersY.multipliers);
			Assert.Equal(Assets.FieldSettings.badItemSlowdownMultiplier, scroller.speedMultiplier, 3);
			Assert.Contains("Head [" + Goat1.info.hotSprite + "_head]", host.Show());

			// The overlay is gone once the round has ended.
			WaitUntil(host, () => GameObject.Find("NoTouchOverlay") == null, 10f);
			Vector3 caught = farmer.transform.position;
			// The goat he caught is the one nearer to him, the second goat.
			Assert.True(Vector3.Distance(caught, Goat2.transform.position) < Vector3.Distance(caught, Goat1.transform.position));
			Assert.True(AudioClipManager.Instance.IsEffectPlaying(GameManager.Instance.gameOverSound.referenceName));
			Assert.False(Rope.Current.line.active);
			// The final score equals the junk eaten.
			Assert.Equal(GameData.collectedJunk, GameData.score);
			host.Wait(4f);
			Assert.Equal("gameover", Application.loadedLevelName);
			Assert.DoesNotContain("Error:", log.ToString());
		}
	}

	[Fact]
	public void AChainTakesTheFarmersCatchAndTheRoundEndsIfHeStillHoldsOnAfterIt()
	{
		GameHost host = ReturningPlayer();
		int breaks = 0;
		bool over = false;
		// Both listeners are added before the hold, so no break or game over is missed.
		Messenger.AddListener("onChainBroken", () => breaks++);
		Messenger.AddListener("onGameOver", () => over = true);
		Hold(host, Goat1);
		// As the rope upgrade does.
		Rope.Current.ActivateChain();

		// The chain breaks once, and the round goes on for at least 1.5 s more. It then ends
		// within 2 s, with the chain no longer active.
		WaitUntil(host, () => breaks > 0, 15f);
		Assert.Equal(1, breaks);
		Assert.False(over);
		host.Wait(1.5f);
		Assert.Equal(1, breaks);
		Assert.False(over);
		WaitUntil(host, () => over, 2f);
		Assert.False(Rope.Current.chainActive);
	}

	/// <summary>
	/// A round of a player who has seen the tutorial, with the field tuned first if asked.
	/// </summary>
	private static GameHost ReturningPlayer(Action<FieldSettings> tune = null)
	{
		// The flag is saved before the restart, so the round boots as a returning player's.
		Fresh.Start();
		GameData.tutorialViewed = true;
		GameData.Save();
		Fresh.Restart();
		// Tuning happens after the restart, so the restart cannot undo it, and before boot, so the
		// round uses the tuned field.
		if (tune != null)
		{
			tune(Assets.FieldSettings);
		}
		GameHost host = new GameHost();
		host.Boot("game");
		return host;
	}

	/// <summary>
	/// Presses the pointer on a goat and keeps it down.
	/// </summary>
	private static void Hold(GameHost host, Character goat)
	{
		// Touch is not followed by Release, so the pointer stays down and the goat stays held.
		host.Touch(GameHost.ScreenPointOf(goat.gameObject));
	}

	/// <summary>
	/// The lowest junk still on the ground ahead of the held goat.
	/// </summary>
	private static ItemController NextJunk(SegmentScroller scroller)
	{
		ItemController next = null;
		foreach (Segment segment in scroller.segments)
		{
			foreach (ItemController item in segment.itemCollection.spawnedItems)
			{
				float y = item.transform.position.y;
				// The target must be enabled and more than 0.05 above the goat, and the lowest one
				// wins. With the goat at y 1.0, items at 1.03, 1.2 and 1.5 give 1.2.
				if (item.isEnabled && y > Goat1.transform.position.y + 0.05f && (next == null || y < next.transform.position.y))
				{
					next = item;
				}
			}
		}
		return next;
	}
}

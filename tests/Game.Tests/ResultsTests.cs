/*
 * These tests exercise the results screen in the "gameover" scene. They cover the score tally, the
 * coin bank, the best score and announcer lines, the crate meter's gift screen, the one-time
 * power-up tutorial, and the play-again and home buttons. Round stands in for a played round: it
 * writes the round's counts into GameData, broadcasts onNewGameStart and onGameOver, and waits for
 * the loading panel to appear and then go. The console log is captured when each test instance is
 * built, and Dispose puts the console back; most tests then assert that nothing was logged with
 * "Error:". Until steps 1/60 s frames and returns whether its condition came true, while
 * Play.WaitUntil asserts it instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class ResultsTests : IDisposable
{
	/// <summary>
	/// Until and the tally loop advance the host by this single 60 fps frame.
	/// </summary>
	private const float Frame = 1f / 60f;

	/// <summary>
	/// What the game logs during the test.
	/// </summary>
	private readonly StringWriter mLog = Capture();

	/// <summary>
	/// xUnit disposes the instance after each test. Disposing the captured log sets Console.Out
	/// back to the writer it replaced.
	/// </summary>
	public void Dispose()
	{
		mLog.Dispose();
	}

	[Fact]
	public void TheRoundsCountsTallyUpIntoTheScoreAndItsCoinsFlyIntoTheBankAndAreSaved()
	{
		GameHost host = Menu();
		FinalScoreDisplay display = Round(host, 12, 4, 4, 2);
		HashSet<string> tally = new HashSet<string>();
		HashSet<string> scores = new HashSet<string>();
		HashSet<string> bank = new HashSet<string>();
		UILabel bankLabel = display.coinsBankLabel.GetComponent<UILabel>();
		// The loop ends when the skip button goes inactive, which is when the tally finishes, or
		// after 12 s. Labels are sampled every frame because their passing values last only a few
		// frames.
		for (float waited = 0f; waited < 12f && display.skipAnimationGameObject.activeSelf; waited += Frame)
		{
			host.Wait(Frame);
			tally.Add(display.coinsEarnedLabel.text);
			scores.Add(display.currentScoreLabel.text);
			bank.Add(bankLabel.text);
		}

		// Worked through: score 12 junk + 4 + 4 + 2 = 22. The coins earned are +11, so the bank
		// goes 35 → 46. In every case shown in these tests the coins are half the score.
		Assert.Subset(tally, new HashSet<string> { "Junk: 12", "Candy bonus: 4", "Net bonus: 4", "Best combo: 2", "+11" });
		Assert.Subset(scores, new HashSet<string> { "0", "12", "16", "20", "22" });
		Assert.Subset(bank, new HashSet<string> { "35", "40", "46" });
		Assert.Contains("Score \"22\"", host.Show());
		Assert.Contains("BankCoins \"46\"", host.Show());
		Assert.Equal(46, GameData.coins);
		// The full bar is 600 wide (see the gift test). Thirty junk leave 5 after the first crate,
		// so that crate needs 25, and 22 junk give 22 / 25 × 600 = 528.
		Assert.Equal(528, display.prizeBar.width);
		Assert.DoesNotContain("Error:", mLog.ToString());

		// After a restart, the coins, the best score and the prize junk are still there, which
		// shows they were saved.
		Fresh.Restart();
		Assert.Equal(46, GameData.coins);
		Assert.Equal(22, GameData.highScore);
		Assert.Equal(22, GameData.prizeJunkBank);
	}

	[Fact]
	public void AFirstRoundQuitOnTheResultsScreenBeforeTheTallyEndsIsKeptAfterARestart()
	{
		// This is a real first round. The goat is touched and never moved, and the test waits up
		// to 120 s for the round to end and the results to load.
		GameHost host = Fresh.Boot("game");
		host.Touch(GameHost.ScreenPointOf(Goat1.gameObject));
		WaitUntil(host, () => Application.loadedLevelName == "gameover", 120f);
		FinalScoreDisplay display = UnityEngine.Object.FindObjectOfType<FinalScoreDisplay>();
		// The best follows the score as the tally counts it up; the coins come from the whole round.
		WaitUntil(host, () => GameData.score > 0, 5f);
		Assert.True(display.skipAnimationGameObject.activeSelf);
		int best = GameData.highScore;
		// finalCoinCount is read by name through Stage.Get.
		int coins = (int)Stage.Get(display, "finalCoinCount");
		Assert.True(best > 0);
		Assert.True(coins > 35);

		// Quitting mid-tally must still keep the best, the coins and the tutorial flag.
		host.Execute("quit");
		Fresh.Restart();
		Assert.Equal(best, GameData.highScore);
		Assert.Equal(coins, GameData.coins);
		Assert.True(GameData.tutorialViewed);
		Assert.DoesNotContain("Error:", mLog.ToString());
	}

	[Fact]
	public void EscapeSkipsTheTallyToItsEnd()
	{
		GameHost host = Menu();
		FinalScoreDisplay display = Round(host, 20, 0, 0, 0);
		Until(host, () => GameData.score > 0, 3f);

		// Escape jumps the tally to its end in one go: score 20, +10 coins, and a bank of 35 + 10
		// = 45.
		host.Key(KeyCode.Escape);

		Assert.False(display.skipAnimationGameObject.activeSelf);
		Assert.Equal("20", display.currentScoreLabel.text);
		Assert.Equal("+10", display.coinsEarnedLabel.text);
		Assert.Equal("45", display.coinsBankLabel.GetComponent<UILabel>().text);
		// Four more seconds change nothing, and the coins are paid once (45, not 55).
		host.Wait(4f);
		Assert.Equal("+10", display.coinsEarnedLabel.text);
		Assert.Equal(45, GameData.coins);
		Assert.Equal(20, GameData.highScore);
		Assert.Equal(20, GameData.prizeJunkBank);
		Assert.DoesNotContain("Error:", mLog.ToString());
	}

	[Fact]
	public void AScoreAboveTheBestIsSavedAsTheNewBestWithTheRibbonAndTheAnnouncer()
	{
		GameHost host = Menu();
		// The best is set before the round, so 22 beats 15.
		GameData.highScore = 15;
		FinalScoreDisplay display = Round(host, 12, 4, 4, 2);
		Until(host, () => !display.skipAnimationGameObject.activeSelf, 12f);
		// The ribbon's position is taken when the tally ends, so its later move can be detected.
		Vector3 ribbon = display.highScoreRibbon.transform.localPosition;

		Assert.True(Until(host, () => display.newBestScoreLabel.enabled, 1f));
		Assert.Contains("NewBest \"New best!\"", host.Show());
		Assert.True(Until(host, () => Announcer.HIGH_SCORE.Any(AudioClipManager.Instance.IsEffectPlaying), 3f));
		Assert.NotEqual(ribbon, display.highScoreRibbon.transform.localPosition);
		host.Wait(3f);
		Assert.False(display.newBestScoreLabel.enabled);
		// The label puts an NGUI colour tag before the new best.
		Assert.Equal("Best: [003366FF]22", display.highScoreLabel.text);
		Assert.DoesNotContain("Error:", mLog.ToString());

		Fresh.Restart();
		Assert.Equal(22, GameData.highScore);
	}

	[Fact]
	public void TheAnnouncerSaysWhatTheScoreIsWorthAgainstTheBest()
	{
		GameHost host = Menu();
		// A first score of 10 with no best before it plays the best-ever line.
		Skipped(host, Round(host, 10, 0, 0, 0));
		Assert.True(Until(host, () => AudioClipManager.Instance.IsEffectPlaying(Announcer.VO_BEST_SCORE_EVER), 3f));

		// A score of 6 against a best of 10 plays an almost line and leaves the best at 10.
		FinalScoreDisplay almost = Skipped(host, Round(host, 6, 0, 0, 0));
		Assert.True(Until(host, () => Announcer.ALMOST_HIGH_SCORE.Any(AudioClipManager.Instance.IsEffectPlaying), 3f));
		Assert.False(almost.newBestScoreLabel.enabled);
		Assert.Equal(10, GameData.highScore);

		// A round with nothing to count still runs the tally to its end.
		GameData.highScore = 30;
		// The best is raised to 30, so this empty round cannot beat it.
		FinalScoreDisplay nothing = Round(host, 0, 0, 0, 0);
		Assert.True(Until(host, () => !nothing.skipAnimationGameObject.activeSelf, 6f));
		Assert.Equal("0", nothing.coinsEarnedLabel.text);
		Assert.True(Until(host, () => Announcer.SCORE_TALLY_COMPLETE.Any(AudioClipManager.Instance.IsEffectPlaying), 3f));
		Assert.Equal(30, GameData.highScore);
		Assert.DoesNotContain("Error:", mLog.ToString());
	}

	[Fact]
	public void AFullCrateMeterOpensTheGiftScreenWhoseCoinsOrPowerupArePrized()
	{
		GameHost host = Menu();
		FinalScoreDisplay display = Round(host, 30, 0, 0, 0);
		OpenGiftScreen gift = display.openGiftScreen;
		Assert.True(Until(host, () => gift.isShowing, 6f));
		// The gift screen stops game time while it is open.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(600, display.prizeBar.width);
		Assert.Contains("GiftCrate [crate]\n", host.Show());

		Assert.True(host.Click("GiftCrate"));
		Assert.True(Until(host, () => GameObject.Find("CloseButton") != null, 4f));
		// The prize is measured against the 35 a new player starts with.
		int prize = GameData.coins - 35;
		Assert.InRange(prize, 20, 40);
		Assert.Equal(0, prize % 10);
		Assert.Contains("PrizeCoins [prize_coins]\n", host.Show());
		Assert.Contains("GiftBankCoins \"" + GameData.coins + "\"", host.Show());
		// After the first crate, the next one needs 50 junk.
		Assert.Equal(50, PrizeData.GetNextToUnlock().junkNeeded);

		Assert.True(host.Click("CloseButton"));
		Assert.False(gift.isShowing);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Until(host, () => !display.skipAnimationGameObject.activeSelf, 12f));
		// Once the screen closes, the tally resumes and adds the round's 15 on top of the prize.
		Assert.Equal(35 + prize + 15, GameData.coins);
		Assert.Equal(5, GameData.prizeJunkBank);

		// The next crate holds a power-up; Escape opens it and closes the screen.
		display = Round(host, 45, 0, 0, 0);
		// The 5 left over plus these 45 reach the 50 the next crate needs.
		Assert.True(Until(host, () => display.openGiftScreen.isShowing, 6f));
		host.Key(KeyCode.Escape);
		Assert.True(Until(host, () => GameObject.Find("CloseButton") != null, 4f));
		// This crate's prize unlocks the vacuum power-up.
		PowerupData.PowerupInfo vacuum = PowerupData.GetPowerupdata(Enums.PickupType.VACUUM);
		Assert.False(vacuum.locked);
		Assert.Contains("PrizePowerup [" + vacuum.icon + "]", host.Show());
		Assert.Contains("PrizeName \"" + vacuum.name + "\"", host.Show());
		host.Key(KeyCode.Escape);
		Assert.False(display.openGiftScreen.isShowing);
		Assert.DoesNotContain("Error:", mLog.ToString());
	}

	[Fact]
	public void ASecondGiftOnTheSameScreenFliesItsCoinsAndKeepsTheFirstOnes()
	{
		GameHost host = Menu();
		FinalScoreDisplay display = Round(host, 30, 0, 0, 0);
		Until(host, () => display.openGiftScreen.isShowing, 6f);
		host.Click("GiftCrate");
		Until(host, () => GameObject.Find("CloseButton") != null, 4f);
		int first = GameData.coins - 35;
		host.Click("CloseButton");

		// The meter awards one crate per screen; the screen's OpenGift opens another.
		display.OpenGift();
		// OpenGift shows the screen at once, without running any frames.
		Assert.True(display.openGiftScreen.isShowing);
		host.Click("GiftCrate");
		Assert.True(Until(host, () => GameObject.Find("CloseButton") != null, 4f));
		// Only the second prize is taken here, by removing the start coins and the first prize.
		int second = GameData.coins - 35 - first;
		Assert.True(host.Click("CloseButton"));
		host.Key(KeyCode.Escape);

		// The tally's 15 and both prizes all count; the second gift does not lose the first.
		Assert.Equal(35 + 15 + first + second, GameData.coins);
		Assert.DoesNotContain("Error:", mLog.ToString());
	}

	[Fact]
	public void TheFirstViewShowsThePowerupTutorialOnceThenTheButtonsLeadHomeAndIntoTheNextRound()
	{
		GameHost host = Menu();
		FinalScoreDisplay first = Round(host, 6, 2, 2, 2);
		// The first results view waits up to 20 s for the tutorial panel. Both buttons stay
		// disabled while it is up.
		Assert.True(Until(host, () => first.tutorialPanel.alpha >= 1f, 20f));
		Assert.Contains("TutorialText", host.Show());
		Assert.False(first.playAgainButton.isEnabled);
		Assert.False(first.homeButton.isEnabled);
		Assert.True(AudioClipManager.Instance.IsEffectPlaying("VO-PowerupTutorial"));
		host.Key(KeyCode.Escape);
		host.Wait(2f);
		Assert.Equal("store", Application.loadedLevelName);

		FinalScoreDisplay second = Round(host, 1, 0, 0, 0);
		// The tutorial does not appear on a later results view.
		Assert.Null(GameObject.Find("PowerupTutorial"));
		Assert.True(second.playAgainButton.isEnabled);
		Assert.True(host.Click("HomeButton"));
		host.Wait(2f);
		Assert.Equal("main", Application.loadedLevelName);

		Round(host, 1, 0, 0, 0);
		int starts = 0;
		// The listener is added after Round's own broadcast, so it counts only the round that
		// play-again starts.
		Messenger.AddListener("onNewGameStart", () => starts++);
		Assert.True(host.Click("PlayAgainButton"));
		host.Wait(2f);
		Assert.Equal("game", Application.loadedLevelName);
		Assert.Equal(1, starts);

		// Once the game's own tutorial has been seen, the next round starts with the power-up choice.
		GameData.tutorialViewed = true;
		Round(host, 1, 0, 0, 0);
		starts = 0;
		Assert.True(host.Click("PlayAgainButton"));
		host.Wait(2f);
		Assert.Equal("powerupselect", Application.loadedLevelName);
		// Play-again then goes to the power-up select screen, and no round starts yet.
		Assert.Equal(0, starts);
		Assert.DoesNotContain("Error:", mLog.ToString());
	}

	/// <summary>
	/// A round as the power-up choice starts it and the round leaves it: the choice clears the
	/// round's coin flag, the round counts into the game data, and its end loads the results behind
	/// the game manager's fader.
	/// </summary>
	private static FinalScoreDisplay Round(GameHost host, int junk, int candy, int net, int combo)
	{
		// The coin flag is cleared as the power-up choice would clear it, so the results screen
		// pays this round's coins.
		GameData.coinsEarned = false;
		Messenger.Broadcast("onNewGameStart");
		GameData.collectedJunk = junk;
		GameData.collectedCandy = candy;
		GameData.mostCollectedInNetAtOnce = net;
		GameData.highestCombo = combo;
		// The score is set equal to the junk, matching the check in RoundTests that the score
		// equals the junk collected when a round ends.
		GameData.score = junk;
		// A round never ends where goats only stand for show (the menu, the store).
		if (CharacterSpawner.Current != null && Application.loadedLevelName != "game")
		{
			// A frame on the loading scene moves the test off the scene with display goats before
			// onGameOver is sent.
			Application.LoadLevel("loading");
			host.Wait(Frame);
		}
		Messenger.Broadcast("onGameOver");
		// The loading panel must appear within 4 s and be gone within 2 s more, by which point the
		// results scene is loaded.
		Assert.True(Until(host, () => GameObject.Find("loadingPanel(Clone)") != null, 4f));
		Assert.True(Until(host, () => GameObject.Find("loadingPanel(Clone)") == null, 2f));
		Assert.Equal("gameover", Application.loadedLevelName);
		return UnityEngine.Object.FindObjectOfType<FinalScoreDisplay>();
	}

	/// <summary>
	/// Skips the tally with Escape once it has begun.
	/// </summary>
	private static FinalScoreDisplay Skipped(GameHost host, FinalScoreDisplay display)
	{
		Until(host, () => GameData.score > 0, 3f);
		host.Key(KeyCode.Escape);
		return display;
	}

	/// <summary>
	/// Runs frames until the condition holds, for at most that many seconds; tells whether it came
	/// true.
	/// </summary>
	private static bool Until(GameHost host, Func<bool> condition, float seconds)
	{
		// The condition is checked before each frame, so it returns true at once when the
		// condition already holds. With 1 s it runs about 60 frames before returning false.
		for (float waited = 0f; !condition(); waited += Frame)
		{
			if (waited >= seconds)
			{
				return false;
			}
			host.Wait(Frame);
		}
		return true;
	}
}

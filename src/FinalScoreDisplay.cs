/*
 * Runs the end-of-round results screen. Awake works out the final score, coin total and prize bank
 * before anything changes. Start then runs a chain of tally stages (junk, candy, net, combo, then
 * coins), where each stage's slide-in tween calls the next step when it finishes. Each tally loop
 * moves its GameData counter into GameData.score and the prize bank one frame at a time, while
 * Update mirrors the running score, fills the prize bar and opens the gift screen once the bank
 * reaches the next prize's threshold. The coin stage flies tokens into the bank and then runs the
 * final high score step: save, announcer, new-best animation and first-view tutorial.
 * EndAnimation, reached from Escape, an app pause or a public call, jumps straight to the
 * precomputed final values.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using System;

public class FinalScoreDisplay : MonoBehaviour
{
	/// <summary>
	/// Localization keys for the tally label prefixes. Each is looked up through Localization.Get
	/// every time a label is written.
	/// </summary>
	private const string mComboBonusLocalizationString = "COMBO_BONUS";
	private const string mJunkTallyLocalizationString = "JUNK_TALLY";
	private const string mNetBonusLocalizationString = "NET_BONUS";
	private const string mCandyBonusLocalizationString = "CANDY_BONUS";
	/// <summary>
	/// Passed with every SecurePlayerPrefs get and set of the gameover-screen-viewed flag. Reads
	/// and writes only agree when they use this same key.
	/// </summary>
	private const string mSecurePrefsKey = "SECURE_PREFS_KEY_PLACEHOLDER";

	public UILabel currentScoreLabel;
	public UILabel highScoreLabel;
	public UILabel newBestScoreLabel;
	public CoinsBankLabel coinsBankLabel;
	public UILabel coinsEarnedLabel;
	public UISprite currencySprite;
	public UISprite highScoreRibbon;
	public UISprite prizeBar;
	public FlyCopyTo flyCoin;
	public UIButton giftBox;
	public GameObject skipAnimationGameObject;
	public GameObject confettiPrefab;
	public UIButton playAgainButton;
	public UIButton storeButton;
	public UIButton homeButton;
	public ParticleSystem coinParticleBurst;
	public OpenGiftScreen openGiftScreen;

	public UIPanel tutorialPanel;
	public Collider2D tutorialStoreButtonCollider;
	public ExtendedAudioClip tutorialVO;
	public ExtendedAudioClip[] fireworkSounds;

	/// <summary>
	/// Set by CheckHighScore once the running score passes the stored best. It chooses the
	/// announcer line, starts the new-best animation and lengthens the tutorial delay.
	/// </summary>
	private bool mNewHighScore;
	/// <summary>
	/// Makes sure Update opens the gift screen at most once on this screen.
	/// </summary>
	private bool giftAwarded;
	/// <summary>
	/// Set by the final CheckHighScore. After that, sending the app to the background no longer
	/// fast-forwards the screen.
	/// </summary>
	private bool mTallyingComplete;
	/// <summary>
	/// Set when the app pauses while the gift screen is open, so the final high score step runs
	/// when that screen closes.
	/// </summary>
	private bool mCheckHighScoreOnGiftClosed;
	/// <summary>
	/// True when this round beats a stored best that was zero or less. It selects the
	/// best-score-ever announcement and its clip length for the tutorial delay.
	/// </summary>
	private bool mFirstHighScore;
	/// <summary>
	/// Tokens still to launch. CoinEarnedTally sets it (at most 15), StartFly counts it down, and
	/// it also sizes the FinalHighScore delay.
	/// </summary>
	private int coinsToFly;
	/// <summary>
	/// Coins credited by each token except the last, which takes whatever remains.
	/// </summary>
	private int coinSegments = 10;
	private int currentCoins;
	private int currentCoinsEarned;
	/// <summary>
	/// Coins not yet assigned to a token; StartFly drains it to zero.
	/// </summary>
	private int currentCoinsLeftToBeEarned;
	/// <summary>
	/// Per-token coin amounts queued by StartFly and dequeued by EndFly in the same order. The bank
	/// label therefore grows as each token lands rather than all at once.
	/// </summary>
	private Queue<int> coinsToAddOnEnd = new Queue<int>();
	/// <summary>
	/// The label's layout position. Each stage slides in from here to x = 0 and slides out to the
	/// mirrored x.
	/// </summary>
	private Vector3 tallyStartPos;
	/// <summary>
	/// The final values are computed once in Awake. EndAnimation and OnDestroy use them to reach
	/// the end state without replaying any tally.
	/// </summary>
	private int finalCoinCount;
	private int finalScore;
	private int finalPrizeBank;
	/// <summary>
	/// The bar's width before Awake shrinks it, which stands for a full bar.
	/// </summary>
	private int prizeBarFullWidth;
	private PrizeData.PrizeInfo prizeToUnlock;
	/// <summary>
	/// True only while a tally loop is counting (or after EndAnimation). Update fills the prize bar
	/// and plays the meter sound only then.
	/// </summary>
	private bool animationStarted;

	private AudioSource crateMeterFillSound;

	/// <summary>
	/// Crate reward sound names. OpenGift removes the one it plays from this list.
	/// </summary>
	private List<string> crateAchievedSounds = new List<string>{
		"nggs_mysterycrate_achivedv1",
		"nggs_mysterycrate_achivedv2",
		"nggs_mysterycrate_achivedv3",
		"nggs_mysterycrate_achivedv4"
	};

	/// <summary>
	/// Captures every total before the tally loops drain the GameData counters. Example: junk 120,
	/// candy 30, combo 5, net 8 gives finalScore 163; with a point-to-coin ratio of 0.1 that adds
	/// RoundToInt(16.3) = 16 coins.
	/// </summary>
	private void Awake()
	{
		// The gift screen's coin prize is reset here because EndAnimation and OnDestroy add it
		// into the coin total.
		OpenGiftScreen.CoinPrize = 0;
		GameData.firstPlay = false;
		finalScore = GameData.collectedJunk + GameData.collectedCandy + GameData.highestCombo + GameData.mostCollectedInNetAtOnce;
		finalCoinCount = GameData.coins + Mathf.RoundToInt(finalScore * GameManager.Instance.fieldSettings.pointToCoinRatio);
		// Every tallied point is also added to prizeJunkBank, so this is the bank once all stages
		// have run.
		finalPrizeBank = GameData.prizeJunkBank + finalScore;

		prizeToUnlock = PrizeData.GetNextToUnlock();
		prizeBarFullWidth = prizeBar.width;
		// Shows the fill before tallying. Example: bank 50 of 200 needed, full width 400 gives
		// ceil(0.25 * 400) = 100. Clamp01 keeps an overfull bank at full width.
		prizeBar.width = Mathf.Clamp(Mathf.CeilToInt(Mathf.Clamp01((float)GameData.prizeJunkBank / (float)prizeToUnlock.junkNeeded) * (float)prizeBarFullWidth), 0, prizeBarFullWidth);

		// if the player has not yet seen the gameover screen
		if (!SecurePlayerPrefs.GetBool("powerup_gameover_screen_viewed", false, mSecurePrefsKey))
		{
			// For this first viewing, play again is disabled and its size tweens are switched off.
			playAgainButton.GetComponent<TweenWidth>().enabled = false;
			playAgainButton.GetComponent<TweenHeight>().enabled = false;
			playAgainButton.isEnabled = false;
		}
		else
		{
			// Returning players never see the tutorial, so its panel is removed.
			NGUITools.Destroy(tutorialPanel.gameObject);
		}

		// The high score decision for analytics uses the precomputed final score, before any tally
		// has run.
		if (finalScore > GameData.highScore)
		{
			Dictionary<string, string> omnitureCallData = new Dictionary<string, string> ();
			omnitureCallData.Add("dortatianastygoats.highScore", "High Score " + finalScore);
			omnitureCallData.Add("dortatianastygoats.appVersion", "Version " + RuntimePlayerSettings.bundleVersion + "." + RuntimePlayerSettings.androidVersionCode);
			Omniture.TrackAction ("High Score", omnitureCallData);
			Upsight.prepareBillboard("new_high_score");
			Upsight.recordMilestoneEvent("new_high_score");

			// Only a stored best of zero or less counts as the first high score.
			if (GameData.highScore <= 0)
			{
				mFirstHighScore = true;
			}
		}
		else
		{
			Upsight.prepareBillboard("lose_screen");
			Upsight.recordMilestoneEvent("lose_screen");
		}

		AudioClipManager.Instance.AddEffect(tutorialVO);
		AudioClipManager.Instance.AddEffect(fireworkSounds);
		// Normal time is restored because OpenGift sets timeScale to 0 and this screen's tweens
		// run on scaled time.
		Time.timeScale = 1.0f;

		// Fetched once here. The tally In and Out methods stop it, Update restarts it while
		// counting, and EndAnimation clears it.
		crateMeterFillSound = AudioClipManager.Instance.GetEffect("nggs_mysterycrate_energymeterv1");
	}

	private IEnumerator Start()
	{
		// The score restarts at zero and is rebuilt by the tally loops, so the label visibly
		// counts up to finalScore.
		GameData.score = 0;
		currentScoreLabel.text = GameData.score.ToString("N0", CultureInfo.CurrentCultureInfo);
		highScoreLabel.text = Localization.Get("BEST") + "[003366FF]" + GameData.highScore.ToString("N0", CultureInfo.CurrentCultureInfo);
		newBestScoreLabel.enabled = false;

		// Long localized text is capped at 700 (and 900 for the new-best label) and shrinks to fit
		// instead of widening the layout.
		if (highScoreLabel.width > 700)
		{
			highScoreLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
			highScoreLabel.width = 700;
		}

		if (newBestScoreLabel.width > 900)
		{
			newBestScoreLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
			newBestScoreLabel.width = 900;
		}

		// Saved before any tween moves the label, because every stage resets to and slides
		// relative to this position.
		tallyStartPos = coinsEarnedLabel.transform.localPosition;
		currencySprite.enabled = false;

		// Tallying waits until the loading panel has fully faded out. This needs an object with
		// exactly this name in the scene.
		var loadingPanel = GameObject.Find("loadingPanel(Clone)").GetComponent<UIPanel>();
		while (loadingPanel.alpha != 0f)
		{
			yield return null;
		}
		
		yield return new WaitForSeconds(0.1f);
		// this section checks to see if any of the top values were earned; then enters the first knocked out, so it can tally in.
		if (GameData.collectedJunk > 0)
		{
			// If every counter is zero, the final else still runs the junk stage. Its loop ends at
			// once and its Out step falls through to the coin stage.
			JunkTallyIn();
		}
		else if (GameData.collectedCandy > 0)
		{
			CandyBonusTallyIn();
		}
		else if (GameData.mostCollectedInNetAtOnce > 0)
		{
			NetBonusTallyIn();
		}
		else if (GameData.highestCombo > 0)
		{
			ComboBonusTallyIn();
		}
		else if (GameData.score > 0)
		{
			CoinEarnedTallyIn();
		}
		else
		{
			JunkTallyIn();
		}

		// The fanfare plays once, then the looping track starts when it ends. WaitForStinger
		// repeats this wait if EndAnimation stops this coroutine.
		AudioClipManager.Instance.PlayMusic("Nasty Goats round complete fanfare");
		AudioSource source = AudioClipManager.Instance.GetMusic("Nasty Goats round complete fanfare");
		while (source.isPlaying)
		{
			yield return null;
		}
		
		AudioClipManager.Instance.PlayMusic("Nasty Goats alt version v1");
	}

	/// <summary>
	/// Schedules a single twitch after a random 0.5 to 1.5 s. TwitchAfterSeconds calls this again
	/// when it finishes, so the box keeps twitching until giftBox is disabled.
	/// </summary>
	private void StartGiftTwitching()
	{
		if (!giftBox.isEnabled)
		{
			return;
		}
		StartCoroutine("TwitchAfterSeconds", UnityEngine.Random.Range(0.5f, 1.5f));
	}

	/// <summary>
	/// Rocks the box 10 degrees one way, across to the other side, back, and then to rest, over
	/// about 0.35 s in four lerped phases. After every frame it checks whether the box was
	/// disabled, and if so snaps the rotation to zero and stops.
	/// </summary>
	private IEnumerator TwitchAfterSeconds(float seconds)
	{
		yield return new WaitForSeconds(seconds);

		if (!giftBox.isEnabled)
		{
			giftBox.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
			yield break;
		}

		// Random sign, so the first tilt goes left or right.
		int startingDirection = Extensions.CoinFlip() ? -1 : 1;

		float animTime = 0.0f;
		float animDuration = 0.05f;
		float rotation1 = 10.0f * startingDirection;
		while (animTime < animDuration)
		{
			giftBox.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(0.0f, rotation1, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;

			if (!giftBox.isEnabled)
			{
				giftBox.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
				yield break;
			}
		}

		animTime = 0.0f;
		animDuration = 0.1f;
		float rotation2 = -rotation1;
		while (animTime < animDuration)
		{
			giftBox.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation1, rotation2, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;

			if (!giftBox.isEnabled)
			{
				giftBox.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
				yield break;
			}
		}

		animTime = 0.0f;
		animDuration = 0.1f;
		float rotation3 = -rotation2;
		while (animTime < animDuration)
		{
			giftBox.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation2, rotation3, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;

			if (!giftBox.isEnabled)
			{
				giftBox.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
				yield break;
			}
		}

		animTime = 0.0f;
		animDuration = 0.15f;
		while (animTime < animDuration)
		{
			giftBox.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation3, 0.0f, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;

			if (!giftBox.isEnabled)
			{
				giftBox.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
				yield break;
			}
		}

		StartGiftTwitching();
	}

	/// <summary>
	/// Sets the label to the full junk count at alpha 0 at the start position. It then fades the
	/// label in and slides it to x = 0 over the whoosh clip's length. The true argument registers
	/// JunkTally as a one-shot callback on the slide's onFinished.
	/// </summary>
	private void JunkTallyIn()
	{
		animationStarted = false;
		crateMeterFillSound.Stop();

		UILabel mCoinsEarnedLabel = coinsEarnedLabel.GetComponent<UILabel>();
		// ResizeFreely is set first so width reflects the text. If the text is wider than 840, the
		// label is fixed at 840 and shrinks its content.
		mCoinsEarnedLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
		mCoinsEarnedLabel.text = Localization.Get(mJunkTallyLocalizationString) + GameData.collectedJunk.ToString("N0", CultureInfo.CurrentCultureInfo);
		mCoinsEarnedLabel.transform.localPosition = tallyStartPos;
		mCoinsEarnedLabel.alpha = 0f;

		if (mCoinsEarnedLabel.width > 840)
		{
			mCoinsEarnedLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
			mCoinsEarnedLabel.width = 840;
		}
		AudioSource mTallyTransition = AudioClipManager.Instance.GetEffect("whoosh");
		Vector3 tallyEndPos = tallyStartPos;
		tallyEndPos.x = 0;
		mTallyTransition.Play();
		TweenAlpha mTweenAlpha = TweenAlpha.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, 1f);
		// With ignoreTimeScale false, these tweens freeze while timeScale is 0, as it is while the
		// gift screen is open.
		mTweenAlpha.ignoreTimeScale = false;
		TweenPosition mTweenPos = TweenPosition.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, tallyEndPos);
		mTweenPos.ignoreTimeScale = false;
		EventDelegate.Add(mTweenPos.onFinished, JunkTally, true);
	}

	/// <summary>
	/// After 0.3 s, each frame moves a step from the junk counter into score and the prize bank.
	/// The step is 10 above 250, 5 above 100, 2 above 1, and otherwise 1. The counter never goes
	/// below zero (101 becomes 96, 2 becomes 0, 3 becomes 1 then 0), so score gains exactly the
	/// collected amount.
	/// </summary>
	private IEnumerator JunkTallyAnimation()
	{
		yield return new WaitForSeconds(0.3f);
		// Lets Update start filling the prize bar and playing the meter sound.
		animationStarted = true;
		while (GameData.collectedJunk > 0)
		{
			int junkToAdd = GameData.collectedJunk > 250 ? 10 : GameData.collectedJunk > 100 ? 5 : GameData.collectedJunk > 1 ? 2 : 1;
			GameData.score += junkToAdd;
			GameData.prizeJunkBank += junkToAdd;
			GameData.collectedJunk -= junkToAdd;
			coinsEarnedLabel.text = Localization.Get(mJunkTallyLocalizationString) + GameData.collectedJunk.ToString("N0", CultureInfo.CurrentCultureInfo);
			yield return null;
		}
		JunkTallyOut();
	}

	/// <summary>
	/// The tween callback takes no arguments, so this wrapper starts the coroutine.
	/// </summary>
	private void JunkTally()
	{
		StartCoroutine(JunkTallyAnimation());
	}

	/// <summary>
	/// Fades the label out while sliding it to the mirrored side. The next stage is chosen as the
	/// first nonzero counter in the fixed order candy, net, combo; if none is left, the coin stage
	/// runs.
	/// </summary>
	private void JunkTallyOut()
	{
		animationStarted = false;
		crateMeterFillSound.Stop();
		coinsEarnedLabel.text = Localization.Get(mJunkTallyLocalizationString) + "0";

		UILabel mCoinsEarnedLabel = coinsEarnedLabel.GetComponent<UILabel>();
		AudioSource mTallyTransition = AudioClipManager.Instance.GetEffect("whoosh");
		Vector3 tallyEndPos = tallyStartPos;
		// Example: a start x of 600 exits at -600, so the label crosses the screen from one side
		// to the other.
		tallyEndPos.x = -tallyEndPos.x;
		mTallyTransition.Play();
		TweenAlpha mTweenAlpha = TweenAlpha.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, 0f);
		mTweenAlpha.ignoreTimeScale = false;
		TweenPosition mTweenPos = TweenPosition.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, tallyEndPos);
		mTweenPos.ignoreTimeScale = false;

		if (GameData.collectedCandy > 0)
		{
			EventDelegate.Add(mTweenPos.onFinished, CandyBonusTallyIn, true);
		}
		else if (GameData.mostCollectedInNetAtOnce > 0)
		{
			EventDelegate.Add(mTweenPos.onFinished, NetBonusTallyIn, true);
		}
		else if (GameData.highestCombo > 0)
		{
			EventDelegate.Add(mTweenPos.onFinished, ComboBonusTallyIn, true);
		}
		else
		{
			EventDelegate.Add(mTweenPos.onFinished, CoinEarnedTallyIn, true);
		}
	}

	/// <summary>
	/// Same slide-in as the junk stage, for the candy counter, and it hands off to CandyBonusTally.
	/// </summary>
	private void CandyBonusTallyIn()
	{
		animationStarted = false;
		crateMeterFillSound.Stop();

		UILabel mCoinsEarnedLabel = coinsEarnedLabel.GetComponent<UILabel>();
		mCoinsEarnedLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
		mCoinsEarnedLabel.text = Localization.Get(mCandyBonusLocalizationString) + GameData.collectedCandy.ToString("N0", CultureInfo.CurrentCultureInfo);
		mCoinsEarnedLabel.transform.localPosition = tallyStartPos;
		mCoinsEarnedLabel.alpha = 0f;

		if (mCoinsEarnedLabel.width > 840)
		{
			mCoinsEarnedLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
			mCoinsEarnedLabel.width = 840;
		}
		AudioSource mTallyTransition = AudioClipManager.Instance.GetEffect("whoosh");
		Vector3 tallyEndPos = tallyStartPos;
		tallyEndPos.x = 0;
		mTallyTransition.Play();
		TweenAlpha mTweenAlpha = TweenAlpha.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, 1f);
		mTweenAlpha.ignoreTimeScale = false;
		TweenPosition mTweenPos = TweenPosition.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, tallyEndPos);
		mTweenPos.ignoreTimeScale = false;
		EventDelegate.Add(mTweenPos.onFinished, CandyBonusTally, true);
	}
	
	/// <summary>
	/// Uses the same stepping as the junk loop, applied to the candy counter.
	/// </summary>
	private IEnumerator CandyBonusTallyAnimation()
	{
		yield return new WaitForSeconds(0.3f);
		animationStarted = true;
		while (GameData.collectedCandy > 0)
		{
			int candyToAdd = GameData.collectedCandy > 250 ? 10 : GameData.collectedCandy > 100 ? 5 : GameData.collectedCandy > 1 ? 2 : 1;
			GameData.score += candyToAdd;
			GameData.prizeJunkBank += candyToAdd;
			GameData.collectedCandy -= candyToAdd;
			coinsEarnedLabel.text = Localization.Get(mCandyBonusLocalizationString) + GameData.collectedCandy.ToString("N0", CultureInfo.CurrentCultureInfo);
			yield return null;
		}
		CandyBonusTallyOut();
	}
	
	private void CandyBonusTally()
	{
		StartCoroutine(CandyBonusTallyAnimation());
	}
	
	/// <summary>
	/// Candy was tallied into score to reach this stage, so score is positive and the coin stage
	/// follows when net and combo are zero.
	/// </summary>
	private void CandyBonusTallyOut()
	{
		animationStarted = false;
		crateMeterFillSound.Stop();
		coinsEarnedLabel.text = Localization.Get(mCandyBonusLocalizationString) + "0";
		
		UILabel mCoinsEarnedLabel = coinsEarnedLabel.GetComponent<UILabel>();
		AudioSource mTallyTransition = AudioClipManager.Instance.GetEffect("whoosh");
		Vector3 tallyEndPos = tallyStartPos;
		tallyEndPos.x = -tallyEndPos.x;
		mTallyTransition.Play();
		TweenAlpha mTweenAlpha = TweenAlpha.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, 0f);
		mTweenAlpha.ignoreTimeScale = false;
		TweenPosition mTweenPos = TweenPosition.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, tallyEndPos);
		mTweenPos.ignoreTimeScale = false;
		
		if (GameData.mostCollectedInNetAtOnce > 0)
		{
			EventDelegate.Add(mTweenPos.onFinished, NetBonusTallyIn, true);
		}
		else if (GameData.highestCombo > 0)
		{
			EventDelegate.Add(mTweenPos.onFinished, ComboBonusTallyIn, true);
		}
		else if (GameData.score > 0)
		{
			EventDelegate.Add(mTweenPos.onFinished, CoinEarnedTallyIn, true);
		}
	}

	/// <summary>
	/// Same slide-in as the other stages, for the largest single net catch, and it hands off to
	/// NetBonusTally.
	/// </summary>
	private void NetBonusTallyIn()
	{
		animationStarted = false;
		crateMeterFillSound.Stop();

		UILabel mCoinsEarnedLabel = coinsEarnedLabel.GetComponent<UILabel>();
		mCoinsEarnedLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
		mCoinsEarnedLabel.text = Localization.Get(mNetBonusLocalizationString) + GameData.mostCollectedInNetAtOnce.ToString("N0", CultureInfo.CurrentCultureInfo);
		mCoinsEarnedLabel.transform.localPosition = tallyStartPos;
		mCoinsEarnedLabel.alpha = 0f;
		
		if (mCoinsEarnedLabel.width > 840)
		{
			mCoinsEarnedLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
			mCoinsEarnedLabel.width = 840;
		}
		AudioSource mTallyTransition = AudioClipManager.Instance.GetEffect("whoosh");
		Vector3 tallyEndPos = tallyStartPos;
		tallyEndPos.x = 0;
		mTallyTransition.Play();
		TweenAlpha mTweenAlpha = TweenAlpha.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, 1f);
		mTweenAlpha.ignoreTimeScale = false;
		TweenPosition mTweenPos = TweenPosition.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, tallyEndPos);
		mTweenPos.ignoreTimeScale = false;
		EventDelegate.Add(mTweenPos.onFinished, NetBonusTally, true);
	}
	
	/// <summary>
	/// Uses the same stepping as the junk loop, applied to the net counter.
	/// </summary>
	private IEnumerator NetBonusTallyAnimation()
	{
		yield return new WaitForSeconds(0.3f);
		animationStarted = true;
		while (GameData.mostCollectedInNetAtOnce > 0)
		{
			int netToAdd = GameData.mostCollectedInNetAtOnce > 250 ? 10 : GameData.mostCollectedInNetAtOnce > 100 ? 5 : GameData.mostCollectedInNetAtOnce > 1 ? 2 : 1;
			GameData.score += netToAdd;
			GameData.prizeJunkBank += netToAdd;
			GameData.mostCollectedInNetAtOnce -= netToAdd;
			coinsEarnedLabel.text = Localization.Get(mNetBonusLocalizationString) + GameData.mostCollectedInNetAtOnce.ToString("N0", CultureInfo.CurrentCultureInfo);
			yield return null;
		}
		NetBonusTallyOut();
	}
	
	private void NetBonusTally()
	{
		StartCoroutine(NetBonusTallyAnimation());
	}
	
	/// <summary>
	/// The next stage is chosen from combo, then coins.
	/// </summary>
	private void NetBonusTallyOut()
	{
		animationStarted = false;
		crateMeterFillSound.Stop();
		coinsEarnedLabel.text = Localization.Get(mNetBonusLocalizationString) + "0";
		
		UILabel mCoinsEarnedLabel = coinsEarnedLabel.GetComponent<UILabel>();
		AudioSource mTallyTransition = AudioClipManager.Instance.GetEffect("whoosh");
		Vector3 tallyEndPos = tallyStartPos;
		tallyEndPos.x = -tallyEndPos.x;
		mTallyTransition.Play();
		TweenAlpha mTweenAlpha = TweenAlpha.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, 0f);
		mTweenAlpha.ignoreTimeScale = false;
		TweenPosition mTweenPos = TweenPosition.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, tallyEndPos);
		mTweenPos.ignoreTimeScale = false;
		
		if (GameData.highestCombo > 0)
		{
			EventDelegate.Add(mTweenPos.onFinished, ComboBonusTallyIn, true);
		}
		else if (GameData.score > 0)
		{
			EventDelegate.Add(mTweenPos.onFinished, CoinEarnedTallyIn, true);
		}
	}

	/// <summary>
	/// Unlike the other stages, this text puts the count after the localized prefix with a colon
	/// and space.
	/// </summary>
	private void ComboBonusTallyIn()
	{
		animationStarted = false;
		crateMeterFillSound.Stop();

		UILabel mCoinsEarnedLabel = coinsEarnedLabel.GetComponent<UILabel>();
		mCoinsEarnedLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
		mCoinsEarnedLabel.text = string.Format("{0}: {1}", Localization.Get(mComboBonusLocalizationString), GameData.highestCombo.ToString("N0", CultureInfo.CurrentCultureInfo));
		mCoinsEarnedLabel.transform.localPosition = tallyStartPos;
		mCoinsEarnedLabel.alpha = 0f;
		
		if (mCoinsEarnedLabel.width > 840)
		{
			mCoinsEarnedLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
			mCoinsEarnedLabel.width = 840;
		}
		AudioSource mTallyTransition = AudioClipManager.Instance.GetEffect("whoosh");
		Vector3 tallyEndPos = tallyStartPos;
		tallyEndPos.x = 0;
		mTallyTransition.Play();
		TweenAlpha mTweenAlpha = TweenAlpha.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, 1f);
		mTweenAlpha.ignoreTimeScale = false;
		TweenPosition mTweenPos = TweenPosition.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, tallyEndPos);
		mTweenPos.ignoreTimeScale = false;
		EventDelegate.Add(mTweenPos.onFinished, ComboBonusTally, true);
	}

	/// <summary>
	/// Uses the same stepping as the junk loop, applied to the combo counter. Its last written text
	/// already shows zero, so the Out step leaves the text as it is.
	/// </summary>
	private IEnumerator ComboBonusTallyAnimation()
	{
		yield return new WaitForSeconds(0.3f);
		animationStarted = true;
		while (GameData.highestCombo > 0)
		{
			int comboToAdd = GameData.highestCombo > 250 ? 10 : GameData.highestCombo > 100 ? 5 : GameData.highestCombo > 1 ? 2 : 1;
			GameData.score += comboToAdd;
			GameData.prizeJunkBank += comboToAdd;
			GameData.highestCombo -= comboToAdd;
			coinsEarnedLabel.text = string.Format("{0}: {1}", Localization.Get(mComboBonusLocalizationString), GameData.highestCombo.ToString("N0", CultureInfo.CurrentCultureInfo));
			yield return null;
		}
		ComboBonusTallyOut();
	}

	private void ComboBonusTally()
	{
		StartCoroutine(ComboBonusTallyAnimation());
	}

	/// <summary>
	/// As the last bonus stage, this only leads to the coin stage.
	/// </summary>
	private void ComboBonusTallyOut()
	{
		animationStarted = false;
		crateMeterFillSound.Stop();

		UILabel mCoinsEarnedLabel = coinsEarnedLabel.GetComponent<UILabel>();
		AudioSource mTallyTransition = AudioClipManager.Instance.GetEffect("whoosh");
		Vector3 tallyEndPos = tallyStartPos;
		tallyEndPos.x = -tallyEndPos.x;
		mTallyTransition.Play();
		TweenAlpha mTweenAlpha = TweenAlpha.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, 0f);
		mTweenAlpha.ignoreTimeScale = false;
		TweenPosition mTweenPos = TweenPosition.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, tallyEndPos);
		mTweenPos.ignoreTimeScale = false;

		if (GameData.score > 0)
		{
			EventDelegate.Add(mTweenPos.onFinished, CoinEarnedTallyIn, true);
		}
	}

	/// <summary>
	/// Also fades in the currency sprite beside the label. The label starts at "+0" and, unlike the
	/// bonus stages, has no width cap.
	/// </summary>
	private void CoinEarnedTallyIn()
	{
		animationStarted = false;
		crateMeterFillSound.Stop();
		var mCoinsEarnedLabel = coinsEarnedLabel.GetComponent<UILabel>();

		mCoinsEarnedLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
		mCoinsEarnedLabel.text = "+0";
		mCoinsEarnedLabel.transform.localPosition = tallyStartPos;
		mCoinsEarnedLabel.alpha = 0f;
		currencySprite.alpha = 0f;
		currencySprite.enabled = true;

		AudioSource mTallyTransition = AudioClipManager.Instance.GetEffect("whoosh");
		Vector3 tallyEndPos = tallyStartPos;

		tallyEndPos.x = 0;
		mTallyTransition.Play();

		TweenAlpha mTweenLabelAlpha = TweenAlpha.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, 1f);
		mTweenLabelAlpha.ignoreTimeScale = false;

		TweenAlpha mTweenSpriteAlpha = TweenAlpha.Begin(currencySprite.gameObject, mTallyTransition.clip.length, 1f);
		mTweenSpriteAlpha.ignoreTimeScale = false;

		TweenPosition mTweenPos = TweenPosition.Begin(mCoinsEarnedLabel.gameObject, mTallyTransition.clip.length, tallyEndPos);
		mTweenPos.ignoreTimeScale = false;
		EventDelegate.Add(mTweenPos.onFinished, CoinEarnedTally, true);
	}

	/// <summary>
	/// The label first shows the score, then StartFly replaces it with the running coin count.
	/// Example: score 163 at ratio 0.1 gives 16 coins. The GameData.coinsEarned flag keeps the
	/// coins from being credited twice once EndAnimation or an earlier pass has set it.
	/// </summary>
	private void CoinEarnedTally()
	{
		coinsEarnedLabel.text = GameData.score.ToString("N0", CultureInfo.CurrentCultureInfo);
		int coinsEarned = Mathf.RoundToInt(GameData.score * GameManager.Instance.fieldSettings.pointToCoinRatio);
		currentCoinsEarned = 0;
		currentCoinsLeftToBeEarned = coinsEarned;
		if (!GameData.coinsEarned)
		{
			currentCoins = GameData.coins;

			// Splits the coins across at most 15 tokens. Example: 16 coins gives segment 1 and 15
			// tokens; StartFly credits 1 for each of the first 14 and the remaining 2 on the last.
			// 100 coins gives segment 6: 14 × 6 = 84, and the last token takes 16. Below 15 coins,
			// each token carries 1.
			coinSegments = coinsEarned < 15 ? 1 : Mathf.FloorToInt(coinsEarned / 15.0f);
			coinsToFly = coinsEarned < 15 ? coinsEarned : 15;
			
			flyCoin.Fly(coinsToFly, 0.1f, 0.1f, new EventDelegate(this, "StartFly"), new EventDelegate(this, "EndFly"));
			// The stored total is raised in full at once. The bank label catches up through EndFly
			// using currentCoins.
			GameData.coins += coinsEarned;
			GameData.coinsEarned = true;
		}
		else
		{
			coinsEarnedLabel.text = coinsEarned.ToString("N0", CultureInfo.CurrentCultureInfo);
			coinsBankLabel.UpdateValue();
		}
		// The delay scales with the token count, so 15 tokens give 3 s. Invoke runs on scaled
		// time, so it also waits while the gift screen holds timeScale at 0.
		Invoke("FinalHighScore", coinsToFly * 0.2f);
	}

	/// <summary>
	/// Hiding the skip object also stops Escape from calling EndAnimation.
	/// </summary>
	private void FinalHighScore()
	{
		CheckHighScore(true);
		skipAnimationGameObject.SetActive(false);
	}

	/// <summary>
	/// Update calls this every frame with final false, so the stored best rises as soon as the
	/// running score passes it. With final true it saves and marks tallying complete, then
	/// schedules the announcer, the new-best animation and the first-view tutorial.
	/// </summary>
	private void CheckHighScore(bool final)
	{
		if (GameData.score > GameData.highScore)
		{
			GameData.highScore = GameData.score;
			mNewHighScore = true;
		}

		if (final)
		{
			GameData.Save();
			highScoreRibbon.transform.localScale = Vector3.one;
			mTallyingComplete = true;
			// The announcer line is chosen 0.1 s later. A new best waits half the stinger's
			// length. Otherwise, a score within 10 of the best gets the almost line: best 500 and
			// score 492 gives a gap of 8.
			StartCoroutine(Extensions.DelayedAction(0.1f, () =>
			{
				if (mNewHighScore)
				{
					StartCoroutine(Extensions.DelayedAction(AudioClipManager.Instance.GetEffect("Nasty Goats stinger special fanfarev2").clip.length * 0.5f, () =>
					{
						if (mFirstHighScore)
						{
							Announcer.PlayAnnouncementOverride(Announcer.VO_BEST_SCORE_EVER);
						}
						else
						{
							Announcer.AnnounceHighScore();
						}
					}));
				}
				else if (GameData.highScore - GameData.score <= 10)
				{
					Announcer.AnnounceAlmostHighScore();
				}
				else 
				{
					Announcer.AnnounceTallyComplete();
				}
			}));
			if (mNewHighScore)
			{
				StartCoroutine(AnimateNewBestScore());
			}

			if (!SecurePlayerPrefs.GetBool("powerup_gameover_screen_viewed", false, mSecurePrefsKey))
			{
				ShowTutorialPanel();
			}
		}
	}

	/// <summary>
	/// Navigation buttons and the tutorial's store collider are disabled first; only the collider
	/// is re-enabled when the panel appears. The delay is the longest possible announcer clip, plus
	/// half the stinger, plus 0.1 s, matching the announcer timing in CheckHighScore. Example:
	/// clips of 1.2, 1.8 and 1.5 s with a 2 s stinger give 1.8 + 1.0 + 0.1 = 2.9 s.
	/// </summary>
	private void ShowTutorialPanel()
	{
		// if a highscore has been made, this will delay to show the tutorial panel, till the fireworks are done, and the new best is seen.
		if (mNewHighScore)
		{
			storeButton.isEnabled = false;
			homeButton.isEnabled = false;
			playAgainButton.isEnabled = false;
			tutorialStoreButtonCollider.enabled = false;

			float tutorialPopupActivationDelay = 0f;

			if (mNewHighScore)
			{
				if (mFirstHighScore)
				{
					tutorialPopupActivationDelay = AudioClipManager.Instance.GetEffect(Announcer.VO_BEST_SCORE_EVER).clip.length;
				}
				else
				{
					// The high score announcement is chosen elsewhere, so the longest candidate
					// clip is waited for.
					for (int i = 0; i < Announcer.HIGH_SCORE.Length; i++)
					{
						float newTutorialPopupActivationDelay = AudioClipManager.Instance.GetEffect(Announcer.HIGH_SCORE[i]).clip.length;
						if (newTutorialPopupActivationDelay > tutorialPopupActivationDelay)
						{
							tutorialPopupActivationDelay = newTutorialPopupActivationDelay;
						}
					}
				}
			}

			tutorialPopupActivationDelay += AudioClipManager.Instance.GetEffect("Nasty Goats stinger special fanfarev2").clip.length * 0.5f;
			tutorialPopupActivationDelay += 0.1f;

			StartCoroutine(Extensions.DelayedAction(tutorialPopupActivationDelay, () =>
			{
				TweenAlpha.Begin(tutorialPanel.gameObject, 0.3f, 1f);
				tutorialStoreButtonCollider.enabled = true;
				// The flag is written when the panel is shown, so Awake destroys the panel on
				// later visits.
				SecurePlayerPrefs.SetBool("powerup_gameover_screen_viewed", true, mSecurePrefsKey);
				Announcer.PlayAnnouncementOverride(tutorialVO.referenceName);
			}));
		}
		else
		{
			TweenAlpha.Begin(tutorialPanel.gameObject, 0.3f, 1f);
			SecurePlayerPrefs.SetBool("powerup_gameover_screen_viewed", true, mSecurePrefsKey);
			Announcer.PlayAnnouncementOverride(tutorialVO.referenceName);
		}
	}

	/// <summary>
	/// Plays the stinger and fires seven confetti bursts, then swaps the best label for the
	/// new-best label. It wiggles the new-best label, writes the new best into the best label and
	/// swaps back. It then wiggles the best label while the ribbon pulses in scale, and ends with a
	/// scale pop.
	/// </summary>
	private IEnumerator AnimateNewBestScore()
	{
		yield return new WaitForSeconds(0.1f);
		AudioClipManager.Instance.PlayEffect("Nasty Goats stinger special fanfarev2", true);

		// Starting at float.MinValue means the first emitter always sets the end time.
		float fireworkSoundDelay = float.MinValue;
		for (int j=0; j<7; j++)
		{
			var confettiBurst = NGUITools.AddChild(gameObject, confettiPrefab).GetComponent<ParticleBurstController>();
			// Each burst lands at a random point within plus or minus one screen size in local
			// units.
			confettiBurst.transform.localPosition = new Vector3(UnityEngine.Random.Range(-Screen.width, Screen.width), UnityEngine.Random.Range(-Screen.height, Screen.height), 0f);
			for (int i=0; i<confettiBurst.emitters.Length; i++)
			{
				// Burst j waits 0.75 × j s, so the seven bursts start from 0 to 4.5 s. The
				// firework sound is faded out after the latest startDelay + duration; for example,
				// 1 s emitters give 5.5 s.
				confettiBurst.emitters[i].startDelay = 0.75f * j;
				confettiBurst.emitters[i].Play();
				if ((confettiBurst.emitters[i].startDelay + confettiBurst.emitters[i].duration) > fireworkSoundDelay)
				{
					fireworkSoundDelay = confettiBurst.emitters[i].startDelay + confettiBurst.emitters[i].duration;
				}
			}
		}
		string fireworkSound = fireworkSounds.GetRandomElement().referenceName;
		AudioClipManager.Instance.PlayEffect(fireworkSound);

		StartCoroutine(Extensions.DelayedAction(fireworkSoundDelay, delegate
		{
			AudioClipManager.Instance.StopEffect(fireworkSound, 1f);
		}));

		newBestScoreLabel.enabled = true;
		Vector3 ribbonNewBestLocalPosition = newBestScoreLabel.transform.localPosition;
		// Places the ribbon beside the new-best label: half the label's width plus three quarters
		// of the ribbon's width.
		ribbonNewBestLocalPosition.x = newBestScoreLabel.width * 0.5f + highScoreRibbon.width * 0.75f;

		TweenAlpha.Begin(highScoreLabel.gameObject, 0.5f, 0f).ignoreTimeScale = false;
		TweenScale.Begin(newBestScoreLabel.gameObject, 0.5f, Vector3.one).ignoreTimeScale = false;
		TweenPosition.Begin(highScoreRibbon.gameObject, 0.5f, ribbonNewBestLocalPosition).ignoreTimeScale = false;

		yield return new WaitForSeconds(0.5f);
		TweenScale.Begin(highScoreRibbon.gameObject, 0.25f, Vector3.one * 2).ignoreTimeScale = false;
		
		float animTime = 0.0f;
		float animDuration = 0.125f;
		float rotation1 = -UnityEngine.Random.Range(0.0f, 10.0f);
		// Each wiggle phase lerps the z rotation toward a random angle over its duration,
		// advancing by smoothDeltaTime each frame.
		while (animTime < animDuration)
		{
			newBestScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(0.0f, rotation1, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		animTime = 0.0f;
		animDuration = 0.125f;
		float rotation2 = UnityEngine.Random.Range(0.0f, 10.0f);
		while (animTime < animDuration)
		{
			newBestScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation1, rotation2, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}

		TweenScale.Begin(highScoreRibbon.gameObject, 0.25f, Vector3.one).ignoreTimeScale = false;

		animTime = 0.0f;
		animDuration = 0.125f;
		float rotation3 = -UnityEngine.Random.Range(0.0f, 10.0f);
		while (animTime < animDuration)
		{
			newBestScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation2, rotation3, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		animTime = 0.0f;
		animDuration = 0.125f;
		float rotation4 = UnityEngine.Random.Range(0.0f, 10.0f);
		while (animTime < animDuration)
		{
			newBestScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation3, rotation4, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		animTime = 0.0f;
		animDuration = 0.125f;
		while (animTime < animDuration)
		{
			newBestScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation4, 0.0f, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(0.125f);

		// CheckHighScore has already raised GameData.highScore, so the best label now shows the
		// new value.
		highScoreLabel.text = Localization.Get("BEST") + "[003366FF]" + GameData.highScore.ToString("N0", CultureInfo.CurrentCultureInfo);
		Vector3 ribbonBestLocalPosition = highScoreLabel.transform.localPosition;
		ribbonBestLocalPosition.x = highScoreLabel.width * 0.5f + highScoreRibbon.width * 0.55f;

		// Draws the ribbon just behind the new-best label.
		highScoreRibbon.depth = newBestScoreLabel.depth - 1;

		TweenAlpha.Begin(highScoreLabel.gameObject, 0.25f, 1f).ignoreTimeScale = false;
		// The new-best label blows up to 4x while it fades out, and it is disabled 0.25 s later.
		TweenScale.Begin(newBestScoreLabel.gameObject, 0.25f, Vector3.one * 4).ignoreTimeScale = false;
		TweenPosition.Begin(highScoreRibbon.gameObject, 0.25f, ribbonBestLocalPosition).ignoreTimeScale = false;
		
		yield return new WaitForSeconds(0.25f);

		newBestScoreLabel.enabled = false;
		TweenScale.Begin(highScoreRibbon.gameObject, 0.25f, Vector3.one * 1.25f).ignoreTimeScale = false;

		animTime = 0.0f;
		animDuration = 0.125f;
		rotation1 = -UnityEngine.Random.Range(0.0f, 15.0f);
		while (animTime < animDuration)
		{
			highScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(0.0f, rotation1, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}

		animTime = 0.0f;
		animDuration = 0.125f;
		rotation2 = UnityEngine.Random.Range(0.0f, 15.0f);
		while (animTime < animDuration)
		{
			highScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation1, rotation2, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}

		TweenScale.Begin(highScoreRibbon.gameObject, 0.25f, Vector3.one).ignoreTimeScale = false;

		animTime = 0.0f;
		animDuration = 0.125f;
		rotation3 = -UnityEngine.Random.Range(0.0f, 15.0f);
		while (animTime < animDuration)
		{
			highScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation2, rotation3, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		animTime = 0.0f;
		animDuration = 0.125f;
		rotation4 = UnityEngine.Random.Range(0.0f, 15.0f);
		while (animTime < animDuration)
		{
			highScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation3, rotation4, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		TweenScale.Begin(highScoreRibbon.gameObject, 0.25f, Vector3.one * 1.25f).ignoreTimeScale = false;

		animTime = 0.0f;
		animDuration = 0.15f;
		float rotation5 = -UnityEngine.Random.Range(0.0f, 10.0f);
		while (animTime < animDuration)
		{
			highScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation4, rotation5, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		animTime = 0.0f;
		animDuration = 0.1f;
		float rotation6 = UnityEngine.Random.Range(0f, 10.0f);
		while (animTime < animDuration)
		{
			highScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation5, rotation6, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		TweenScale.Begin(highScoreRibbon.gameObject, 0.25f, Vector3.one).ignoreTimeScale = false;

		animTime = 0.0f;
		animDuration = 0.1f;
		float rotation7 = -UnityEngine.Random.Range(0.0f, 10.0f);
		while (animTime < animDuration)
		{
			highScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation6, rotation7, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		animTime = 0.0f;
		animDuration = 0.1f;
		float rotation8 = UnityEngine.Random.Range(0f, 5f);
		while (animTime < animDuration)
		{
			highScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation7, rotation8, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		TweenScale.Begin(highScoreRibbon.gameObject, 0.25f, Vector3.one * 1.25f).ignoreTimeScale = false;

		animTime = 0.0f;
		animDuration = 0.1f;
		float rotation9 = -UnityEngine.Random.Range(0.0f, 5f);
		while (animTime < animDuration)
		{
			highScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation8, rotation9, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		animTime = 0.0f;
		animDuration = 0.1f;
		float rotation10 = UnityEngine.Random.Range(0.0f, 5f);
		while (animTime < animDuration)
		{
			highScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation9, rotation10, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		TweenScale.Begin(highScoreRibbon.gameObject, 0.25f, Vector3.one).ignoreTimeScale = false;

		animTime = 0.0f;
		animDuration = 0.1f;
		while (animTime < animDuration)
		{
			highScoreLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation10, 0f, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}

		TweenScale.Begin(highScoreLabel.gameObject, 0.125f, Vector3.one * 2).ignoreTimeScale = false;
		yield return new WaitForSeconds(0.125f);
		TweenScale.Begin(highScoreLabel.gameObject, 0.125f, Vector3.one).ignoreTimeScale = false;
	}

	/// <summary>
	/// The running score and the high score are refreshed every frame, so the label follows the
	/// tally loops.
	/// </summary>
	private void Update()
	{
		CheckHighScore(false);
		currentScoreLabel.text = GameData.score.ToString("N0", CultureInfo.CurrentCultureInfo);
		
		// The bar only fills while a tally loop counts, the prize is still locked and no gift has
		// been given. The gift opens once when the bank reaches the prize's threshold.
		if (prizeToUnlock.locked && !giftAwarded && animationStarted)
		{
			prizeBar.width = Mathf.Clamp(Mathf.CeilToInt(Mathf.Clamp01((float)GameData.prizeJunkBank / (float)prizeToUnlock.junkNeeded) * (float)prizeBarFullWidth), 0, prizeBarFullWidth);
			if (crateMeterFillSound != null && !crateMeterFillSound.isPlaying)
			{
				crateMeterFillSound.Play();
			}
			if (GameData.prizeJunkBank >= prizeToUnlock.junkNeeded)
			{
				giftAwarded = true;
				OpenGift();
			}
		}

		// Escape is ignored while timeScale is 0, as it is on the gift screen. Otherwise it skips
		// the animation first, then presses the tutorial's store button, then goes home.
		if (Time.timeScale > 0 && Input.GetKeyDown(KeyCode.Escape))
		{
			if (skipAnimationGameObject.activeSelf)
			{
				EndAnimation(false);
			}
			else if (tutorialPanel.alpha > 0)
			{
				// Forwards a click to the tutorial's store button collider via SendMessage.
				tutorialStoreButtonCollider.SendMessage("OnClick");
			}
			else if (homeButton.isEnabled)
			{
				GameManager.Instance.LoadLevel("main");
			}
		}
	}

	/// <summary>
	/// Stops the token flight, every coroutine (tally loops, twitching, wiggles) and the pending
	/// FinalHighScore. It then removes the label tweens so they cannot overwrite the final
	/// placement, and writes the precomputed score, coins and prize bank. Setting coinsEarned stops
	/// CoinEarnedTally and OnDestroy from crediting the coins again.
	/// </summary>
	public void EndAnimation(bool skipHighScoreCheck = false)
	{
		skipAnimationGameObject.SetActive(false);
		if (crateMeterFillSound != null)
		{
			crateMeterFillSound.Stop();
		}
		// Cleared so Update's null check keeps the meter sound from restarting.
		crateMeterFillSound = null;
		flyCoin.Stop();
		StopAllCoroutines();
		CancelInvoke("FinalHighScore");
		// Started after StopAllCoroutines so it is not cancelled. It replaces the music handoff
		// that Start was waiting on.
		StartCoroutine(WaitForStinger());

		Destroy(coinsEarnedLabel.GetComponent<TweenAlpha>());
		Destroy(coinsEarnedLabel.GetComponent<TweenPosition>());
		Destroy(currencySprite.GetComponent<TweenAlpha>());
		coinsEarnedLabel.enabled = true;
		currencySprite.enabled = true;
		coinsEarnedLabel.alpha = 1f;
		currencySprite.alpha = 1f;
		
		Vector3 coinEarnedLabelPos = tallyStartPos;
		coinEarnedLabelPos.x = 0f;
		coinsEarnedLabel.transform.localPosition = coinEarnedLabelPos;

		GameData.score = finalScore;
		currentScoreLabel.text = GameData.score.ToString("N0", CultureInfo.CurrentCultureInfo);

		int coinsEarned = Mathf.RoundToInt(GameData.score * GameManager.Instance.fieldSettings.pointToCoinRatio);
		coinsEarnedLabel.text = "+" + coinsEarned;
		// The gift screen's coin prize is added on top of the precomputed total. Example: 216 plus
		// a 50-coin prize gives 266.
		GameData.coins = finalCoinCount + OpenGiftScreen.CoinPrize;
		coinsBankLabel.UpdateValue();
		GameData.prizeJunkBank = finalPrizeBank;
		GameData.coinsEarned = true;
		if (!skipHighScoreCheck)
		{
			CheckHighScore(true);
		}
		// Lets Update redraw the prize bar at the final bank. It can also open the gift if the
		// threshold was reached and none was given yet.
		animationStarted = true;
	}
	/// <summary>
	/// Only when the looping track is not already playing does this wait for the fanfare to end and
	/// then start it.
	/// </summary>
	private IEnumerator WaitForStinger()
	{
		if (!AudioClipManager.Instance.GetMusic("Nasty Goats alt version v1").isPlaying)
		{
			AudioSource source = AudioClipManager.Instance.GetMusic("Nasty Goats round complete fanfare");
			while (source.isPlaying)
			{
				yield return null;
			}
			AudioClipManager.Instance.PlayMusic("Nasty Goats alt version v1");
		}
	}
	/// <summary>
	/// The played crate sound is removed first, so the gift screen gets a different random sound
	/// from those left. Time is frozen so that this screen's tweens, Invoke and Escape handling
	/// stay still underneath.
	/// </summary>
	public void OpenGift()
	{
		string mCrateSound = crateAchievedSounds.GetRandomElement();
		crateAchievedSounds.Remove(mCrateSound);
		AudioClipManager.Instance.PlayEffect(mCrateSound, true);
		Time.timeScale = 0;
		openGiftScreen.Show(crateAchievedSounds.GetRandomElement(), OnGiftScreenClosed, OnGiftOpened);
	}
	
	/// <summary>
	/// The start delegate given to flyCoin.Fly, run once per launched token. Each token takes one
	/// segment while more tokens remain and enough coins are left; otherwise it takes all the coins
	/// that remain. Its share is queued for EndFly.
	/// </summary>
	private void StartFly()
	{
		int coinsForThisToken = 0;
		coinsToFly -= 1;
		if (coinsToFly > 0 && currentCoinsLeftToBeEarned >= coinSegments)
		{
			currentCoinsEarned += coinSegments;
			coinsForThisToken = coinSegments;
			currentCoinsLeftToBeEarned -= coinSegments;
		}
		else
		{
			currentCoinsEarned += currentCoinsLeftToBeEarned;
			coinsForThisToken = currentCoinsLeftToBeEarned;
			currentCoinsLeftToBeEarned = 0;
		}
		coinsToAddOnEnd.Enqueue(coinsForThisToken);
		coinsEarnedLabel.text = "+" + currentCoinsEarned.ToString("N0", CultureInfo.CurrentCultureInfo);
	}

	/// <summary>
	/// The end delegate given to flyCoin.Fly. UITweener.current is the tween firing this callback,
	/// so its token object is destroyed. Amounts are dequeued first in, first out, so tokens are
	/// expected to land in launch order.
	/// </summary>
	private void EndFly()
	{
		Destroy(UITweener.current.gameObject);
		currentCoins += coinsToAddOnEnd.Dequeue();
		coinsBankLabel.UpdateValue(currentCoins);
		coinParticleBurst.Play();
	}

	/// <summary>
	/// Leaving before the coin stage credited anything still gives the final coins plus any gift
	/// prize, and the game is saved either way.
	/// </summary>
	private void OnDestroy()
	{
		AudioClipManager.Instance.StopAllSound();
		flyCoin.StopAllCoroutines();
		StopAllCoroutines();
		if (!GameData.coinsEarned)
		{
			GameData.coins = finalCoinCount + OpenGiftScreen.CoinPrize;
		}
		GameData.Save();
	}

	/// <summary>
	/// Runs the final high score step that was held back when the app paused during the gift
	/// screen.
	/// </summary>
	private void OnGiftScreenClosed()
	{
		if (mCheckHighScoreOnGiftClosed)
		{
			CheckHighScore(true);
		}
	}

	/// <summary>
	/// Spends the prize's cost from the precomputed bank, so a later skip leaves only the
	/// remainder. Example: a final bank of 260 with 200 needed leaves 60.
	/// </summary>
	private void OnGiftOpened()
	{
		finalPrizeBank -= prizeToUnlock.junkNeeded;
	}

	/// <summary>
	/// Going to the background before tallying is complete fast-forwards to the end. While the gift
	/// screen is open, only the non-final check and a save run now, and the final step waits for
	/// OnGiftScreenClosed.
	/// </summary>
	private void OnApplicationPause(bool enteringBackground)
	{
		if (enteringBackground && !mTallyingComplete)
		{
			if (openGiftScreen.isShowing)
			{
				EndAnimation(true);
				CheckHighScore(false);
				GameData.Save();
				mCheckHighScoreOnGiftClosed = true;
			}
			else 
			{
				EndAnimation(false);
			}
		}
	}
}

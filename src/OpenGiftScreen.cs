/*
 * Runs the gift-opening screen. Show picks the next prize and a rounded coin amount, resets the
 * visuals, and starts a wiggle tween. ShowGift (or Escape) plays the opening tweens, credits the
 * coins and junk cost to GameData at once, and reveals either a powerup or a coin gift. The coins
 * are then animated as ten flying copies: StartFly splits the prize across them and queues each
 * share, and EndFly adds the shares to the bank label in order until it reaches GameData.coins,
 * which reveals the close button. Waits and particle updates use unscaled real time, so they run
 * while Time.timeScale is changed. Hide restores timeScale to 1.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Random = UnityEngine.Random;

public class OpenGiftScreen : MonoBehaviour
{
    /// <summary>
    /// The coin prize is rounded to a multiple of this.
    /// </summary>
    private const int COIN_POINT_MULTIPLIER = 10;

    [SerializeField]
    private UIPanel panel;
    [SerializeField]
    private UISprite gameOverScreenCoinBankBackgroundSprite;
    [SerializeField]
    private UISprite gameOverScreenCoinBankCoinSprite;
    [SerializeField]
    private UILabel gameOverScreenCoinBankLabel;
    [SerializeField]
    private UISprite radialBurstSprite;
    [SerializeField]
    private UISprite powerupBurstSprite;
    [SerializeField]
    private UISprite powerupIconSprite;
    [SerializeField]
    private UISprite coinGiftSprite;
    [SerializeField]
    private UISprite giftIconSprite;
    [SerializeField]
    private UILabel itemNameLabel;
    [SerializeField]
    private UILabel coinsEarnedLabel;
    [SerializeField]
    private UISprite coinsEarnedSprite;
    [SerializeField]
    private CoinsBankLabel coinsBankLabel;

    [SerializeField]
    private GameObject closeButton;

    [SerializeField]
    private ParticleBurstController confettiBurst;

    //Coin effects
    public ParticleSystem coinParticleBurst;
    [SerializeField]
    private ParticleSystem coinBurstOpenGiftEffect;

    [SerializeField]
    private FlyCopyTo flyCopyTo;

    [SerializeField]
    private UITweener giftWiggleTween;
    [SerializeField]
    private UITweener[] openGiftAnimations;

    //VO
    [SerializeField]
    private ExtendedAudioClip[] onShowVO;
    [SerializeField]
    private ExtendedAudioClip[] onGetPowerupVO;
    [SerializeField]
    private ExtendedAudioClip[] onGetCoinsVO;

    /// <summary>
    /// Time left for manually simulating coinParticleBurst in Update. Values of zero or below stop
    /// the simulation.
    /// </summary>
    private float coinParticleTimer;

    private PrizeData.PrizeInfo prizeToUnlock;
    private int coinPrize;
    private int currentCoins;
    private int currentCoinsEarned;
    private int currentCoinsLeftToBeEarned;
    private Coroutine mOpenGiftRoutine;
    private string openSound;
    private Action mOnScreenClosed;
    private Action mOnGiftOpened;

    /// <summary>
    /// Flights still to launch. It counts down in StartFly and is reset to 10 by Show.
    /// </summary>
    private int coinsToFly = 10;
    /// <summary>
    /// Share of the prize carried by each flight before the last one.
    /// </summary>
    private int coinSegments = 10;

    /// <summary>
    /// Holds one share per launched flight. EndFly dequeues them oldest first.
    /// </summary>
    private Queue<int> coinsToAddOnEnd = new Queue<int>();

    /// <summary>
    /// A static total added to on each Hide, read by code that runs after the screen closes.
    /// </summary>
    public static int CoinPrize;

    public bool isShowing { get { return panel.alpha > 0f; } }

    /// <summary>
    /// Registers the voice clips with AudioClipManager up front, before Show and ShowGift pick
    /// random entries from them.
    /// </summary>
    void Start()
    {
        AudioClipManager.Instance.AddEffect(onShowVO);
        AudioClipManager.Instance.AddEffect(onGetPowerupVO);
        AudioClipManager.Instance.AddEffect(onGetCoinsVO);
    }

    /// <summary>
    /// Can be called again for each new gift, so the flight count and the queued shares are reset
    /// here.
    /// </summary>
    public void Show(string openSound, Action onScreenClosed = null, Action onGiftOpened = null)
    {
        this.openSound = openSound;
        coinsToFly = 10;
        coinsToAddOnEnd.Clear();

        coinsBankLabel.UpdateValue();
        this.prizeToUnlock = PrizeData.GetNextToUnlock();
        // A random amount in the prize's range is rounded to the nearest 10. For example, 137
        // becomes 13.7, which rounds to 14 and gives 140. Mathf.Round sends .5 to the even value,
        // so 125 gives 120.
        this.coinPrize = (int)Mathf.Round(NGUITools.RandomRange(this.prizeToUnlock.minCoinsEarned, this.prizeToUnlock.maxCoinsEarned) / (float)COIN_POINT_MULTIPLIER) * COIN_POINT_MULTIPLIER;
        this.coinsEarnedLabel.text = this.coinPrize.ToString("N0", CultureInfo.CurrentCultureInfo);
        this.coinsEarnedSprite.UpdateAnchors();
        this.panel.alpha = 1f;
        this.closeButton.SetActive(false);
        this.powerupIconSprite.enabled = false;
        this.powerupBurstSprite.enabled = false;
        this.coinsEarnedLabel.enabled = false;
        this.coinsEarnedSprite.enabled = false;
        this.coinGiftSprite.enabled = false;
        this.gameOverScreenCoinBankBackgroundSprite.alpha = 0f;
        this.gameOverScreenCoinBankCoinSprite.alpha = 0f;
        this.gameOverScreenCoinBankLabel.alpha = 0f;
        this.giftIconSprite.enabled = true;

        // The coin burst, the confetti emitters and the open-gift burst all get the same render
        // queue value.
        this.coinParticleBurst.GetComponent<ParticleSystemRenderer>().material.renderQueue = 10750;
        // A negative value keeps Update from simulating the coin burst until the first EndFly.
        this.coinParticleTimer = -1;

        for (int i = 0; i < confettiBurst.emitters.Length; i++)
            confettiBurst.emitters[i].GetComponent<ParticleSystemRenderer>().material.renderQueue = 10750;

        this.coinBurstOpenGiftEffect.GetComponent<ParticleSystemRenderer>().material.renderQueue = 10750;
        mOnScreenClosed = onScreenClosed;
        mOnGiftOpened = onGiftOpened;
        giftWiggleTween.tweenFactor = 0f;
        giftWiggleTween.PlayForward();

        //VO
        Announcer.PlayAnnouncementOverride(onShowVO.GetRandomElement().referenceName);
    }

    /// <summary>
    /// The null check stops a second tap from starting another opening while one is running.
    /// </summary>
    public void ShowGift()
    {
        if (mOpenGiftRoutine == null)
        {
            giftWiggleTween.enabled = false;
            mOpenGiftRoutine = StartCoroutine(StartOpenGiftAnimation());
        }
    }

    /// <summary>
    /// Plays every opening tween from the start, then waits real seconds for the longest one before
    /// revealing the prize.
    /// </summary>
    private IEnumerator StartOpenGiftAnimation()
    {
        float animDuration = 0f;

        for (int i = 0; i < openGiftAnimations.Length; i++)
        {
            openGiftAnimations[i].tweenFactor = 0f;
            openGiftAnimations[i].PlayForward();

            if (openGiftAnimations[i].duration > animDuration)
                animDuration = openGiftAnimations[i].duration;
        }

        yield return StartCoroutine(Extensions.WaitForRealSeconds(animDuration));

        AudioClipManager.Instance.PlayEffect(openSound, true);

        giftIconSprite.enabled = false;
        powerupIconSprite.enabled = true;
        powerupBurstSprite.enabled = true;
        coinsEarnedLabel.enabled = true;
        coinsEarnedSprite.enabled = true;

        prizeToUnlock.locked = false;

        currentCoinsEarned = 0;
        currentCoinsLeftToBeEarned = this.coinPrize;
        // The bank animation starts from the pre-prize total. GameData.coins is raised a few lines
        // later, and that higher value becomes the target EndFly counts up to.
        currentCoins = GameData.coins;
        // Because coinPrize is a multiple of 10, this is an exact tenth. For example, 140 gives
        // 14.
        coinSegments = Mathf.FloorToInt(coinPrize / 10f);
        coinBurstOpenGiftEffect.Play();

        // The fly coroutine waits 0.2s before launching, so GameData has already been updated by
        // the time any coin lands.
        StartCoroutine(StartCoinFly());

        GameData.coins += coinPrize;
        GameData.prizeJunkBank -= prizeToUnlock.junkNeeded;

        PowerupData.PowerupInfo powerupInfo = PowerupData.GetPowerupdata(prizeToUnlock.powerupEarned);
        if (powerupInfo != null)
        {
            for (int i = 0; i < confettiBurst.emitters.Length; i++)
            {
                // Doubles each emitter's current start size before playing it.
                confettiBurst.emitters[i].startSize = (confettiBurst.emitters[i].startSize * 2);
                confettiBurst.emitters[i].Play();
            }
            powerupIconSprite.enabled = true;
            powerupIconSprite.spriteName = powerupInfo.icon;
            itemNameLabel.text = powerupInfo.name;

            //VO
            Announcer.PlayAnnouncement(onGetPowerupVO.GetRandomElement().referenceName);
        }
        else
        {
            powerupIconSprite.enabled = false;
            powerupBurstSprite.enabled = false;
            itemNameLabel.text = string.Empty;
            coinGiftSprite.enabled = true;

            //VO
            Announcer.PlayAnnouncement(onGetCoinsVO.GetRandomElement().referenceName);
        }

        // Fires the opened callback only once per Show.
        if (mOnGiftOpened != null)
        {
            mOnGiftOpened();
            mOnGiftOpened = null;
        }

        // Cleared only after the prize is revealed. Until then, Escape and ShowGift cannot restart
        // the opening.
        mOpenGiftRoutine = null;
    }

    private IEnumerator StartCoinFly()
    {
        yield return Extensions.WaitForRealSeconds(0.2f);

        float flightDuration = 0.2f;
        float flightDelay = 0.2f;
        // The start and end callbacks are NGUI EventDelegates bound by method name, so renaming
        // StartFly or EndFly breaks them without a compile error.
        flyCopyTo.Fly(coinsToFly,
                        flightDuration,
                        flightDelay,
                        new EventDelegate(this, "StartFly"),
                        new EventDelegate(this, "EndFly"));
    }

    /// <summary>
    /// Runs once per launched copy. Every flight except the last takes coinSegments while enough
    /// remains, and the last takes whatever is left. With a prize of 140, ten flights each carry
    /// 14. With a prize of 0, every share is 0.
    /// </summary>
    private void StartFly()
    {
        int coinDenomination = 0;

        coinsToFly--;

        //If we're not on the last flight we can distribute evenly.
        if (coinsToFly > 0 && currentCoinsLeftToBeEarned >= coinSegments)
        {
            currentCoinsEarned += coinSegments;
            coinDenomination = coinSegments;

            currentCoinsLeftToBeEarned -= coinSegments;
        }
        else
        {
            currentCoinsEarned += currentCoinsLeftToBeEarned;
            coinDenomination = currentCoinsLeftToBeEarned;

            currentCoinsLeftToBeEarned = 0;
        }

        coinsToAddOnEnd.Enqueue(coinDenomination);

        coinsEarnedLabel.text = "+" + this.currentCoinsEarned.ToString("N0", CultureInfo.CurrentCultureInfo);
    }

    /// <summary>
    /// UITweener.current is the tween that just finished, so its flying copy is destroyed.
    /// </summary>
    private void EndFly()
    {
        Destroy(UITweener.current.gameObject);

        currentCoins += coinsToAddOnEnd.Dequeue();
        coinsBankLabel.UpdateValue(currentCoins);

        coinParticleBurst.time = 0;
        coinParticleBurst.Play();

        // When the animated total reaches the credited total, the close button is shown and the
        // burst keeps simulating indefinitely. Otherwise the burst plays for one duration.
        if (currentCoins >= GameData.coins)
        {
            closeButton.SetActive(true);
            coinParticleTimer = float.MaxValue;
        }
        else
        {
            coinParticleTimer = coinParticleBurst.duration;
        }
    }

    /// <summary>
    /// The particles are stepped manually with unscaled time once the gift icon is hidden. While
    /// the panel is visible, Escape opens an unopened gift, or closes the screen once the close
    /// button is active.
    /// </summary>
    private void Update()
    {
        if (!giftIconSprite.enabled)
        {
            for (int i = 0; i < confettiBurst.emitters.Length; i++)
                confettiBurst.emitters[i].Simulate(Time.unscaledDeltaTime, true, false);

            coinBurstOpenGiftEffect.Simulate(Time.unscaledDeltaTime, true, false);

            if (this.coinParticleTimer > 0)
            {
                this.coinParticleTimer -= Time.unscaledDeltaTime;

                coinParticleBurst.Simulate(Time.unscaledDeltaTime, true, false);
            }
        }

        if ( panel.alpha > 0 )
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                if (mOpenGiftRoutine == null && !powerupIconSprite.enabled && !coinGiftSprite.enabled)
                    ShowGift();
                else if (closeButton.activeInHierarchy)
                    Hide();
            }
        }
    }

    /// <summary>
    /// Ignored while the gift is still unopened.
    /// </summary>
    public void Hide()
    {
        if (giftIconSprite.enabled) return;

        // Adds up this results screen's prizes statically for code that runs after the screen is
        // closed.
        CoinPrize += coinPrize;

        gameOverScreenCoinBankLabel.GetComponent<CoinsBankLabel>().UpdateValue();
        this.gameOverScreenCoinBankBackgroundSprite.alpha = 1f;
        this.gameOverScreenCoinBankCoinSprite.alpha = 1f;
        this.gameOverScreenCoinBankLabel.alpha = 1f;

        panel.alpha = 0f;
        // Restores normal game time on close.
        Time.timeScale = 1f;

        if (mOnScreenClosed != null)
        {
            // Cleared after invoking, so the closed callback fires once per Show.
            mOnScreenClosed();
            mOnScreenClosed = null;
        }
    }
}

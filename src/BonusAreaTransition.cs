/*
 * Runs the covered-screen transition that moves play into and out of a bonus area, and counts
 * coins collected there. Entry starts from the BONUS_AREA_PICKUP_ACTIVATED message and exit from
 * the static EndBonusArea; both go through ActivateTransition, which records the direction in
 * mEnteringBonusArea. The public OnTransitionInComplete then swaps tile assets, scroller segments
 * and music while the screen is covered and starts the out tween. OnTransitionOutComplete
 * re-enables scrolling and broadcasts the end message. The static InBonusArea flag and mSelf
 * expose this state without a reference to the instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusAreaTransition : MonoBehaviour
{
    [SerializeField]
    private SegmentScroller scroller;
    [SerializeField]
    private UIPanel transitionPanel;
    [SerializeField]
    private UITweener transitionInTween;
    [SerializeField]
    private UITweener transitionInTween2;
    [SerializeField]
    private UITweener transitionOutTween;
    /// <summary>
    /// Tint given to transitionSprite on entry; exitColour is used on the way out.
    /// </summary>
    [SerializeField]
    private Color enterColour;
    [SerializeField]
    private Color exitColour;
    [SerializeField]
    private UITexture transitionSprite;
    [SerializeField]
    private PowerupSpawnManager powerupManager;
    [SerializeField]
    private Collider2D comboBreaker;
    [SerializeField]
    private ExtendedAudioClip enterSound;
    [SerializeField]
    private ExtendedAudioClip exitSound;
    [SerializeField]
    private ExtendedAudioClip bgMusic;

    [SerializeField]
    private GameObject scoreLabelContainer;
    [SerializeField]
    private GameObject coinsBankGameObject;
    [SerializeField]
    private CoinsBankLabel coinsBankLabel;
    [SerializeField]
    private ParticleSystem coinParticleBurst;
    [SerializeField]
    private UISprite coinCounterSprite;
    /// <summary>
    /// coinCounterSprite is switched to this name on entry, and comparing against it gates the bank
    /// label refresh in AddCoin and the fade in LeaveBonusArea.
    /// </summary>
    [SerializeField]
    [SpriteName]
    private string coinCounterSpriteName;

    /// <summary>
    /// Set by ActivateTransition and read by both completion handlers to choose between loading and
    /// unloading.
    /// </summary>
    private bool mEnteringBonusArea;

    /// <summary>
    /// Cleared each time a bonus transition starts.
    /// </summary>
    public static Vector3? HitObstacle { get; set; }
    /// <summary>
    /// Flips inside the load and unload steps while the screen is covered, not when the transition
    /// starts.
    /// </summary>
    public static bool InBonusArea { get; private set; }

    /// <summary>
    /// The latest instance to run Awake; EndBonusArea goes through it, so that call needs Awake to
    /// have run.
    /// </summary>
    private static BonusAreaTransition mSelf;

    #region Unity Lifecycle
    private void Awake()
    {
        mSelf = this;
        AudioClipManager.Instance.AddEffect(enterSound);
        AudioClipManager.Instance.AddEffect(exitSound);
        AudioClipManager.Instance.AddMusic(bgMusic);
        // Each listener added here is removed in OnDestroy.
        Messenger.AddListener<Vector3>(EventStrings.BONUS_AREA_PICKUP_ACTIVATED, OnTransitionToBonusAreaStart);
        Messenger.AddListener(EventStrings.COLLECT_COIN, AddCoin);
        // The cover panel stays off until a transition turns it on.
        transitionPanel.enabled = false;

        // A render queue of 8000 is above the standard queues, so the coin burst draws over other
        // content.
        coinParticleBurst.GetComponent<ParticleSystemRenderer>().material.renderQueue = 8000;
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<Vector3>(EventStrings.BONUS_AREA_PICKUP_ACTIVATED, OnTransitionToBonusAreaStart);
        Messenger.RemoveListener(EventStrings.COLLECT_COIN, AddCoin);
    }
    #endregion

    private void AddCoin()
    {
        // Every coin is counted, but the bank label is only refreshed once the counter sprite
        // shows coinCounterSpriteName.
        GameData.coins++;
        if (coinCounterSprite.spriteName.Equals(coinCounterSpriteName))
        {
            coinsBankLabel.UpdateValue();
        }

        coinParticleBurst.Play();
    }

    private void OnTransitionToBonusAreaStart(Vector3 position)
    {
        Messenger.Broadcast(EventStrings.BONUS_AREA_TRANSITION_START);

        // The cover panel is centred on the position sent with the pickup message.
        transitionPanel.cachedTransform.position = position;
        scroller.enabled = false;
        comboBreaker.enabled = false;
        // Hazard colliders on both loaded segments are turned off for the transition; ordinary
        // items keep theirs.
        SetCollidersEnabled(scroller.CurrentSegment.badItemCollection.spawnedItems, false);
        SetCollidersEnabled(scroller.CurrentSegment.obstacleCollection.spawnedItems, false);
        SetCollidersEnabled(scroller.NextSegment.badItemCollection.spawnedItems, false);
        SetCollidersEnabled(scroller.NextSegment.obstacleCollection.spawnedItems, false);
        ActivateTransition(true, enterColour);

        AudioClipManager.Instance.PlayEffect(enterSound, true);
        HitObstacle = null;
    }

    private void LeaveBonusArea()
    {
        if (coinCounterSprite.spriteName.Equals(coinCounterSpriteName))
        {
            TweenAlpha.Begin(coinsBankGameObject, 0.2f, 0.0f);
        }

        ActivateTransition(false, exitColour);

        AudioClipManager.Instance.PlayEffect(exitSound, true);
    }

    /// <summary>
    /// Shows the cover panel fully opaque and replays the entry tween or the exit tween
    /// (transitionInTween2) from its start.
    /// </summary>
    private void ActivateTransition(bool enteringBonusArea, Color transitionColour)
    {
        mEnteringBonusArea = enteringBonusArea;
        transitionSprite.color = transitionColour;
        transitionPanel.enabled = true;
        transitionPanel.alpha = 1.0f;
        if (enteringBonusArea)
        {
            transitionInTween.ResetToBeginning();
            transitionInTween.PlayForward();
        }
        else
        {
            transitionInTween2.ResetToBeginning();
            transitionInTween2.PlayForward();
        }

        // Score labels are hidden inside the bonus area and shown again on exit.
        scoreLabelContainer.SetActive(!enteringBonusArea);
    }

    public void OnTransitionInComplete()
    {
        if (mEnteringBonusArea)
        {
            LoadBonusArea();
            // Switching the sprite here is what lets AddCoin start refreshing the bank label.
            coinCounterSprite.spriteName = coinCounterSpriteName;
            coinCounterSprite.MakePixelPerfect();
            TweenAlpha.Begin(coinsBankGameObject, 0.2f, 1.0f);
        }
        else
        {
            UnloadBonusArea();
        }

        // Both directions finish with the same out tween.
        transitionOutTween.ResetToBeginning();
        transitionOutTween.PlayForward();
    }

    public void OnTransitionOutComplete()
    {
        // Only the entry tween is rewound here.
        transitionInTween.tweenFactor = 0.0f;
        transitionPanel.enabled = false;
        // The combo breaker turned off when entry starts comes back on in either direction.
        comboBreaker.enabled = true;

        if (mEnteringBonusArea)
        {
            OnEnteredBonusArea();
        }
        else
        {
            OnReturnedFromBonusArea();
        }

        Messenger.Broadcast(EventStrings.BONUS_AREA_TRANSITION_END);
    }

    private void LoadBonusArea()
    {
        InBonusArea = true;
        // Normal tile assets are unloaded before the bonus set loads; UnloadUnusedAssets below
        // releases whatever is no longer referenced.
        GameManager.Instance.fieldSettings.tileSet.UnloadAssets();
        GameManager.Instance.fieldSettings.tileSet.bonusAreaTileSet.LoadAssets();

        // The snapshot must be taken before the reset, because UnloadBonusArea restores the run
        // from it.
        scroller.SaveCurrentSnapshot();
        scroller.ResetToDefault();
        scroller.LoadBonusSegment();

        // A random powerup is requested from these four types only.
        powerupManager.SpawnRandomPowerup(new Enums.PickupType[]
        {
            Enums.PickupType.KNOCKBACK,
            Enums.PickupType.ITEM_FRENZY,
            Enums.PickupType.SPAWN_ITEMS,
            Enums.PickupType.MULTIPLIER
        });
        
        Resources.UnloadUnusedAssets();

        // The current segment and its transition segment take the bonus atlas; the field gets a
        // random tile and the transition segment a sprite joining that tile to the next segment's
        // tile.
        BackgroundTileSetSprites spriteInfo = GameManager.Instance.fieldSettings.tileSet.bonusAreaTileSet.tileSprites;
        scroller.CurrentSegment.field.atlas = AtlasManager.Instance.atlases[(int)spriteInfo.atlas].referenceAtlas;
        scroller.CurrentSegment.transitionSegment.field.atlas = scroller.CurrentSegment.field.atlas;
        scroller.CurrentSegment.field.spriteName = spriteInfo.tiles.GetRandomElement();
        scroller.CurrentSegment.transitionSegment.field.spriteName = spriteInfo.GetTransitionSpriteForTiles(scroller.CurrentSegment.field.spriteName, scroller.NextSegment.field.spriteName);

        // Normal music is paused rather than stopped while the bonus track plays, both with a 0.3
        // fade.
        AudioClipManager.Instance.PauseMusic(MusicLoader.Current.backgroundMusic, 0.3f);
        AudioClipManager.Instance.PlayMusic(bgMusic, 0.3f);
        Messenger.Broadcast(EventStrings.BONUS_AREA_LOADING);
    }

    private void UnloadBonusArea()
    {
        GameManager.Instance.fieldSettings.tileSet.bonusAreaTileSet.UnloadAssets();
        GameManager.Instance.fieldSettings.tileSet.LoadAssets();

        // After restoring the saved run, bonus entrances are cleared from both segments, along
        // with bad items, items and obstacles below the top of the screen.
        scroller.LoadFromSnapshot();
        scroller.CurrentSegment.bonusEntranceCollection.ClearItems();
        scroller.CurrentSegment.badItemCollection.ClearItemsBelowTopOfScreen();
        scroller.CurrentSegment.itemCollection.ClearItemsBelowTopOfScreen();
        scroller.CurrentSegment.obstacleCollection.ClearItemsBelowTopOfScreen();

        scroller.NextSegment.bonusEntranceCollection.ClearItems();
        scroller.NextSegment.badItemCollection.ClearItemsBelowTopOfScreen();
        scroller.NextSegment.itemCollection.ClearItemsBelowTopOfScreen();
        scroller.NextSegment.obstacleCollection.ClearItemsBelowTopOfScreen();
        Resources.UnloadUnusedAssets();
        // Cleared only once the normal tile set and segments are back.
        InBonusArea = false;

        AudioClipManager.Instance.StopMusic(bgMusic, 0.3f);
        AudioClipManager.Instance.PlayMusic(MusicLoader.Current.backgroundMusic, 0.3f);
        Messenger.Broadcast(EventStrings.BONUS_AREA_UNLOADING);
    }

    private void OnEnteredBonusArea()
    {
        scroller.enabled = true;
    }

    private void OnReturnedFromBonusArea()
    {
        scroller.enabled = true;
    }

    private void SetCollidersEnabled(List<ItemController> list, bool enabled)
    {
        for (int i = 0, max = list.Count; i < max; i++)
            list[i].SetCollidersEnabled(enabled);
    }

    /// <summary>
    /// Static exit point reached through mSelf; unlike entry, it disables only bad-item colliders,
    /// not obstacle colliders.
    /// </summary>
    public static void EndBonusArea(Vector3 transitionPosition)
    {
        mSelf.transitionPanel.cachedTransform.position = transitionPosition;
        mSelf.scroller.enabled = false;
        mSelf.SetCollidersEnabled(mSelf.scroller.CurrentSegment.badItemCollection.spawnedItems, false);
        mSelf.SetCollidersEnabled(mSelf.scroller.NextSegment.badItemCollection.spawnedItems, false);
        mSelf.LeaveBonusArea();
    }
}

/*
 * Runs the ghost powerup. While it is active, bad items are marked faded out, and charger and
 * thrower enemies drop to 0.4 alpha with their colliders off. A black vignette pulse also plays.
 * Segments loaded during the powerup get the same treatment through the onNewSegmentLoaded
 * message. Deactivation reverses it for the current and next segments and drops the listener.
 * During the expire warning, both characters' ghost masks blink.
 */
using System.Collections;
using UnityEngine;

public class GhostController : TimedPowerupController 
{
    [SerializeField] [Header("Ghost Controller")] 
    private SegmentScroller scroller;

    [SerializeField] private Color pulseColor;
    
    private UISprite    mGhostMaskSprite1;
    private UISprite    mGhostMaskSprite2;
    private Coroutine   mFlashRoutine;
    private VignettePulse mVignettePulse;

    protected override void Init()
    {
        base.Init();
        mPickupType = Enums.PickupType.GHOST;

        if((GameData.availablePickups & mPickupType) == mPickupType)
        {
            mGhostMaskSprite1 = CharacterSpawner.Current.spawnedCharacter1.ghostMaskSprite;
            mGhostMaskSprite2 = CharacterSpawner.Current.spawnedCharacter2.ghostMaskSprite;
            // Found by a scene search once in Init, and only when ghost is an available pickup.
            mVignettePulse = GameObject.FindObjectOfType<VignettePulse>();
        }
    }
    
    protected override void OnActivate()
    {
        base.OnActivate();
        SetBadItemFadeForSegment(scroller.CurrentSegment, true);
        SetBadItemFadeForSegment(scroller.NextSegment, true);
        mVignettePulse.PlayPulse(2f, Color.black, true, true);

        // Added only when becoming active. A repeat pickup while active skips OnActivate, so the
        // listener is not added twice.
        Messenger.AddListener<Segment>("onNewSegmentLoaded", OnSegmentLoaded);
    }

    protected override void OnDeactivate()
    {
        SetBadItemFadeForSegment(scroller.CurrentSegment, false);
        SetBadItemFadeForSegment(scroller.NextSegment, false);

        mVignettePulse.StopPulse();

        // Removed before base deactivation so no segment loaded later gets faded.
        Messenger.RemoveListener<Segment>("onNewSegmentLoaded", OnSegmentLoaded);
        
        base.OnDeactivate();
    }

    void OnSegmentLoaded(Segment segment)
    {
        SetBadItemFadeForSegment(segment, true);
    }

    void SetBadItemFadeForSegment(Segment segment, bool faded)
    {
        var items = segment.badItemCollection.spawnedItems;
        
        for(int i = 0; i < items.Count; ++i)
            ((BadItemController)items[i]).isFadedOut = faded;

        var enemies = segment.chargerEnemyCollection.spawnedItems;
        
        for(int i = 0; i < enemies.Count; ++i)
        {
            // Faded enemies draw at 0.4 alpha and cannot collide because their colliders are off.
            enemies[i].SetSpriteAlpha(faded ? 0.4f : 1f);
            enemies[i].SetCollidersEnabled(!faded);
        }

        enemies = segment.throwerEnemyCollection.spawnedItems;
        
        for(int i = 0; i < enemies.Count; ++i)
        {
            enemies[i].SetSpriteAlpha(faded ? 0.4f : 1f);
            enemies[i].SetCollidersEnabled(!faded);
        }
    }
    
    protected override void StartExpireWarning()
    {
        base.StartExpireWarning();
        mFlashRoutine = StartCoroutine(FlashGhostMask());
    }
    
    protected override void StopExpireWarning()
    {
        if (mFlashRoutine != null)
            StopCoroutine(mFlashRoutine);

        mFlashRoutine = null;
        base.StopExpireWarning();
    }
    
    private IEnumerator FlashGhostMask()
    {
        while (true)
        {
            // Alternates full and zero alpha every 0.1 seconds until StopExpireWarning stops it.
            mGhostMaskSprite1.alpha = 1f;
            mGhostMaskSprite2.alpha = 1f;

            yield return new WaitForSeconds(0.1f);

            mGhostMaskSprite1.alpha = 0f;
            mGhostMaskSprite2.alpha = 0f;

            yield return new WaitForSeconds(0.1f);
        }
    }
}

/*
 * Runs the boost powerup. While it is active, both characters ignore critter, obstacle and enemy
 * collisions and show their hot sprite. The scroller also speeds up along speedCurve as the timer
 * runs down. OnReset works out the inverse duration that Update uses to turn the remaining time
 * into an elapsed fraction, and the base class calls OnReset before OnActivate. If the timer ends
 * while a character still overlaps an obstacle or bad critter, the boost keeps running in 0.1
 * second steps.
 */
using System.Collections;
using UnityEngine;
using Extra;

public class BoostController : TimedEffectPowerupController<GenericParticleEffectController>
{
    [SerializeField] private SegmentScroller scroller;
    
    /// <summary>
    /// Maps the elapsed fraction, 0 to 1, to a blend between normal speed and
    /// scrollSpeedMultiplier.
    /// </summary>
    [SerializeField] private AnimationCurve speedCurve;
    [SerializeField] [Header("Boost Controller")] 
    private float scrollSpeedMultiplier = 4f;
    
    [SerializeField] private VignettePulse vignettePulse;
    [SerializeField] private Color         pulseColor;
    
    /// <summary>
    /// Cached 1 / duration, set in OnReset before the component is enabled.
    /// </summary>
    private float mDurationInverse;
    /// <summary>
    /// Highest elapsed fraction applied so far. Within one timer run it only moves forward, so the
    /// speed never steps back down the curve.
    /// </summary>
    private float mCurrentCurvePosition;
    
    protected override void Init()
    {
        mPickupType = Enums.PickupType.BOOST;
        base.Init();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        
        SetCharactersIgnoreCollisions(true);
        
        // A fresh activation starts the curve at zero and throws away any value OnReset just
        // clamped from the previous boost.
        mCurrentCurvePosition = 0f;

        vignettePulse.PlayPulse(duration, pulseColor, false, false);
        
        mCharacter1.SetSpriteStates(mCharacter1.info.hotSprite);
        mCharacter2.SetSpriteStates(mCharacter2.info.hotSprite);

        StartCoroutine(PlayBlastOffThenLoop());
    }

    IEnumerator PlayBlastOffThenLoop()
    {
        // If no source comes back, neither the blast-off sound nor the flying loop plays.
        AudioSource blastoff = AudioClipManager.Instance.GetEffect("nggs_pepper_rocketblastsoffv1");
        
        if (blastoff == null)
            yield break;

        blastoff.Play();
        
        // Polled once per frame. StopAllCoroutines in OnDeactivate cancels this wait, so the loop
        // never starts after the boost has ended.
        while (blastoff.isPlaying)
            yield return null;

        AudioClipManager.Instance.PlayEffect("nggs_Pepper_rocketflyingloopv1", true);
    }

    protected override void OnDeactivate()
    {
        // Ending now would restore collisions while a character sits inside an obstacle. Instead
        // the timer is set to 0.1 and the base activation restarts the countdown and effects, and
        // this check runs again when that runs out.
        if (AreCharactersOverObstacle())
        {
            mTimer = 0.1f;
            base.OnActivate();
        }

        else
        {
            StopAllCoroutines();

            AudioClipManager.Instance.StopEffect("nggs_Pepper_rocketflyingloopv1");
            
            SetCharactersIgnoreCollisions(false);
            
            scroller.speedMultiplier = 1f;

            vignettePulse.StopPulse();

            mCharacter1.SetSpriteStates(mCharacter1.defaultSpriteState);
            mCharacter2.SetSpriteStates(mCharacter2.defaultSpriteState);
            
            base.OnDeactivate();
        }
    }

    protected override void OnReset()
    {
        base.OnReset();
        mDurationInverse = 1f / duration;

        // On a repeat pickup the timer refills, so the elapsed fraction restarts at 0. Clamping
        // the curve at 0.5 holds the speed there until half the new duration has passed. Example:
        // with scrollSpeedMultiplier 4 and curve(0.5) = 0.5, the speed is 1 + 0.5 * 3 = 2.5.
        if (mCurrentCurvePosition > 0.5f)
        {
            mCurrentCurvePosition = 0.5f;
            scroller.speedMultiplier = 1f + speedCurve.Evaluate(0.5f) * (scrollSpeedMultiplier - 1f);   
        }
    }

    protected virtual void Update()
    {
        // Example: with duration 10 and mTimer 7.5, this gives 1 - 7.5 * 0.1 = 0.25.
        float oldTimePercentage = 1f - mTimer * mDurationInverse;
        
        if (oldTimePercentage > mCurrentCurvePosition)
        {
            mCurrentCurvePosition = oldTimePercentage;
            scroller.speedMultiplier = 1f + speedCurve.Evaluate(mCurrentCurvePosition) * (scrollSpeedMultiplier - 1f);
        }
    }
    
    void SetCharactersIgnoreCollisions(bool ignoreCollisions)
    {
        mCharacter1.ignoresCritterCollisions  = ignoreCollisions;
        mCharacter1.ignoresObstacleCollisions = ignoreCollisions;
        mCharacter1.ignoresEnemyCollisions    = ignoreCollisions;
        
        mCharacter2.ignoresCritterCollisions = ignoreCollisions;
        mCharacter2.ignoresObstacleCollisions = ignoreCollisions;
        mCharacter2.ignoresEnemyCollisions = ignoreCollisions;
    }
    
    bool AreCharactersOverObstacle()
    {
        return IsCharacterOverObstacle(mCharacter1) || IsCharacterOverObstacle(mCharacter2);
    }
    
    bool IsCharacterOverObstacle(Character chara)
    {
        const int collidersCount = 20; // surely we're not going to have more than 20 obstacles at a time at the end of the boost
        
        // Scales the collider radius by the first UIRoot's x scale to get a world-space radius for
        // the overlap query.
        float radius = chara.touchCollider.radius * UIRoot.list[0].transform.localScale.x;
        
        Collider2D[] colliders = new Collider2D[collidersCount];
        
        // Only the first 20 overlaps on the Field layer are written to the buffer.
        int hits = Physics2D.OverlapCircleNonAlloc(chara.cachedTransform.position, radius, colliders, 1 << LayerMask.NameToLayer("Field"));

        for (int i = 0; i < hits; ++i)
        {
            // A collider tagged Obstacle or a bad critter item both count as blocking the end.
            if (colliders[i].CompareTag("Obstacle") || colliders[i].GetComponent<CritterBadItemController>() != null)
                return true;
        }

        return false;
    }
}

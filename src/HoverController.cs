/*
 * Runs the hover powerup. The characters stop running, show their hoverboard effects and ignore
 * critter and obstacle collisions, though enemy collisions still count. The scroller gets a short
 * speed burst that eases back. A loop sound plays while active and follows game pause and unpause.
 * Ending waits in 0.1 second steps while a character still overlaps an obstacle or bad critter.
 * During the expire warning the hoverboards blink.
 */
using System.Collections;
using UnityEngine;

public class HoverController : TimedPowerupController 
{
    [Header("Hover Controller")]
    public CharacterSpawner spawner;

    public SegmentScroller scroller;
	private 	 Coroutine mFlashRoutine;

    protected override void Init()
    {
        base.Init();
        mPickupType = Enums.PickupType.HOVER;
    }
    
    protected override void OnActivate()
    {
        base.OnActivate();
        mCharacter1.hoverEffectController.PlayEffects();
        mCharacter2.hoverEffectController.PlayEffects();

        mCharacter1.StopRunning();
        mCharacter2.StopRunning();
        
        SetCharactersIgnoreCollisions(true);        
        
        // A one-off speed burst that eases back over about two seconds, separate from the powerup
        // timer.
        StartCoroutine(SpeedUp(2f));

        AudioClipManager.Instance.PlayEffect(GameManager.Instance.hoverLoopSound, true);
    }

    protected override void OnDeactivate()
    {
        // Ending now would restore collisions while a character overlaps an obstacle. Instead the
        // timer is set to 0.1 and the base activation restarts the countdown, and this check
        // repeats when it runs out.
        if (AreCharactersOverObstacle())
        {
            mTimer = 0.1f;
            base.OnActivate();
        }

        else
        {
            SetCharactersIgnoreCollisions(false);
            
            // Base deactivation runs first, so the timer and blink stop before the effects and
            // running are restored.
            base.OnDeactivate();
            mCharacter1.hoverEffectController.StopEffects();
            mCharacter2.hoverEffectController.StopEffects();
            
            mCharacter1.StartRunning();
            mCharacter2.StartRunning();

            AudioClipManager.Instance.StopEffect(GameManager.Instance.hoverLoopSound);
        }
    }
    
    protected override void OnPause()
    {
        base.OnPause();

        // Only touches the loop sound while active, so pausing while hover is off leaves that
        // sound alone.
        if (mActive)
            AudioClipManager.Instance.PauseEffect(GameManager.Instance.hoverLoopSound);
    }

    protected override void OnUnpause()
    {
        base.OnUnpause();
        
        if (mActive)
            AudioClipManager.Instance.PlayEffect(GameManager.Instance.hoverLoopSound, true);
    }

    protected override void StartExpireWarning()
    {
        base.StartExpireWarning();
        mFlashRoutine = StartCoroutine(FlashHoverboard());
    }

    protected override void StopExpireWarning()
    {
        base.StopExpireWarning();
        
        // Renderers are forced back on afterwards because the blink may have stopped on its hidden
        // phase.
        StopCoroutine(mFlashRoutine);
        mFlashRoutine = null;

        mCharacter1.hoverEffectController.SetRenderersEnabled(true);
        mCharacter2.hoverEffectController.SetRenderersEnabled(true);
    }

    private IEnumerator FlashHoverboard()
    {
        while (true)
        {
            mCharacter1.hoverEffectController.SetRenderersEnabled(true);
            mCharacter2.hoverEffectController.SetRenderersEnabled(true);

            yield return new WaitForSeconds(0.1f);

            mCharacter1.hoverEffectController.SetRenderersEnabled(false);
            mCharacter2.hoverEffectController.SetRenderersEnabled(false);

            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator SpeedUp(float multiplier)
    {
        // Example: original 1 with multiplier 2 gives 2 and speedDiff 1. That is removed at 0.5
        // per second, so the speed is back to 1 after about 2 seconds.
        float originalSpeed = scroller.speedMultiplier;
        scroller.speedMultiplier *= multiplier;

        float speedDiff = scroller.speedMultiplier - originalSpeed;

        float counter = speedDiff;

        while (counter > 0f)
        {
            // Removes half of the added speed per second, scaled by frame time.
            float increment = speedDiff * 0.5f * Time.deltaTime;
            scroller.speedMultiplier -= increment;
            counter -= increment;

            yield return 0;
        }

        // The last frame usually overshoots and leaves counter negative. Adding it back makes the
        // total removed exactly speedDiff, so changes other code made to speedMultiplier in
        // between are kept.
        scroller.speedMultiplier += -counter;
    }
    
    void SetCharactersIgnoreCollisions(bool ignoreCollisions)
    {
        mCharacter1.ignoresCritterCollisions  = ignoreCollisions;
        mCharacter1.ignoresObstacleCollisions = ignoreCollisions;
        
        mCharacter2.ignoresCritterCollisions  = ignoreCollisions;
        mCharacter2.ignoresObstacleCollisions = ignoreCollisions;
    }
    
    bool AreCharactersOverObstacle()
    {
        return IsCharacterOverObstacle(mCharacter1) || IsCharacterOverObstacle(mCharacter2);
    }
    
    bool IsCharacterOverObstacle(Character chara)
    {
        const int collidersCount = 20; // surely we're not going to have more than 20 obstacles at a time at the end of the hover
        
        // Scales the collider radius by the first UIRoot's x scale to get a world-space radius.
        float radius = chara.touchCollider.radius * UIRoot.list[0].transform.localScale.x;
        
        Collider2D[] colliders = new Collider2D[collidersCount];
        
        // Only the first 20 Field-layer overlaps are written to the buffer.
        int hits = Physics2D.OverlapCircleNonAlloc(chara.cachedTransform.position, radius, colliders, 1 << LayerMask.NameToLayer("Field"));

        for (int i = 0; i < hits; ++i)
        {
            // An Obstacle tag or a bad critter component counts as blocking the end.
            if (colliders[i].CompareTag("Obstacle") || colliders[i].GetComponent<CritterBadItemController>() != null)
                return true;
        }
        
        return false;
    }
}

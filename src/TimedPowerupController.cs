/*
 * Adds a countdown to a powerup. OnReset refills mTimer to duration. A per-frame coroutine started
 * in OnActivate counts it down while not paused, starts the expire warning below
 * expireWarningThreshold and calls OnEnd at zero. PowerupSpawnManager is paused on activation and
 * unpaused on deactivation.
 */
using System.Collections;
using UnityEngine;

public abstract class TimedPowerupController : PowerupController
{
    public float      duration;
    public float      expireWarningThreshold;

    protected float  mTimer;
    private   Coroutine mUpdate;
    private   bool   mExpireWarningActive;

    protected override void OnActivate()
    {
        base.OnActivate();
        
        mUpdate = StartCoroutine(UpdateTimer());
        
        PowerupSpawnManager.Instance.OnPause();
    }

    protected override void OnReset()
    {
        base.OnReset();

        if (mExpireWarningActive)
            StopExpireWarning();

        // A repeat pickup arrives here through OnReset, which restarts the full duration and
        // cancels any running warning.
        mTimer = duration;
    }

    protected override void OnDeactivate()
    {
        if (mUpdate != null)
            StopCoroutine(mUpdate);
        
        mUpdate = null;

        if (mExpireWarningActive)
            StopExpireWarning();
        
        PowerupSpawnManager.Instance.OnUnpause();
        
        base.OnDeactivate();
    }

    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            // Waits one frame before the first decrement.
            yield return 0;
            
            if (!mPaused)
            {
                mTimer -= Time.deltaTime;
                
                // Example: with duration 10 and threshold 3, the warning starts about 7 seconds in
                // and runs until a reset or the end.
                if (!mExpireWarningActive && mTimer < expireWarningThreshold)
                    StartExpireWarning();
                
                if (mTimer <= 0f)
                {
                    // Cleared before OnEnd so OnDeactivate does not try to stop this running
                    // routine. If a subclass restarts the timer from there, its new handle is
                    // kept.
                    mUpdate = null;
                    OnEnd();
                    break;
                }
            }
        }
    }

    protected virtual void StartExpireWarning()
    {
        mExpireWarningActive = true;
        AudioClipManager.Instance.PlayEffect("nggs_poerup_end_warningv1", true);
    }

    protected virtual void StopExpireWarning()
    {
        mExpireWarningActive = false;
        AudioClipManager.Instance.StopEffect("nggs_poerup_end_warningv1");
    }
}

/*
 * Adds two copies of a flashable effect prefab to a timed powerup, one parented to each character
 * at spawnOffset. The effects play while the powerup is active and blink during the expire
 * warning. Subclasses must set mPickupType before calling base Init, because the effects are
 * spawned only when that type is among the available pickups.
 */
using System.Collections;
using UnityEngine;

public class TimedEffectPowerupController<T> : TimedPowerupController 
    where T : FlashableEffectController
{
	[SerializeField] private T        effectPrefab;
    [SerializeField] private Vector3  spawnOffset;

    protected T      mEffect1;
    protected T      mEffect2;

    private Coroutine mFlashRoutine;

    protected override void Init()
    {
        base.Init();
        
        if((GameData.availablePickups & mPickupType) == mPickupType)
        {
        	mEffect1 = SpawnEffect(mCharacter1.cachedTransform);
            mEffect2 = SpawnEffect(mCharacter2.cachedTransform);
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        
        mEffect1.PlayEffects();
        mEffect2.PlayEffects();
    }
    
    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        
        mEffect1.StopEffects();
        mEffect2.StopEffects();
    }
    
    protected override void OnGameOver()
    {
        if (mActive)
        {
            // Detached from the characters before ending, so they stop following them after game
            // over.
            mEffect1.transform.parent = null;
            mEffect2.transform.parent = null;
        }

        base.OnGameOver();
    }

    private T SpawnEffect(Transform parent)
    {
    	GameObject clone = Instantiate(effectPrefab.gameObject) as GameObject;
        T effect = clone.GetComponent<T>();
        // Stopped right after instancing, so each effect stays idle until activation.
        effect.StopEffects();

        effect.transform.parent = parent;
        effect.transform.localPosition = spawnOffset;
        // Unit local scale makes the effect take its size from the character it is parented to.
        effect.transform.localScale = Vector3.one;
        
        return effect;
    }

    protected override void StartExpireWarning()
    {
        base.StartExpireWarning();
        mFlashRoutine = StartCoroutine(FlashEffects());
    }

    protected override void StopExpireWarning()
    {
        base.StopExpireWarning();

        // Renderers are forced on afterwards because the blink may have stopped on its hidden
        // phase.
        StopCoroutine(mFlashRoutine);
        mFlashRoutine = null;

        mEffect1.SetRenderersEnabled(true);
        mEffect2.SetRenderersEnabled(true);
    }

    private IEnumerator FlashEffects()
    {
        while (true)
        {
            // Toggles both effects every 0.1 seconds until StopExpireWarning stops the routine.
            mEffect1.SetRenderersEnabled(true);
            mEffect2.SetRenderersEnabled(true);

            yield return new WaitForSeconds(0.1f);

            mEffect1.SetRenderersEnabled(false);
            mEffect2.SetRenderersEnabled(false);

            yield return new WaitForSeconds(0.1f);
        }
    }
}

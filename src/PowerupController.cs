/*
 * Base for all powerups. It listens on the global Messenger for pickups, pause, game over and
 * bonus-area changes. It turns them into a fixed sequence: Init once at start, OnReset then
 * OnActivate on a pickup, and OnDeactivate on the end. Collecting the same type again resets it
 * without reactivating, and collecting a type in mutuallyExclusivePowerups ends it. A pickup
 * collected inside a bonus area waits for the onLeaveBonusArea message. The component stays
 * disabled except while active, so subclass Update methods run only then.
 */
using UnityEngine;

public abstract class PowerupController : MonoBehaviour
{
    /// <summary>
    /// Flags of other pickup types whose collection ends this powerup while it is active.
    /// </summary>
    [BitMask(typeof(Enums.PickupType))]
    [SerializeField]
    [Header("Powerup Controller")]
    Enums.PickupType mutuallyExclusivePowerups;

    protected Enums.PickupType mPickupType;
    protected bool mPaused;

    protected Character mCharacter1;
    protected Character mCharacter2;

    protected bool mActive;
    private   bool mInBonusArea;

    protected virtual void Start()
    {
        // The rope's head and tail become the two characters every subclass acts on. Init runs
        // after this so it can use them.
        mCharacter1 = Rope.Current.head.GetComponent<Character>();
        mCharacter2 = Rope.Current.tail.GetComponent<Character>();

        Init();

        Messenger.AddListener<Enums.PickupType>("onPowerupCollected", OnPowerupStart);

        Messenger.AddListener("onGamePaused",         OnPause);
        Messenger.AddListener("onGameUnpaused",       OnUnpause);
        Messenger.AddListener("onGameOver",           OnGameOver);
        Messenger.AddListener("onBonusAreaLoading",   OnEnterBonusArea);
        Messenger.AddListener("onBonusAreaUnloading", OnLeaveBonusArea);

        // Disabled until OnActivate, so subclass Update calls are skipped while inactive.
        enabled = false;
    }

    protected virtual void OnDestroy()
    {
        Messenger.RemoveListener<Enums.PickupType>("onPowerupCollected", OnPowerupStart);

        Messenger.RemoveListener("onGamePaused",         OnPause);
        Messenger.RemoveListener("onGameUnpaused",       OnUnpause);
        Messenger.RemoveListener("onGameOver",           OnGameOver);
        Messenger.RemoveListener("onBonusAreaLoading",   OnEnterBonusArea);
        Messenger.RemoveListener("onBonusAreaUnloading", OnLeaveBonusArea);
        // Added by a pickup collected in a bonus area that is left after this object is gone.
        Messenger.RemoveListener("onLeaveBonusArea", OnBonusTransitionEnd);
    }

    protected virtual void OnPause()    { mPaused = true; }
    protected virtual void OnUnpause()  { mPaused = false; }

    protected virtual void OnGameOver()
    {
        if (mActive)
            OnEnd();
    }

    protected void OnEnd()
    {
        // Broadcast before OnDeactivate runs.
        Messenger.Broadcast<Enums.PickupType>("onPowerupEnd", mPickupType);
        OnDeactivate();
    }

    private void OnPowerupStart(Enums.PickupType pickup)
    {
        if (pickup == mPickupType)
        {
            // Inside a bonus area, activation is deferred to OnBonusTransitionEnd.
            if (mInBonusArea)
                Messenger.AddListener("onLeaveBonusArea", OnBonusTransitionEnd);
            else
            {
                // Reset always runs, so a repeat pickup refreshes an active powerup. The start
                // message goes out only on the first activation.
                OnReset();

                if (!mActive)
                {
                    OnActivate();
                    Messenger.Broadcast<Enums.PickupType>("onPowerupStart", pickup);
                }
            }
        }
        else if (mActive && (mutuallyExclusivePowerups & pickup) == pickup)
            OnEnd();
    }

    private void OnEnterBonusArea()     { mInBonusArea = true; }
    private void OnLeaveBonusArea()     { mInBonusArea = false; }

    private void OnBonusTransitionEnd()
    {
        OnReset();

        if (!mActive)
        {
            OnActivate();
            Messenger.Broadcast<Enums.PickupType>("onPowerupStart", mPickupType);
        }

        // Removed so that each registration triggers the deferred start only once.
        Messenger.RemoveListener("onLeaveBonusArea", OnBonusTransitionEnd);
    }

    protected virtual void Init()       {}
    protected virtual void OnActivate()
    {
        enabled = true;
        mActive = true;
    }

    protected virtual void OnDeactivate()
    {
        mActive = false;
        enabled = false;
    }

    protected virtual void OnReset()    {}
}

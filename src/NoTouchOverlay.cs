/*
 * Pauses the game behind an overlay while no character is held and resumes it on the first grab.
 * Grab and drop messages keep a count of held characters, and CheckState switches on that count.
 * When the count reaches zero, the overlay shows and time and effect volume fade to zero, with
 * onGamePaused sent once the time fade ends. On the first grab, the overlay fades out, time and
 * volume return to 1, and onGameUnpaused is sent. While the overlay is up, any press except on the
 * home button is handed to a free character. Losing focus forces the paused state at once.
 */
using System.Collections;
using UnityEngine;

public class NoTouchOverlay : MonoBehaviour
{
    public GameObject overlayContainer;
    public GameObject homeButton;
    public BoxCollider2D inputCollider;
    public CharacterSpawner characterSpawner;
    public UILabel promptLabel;
    public SegmentScroller scroller;

    /// <summary>
    /// Number of characters held, raised and lowered by the grab and drop messages; CheckState
    /// compares it against 1.
    /// </summary>
    int mTouches = 0;
    /// <summary>
    /// True while the overlay waits for a grab; starting true makes the first grab run the
    /// deactivating branch of CheckState.
    /// </summary>
    bool mActive = true;
    /// <summary>
    /// Only the first deactivation gives the scroller its speed burst.
    /// </summary>
    bool mFirstStart = true;
    /// <summary>
    /// Starts true so the first grab also sends onGameUnpaused and disables the input collider.
    /// </summary>
    bool mGamePaused = true;
    TweenTimeScale mTimeFadeOut;
    TweenTimeScale mTimeFadeIn;
    bool mCharacter1Grabbed = false;
    bool mCharacter2Grabbed = false;
    /// <summary>
    /// Set in Start only when effect volume is above zero; when false, volume is never faded or
    /// reset here.
    /// </summary>
    bool mFadeEffectVolume = false;
    Coroutine mTweenVolumeRoutine;

    void Start()
    {
        mTouches = 0;
        // One tween per direction; CheckState disables the other before playing one so the two
        // never drive the time scale together.
        mTimeFadeIn = gameObject.AddComponent<TweenTimeScale>();
        mTimeFadeOut = gameObject.AddComponent<TweenTimeScale>();
        mTimeFadeIn.duration = mTimeFadeOut.duration = 1f;
        // The pause message and input collider wait for the fade-out to finish, so the game counts
        // as paused only once time has reached zero.
        mTimeFadeOut.SetOnFinished(delegate()
        {
            Messenger.Broadcast("onGamePaused");
            mGamePaused = true;
            inputCollider.enabled = true;
        });
        mTimeFadeIn.enabled = mTimeFadeOut.enabled = false;
        // Both tweens change Time.timeScale, so they must run on unscaled time or a fade toward
        // zero would slow itself down.
        mTimeFadeIn.ignoreTimeScale = mTimeFadeOut.ignoreTimeScale = true;

        // Off until the first fade-out completes or focus is lost.
        inputCollider.enabled = false;
        if (AudioClipManager.Instance.EffectVolume > 0f)
        {
            mFadeEffectVolume = true;
        }
        if (GameData.tutorialViewed == true)
        {
            promptLabel.alpha = 1f;
        }
    }

    void OnDestroy()
    {
        // Restores normal time in case the object is destroyed mid-fade or while time is stopped.
        Time.timeScale = 1f;
    }

    void OnEnable()
    {
        UICamera.onPress += OnPressed;
        Messenger.AddListener("onCharacterGrabbed", OnCharacterGrabbed);
        Messenger.AddListener("onCharacterDropped", OnCharacterDropped);
        Messenger.AddListener("onGameOver", OnGameOver);
        Messenger.AddListener("onLoadLevelStarted", OnLevelLoadStarted);
    }

    void OnDisable()
    {
        UICamera.onPress -= OnPressed;
        Messenger.RemoveListener("onCharacterGrabbed", OnCharacterGrabbed);
        Messenger.RemoveListener("onCharacterDropped", OnCharacterDropped);
        Messenger.RemoveListener("onGameOver", OnGameOver);
        Messenger.RemoveListener("onLoadLevelStarted", OnLevelLoadStarted);
    }

    void OnGameOver()
    {
        Time.timeScale = 1f;
        ResetSound();
        // Time and volume are restored first, since destroying the object stops its coroutines and
        // tweens where they are.
        Destroy(gameObject);
    }

    void OnCharacterGrabbed()
    {
        ++mTouches;
        CheckState();
    }

    void OnCharacterDropped()
    {
        --mTouches;
        CheckState();
    }

    void OnPressed(GameObject touchTarget, bool pressed)
    {
        if (touchTarget == homeButton) { return; }  //If User clicks the home button then return.

        if (pressed)
        {
            if (mActive)
            {
                // With neither held, the press goes to the nearer character by squared distance;
                // on a tie, such as 4 and 4, the else branch picks character 2.
                if (!mCharacter1Grabbed && !mCharacter2Grabbed)
                {
                    Vector3 touchPos = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
                    Vector3 diffC1 = characterSpawner.spawnedCharacter1.cachedTransform.position - touchPos;
                    Vector3 diffC2 = characterSpawner.spawnedCharacter2.cachedTransform.position - touchPos;
                    if (diffC1.sqrMagnitude < diffC2.sqrMagnitude)
                    {
                        GrabCharacter(characterSpawner.spawnedCharacter1.gameObject, ref mCharacter1Grabbed);
                    }
                    else
                    {
                        GrabCharacter(characterSpawner.spawnedCharacter2.gameObject, ref mCharacter2Grabbed);
                    }
                }
                else if (mCharacter2Grabbed && !mCharacter1Grabbed)
                {
                    GrabCharacter(characterSpawner.spawnedCharacter1.gameObject, ref mCharacter1Grabbed);
                }
                else if (mCharacter1Grabbed && !mCharacter2Grabbed)
                {
                    GrabCharacter(characterSpawner.spawnedCharacter2.gameObject, ref mCharacter2Grabbed);
                }
            }
        }
        else
        {
            // A release frees only the character whose touchID matches the releasing touch, and
            // the release is forwarded to it only while the overlay is active.
            if (mCharacter1Grabbed && UICamera.currentTouchID == characterSpawner.spawnedCharacter1.touchID)
            {
                mCharacter1Grabbed = false;
                if (mActive)
                {
                    characterSpawner.spawnedCharacter1.OnPress(pressed);
                }
            }
            else if (mCharacter2Grabbed && UICamera.currentTouchID == characterSpawner.spawnedCharacter2.touchID)
            {
                mCharacter2Grabbed = false;
                if (mActive)
                {
                    characterSpawner.spawnedCharacter2.OnPress(pressed);
                }
            }
        }
    }

    void GrabCharacter(GameObject character, ref bool grabbed)
    {
        // The ref flag lets one method set whichever grabbed field the caller names.
        grabbed = true;
        UICamera.selectedObject = character;
        UICamera.currentTouch.pressed = character;
        UICamera.currentTouch.dragged = character;
    }

    void CheckState()
    {
        // Guarded by mActive so only the first grab acts; a second grab, taking the count to 2,
        // changes nothing.
        if (mActive && mTouches >= 1) //Deactivate
        {
            mActive = false;

            // If the fade-out had not yet finished, onGamePaused was never sent, so no unpause
            // message is needed.
            if (mGamePaused)
            {
                Messenger.Broadcast("onGameUnpaused");
                mGamePaused = false;
                inputCollider.enabled = false;
            }

            TweenAlpha.Begin(overlayContainer, 1f, 0f);

            if (mFirstStart)
            {
                scroller.speedMultiplier = 4f;
                // The speed multiplier falls from 4 back to 1 over 0.7 seconds of scaled time.
                StartCoroutine(SlowDownToNormalSpeed(0.7f));
                mFirstStart = false;
            }

            if (mFadeEffectVolume)
            {
                // Stops a running volume fade so two coroutines never write the volume at once.
                if (mTweenVolumeRoutine != null) 
                {
                    StopCoroutine(mTweenVolumeRoutine);
                }
                mTweenVolumeRoutine = StartCoroutine(TweenEffectVolume(AudioClipManager.Instance.EffectVolume, 1f, 1f));
            }

            mTimeFadeOut.enabled = false;
            // The fade starts from the current scale, so reversing mid-fade continues smoothly;
            // for example 0.4 rises to 1 over the full second.
            mTimeFadeIn.from = Time.timeScale;
            mTimeFadeIn.to = 1f;
            mTimeFadeIn.ResetToBeginning();
            mTimeFadeIn.PlayForward();
        }
        else if (!mActive && mTouches < 1)
        {
            mActive = true;
            TweenAlpha.Begin(overlayContainer, 1f, 1f);
            promptLabel.alpha = 1f;

            if (mFadeEffectVolume)
            {
                if (mTweenVolumeRoutine != null)
                {
                    StopCoroutine(mTweenVolumeRoutine);
                }
                mTweenVolumeRoutine = StartCoroutine(TweenEffectVolume(AudioClipManager.Instance.EffectVolume, 0f, 1f));
            }

            mTimeFadeIn.enabled = false;
            mTimeFadeOut.from = Time.timeScale;
            mTimeFadeOut.to = 0f;
            mTimeFadeOut.ResetToBeginning();
            mTimeFadeOut.PlayForward();
        }
    }

    void OnLevelLoadStarted()
    {
        // Disabling both time tweens keeps the fade-out's finish callback from pausing the game
        // during the load.
        mTimeFadeIn.enabled = mTimeFadeOut.enabled = false;
        ResetSound();
    }

    IEnumerator SlowDownToNormalSpeed(float duration)
    {
        // The rate is fixed at the start: from 4 to 1 over 0.7 seconds it is about 4.29 per second
        // of scaled time, so the speed-up lasts longer while time is slowed.
        float decrementPerSecond = (scroller.speedMultiplier - 1f) / duration;
        while (scroller.speedMultiplier > 1f)
        {
            scroller.speedMultiplier -= decrementPerSecond * Time.deltaTime;
            yield return 1;
        }
        // The last step can go below 1, so the value is set exactly at the end.
        scroller.speedMultiplier = 1f;
    }

    IEnumerator TweenEffectVolume(float from, float to, float duration)
    {
        float timer = 0f;
        // With a duration of 0 the loop never runs and the volume jumps straight to the target.
        float inverse = 1f / duration;
        AudioClipManager acm = AudioClipManager.Instance;
        while (timer < duration)
        {
            acm.EffectVolume = Mathf.Lerp(from, to, timer * inverse);
            // Unscaled time keeps the volume fade moving while the time scale is near or at zero.
            timer += Time.unscaledDeltaTime;
            yield return 0;
        }
        acm.EffectVolume = to;
        // Clearing the handle tells CheckState and ResetSound that no fade is running.
        mTweenVolumeRoutine = null;
    }

    public void ResetSound()
    {
        // When the volume was zero at Start, it is left alone.
        if (mFadeEffectVolume)
        {
            if (mTweenVolumeRoutine != null)
            {
                StopCoroutine(mTweenVolumeRoutine);
                mTweenVolumeRoutine = null;
            }
            AudioClipManager.Instance.EffectVolume = 1f; // Reset to default volume.
        }
    }

    void OnApplicationFocus(bool focused)
    {
        // Losing focus is treated as going to the background.
        OnFocusChanged(!focused);
    }

    void OnFocusChanged(bool didEnterBackground)
    {
        if (didEnterBackground)
        {
            // Make sure NoTouchOverlay states them selves correctly when game unpauses, and doesn't let HoldingStates modify their CurrentStates.
            mTouches = 0;
            // The handler stays off until focus returns, so presses do not grab characters while
            // the prompt is forced.
            UICamera.onPress -= OnPressed;

            // When the game was sent to the background we want to give the player a chance to get back in game, thus "prompting" them.
            characterSpawner.spawnedCharacter1.touchID = -4;
            characterSpawner.spawnedCharacter1.stateMachine.SetCurrentState("Paused");
            characterSpawner.spawnedCharacter2.touchID = -4;
            characterSpawner.spawnedCharacter2.stateMachine.SetCurrentState("Paused");

            // Reset states.
            mCharacter1Grabbed = false;
            mCharacter2Grabbed = false;

            if (!mActive) // If player is holding a character down then defeat the purpose of showing prompt.
            {
                // A fade back in that is still running would raise time and volume behind the
                // prompt; the next grab starts it again.
                mTimeFadeIn.enabled = false;
                if (mTweenVolumeRoutine != null)
                {
                    StopCoroutine(mTweenVolumeRoutine);
                }
                // Sets the paused state directly instead of fading, so it must send onGamePaused
                // itself, as the fade-out callback will not run.
                mActive = true;
                overlayContainer.GetComponent<UIPanel>().alpha = 1f;
                promptLabel.alpha = 1f;
                Time.timeScale = 0f;
                mGamePaused = true;
                inputCollider.enabled = true;

                if (mFadeEffectVolume)
                {
                    AudioClipManager.Instance.EffectVolume = 0f;
                }

                Messenger.Broadcast("onGamePaused");
            }
        }
        else
        {
            // Focus also comes at startup while OnEnable's handler is in, so it is added only once.
            UICamera.onPress -= OnPressed;
            UICamera.onPress += OnPressed;
        }
    }
}

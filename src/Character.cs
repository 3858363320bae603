/*
 * Animates and voices one goat character, routes its input, and reacts to game-wide events. Awake
 * registers its sounds, builds a state machine of named movement states and subscribes handlers to
 * Messenger events, and OnDestroy removes the same subscriptions. Touch input and FixedUpdate are
 * passed to whichever movement state is current. Facial expressions come from SetSpriteStates,
 * which builds each part's sprite name from a state name, and the bleat, chew, blink, powerup and
 * bonus-area routines set temporary faces and later restore currentState or defaultSpriteState.
 * Most of these routines read mInfo, so info has to be assigned (through SetCharacterInfo) before
 * they run.
 */
using UnityEngine;
using System.Collections;

public class Character : MonoBehaviour
{
	/// <summary>
	/// Sprite names that mean an empty accessory slot: the wearable setters, SetCharacterInfo and
	/// OnPowerupEnd hide a slot's sprite while it holds its default name.
	/// </summary>
	public const string DEFAULT_MASK_SPRITE = "acc_mask01";

	public const string DEFAULT_HAT_SPRITE = "acc_hat01";

	public const string DEFAULT_GLASSES_SPRITE = "acc_glasses01";

	[SerializeField]
	private UISpriteAnimation bodyAnimation;

	[SerializeField]
	private UISpriteAnimation headAnimation;

	[SerializeField]
	private UISprite bodySprite;

	[SerializeField]
	private UISprite hairSprite;

	[SerializeField]
	private UISprite hornsSprite;

	[SerializeField]
	private UISprite hatSprite;

	[SerializeField]
	private UISprite headSprite;

	/// <summary>
	/// TwitchAfterSeconds rotates one of the two ear pivots; if either is unassigned,
	/// StartEarTwitching does nothing.
	/// </summary>
	[SerializeField]
	private GameObject leftEarRotationPoint;

	[SerializeField]
	private UISprite leftEarSprite;

	[SerializeField]
	private GameObject rightEarRotationPoint;

	[SerializeField]
	private UISprite rightEarSprite;

	[SerializeField]
	private UISprite eyesSprite;

	[SerializeField]
	private UISprite maskSprite;

	[SerializeField]
	private UISprite glassesSprite;

	[SerializeField]
	private UISprite shadowSprite;

	[SerializeField]
	private HoverEffectController hoverboardController;

	/// <summary>
	/// Shown only between the start and end of a GHOST powerup; Awake hides it.
	/// </summary>
	public UISprite ghostMaskSprite;

	public ParticleSystem dustCloudEffect;

	/// <summary>
	/// Gates both StartBlinking and StopBlinking, so with this false neither touches the eyes.
	/// </summary>
	public bool shouldBlink = true;

	/// <summary>
	/// Menu and store loads choose the MenuItem state, animate the body at 15 fps from the start,
	/// look around with random eye directions after blinks and twitch their ears.
	/// </summary>
	public bool loadAsMenuItem;

	public bool loadAsStoreItem;

	public CircleCollider2D touchCollider;

	/// <summary>
	/// FallDownHole plays all of these together and waits for the longest duration before hiding
	/// the character.
	/// </summary>
	public UITweener[] fallTweens;

	/// <summary>
	/// Each pause before a blink is drawn from the range of minimum to maximum; ear twitches use
	/// half the minimum as their lower bound, so 2 and 6 give twitches 1 to 6 seconds apart.
	/// </summary>
	public float minimumBlinkDelay;

	public float maximumBlinkDelay;

	/// <summary>
	/// How long the eyes stay shut before ResetCurrentAnimationDelayed reopens them.
	/// </summary>
	public float unblinkDelay;

	[Header("Audio")]
	[SerializeField]
	private ExtendedAudioClip chewSound;

	[SerializeField]
	private ExtendedAudioClip[] hitSounds;

	[SerializeField]
	private ExtendedAudioClip[] fallSounds;

	[SerializeField]
	private ExtendedAudioClip[] earTwitchSounds;

	[SerializeField]
	private ExtendedAudioClip[] blinkSounds;

	public ExtendedAudioClip menuItemClickSound;

	/// <summary>
	/// Assigned only by SetCharacterInfo, through the info setter.
	/// </summary>
	private CharacterData.CharacterInfo mInfo;
	private bool mGameOver;
	private bool mUnloadingLevel;
	/// <summary>
	/// OnUnpause restarts blinking only while this is zero.
	/// </summary>
	private int mPowerupsActive;
	private Collider2D[] mColliders;
	/// <summary>
	/// Handles kept so that each restart can stop the previous timer or loop before starting a new
	/// one.
	/// </summary>
	private Coroutine mItemCollectionTimerRoutine;
	private Coroutine mPowerupCollectionTimerRoutine;
	private Coroutine mBlinkAnimationRoutine;
	private Coroutine mTwitchEarRoutine;
	private SegmentScroller mScroller;
	private Transform mCachedTransform;
	/// <summary>
	/// True while a blink cycle is scheduled; it stops StartBlinking from starting a second cycle
	/// and lets StopBlinking know there is one to end.
	/// </summary>
	private bool mActive;
	private float mBlinkDelay;
	/// <summary>
	/// The clip chosen by StartBleating; StopBleating polls it to learn when the bleat has
	/// finished.
	/// </summary>
	private string currentBleat = string.Empty;
	private bool inBonusArea;
	/// <summary>
	/// Last state passed to SetSpriteStates; the hot, sad and scared states block bleating and
	/// chewing.
	/// </summary>
	private string currentState;
	private static string VO_GOAT_7 = "Goat-7(Happy)";
	private static string VO_GOAT_8 = "Goat-8(Happy)";
	private static string VO_GOAT_9 = "Goat-9(Happy)";
	private static string VO_GOAT_10 = "Goat-10(Happy)";
	private static string VO_GOAT_11 = "Goat-11(Happy)";
	private static string VO_GOAT_12 = "Goat-12(Happy)";
	private static string VO_GOAT_13 = "Goat-13(Happy)";
	private static string VO_GOAT_14 = "Goat-14(Happy)";
	private static string VO_GOAT_15 = "Goat-15(Happy)";
	private static string VO_GOAT_16 = "Goat-16(Happy)";
	private static string VO_GOAT_17 = "Goat-17(Happy)";
	/// <summary>
	/// StartBleating picks one of these clip names at random.
	/// </summary>
	private static string[] GOAT_BLEATS = new string[]
	{
		VO_GOAT_7,
		VO_GOAT_8,
		VO_GOAT_9,
		VO_GOAT_10,
		VO_GOAT_11,
		VO_GOAT_12,
		VO_GOAT_13,
		VO_GOAT_14,
		VO_GOAT_15,
		VO_GOAT_16,
		VO_GOAT_17
	};
	private static string VO_GOAT_51 = "Goat-51(Surprise)";
	private static string VO_GOAT_52 = "Goat-52(Surprise)";
	private static string VO_GOAT_53 = "Goat-53(Surprise)";
	private static string[] GOAT_SURPRISE = new string[] { VO_GOAT_51, VO_GOAT_52, VO_GOAT_53 };
	/// <summary>
	/// Suffixes that replace "_blink" after a blink in menu and store loads; if the resulting
	/// sprite does not exist, the eyes fall back to "_open".
	/// </summary>
	private static string[] EYE_DIRECTIONS = new string[] { "_down", "_downleft", "_downright", "_left", "_straight", "_right", "_upleft", "_upright" };

	public CharacterData.CharacterInfo info
	{
		get
		{
			return mInfo;
		}
		set
		{
			SetCharacterInfo(value);
		}
	}

	public Vector2 touchPos { get; set; }

	public Vector2 touchOffset { get; private set; }

	public int touchID { get; set; }

	public StateMachine<CharacterState, Character> stateMachine { get; private set; }

	public UIWidget movableArea { get; set; }

	/// <summary>
	/// SetCharacterDepth sets the glasses to the base depth plus 6, so this reads back that value.
	/// </summary>
	public int depth
	{
		get
		{
			return glassesSprite.depth;
		}
	}

	public string defaultSpriteState { get; set; }

	public HoverEffectController hoverEffectController
	{
		get
		{
			return hoverboardController;
		}
	}

	public bool didHitObstacle { get; set; }

	public bool ignoresCritterCollisions { get; set; }

	public bool ignoresObstacleCollisions { get; set; }

	public bool ignoresEnemyCollisions { get; set; }

	/// <summary>
	/// Fills the cache on first use if Awake has not yet stored the transform.
	/// </summary>
	public Transform cachedTransform
	{
		get
		{
			if (mCachedTransform == null)
			{
				mCachedTransform = base.transform;
			}
			return mCachedTransform;
		}
	}

	/// <summary>
	/// Runs before any info is set, so everything here avoids reading mInfo.
	/// </summary>
	private void Awake()
	{
		AudioClipManager.Instance.AddEffect(chewSound);
		AudioClipManager.Instance.AddEffect(fallSounds);
		AudioClipManager.Instance.AddEffect(hitSounds);
		AudioClipManager.Instance.AddEffect(earTwitchSounds);
		AudioClipManager.Instance.AddEffect(blinkSounds);
		// The bleat loop starts before info exists; it skips bleating until mInfo is assigned.
		StartCoroutine("BleatRandomly");
		if (bodyAnimation != null)
		{
			// In play the body stays frozen at 0 fps until OnUnpause sets 15.
			bodyAnimation.framesPerSecond = ((loadAsMenuItem || loadAsStoreItem) ? 15 : 0);
		}
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		// States are keyed by string, and every SetCurrentState call in this class must use one of
		// these exact names.
		stateMachine = new StateMachine<CharacterState, Character>();
		stateMachine.AddState("Grabbed", new CharacterGrabbedState(this, UICamera.mainCamera, body));
		stateMachine.AddState("Dropped", new CharacterDroppedState(this, body));
		stateMachine.AddState("Paused", new CharacterPausedState(this, body));
		// The Follow state gets an offset of (0, -550).
		stateMachine.AddState("Follow", new CharacterFollowState(this, body, new Vector2(0f, -550f)));
		stateMachine.AddState("MenuItem", new CharacterMenuItemState(this, body));
		stateMachine.AddState("SelectMenuItem", new CharacterSelectMenuItemState(this, body));
		stateMachine.AddState("Run", new CharacterRunState(this, body));
		if (loadAsMenuItem || loadAsStoreItem)
		{
			stateMachine.SetCurrentState("MenuItem");
		}
		else
		{
			stateMachine.SetCurrentState("Dropped");
		}
		mCachedTransform = base.transform;
		// Collected once; SetCollidersEnabled toggles exactly this set, so colliders added later
		// are not affected.
		mColliders = GetComponentsInChildren<Collider2D>();
		mScroller = Object.FindObjectOfType<SegmentScroller>();
		touchCollider.radius = GameManager.Instance.touchSettings.touchRadius;
		// OnUnpause compares touchID with this starting value to choose between the Follow/Dropped
		// states and Grabbed.
		touchID = -4;
		if (dustCloudEffect != null)
		{
			if (loadAsMenuItem)
			{
				// Menu items draw the dust cloud with a lower render queue value than other loads.
				dustCloudEffect.GetComponent<Renderer>().material.renderQueue = 3005;
			}
			else
			{
				dustCloudEffect.GetComponent<Renderer>().material.renderQueue = 3029;
			}
			dustCloudEffect.startColor = Color.white;
			dustCloudEffect.Play();
		}
		if (ghostMaskSprite != null)
		{
			ghostMaskSprite.enabled = false;
		}
		// Each listener here has a matching removal in OnDestroy with the same delegate; a new
		// subscription needs both.
		Messenger.AddListener("onGameOver", OnGameOver);
		Messenger.AddListener("onGamePaused", OnPause);
		Messenger.AddListener("onGameUnpaused", OnUnpause);
		Messenger.AddListener("onLoadLevelStarted", OnLevelLoad);
		Messenger.AddListener("onItemCollected", OnItemCollected);
		Messenger.AddListener("onBonusAreaLoading", OnBonusAreaLoading);
		Messenger.AddListener("onBonusAreaUnloading", OnBonusAreaUnloading);
		Messenger.AddListener("onEnemyInRange", OnEnemyInRange);
		Messenger.AddListener<Character>("onJunkAte", StartChewing);
		Messenger.AddListener<Character>("onWearableUpdated", WearableUpdated);
		Messenger.AddListener<Enums.PickupType>("onPowerupCollected", OnPowerupCollected);
		Messenger.AddListener<Enums.PickupType>("onPowerupStart", OnPowerupStart);
		Messenger.AddListener<Enums.PickupType>("onPowerupEnd", OnPowerupEnd);
	}

	/// <summary>
	/// Unsubscribes so that events raised after destruction do not reach this object.
	/// </summary>
	private void OnDestroy()
	{
		Messenger.RemoveListener("onGameOver", OnGameOver);
		Messenger.RemoveListener("onGamePaused", OnPause);
		Messenger.RemoveListener("onGameUnpaused", OnUnpause);
		Messenger.RemoveListener("onLoadLevelStarted", OnLevelLoad);
		Messenger.RemoveListener("onItemCollected", OnItemCollected);
		Messenger.RemoveListener("onBonusAreaLoading", OnBonusAreaLoading);
		Messenger.RemoveListener("onBonusAreaUnloading", OnBonusAreaUnloading);
		Messenger.RemoveListener("onEnemyInRange", OnEnemyInRange);
		Messenger.RemoveListener<Character>("onJunkAte", StartChewing);
		Messenger.RemoveListener<Character>("onWearableUpdated", WearableUpdated);
		Messenger.RemoveListener<Enums.PickupType>("onPowerupCollected", OnPowerupCollected);
		Messenger.RemoveListener<Enums.PickupType>("onPowerupStart", OnPowerupStart);
		Messenger.RemoveListener<Enums.PickupType>("onPowerupEnd", OnPowerupEnd);
		StopCoroutine("BleatRandomly");
	}

	/// <summary>
	/// Restarts the twitch cycle with a fresh random delay; it bails out on an inactive object
	/// because a coroutine cannot be started there.
	/// </summary>
	public void StartEarTwitching()
	{
		if (!base.gameObject.activeInHierarchy || leftEarRotationPoint == null || rightEarRotationPoint == null)
		{
			return;
		}
		if (mTwitchEarRoutine != null)
		{
			StopCoroutine(mTwitchEarRoutine);
		}
		mTwitchEarRoutine = StartCoroutine("TwitchAfterSeconds", Random.Range(minimumBlinkDelay * 0.5f, maximumBlinkDelay));
	}

	/// <summary>
	/// Three timed phases rotate one random ear: 0 to ±10.7 degrees in 0.05 s, to the opposite ±5.7
	/// in 0.1 s, then back to 0 in 0.15 s, so a start direction of -1 goes 0, -10.7, 5.7, 0.
	/// </summary>
	private IEnumerator TwitchAfterSeconds(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		GameObject ear = Extensions.CoinFlip() ? leftEarRotationPoint : rightEarRotationPoint;
		int startingDirection = Extensions.CoinFlip() ? -1 : 1;
		float animTime = 0f;
		float animDuration = 50f / 1000f;
		float rotation = 10.7f * startingDirection;
		AudioClipManager.Instance.PlayRandomEffect(earTwitchSounds, true);
		while (animTime < animDuration)
		{
			ear.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(0f, rotation, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		animTime = 0f;
		animDuration = 0.1f;
		float prevRotation = rotation;
		rotation = 5.7f * -startingDirection;
		while (animTime < animDuration)
		{
			ear.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(prevRotation, rotation, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		animTime = 0f;
		animDuration = 0.15f;
		prevRotation = rotation;
		rotation = 0f;
		while (animTime < animDuration)
		{
			ear.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(prevRotation, rotation, animTime / animDuration));
			animTime += Time.smoothDeltaTime;
			yield return null;
		}
		// Clears the handle and schedules the next twitch, so twitching repeats until
		// StartEarTwitching finds the object inactive.
		mTwitchEarRoutine = null;
		StartEarTwitching();
	}

	/// <summary>
	/// Draws the first delay and launches the BlinkAfterSeconds / ResetCurrentAnimationDelayed
	/// chain, which reschedules itself.
	/// </summary>
	public void StartBlinking()
	{
		if (shouldBlink && base.gameObject.activeInHierarchy && !mActive)
		{
			mBlinkDelay = Random.Range(minimumBlinkDelay, maximumBlinkDelay);
			mActive = true;
			if (mBlinkAnimationRoutine != null)
			{
				StopCoroutine(mBlinkAnimationRoutine);
			}
			mBlinkAnimationRoutine = StartCoroutine(BlinkAfterSeconds(mBlinkDelay));
		}
	}

	/// <summary>
	/// Ends the cycle and swaps a closed-eye sprite back to "_straight", or to "_open" when this
	/// character has no straight sprite.
	/// </summary>
	public void StopBlinking()
	{
		if (!shouldBlink || !mActive)
		{
			return;
		}
		mActive = false;
		if (mBlinkAnimationRoutine != null)
		{
			StopCoroutine(mBlinkAnimationRoutine);
			mBlinkAnimationRoutine = null;
		}
		eyesSprite.spriteName = eyesSprite.spriteName.Replace("_blink", "_straight");
		if (!eyesSprite.isValid)
		{
			eyesSprite.spriteName = eyesSprite.spriteName.Replace("_straight", "_open");
		}
	}

	/// <summary>
	/// Reopens the eyes. In play they go straight to "_open"; in menus a random direction such as
	/// "_left" is held for 1 to 2 s, then becomes "_straight" or, if that is missing, "_open".
	/// </summary>
	private IEnumerator ResetCurrentAnimationDelayed()
	{
		yield return new WaitForSeconds(unblinkDelay);
		string eyesDirection = ((!loadAsMenuItem && !loadAsStoreItem) ? "_open" : EYE_DIRECTIONS.GetRandomElement());
		eyesSprite.spriteName = eyesSprite.spriteName.Replace("_blink", eyesDirection);
		if (eyesSprite.isValid)
		{
			yield return new WaitForSeconds(Random.Range(1f, 2f));
			eyesSprite.spriteName = eyesSprite.spriteName.Replace(eyesDirection, "_straight");
			if (!eyesSprite.isValid)
			{
				eyesSprite.spriteName = eyesSprite.spriteName.Replace("_straight", "_open");
			}
		}
		else
		{
			eyesSprite.spriteName = eyesSprite.spriteName.Replace(eyesDirection, "_open");
		}
		// Chains straight into the next blink, so the cycle continues until StopBlinking stops the
		// stored handle.
		mBlinkDelay = Random.Range(minimumBlinkDelay, maximumBlinkDelay);
		mBlinkAnimationRoutine = StartCoroutine(BlinkAfterSeconds(mBlinkDelay));
	}

	/// <summary>
	/// Closes the eyes by replacing "_open", or "_straight" when the eyes were left straight by the
	/// menu cycle or by StopBlinking, then schedules the reopening.
	/// </summary>
	private IEnumerator BlinkAfterSeconds(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (blinkSounds != null)
		{
			AudioClipManager.Instance.PlayRandomEffect(blinkSounds, true);
		}
		eyesSprite.spriteName = eyesSprite.spriteName.Replace("_open", "_blink");
		if (!eyesSprite.isValid)
		{
			eyesSprite.spriteName = eyesSprite.spriteName.Replace("_straight", "_blink");
		}
		mBlinkAnimationRoutine = StartCoroutine(ResetCurrentAnimationDelayed());
	}

	/// <summary>
	/// Skipped while the face is hot, sad or scared, or while the powerup timer is running; the
	/// head animates the bleat frames at 6 fps.
	/// </summary>
	private void StartBleating()
	{
		if (currentState != mInfo.hotSprite && currentState != mInfo.sadSprite && currentState != mInfo.scaredSprite && mPowerupCollectionTimerRoutine == null)
		{
			SetSpriteStates(mInfo.bleatSprite);
			headAnimation.framesPerSecond = 6;
			currentBleat = GOAT_BLEATS.GetRandomElement();
			AudioClipManager.Instance.PlayEffect(currentBleat, true);
			// Restarting by name leaves only one waiter, tied to the newest clip.
			StopCoroutine("StopBleating");
			StartCoroutine("StopBleating");
		}
	}

	/// <summary>
	/// Waits until the bleat clip stops, then restores the happy face in a bonus area or the
	/// default face elsewhere, unless the face is hot or sad or the game is over.
	/// </summary>
	private IEnumerator StopBleating()
	{
		while (AudioClipManager.Instance.IsEffectPlaying(currentBleat))
		{
			yield return null;
		}
		if (currentState != mInfo.hotSprite && currentState != mInfo.sadSprite && !mGameOver)
		{
			if (inBonusArea)
			{
				SetSpriteStates(mInfo.happySprite);
			}
			else
			{
				SetSpriteStates(defaultSpriteState);
			}
		}
	}

	/// <summary>
	/// Tries a bleat every 5 to 10 seconds for the object's lifetime; OnGameOver and OnDestroy stop
	/// it by name.
	/// </summary>
	private IEnumerator BleatRandomly()
	{
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(5f, 10f));
			if (mInfo != null)
			{
				StartBleating();
			}
		}
	}

	/// <summary>
	/// Only the character named in the event reacts, showing its store smile for one second through
	/// ResetExpression.
	/// </summary>
	private void WearableUpdated(Character character)
	{
		if (character == this)
		{
			SetSpriteStates(mInfo.storeSmileSprite);
			StopCoroutine("ResetExpression");
			StartCoroutine("ResetExpression");
		}
	}

	private IEnumerator ResetExpression()
	{
		yield return new WaitForSeconds(1f);
		if (inBonusArea)
		{
			SetSpriteStates(mInfo.happySprite);
		}
		else
		{
			SetSpriteStates(defaultSpriteState);
		}
	}

	/// <summary>
	/// Reacts only to its own event and not while the game is over, a level is loading, the face is
	/// hot, sad or scared, or the powerup timer is running.
	/// </summary>
	private void StartChewing(Character character)
	{
		if (character == this && !mGameOver && !mUnloadingLevel && currentState != mInfo.hotSprite && currentState != mInfo.sadSprite && currentState != mInfo.scaredSprite && mPowerupCollectionTimerRoutine == null)
		{
			// When the head is already animating (a bleat or an earlier chew), the current frames
			// are kept and only the sound and timer are refreshed.
			if (!headAnimation.enabled)
			{
				SetSpriteStates(mInfo.chewSprite);
				headAnimation.framesPerSecond = 8;
			}
			if (!AudioClipManager.Instance.GetEffect(chewSound.referenceName).isPlaying)
			{
				AudioClipManager.Instance.PlayEffect(chewSound, true);
			}
			// Restarting the timer keeps chewing going until one second after the last onJunkAte
			// event.
			StopCoroutine("StopChewing");
			StartCoroutine("StopChewing");
		}
	}

	/// <summary>
	/// Restores the bonus-area or default face unless it is hot or sad or the game is over, and
	/// always stops the chew sound.
	/// </summary>
	private IEnumerator StopChewing()
	{
		yield return new WaitForSeconds(1f);
		if (currentState != mInfo.hotSprite && currentState != mInfo.sadSprite && !mGameOver)
		{
			if (inBonusArea)
			{
				SetSpriteStates(mInfo.happySprite);
			}
			else
			{
				SetSpriteStates(defaultSpriteState);
			}
		}
		AudioClipManager.Instance.StopEffect(chewSound);
	}

	/// <summary>
	/// Runs after Awake, so the touch offset and menu positioning come from settings that are ready
	/// by then.
	/// </summary>
	private void Start()
	{
		touchOffset = GameManager.Instance.touchSettings.offsetFromFingerPosition;
		if (loadAsMenuItem)
		{
			// Shifts every tween on the parent by the parent's own height, so a parent at y 120
			// turns a 0 to 10 bob into 120 to 130.
			TweenPositionIndependant[] tweens = base.transform.parent.GetComponents<TweenPositionIndependant>();
			for (int i = 0; i < tweens.Length; i++)
			{
				Vector3 from = tweens[i].from;
				Vector3 to = tweens[i].to;
				from.y += base.transform.parent.localPosition.y;
				to.y += base.transform.parent.localPosition.y;
				tweens[i].from = from;
				tweens[i].to = to;
			}
		}
		CircleCollider2D[] circleColliders = base.transform.GetComponentsInChildren<CircleCollider2D>();
		foreach (CircleCollider2D circleCollider in circleColliders)
		{
			// Menu items turn off every circle collider below this object and double their radius.
			circleCollider.enabled = !loadAsMenuItem;
			circleCollider.radius *= loadAsMenuItem ? 2f : 1f;
		}
	}

	/// <summary>
	/// The combo is reset on every call, but the rest runs only once per game over.
	/// </summary>
	private void OnGameOver()
	{
		ScoreLabel.Current.ResetCombo();
		if (!mGameOver)
		{
			mGameOver = true;
			OnPause();
			StopRunning();
			if (mItemCollectionTimerRoutine != null)
			{
				StopCoroutine(mItemCollectionTimerRoutine);
			}
			if (mPowerupCollectionTimerRoutine != null)
			{
				StopCoroutine(mPowerupCollectionTimerRoutine);
			}
			StopCoroutine("BleatRandomly");
			StopCoroutine("StopBleating");
			StopCoroutine("StopChewing");
			SetSpriteStates(mInfo.hotSprite);
			if (dustCloudEffect != null)
			{
				dustCloudEffect.Stop();
			}
			if (base.gameObject.activeInHierarchy)
			{
				// Starting a coroutine on an inactive object fails, so the delayed change to the
				// sad face is skipped then.
				StartCoroutine(Extensions.DelayedAction(0.3f, delegate
				{
					SetSpriteStates(mInfo.sadSprite);
				}));
			}
			// Turns off collisions so the character stops reacting to pickups, obstacles and
			// enemies after the game ends.
			SetCollidersEnabled(false);
			AudioClipManager.Instance.StopEffect(chewSound);
		}
	}

	/// <summary>
	/// Marks the level as unloading; StartChewing ignores events after this.
	/// </summary>
	private void OnLevelLoad()
	{
		mUnloadingLevel = true;
	}

	/// <summary>
	/// Freezes movement through the Paused state and stops blinking, head and body animation, and
	/// the chew sound.
	/// </summary>
	private void OnPause()
	{
		stateMachine.SetCurrentState("Paused");
		StopBlinking();
		if (headAnimation != null)
		{
			headAnimation.framesPerSecond = 0;
			AudioClipManager.Instance.PauseEffect(chewSound);
		}
		if (bodyAnimation != null)
		{
			bodyAnimation.framesPerSecond = 0;
		}
	}

	/// <summary>
	/// Returns to Follow or Dropped when the touch id still holds its starting value, and to
	/// Grabbed otherwise.
	/// </summary>
	private void OnUnpause()
	{
		if (touchID == -4)
		{
			if (DebugSettings.followMode == DebugSettings.CharacterFollowMode.FOLLOW_BEHIND)
			{
				stateMachine.SetCurrentState("Follow");
			}
			else
			{
				stateMachine.SetCurrentState("Dropped");
			}
		}
		else
		{
			stateMachine.SetCurrentState("Grabbed");
		}
		// Blinking resumes only while no powerup is counted as active.
		if (mPowerupsActive == 0)
		{
			StartBlinking();
		}
		if (headAnimation != null && headAnimation.enabled)
		{
			headAnimation.framesPerSecond = 8;
			AudioClipManager.Instance.PlayEffect(chewSound, true);
		}
		if (bodyAnimation != null)
		{
			bodyAnimation.framesPerSecond = 15;
		}
	}

	/// <summary>
	/// Touch events go to whichever state is current, so Grabbed, Dropped and the menu states each
	/// handle presses in their own way.
	/// </summary>
	public void OnPress(bool pressed)
	{
		stateMachine.currentState.OnPress(pressed);
	}

	private void OnDrag(Vector2 delta)
	{
		stateMachine.currentState.OnDrag(delta);
	}

	/// <summary>
	/// Keeps the dust cloud pointing along the scroller's current velocity before the current
	/// state's physics step runs.
	/// </summary>
	private void FixedUpdate()
	{
		if (dustCloudEffect != null)
		{
			dustCloudEffect.transform.rotation = Quaternion.FromToRotation(Vector3.up, mScroller.CurrentVelocity);
		}
		stateMachine.currentState.FixedUpdate();
	}

	/// <summary>
	/// Works as a toggle: asking for the hat already worn, without force, removes it. Wearing
	/// "acc_hat05" and calling with "acc_hat05" gives the default name, hides the slot and returns
	/// false.
	/// </summary>
	public bool SetHeadwearWearable(string item, bool force = false)
	{
		if (hatSprite.spriteName == item && !force)
		{
			item = DEFAULT_HAT_SPRITE;
		}
		hatSprite.spriteName = item;
		hatSprite.enabled = item != DEFAULT_HAT_SPRITE;
		// The two nanny prefixes never go bare: an empty slot shows their bow, and the method
		// still returns false because no hat was chosen.
		if ((mInfo.prefix == "nanny01_" || mInfo.prefix == "nanny03_") && !hatSprite.enabled)
		{
			hatSprite.spriteName = mInfo.prefix + "bow";
			hatSprite.enabled = true;
			return false;
		}
		return hatSprite.enabled;
	}

	/// <summary>
	/// Same toggle as the headwear slot: the item already worn is removed unless force is set, and
	/// the result says whether the slot is shown.
	/// </summary>
	public bool SetEyewearWearable(string item, bool force = false)
	{
		if (glassesSprite.spriteName == item && !force)
		{
			item = DEFAULT_GLASSES_SPRITE;
		}
		glassesSprite.spriteName = item;
		glassesSprite.enabled = item != DEFAULT_GLASSES_SPRITE;
		return glassesSprite.enabled;
	}

	/// <summary>
	/// Same toggle rule for the mask slot.
	/// </summary>
	public bool SetMiscWearable(string item, bool force = false)
	{
		if (maskSprite.spriteName == item && !force)
		{
			item = DEFAULT_MASK_SPRITE;
		}
		maskSprite.spriteName = item;
		maskSprite.enabled = item != DEFAULT_MASK_SPRITE;
		return maskSprite.enabled;
	}

	/// <summary>
	/// A GHOST powerup shows the ghost mask and hides all three accessory slots.
	/// </summary>
	public void OnPowerupStart(Enums.PickupType pickup)
	{
		if (pickup == Enums.PickupType.GHOST)
		{
			ghostMaskSprite.enabled = true;
			ghostMaskSprite.alpha = 1f;
			hatSprite.enabled = false;
			glassesSprite.enabled = false;
			maskSprite.enabled = false;
		}
	}

	/// <summary>
	/// Shows again each slot whose name is not the default, which includes a nanny bow.
	/// </summary>
	public void OnPowerupEnd(Enums.PickupType pickup)
	{
		if (pickup == Enums.PickupType.GHOST)
		{
			ghostMaskSprite.enabled = false;
			hatSprite.enabled = hatSprite.spriteName != DEFAULT_HAT_SPRITE;
			glassesSprite.enabled = glassesSprite.spriteName != DEFAULT_GLASSES_SPRITE;
			maskSprite.enabled = maskSprite.spriteName != DEFAULT_MASK_SPRITE;
		}
	}

	/// <summary>
	/// Cancels any chewing, puts back the bonus-area or default face, and makes happy the default
	/// face for two seconds.
	/// </summary>
	public void OnPowerupCollected(Enums.PickupType pickup)
	{
		StopCoroutine("StopChewing");
		if (currentState != mInfo.hotSprite && currentState != mInfo.sadSprite && !mGameOver)
		{
			if (inBonusArea)
			{
				SetSpriteStates(mInfo.happySprite);
			}
			else
			{
				SetSpriteStates(defaultSpriteState);
			}
		}
		AudioClipManager.Instance.StopEffect(chewSound);
		if (mPowerupCollectionTimerRoutine != null)
		{
			StopCoroutine(mPowerupCollectionTimerRoutine);
		}
		// While this timer runs, StartBleating and StartChewing refuse to change the face.
		SetDefaultSprite(mInfo.happySprite);
		mPowerupCollectionTimerRoutine = StartCoroutine(PowerupCollectionTimer());
	}

	/// <summary>
	/// After two seconds the default face returns to the plain default sprite.
	/// </summary>
	private IEnumerator PowerupCollectionTimer()
	{
		yield return new WaitForSeconds(2f);
		SetDefaultSprite(mInfo.defaultSprite);
		mPowerupCollectionTimerRoutine = null;
	}

	/// <summary>
	/// Builds every part name as the state plus a suffix and, where that sprite does not exist,
	/// falls back to the smile sprite, so a state only needs sprites for the parts that change.
	/// </summary>
	public void SetSpriteStates(string state)
	{
		currentState = state;
		hairSprite.spriteName = state + "_hair";
		if (!hairSprite.isValid)
		{
			hairSprite.spriteName = mInfo.smileSprite + "_hair";
		}
		hornsSprite.spriteName = state + "_horns";
		if (!hornsSprite.isValid)
		{
			hornsSprite.spriteName = mInfo.smileSprite + "_horns";
		}
		headSprite.spriteName = state + "_head";
		if (!headSprite.isValid)
		{
			headSprite.spriteName = mInfo.smileSprite + "_head";
		}
		leftEarSprite.spriteName = state + "_earleft";
		if (!leftEarSprite.isValid)
		{
			leftEarSprite.spriteName = mInfo.smileSprite + "_earleft";
		}
		rightEarSprite.spriteName = state + "_earright";
		if (!rightEarSprite.isValid)
		{
			rightEarSprite.spriteName = mInfo.smileSprite + "_earright";
		}
		// The eyes are left alone while bleating so that a blink in progress is not overwritten.
		if (state != mInfo.bleatSprite)
		{
			eyesSprite.spriteName = state + "_eyes_open";
			if (!eyesSprite.isValid)
			{
				eyesSprite.spriteName = mInfo.smileSprite + "_eyes_open";
			}
		}
		if (headAnimation != null)
		{
			// Chew and bleat switch the head to animated frames: state "x" gives the head sprite
			// "x_head01" and the frame prefix "x_head0"; any other state stops the head animation.
			if (state == mInfo.chewSprite)
			{
				headSprite.spriteName = state + "_head01";
				headAnimation.namePrefix = state + "_head0";
				headAnimation.enabled = true;
			}
			else if (state == mInfo.bleatSprite)
			{
				headSprite.spriteName = state + "_head01";
				headAnimation.namePrefix = state + "_head0";
				headAnimation.enabled = true;
			}
			else
			{
				headAnimation.enabled = false;
			}
		}
	}

	/// <summary>
	/// Applies a new character: body sprite, running animation, accessory visibility, starting
	/// face, blinking and, in menus, ear twitching.
	/// </summary>
	public void SetCharacterInfo(CharacterData.CharacterInfo info)
	{
		mInfo = info;
		defaultSpriteState = mInfo.smileSprite;
		bodySprite.spriteName = mInfo.prefix + "body_default";
		StartRunning();
		// A nanny character swaps an empty slot or another bow for its own bow, and other
		// characters lose a nanny bow that they were left holding.
		if ((mInfo.prefix == "nanny01_" || mInfo.prefix == "nanny03_") && (hatSprite.spriteName == DEFAULT_HAT_SPRITE || hatSprite.spriteName.EndsWith("_bow")))
		{
			hatSprite.spriteName = mInfo.prefix + "bow";
		}
		else if ((mInfo.prefix != "nanny01_" && hatSprite.spriteName == "nanny01_bow") || (mInfo.prefix != "nanny03_" && hatSprite.spriteName == "nanny03_bow"))
		{
			// The bow belongs to another character, so the slot is emptied.
			hatSprite.spriteName = DEFAULT_HAT_SPRITE;
		}
		hatSprite.enabled = hatSprite.spriteName != DEFAULT_HAT_SPRITE;
		maskSprite.enabled = maskSprite.spriteName != DEFAULT_MASK_SPRITE;
		glassesSprite.enabled = glassesSprite.spriteName != DEFAULT_GLASSES_SPRITE;
		if (loadAsStoreItem || (loadAsMenuItem && Application.loadedLevelName != "gameover"))
		{
			SetSpriteStates(info.smileSprite);
		}
		else
		{
			SetSpriteStates(defaultSpriteState);
		}
		StartBlinking();
		if (loadAsMenuItem || loadAsStoreItem)
		{
			StartEarTwitching();
		}
	}

	/// <summary>
	/// Pairs with StartRunning by switching the body frame prefix; both need info to be set.
	/// </summary>
	public void StopRunning()
	{
		bodyAnimation.namePrefix = mInfo.prefix + "body_default";
	}

	public void StartRunning()
	{
		bodyAnimation.namePrefix = mInfo.prefix + "body_run";
	}

	/// <summary>
	/// Stacks the parts in drawing order from a base: depth 10 puts the horns at 11, the ears
	/// together at 13, the glasses at 16 and the mask at 17; the shadow and the ghost mask are left
	/// as they are.
	/// </summary>
	public void SetCharacterDepth(int depth)
	{
		bodySprite.depth = depth;
		hairSprite.depth = depth;
		hornsSprite.depth = depth + 1;
		headSprite.depth = depth + 2;
		leftEarSprite.depth = depth + 3;
		rightEarSprite.depth = depth + 3;
		hatSprite.depth = depth + 4;
		eyesSprite.depth = depth + 5;
		glassesSprite.depth = depth + 6;
		maskSprite.depth = depth + 7;
	}

	/// <summary>
	/// Each pickup restarts a two-second smile as the default face.
	/// </summary>
	private void OnItemCollected()
	{
		if (mItemCollectionTimerRoutine != null)
		{
			StopCoroutine(mItemCollectionTimerRoutine);
		}
		SetDefaultSprite(mInfo.smileSprite);
		mItemCollectionTimerRoutine = StartCoroutine(ItemCollectionTimer());
	}

	/// <summary>
	/// Repaints only when the head shows the smile or default face, so a chew, bleat, scared or hot
	/// face is not cut short and changes to the new default once it ends.
	/// </summary>
	private void SetDefaultSprite(string sprite)
	{
		defaultSpriteState = sprite;
		if (headSprite.spriteName.Equals(mInfo.smileSprite + "_head") || headSprite.spriteName.Equals(mInfo.defaultSprite + "_head"))
		{
			SetSpriteStates(defaultSpriteState);
		}
	}

	/// <summary>
	/// Returns the default face to the plain default sprite after two seconds.
	/// </summary>
	private IEnumerator ItemCollectionTimer()
	{
		yield return new WaitForSeconds(2f);
		SetDefaultSprite(mInfo.defaultSprite);
		mItemCollectionTimerRoutine = null;
	}

	/// <summary>
	/// Shows the happy face until the bonus area unloads; the restore routines check inBonusArea to
	/// keep it.
	/// </summary>
	private void OnBonusAreaLoading()
	{
		inBonusArea = true;
		SetSpriteStates(mInfo.happySprite);
		// Only the first spawned character plays the surprised bleat, so it is heard once.
		if (this == CharacterSpawner.Current.spawnedCharacter1)
		{
			AudioClipManager.Instance.PlayEffect(GOAT_SURPRISE.GetRandomElement(), true);
		}
	}

	/// <summary>
	/// Restores whatever default face is set at the time the bonus area unloads.
	/// </summary>
	private void OnBonusAreaUnloading()
	{
		inBonusArea = false;
		SetSpriteStates(defaultSpriteState);
	}

	/// <summary>
	/// Sends the character off in the direction of its velocity, plays every fall tween from its
	/// start, and hides the shadow.
	/// </summary>
	public void FallDownHole(Vector3 velocity)
	{
		// Only the direction is kept; the speed is fixed at 0.15.
		RunOffScreen(velocity.normalized * 0.15f);
		float longestDuration = 0f;
		for (int i = 0; i < fallTweens.Length; i++)
		{
			fallTweens[i].tweenFactor = 0f;
			fallTweens[i].PlayForward();
			if (fallTweens[i].duration > longestDuration)
			{
				longestDuration = fallTweens[i].duration;
			}
		}
		shadowSprite.enabled = false;
		AudioClipManager.Instance.PlayEffect(fallSounds.GetRandomElement(), true);
		AudioClipManager.Instance.PlayEffect("nggs_fallinholev2", true);
		// Runs when the longest fall tween ends: it pauses movement, hides every part, resets the
		// transform to half scale 50 units lower and blinks after 0.5 s.
		StartCoroutine(Extensions.DelayedAction(longestDuration, delegate
		{
			stateMachine.SetCurrentState("Paused");
			SetIsVisible(false);
			// Turns the eyes back on after SetIsVisible hid them, so the eyes are the only visible
			// part.
			eyesSprite.alpha = 1f;
			for (int j = 0; j < fallTweens.Length; j++)
			{
				fallTweens[j].enabled = false;
			}
			base.transform.rotation = Quaternion.identity;
			base.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			base.transform.localPosition += new Vector3(0f, -50f, 0f);
			StartCoroutine(BlinkAfterSeconds(0.5f));
		}));
	}

	public void SetCollidersEnabled(bool enabled)
	{
		for (int i = 0; i < mColliders.Length; i++)
		{
			mColliders[i].enabled = enabled;
		}
	}

	/// <summary>
	/// The cast depends on the "Run" entry registered in Awake being a CharacterRunState.
	/// </summary>
	public void RunOffScreen(Vector3 velocity)
	{
		stateMachine.SetCurrentState("Run");
		((CharacterRunState)stateMachine.currentState).SetVelocity(velocity);
	}

	/// <summary>
	/// Alpha is either 0 or 1; the ghost mask is not among the parts changed.
	/// </summary>
	public void SetIsVisible(bool visible)
	{
		int alpha = (visible ? 1 : 0);
		bodySprite.alpha = alpha;
		hairSprite.alpha = alpha;
		hornsSprite.alpha = alpha;
		hatSprite.alpha = alpha;
		headSprite.alpha = alpha;
		leftEarSprite.alpha = alpha;
		rightEarSprite.alpha = alpha;
		eyesSprite.alpha = alpha;
		maskSprite.alpha = alpha;
		glassesSprite.alpha = alpha;
		shadowSprite.alpha = alpha;
	}

	/// <summary>
	/// Shows the scared face unless the face is already hot, cutting short any bleat or chew.
	/// </summary>
	private void OnEnemyInRange()
	{
		if (currentState.Equals(mInfo.hotSprite))
		{
			return;
		}
		StopCoroutine("StopBleating");
		StopCoroutine("StopChewing");
		if (headAnimation.enabled)
		{
			headAnimation.enabled = false;
		}
		SetSpriteStates(mInfo.scaredSprite);
		// Reuses StopChewing as a one-second timer that restores the bonus-area or default face
		// and silences the chew sound.
		StartCoroutine("StopChewing");
	}

	/// <summary>
	/// Plays one clip chosen at random from the hit sounds registered in Awake.
	/// </summary>
	public void PlayHitSound()
	{
		AudioClipManager.Instance.PlayRandomEffect(hitSounds, true);
	}
}

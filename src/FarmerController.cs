/*
 * Drives the chasing farmer: each physics step it steers toward the nearer goat on the rope,
 * easing speed inside slowdown radii and scaling it by two MultiplierSet lists, while collected
 * items push it down toward a floor y. Messenger events pause, resume, slow or knock it back. A
 * touch either breaks the rope's chain or, with no chain active, ends the game and starts a
 * coroutine in which the farmer grabs the broken rope ends and drags the goats off-screen.
 * Blinking uses the farmer's own coroutines, which StopAllCoroutines cancels, so longer routines
 * run on GameManager or UIRoot instead. Start leaves the component disabled until Taunt(fence),
 * the first item or the tutorial wait turns it on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FarmerController : MonoBehaviour
{
	/// <summary>
	/// An ordered list of factors that are multiplied into a value; an empty list leaves it
	/// unchanged and a 0 entry zeroes it, e.g. {2, 0.5} applied to 100 gives 100.
	/// </summary>
	public class MultiplierSet
	{
		public List<float> multipliers;
		
		public MultiplierSet()
		{
			multipliers = new List<float>();
		}
		
		public float ApplyMultipliers(float baseValue)
		{
			for (int i = 0, endi = multipliers.Count; i < endi; ++i)
				baseValue *= multipliers[i];
			
			return baseValue;
		}
		
		/// <summary>
		/// Both operand orders call ApplyMultipliers, so `speed * set` and `set * speed` give the
		/// same result; a null set throws NullReferenceException.
		/// </summary>
		public static float operator *(float a, MultiplierSet b)
		{
			return b.ApplyMultipliers(a);
		}
		
		public static float operator *(MultiplierSet a, float b)
		{
			return a.ApplyMultipliers(b);
		}
	}
	
	/// <summary>
	/// Set in Awake; static Taunt and IsTaunting read it, so they need a farmer to have woken
	/// first.
	/// </summary>
	public static FarmerController instance;
	
	/// <summary>
	/// Entries are added and removed by value: 0 during the tutorial wait, 2 while popping up, and
	/// 1/badItemSlowdownMultiplier during a bad-item slowdown. List.Remove drops only the first
	/// equal entry, so each Add is paired with one Remove of the same value.
	/// </summary>
	public MultiplierSet speedMultipliersX { get; private set; }
	public MultiplierSet speedMultipliersY { get; private set; }
	
	[SerializeField] private float verticalSpeed = 100.0f;
	[SerializeField] private float verticalPushbackSpeed = 500.0f;
	/// <summary>
	/// Start precomputes the inverses of both slowdown radii, so later changes to the radii do not
	/// reach UpdateVelocity.
	/// </summary>
	[SerializeField] private float verticalSlowdownRadius = 60.0f;
	[SerializeField] private float maxHorizonalSpeed = 200.0f;
	[SerializeField] private float horizonalSlowdownRadius = 200.0f;
	[SerializeField] private SegmentScroller scroller;
	[SerializeField] private UISpriteAnimation bodyAnimation;
	[SerializeField] private UISprite headSprite;
	[SerializeField] private UISprite clippersSprite;
	[SerializeField] private UIWidget handAnchorWidget;
	[SerializeField] private ParticleSystem dustEffect;

	public Rigidbody2D body { get { return mBody; } }
	public Collider2D collider { get { return mCollider; } }
	
	/// <summary>
	/// Per-item pushback is interpolated between these two by difficulty in OnItemCollected.
	/// </summary>
	[SerializeField] private float minimumPushbackDistancePerItem = 10.0f;
	[SerializeField] private float maximumPushbackDistancePerItem = 50.0f;
	/// <summary>
	/// Lowest local y a pushback can reach; OnLoadBonusArea also parks the farmer here.
	/// </summary>
	[SerializeField] private float minimumPushbackPosition = -1264.0f;
	
	private Transform mGoat1;
	private Transform mGoat2;
	private Transform mTransform;
	/// <summary>
	/// Local units per second, recomputed in UpdateVelocity and applied in FixedUpdate.
	/// </summary>
	private Vector2 mVelocity;
	private float mHorizontalRadiusInverse;
	private float mVerticalRadiusInverse;
	/// <summary>
	/// UpdateVelocity pushes down whenever this is below the current y; reaching it resets it to
	/// float.MaxValue.
	/// </summary>
	private float mPushbackTarget;
	private Collider2D mCollider;
	/// <summary>
	/// Invoked once when a pushback reaches its target, then cleared.
	/// </summary>
	private System.Action mOnKnockbackComplete;
	private Rigidbody2D mBody;
	private Coroutine mBadItemSpeedupRoutine;
	private Coroutine mCheckForPopupRoutine;
	private Coroutine mPopupRoutine;
	private float mBadItemTimer;
	/// <summary>
	/// Kept so that the exact factor that was added can be removed later.
	/// </summary>
	private float mBadItemMultiplier;
	/// <summary>
	/// Until set, OnPause, OnUnpause and OnBadItemCollected do nothing.
	/// </summary>
	private bool mStarted;
	private bool mBonusAreaActive;
	private bool mPreventKnockbacks;
	private float mOffScreenTimer;

	private Vector3 clippersDefaultOffset = new Vector3(0f, 0f);
	private Vector3 clippersShockedOffset = new Vector3(10f, 30f);
	/// <summary>
	/// Indexed by the body animation frame, so that animation's frame index has to stay below ten.
	/// </summary>
	private Vector3[] clippersRunOffsets = new Vector3[] 
	{
		new Vector3(0f, 0f), new Vector3(0f, -4f), new Vector3(0f, -8f), new Vector3(0f, -5f), new Vector3(0f, -2f),
		new Vector3(0f, 0f), new Vector3(0f, -4f), new Vector3(0f, -8f), new Vector3(0f, -5f), new Vector3(0f, -2f),
	};
	private Vector3 clippersStartingPosition;

	private string defaultBody = "farmer_body_default";
	private string runBody = "farmer_body_run";
	private string shockedBody = "farmer_body_shocked"; 

	private string defaultHead = "farmer_head_default";
	private string happyHead = "farmer_head_happy";
	private string superHappyHead = "farmer_head_superhappy";
	private string shockedHead = "farmer_head_shocked";
	private string angryHead = "farmer_head_angry";

	private string blinkSuffix = "blink";
	/// <summary>
	/// Base head sprite name; blinking appends blinkSuffix. It starts angry, and UpdateExpression
	/// leaves angry and superhappy heads alone, so it stays angry until other code replaces it.
	/// </summary>
	private string currentHead;

	public float minimumBlinkDelay;
	public float maximumBlinkDelay;
	public float unblinkDelay;

	/// <summary>
	/// Guards StartBlinking from starting a second blink cycle.
	/// </summary>
	private bool mActive = false;

	private float mBlinkDelay;

	private void Awake()
	{
		instance = this;
	}

	private void Start ()
	{
		// Captured before any offset is applied; every clippers offset is added to this.
		clippersStartingPosition = clippersSprite.transform.localPosition;
		currentHead = angryHead;

		speedMultipliersY = new MultiplierSet();
		speedMultipliersX = new MultiplierSet();
		mGoat1 = Rope.Current.head;
		mGoat2 = Rope.Current.tail;
		mTransform = transform;
		mVelocity = Vector2.up * verticalSpeed;
		mHorizontalRadiusInverse = 1.0f / horizonalSlowdownRadius;
		mVerticalRadiusInverse = 1.0f / verticalSlowdownRadius;
		mCollider = GetComponent<Collider2D>();
		mBody = GetComponent<Rigidbody2D>();
		
		// The bonus area reuses pause and unpause; OnLoadBonusArea then sets mBonusAreaActive so
		// later pause toggles are ignored.
		Messenger.AddListener("onGamePaused", OnPause);
		Messenger.AddListener("onGameUnpaused", OnUnpause);
		Messenger.AddListener("onEnterBonusArea", OnPause);
		Messenger.AddListener("onLeaveBonusArea", OnUnpause);
		Messenger.AddListener("onBonusAreaLoading", OnLoadBonusArea);
		Messenger.AddListener("onBonusAreaUnloading", OnUnloadBonusArea);
		Messenger.AddListener("onBadItemCollected", OnBadItemCollected);
		Messenger.AddListener("onItemCollected", OnItemCollected);
		Messenger.AddListener("onChainBrokenInvincibilityOver", OnChainBrokenInvincibilityOver);
		Messenger.AddListener("onLoadLevelStarted", OnLoadLevel);
		
		// Disabling runs OnDisable (stop blinking and running) and keeps FixedUpdate off;
		// StartRunning below restores the run animation anyway.
		enabled = false;
		
		mCollider.enabled = true;
		
		StartRunning();
		// Outside the tutorial the pop-up checker starts here; otherwise WaitForTutorialEnd starts
		// it.
		if (GameData.tutorialViewed == true && !GameData.forcedTutorial)
			mCheckForPopupRoutine = GameManager.Instance.StartCoroutine(CheckForOffscreenPopup());
	}
	
	private void OnDestroy()
	{
		// Removes exactly the pairs added in Start, so Messenger does not call a destroyed farmer.
		Messenger.RemoveListener("onGamePaused", OnPause);
		Messenger.RemoveListener("onGameUnpaused", OnUnpause);
		Messenger.RemoveListener("onEnterBonusArea", OnPause);
		Messenger.RemoveListener("onLeaveBonusArea", OnUnpause);
		Messenger.RemoveListener("onBonusAreaLoading", OnLoadBonusArea);
		Messenger.RemoveListener("onBonusAreaUnloading", OnUnloadBonusArea);
		Messenger.RemoveListener("onBadItemCollected", OnBadItemCollected);
		Messenger.RemoveListener("onItemCollected", OnItemCollected);
		Messenger.RemoveListener("onChainBrokenInvincibilityOver", OnChainBrokenInvincibilityOver);
		Messenger.RemoveListener("onLoadLevelStarted", OnLoadLevel);
	}

	/// <summary>
	/// These routines run on GameManager, so they outlive the farmer and are stopped here
	/// explicitly.
	/// </summary>
	private void OnLoadLevel()
	{
		if (mBadItemSpeedupRoutine != null)
			GameManager.Instance.StopCoroutine(mBadItemSpeedupRoutine);
		if (mCheckForPopupRoutine != null)
			GameManager.Instance.StopCoroutine(mCheckForPopupRoutine);
		if (mPopupRoutine != null)
			GameManager.Instance.StopCoroutine(mPopupRoutine);
	}

	/// <summary>
	/// The first taunt always plays; later ones are skipped while one is playing, and otherwise
	/// half the time (Random.Range(0, 100) gives 0–99, and 50 of those are ≥ 50).
	/// </summary>
	bool forcedFirstTaunt = false;
	bool isTaunting = false;
	public static bool IsTaunting { get { return instance.isTaunting; } }
	AudioSource currentTaunt;

	/// <summary>
	/// Polls once per frame until the source stops, then clears the taunt state and runs the
	/// callback.
	/// </summary>
	IEnumerator WaitForTauntToEnd(AudioSource taunt, Callback callback = null)
	{
		while (taunt.isPlaying)
			yield return null;

		isTaunting = false;
		currentTaunt = null;

		if (callback != null)
			callback();
	}

	void PlayTaunt(string taunt, Callback callback = null)
	{
		if (forcedFirstTaunt && (isTaunting || Random.Range(0, 100) >= 50))
			return;
		
		forcedFirstTaunt = true;
		isTaunting = true;
		
		AudioSource clip = AudioClipManager.Instance.GetEffect(taunt);
		clip.Play();
		currentTaunt = clip;
		
		// Runs on GameManager, so a pause's StopAllCoroutines cannot leave isTaunting set.
		GameManager.Instance.StartCoroutine(WaitForTauntToEnd(clip, callback));
	}
	
	/// <summary>
	/// Lotion lines go through the same throttle as other taunts.
	/// </summary>
	public void LotionTaunt()
	{
		PlayTaunt(VO_LOTION.GetRandomElement(), null);
	}
	
	private static string VO_AW_IM_GONNA_GETCHA = "Farmer-AwImGonnaGetcha";
	private static string VO_HERE_I_COME = "Farmer-HereICome";
	private static string VO_GET_BACK_HERE = "Farmer-GetBackHere";
	private static string VO_IMMA_COMIN_FOR_YA = "Farmer-ImmaCominForYa";
	private static string VO_GIVE_UP_YA_NASTY_GOATS = "Farmer-GiveUpYaNastyGoats";
	private static string VO_HERE_GOATY_GOAT = "Farmer-HereGoatyGoat";
	private static string VO_I_COULD_DO_THIS_ALL_DAY = "Farmer-ICouldDoThisAllDay";
	private static string VO_IM_FASTER_THAN_YA_THINK = "Farmer-ImFasterThanYaThink";
	private static string VO_IM_GOIN_BACK_TO_SCOTTLAND = "Farmer-ImGoinBackToScottland";
	private static string VO_I_RUN_LIKE_THE_WIND = "Farmer-IRunLikeTheWind";
	private static string VO_I_SHOULD_HAVE_BEEN_AN_ACCOUNTANT = "Farmer-IShouldHaveBeenAnAccountant";
	private static string VO_I_SHOULD_HAVE_GOT_HORSES = "Farmer-IShouldHaveGotHorses";
	private static string VO_MY_GOAT_SENSE_IS_A_TINGLIN = "Farmer-MyGoatSenseIsATinglin";
	private static string VO_NOW_YA_DONE_IT_GOATS = "Farmer-NowYaDoneItGoats";
	private static string VO_THERES_NO_ESCAPING_ME = "Farmer-TheresNoEscapingMe";
	private static string VO_WHOOLLY_BEASTS = "Farmer-WhoollyBeasts";
	private static string VO_YA_CANT_RUN_FOREVER = "Farmer-YaCantRunForever";
	private static string[] VO_TAUNTS = new string[]
	{
		VO_AW_IM_GONNA_GETCHA,
		VO_HERE_I_COME,
		VO_GET_BACK_HERE,
		VO_IMMA_COMIN_FOR_YA,
		VO_GIVE_UP_YA_NASTY_GOATS,
		VO_HERE_GOATY_GOAT,
		VO_I_COULD_DO_THIS_ALL_DAY,
		VO_IM_FASTER_THAN_YA_THINK,
		VO_IM_GOIN_BACK_TO_SCOTTLAND,
		VO_I_RUN_LIKE_THE_WIND,
		VO_I_SHOULD_HAVE_BEEN_AN_ACCOUNTANT,
		VO_I_SHOULD_HAVE_GOT_HORSES,
		VO_MY_GOAT_SENSE_IS_A_TINGLIN,
		VO_NOW_YA_DONE_IT_GOATS,
		VO_THERES_NO_ESCAPING_ME,
		VO_WHOOLLY_BEASTS,
		VO_YA_CANT_RUN_FOREVER
	};	
	
	/// <summary>
	/// With fence set, and outside the tutorial, this also starts gameplay with a full knockback
	/// that shows no shocked pose; when the knockback ends the farmer unpauses, takes the default
	/// head and starts blinking.
	/// </summary>
	public static void Taunt(bool fence = false)
	{
		instance.PlayTaunt(VO_TAUNTS.GetRandomElement());
		
		if (fence)
		{
			// Moves lastExpression off -1; after that UpdateExpression records 0 or 1 in it.
			instance.lastExpression = 0;

			if (GameData.tutorialViewed == true && !GameData.forcedTutorial)
			{
				instance.mStarted = true;
				instance.enabled = true;
				instance.KnockbackFully(() => 
				{
					instance.OnUnpause();
					instance.currentHead = instance.defaultHead;
					instance.StartBlinking();
				}, false);
			}
		}
	}

	/// <summary>
	/// When false, StartBlinking and StopBlinking both do nothing.
	/// </summary>
	public bool shouldBlink = true;
	int lastExpression = -1;

	#region Blinking Code
	void StartBlinking()
	{
		if (!shouldBlink)
			return;

		// Unity cannot start a coroutine on an inactive GameObject.
		if (!gameObject.activeInHierarchy)
			return;

		if (!mActive)
		{
			mBlinkDelay = UnityEngine.Random.Range(minimumBlinkDelay, maximumBlinkDelay);
			mActive = true;
			StartCoroutine(BlinkAfterSeconds(mBlinkDelay));
		}
	}

	void StopBlinking()
	{
		if (!shouldBlink)
			return;

		if (mActive)
		{
			mActive = false;
			// StopAllCoroutines cancels every coroutine hosted on this component, not only
			// blinking, and the head is reset to its unblinked sprite.
			StopAllCoroutines();
			headSprite.spriteName = currentHead;
		}
	}
	#endregion Blinking Code

	/// <summary>
	/// Together with BlinkAfterSeconds this forms an endless chain: blink, wait unblinkDelay,
	/// restore, wait a random delay, blink again. Because currentHead is read each time, expression
	/// changes show up at the next blink.
	/// </summary>
	IEnumerator ResetCurrentAnimationDelayed()
	{
		yield return new WaitForSeconds(unblinkDelay);

		headSprite.spriteName = currentHead;
		mBlinkDelay = UnityEngine.Random.Range(minimumBlinkDelay, maximumBlinkDelay);
		StartCoroutine(BlinkAfterSeconds(mBlinkDelay));
	}

	IEnumerator BlinkAfterSeconds(float seconds)
	{
		yield return new WaitForSeconds(seconds);

		headSprite.spriteName = currentHead + blinkSuffix;	
		StartCoroutine(ResetCurrentAnimationDelayed());

	}

	void StopRunning()
	{
		bodyAnimation.namePrefix = defaultBody;
		clippersSprite.transform.localPosition = clippersStartingPosition + clippersDefaultOffset;
		dustEffect.Stop();
	}

	/// <summary>
	/// Called by the body animation with the frame index, so the clippers bob with the run cycle.
	/// </summary>
	void UpdateClippersPosition(int frame)
	{
		clippersSprite.transform.localPosition = clippersStartingPosition + clippersRunOffsets[frame];
	}

	void StartRunning()
	{
		bodyAnimation.namePrefix = runBody;
		bodyAnimation.onUpdateFrame = UpdateClippersPosition;
		dustEffect.Play();
	}
	
	/// <summary>
	/// Blinking and running follow the enabled state, so every `enabled = false` also stops them.
	/// </summary>
	private void OnEnable()
	{
		StartBlinking();
		StartRunning();
	}

	private void OnDisable()
	{
		StopBlinking();
		StopRunning();
	}

	/// <summary>
	/// Zeroing velocity and disabling the collider keeps a paused farmer from drifting or touching
	/// the goats.
	/// </summary>
	private void OnPause()
	{
		if (!mStarted || mBonusAreaActive)
			return;
		
		enabled = false;
		
		mBody.velocity = Vector2.zero;
		mCollider.enabled = false;
		StopBlinking();
		StopRunning();
	}
	
	private void OnUnpause()
	{
		if (!mStarted || mBonusAreaActive)
			return;
		
		enabled = true;
		mCollider.enabled = true;
		StartBlinking();
		StartRunning();
	}
	
	/// <summary>
	/// Pausing comes before the flag is set, because OnPause returns early once mBonusAreaActive is
	/// true.
	/// </summary>
	private void OnLoadBonusArea()
	{
		mTransform.localPosition = new Vector3(mTransform.localPosition.x, minimumPushbackPosition, 0.0f);
		OnPause();
		mBonusAreaActive = true;
	}
	
	private void OnUnloadBonusArea()
	{
		// Only clears the flag; OnUnpause returns early while it is set, so resuming needs it
		// cleared first.
		mBonusAreaActive = false;
	}
	
	/// <summary>
	/// Polls each frame until the tutorial is viewed and not forced, waits 5 seconds, starts
	/// gameplay, removes the 0 factors added by OnTutorialKnockbackComplete, and starts the pop-up
	/// checker if it is not already running.
	/// </summary>
	private IEnumerator WaitForTutorialEnd()
	{
		while (GameData.tutorialViewed != true || GameData.forcedTutorial)
			yield return 0;
		yield return new WaitForSeconds(5.0f);
		mStarted = true;
		OnUnpause();

		currentHead = instance.defaultHead;
		instance.speedMultipliersX.multipliers.Remove(0f);
		instance.speedMultipliersY.multipliers.Remove(0f);
		
		if (mCheckForPopupRoutine == null)
			mCheckForPopupRoutine = GameManager.Instance.StartCoroutine(CheckForOffscreenPopup());
	}

	/// <summary>
	/// If either goat is more than 1250 units away the head shows default, and happy when both are
	/// within that range. Angry and superhappy heads are never changed here.
	/// </summary>
	void UpdateExpression()
	{
		if (currentHead.Equals(superHappyHead))
			return;

		if (currentHead.Equals(angryHead))
			return;

		Vector2 toGoat1 = mGoat1.localPosition - mTransform.localPosition;
		Vector2 toGoat2 = mGoat2.localPosition - mTransform.localPosition;

		if (toGoat1.magnitude > 1250f || toGoat2.magnitude > 1250f)
		{
			currentHead = defaultHead;
			headSprite.spriteName = currentHead;

			if (lastExpression != -1)
				lastExpression = 0;
		}
		else
		{
			currentHead = happyHead;
			headSprite.spriteName = currentHead;

			if (lastExpression != -1)
				lastExpression = 1;
		}
	}
	/// <summary>
	/// Set by trigger enter and stay, cleared on exit; read when invincibility ends, to hit a
	/// farmer that is still overlapping.
	/// </summary>
	bool characterIsColliding = false;
	
	private void FixedUpdate()
	{
		Vector2 toGoat1 = mGoat1.localPosition - mTransform.localPosition;
		Vector2 toGoat2 = mGoat2.localPosition - mTransform.localPosition;
		
		if (bodyAnimation.namePrefix != shockedBody)
			UpdateExpression();

		// Chases the nearer goat unless its world y is -1 or lower, then the other goat; e.g.
		// goat1 nearer but at y -1.2 means goat2 is chased.
		if ((toGoat1).sqrMagnitude < (toGoat2).sqrMagnitude)
			UpdateVelocity(mGoat1.position.y > -1.0f? toGoat1 : toGoat2);
		else
			UpdateVelocity(mGoat2.position.y > -1.0f? toGoat2 : toGoat1);

		// Integrates velocity over one fixed step and hands the result, passed through
		// TransformVector, to the rigidbody.
		mBody.MovePosition(mTransform.TransformVector(mTransform.localPosition + (Vector3)mVelocity * Time.fixedDeltaTime));
	}
	
	/// <summary>
	/// X: full speed outside the radius, eased inside it, e.g. radius 200, max 200, |dx| 50 gives t
	/// 0.25 and speed 50, with the sign taken from dx. Y: a pending pushback moves down at
	/// verticalPushbackSpeed; otherwise speed is eased the same way, and a target below is
	/// approached ten times faster downward, e.g. |dy| 30 with radius 60 and speed 100 gives 50,
	/// becoming -500.
	/// </summary>
	private void UpdateVelocity(Vector2 toTarget)
	{
		// x speed
		float xSpeed = maxHorizonalSpeed;
		float absX = Mathf.Abs(toTarget.x);
		if (absX < horizonalSlowdownRadius)
			xSpeed = Mathf.Lerp(0.0f, maxHorizonalSpeed, absX * mHorizontalRadiusInverse);
		if (toTarget.x < 0.0f)
			xSpeed *= -1.0f;
		
		// y speed
		float ySpeed = verticalSpeed;
		if (mPushbackTarget < mTransform.localPosition.y)
		{
			// push back downards
			ySpeed = verticalPushbackSpeed * -1.0f;
			// Predicts the next y with the same Y factors as the final velocity, so completion
			// fires on the step that would pass the target.
			float newY = mTransform.localPosition.y + ySpeed * Time.fixedDeltaTime * speedMultipliersY;
			if (newY < mPushbackTarget)
			{
				// MaxValue keeps `target < y` false until the next Knockback.
				mPushbackTarget = float.MaxValue;
				if (mOnKnockbackComplete != null)
				{
					mOnKnockbackComplete();
					mOnKnockbackComplete = null;
					// Resumes the run animation replaced by SetAnimationShocked.
					StartRunning();
					UpdateExpression();
				}
			}
		}
		else
		{
			float absY = Mathf.Abs(toTarget.y);
			if (absY < verticalSlowdownRadius)
				ySpeed = Mathf.Lerp(0.0f, verticalSpeed, absY * mVerticalRadiusInverse);
			if (toTarget.y < 0.0f)
				ySpeed *= -10.0f;
		}
		
		mVelocity.x = xSpeed * speedMultipliersX;
		mVelocity.y = ySpeed * speedMultipliersY;
	}

	/// <summary>
	/// Runs on GameManager for the whole run. It accumulates time spent below y -1025, and after
	/// more than 5 seconds, if either axis can still move (its speed times its factors is above 0),
	/// it runs PopUpOnScreen, waits for it and resets the timer. `yield return 0` waits one frame,
	/// so Time.deltaTime matches.
	/// </summary>
	private IEnumerator CheckForOffscreenPopup()
	{
		while (true)
		{
			if (transform.localPosition.y < -1025f)
			{
				mOffScreenTimer += Time.deltaTime;
				
				if (mOffScreenTimer > 5f)
				{
					if ((speedMultipliersX * maxHorizonalSpeed) > 0f || (speedMultipliersY * verticalSpeed) > 0f)
					{
						mPopupRoutine = GameManager.Instance.StartCoroutine(PopUpOnScreen());
						yield return mPopupRoutine;
						
						mOffScreenTimer = 0f;
					}
				}
			}
			else
			{
				mOffScreenTimer = 0f;
			}
			
			yield return 0;
		}
	}
	
	private const float verticalPopUpMultiplier = 2f;
	/// <summary>
	/// Blocks knockbacks and doubles vertical speed until the farmer is above y -850, then removes
	/// the factor and taunts.
	/// </summary>
	private IEnumerator PopUpOnScreen()
	{
		mPreventKnockbacks = true;
		
		speedMultipliersY.multipliers.Add(verticalPopUpMultiplier);
		
		while (transform.localPosition.y < -850f)
			yield return 0;
		
		speedMultipliersY.multipliers.Remove(verticalPopUpMultiplier);
		
		Taunt();
		mPreventKnockbacks = false;
		
		mPopupRoutine = null;
	}
	
	/// <summary>
	/// Removes the factor only when a pop-up routine is still recorded, matching the Add made when
	/// that routine started.
	/// </summary>
	public void StopPopUpAnimation()
	{
		mPreventKnockbacks = false;
		if (mPopupRoutine != null)
		{
			GameManager.Instance.StopCoroutine(mPopupRoutine);
			speedMultipliersY.multipliers.Remove(verticalPopUpMultiplier);
			mPopupRoutine = null;
		}
	}

	private void OnChainBrokenInvincibilityOver()
	{
		if (characterIsColliding)
			Hit();
	}

	
	private void OnTriggerEnter2D(Collider2D other)
	{
		// Touches are ignored while the body's world y is below -1.05.
		if (mBody.position.y < -1.05f)
		{
			return;
		}
		
		characterIsColliding = true;
		// Hit runs on enter and on every stay step; it does nothing while the component is
		// disabled.
		Hit();
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		if (mBody.position.y < -1.05f)
		{
			return;
		}
		
		characterIsColliding = true;
		Hit();
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		characterIsColliding = false;
	}

	/// <summary>
	/// An active chain absorbs the hit; otherwise the game ends, any taunt is cut off, the rope
	/// breaks at the farmer and the goats are collected.
	/// </summary>
	private void Hit()
	{
		if (enabled)
		{
			if (Rope.Current.chainActive)
			{
				Rope.Current.BreakChain();
			}
			else
			{
				Messenger.Broadcast("onGameOver");
				
				if (currentTaunt != null)
				{
					currentTaunt.Stop();
					currentTaunt = null;
				}

				Rope.Current.Break(transform.position, false, true);
				CollectGoats();
			}
		}
	}
	
	/// <summary>
	/// Run visuals are stopped first, then the body, head and clippers switch to the shocked pose;
	/// FixedUpdate skips UpdateExpression while this body is shown.
	/// </summary>
	public void SetAnimationShocked()
	{
		StopRunning();
		currentHead = shockedHead;
		headSprite.spriteName = currentHead;
		bodyAnimation.namePrefix = shockedBody;
		clippersSprite.transform.localPosition = clippersStartingPosition + clippersShockedOffset;
	}
	
	public void KnockbackFully(System.Action onComplete = null, bool showShockedAnimation = true)
	{
		if (mPreventKnockbacks)
			return;
		
		if (showShockedAnimation)
			SetAnimationShocked();
		mOnKnockbackComplete = onComplete;
		// A default completion is needed because StartRunning after a knockback runs only when a
		// callback is present.
		if (mOnKnockbackComplete == null)
			mOnKnockbackComplete = UpdateExpression;
		
		// The distance is measured from the current y to the floor, so the target lands exactly on
		// it, e.g. y 200 and floor -1264 give 1464, for a target of -1264.
		Knockback(mTransform.localPosition.y - minimumPushbackPosition);
	}
	
	private void Knockback(float distance)
	{
		if (mPreventKnockbacks)
			return;
		
		// With no pushback pending (target above y) it measures from the current y; otherwise it
		// extends the existing target, so quick items stack, e.g. y 0 and two 30s give -30, then
		// -60. The result is clamped to the floor.
		if (mPushbackTarget > mTransform.localPosition.y)
			mPushbackTarget = mTransform.localPosition.y - distance;
		else
			mPushbackTarget -= distance;
		
		
		if (mPushbackTarget < minimumPushbackPosition)
			mPushbackTarget = minimumPushbackPosition;
	}
	
	private void OnItemCollected()
	{
		// Before gameplay starts, the first item (collected while disabled) enables the farmer and
		// does a full knockback that leads into the tutorial wait.
		if (!mStarted)
		{
			if (!enabled)
			{
				enabled = true;
				KnockbackFully(OnTutorialKnockbackComplete, false);
			}
		}
		else if (mBadItemSpeedupRoutine == null)
		{
			FieldSettings settings = GameManager.Instance.fieldSettings;
			// Higher difficulty gives less pushback, e.g. min 10, max 50, difficulty range 1–5,
			// current 4: t = 1 − 3/4 = 0.25, giving 20. No pushback happens during a bad-item
			// slowdown.
			float knockback =
				Mathf.Lerp(minimumPushbackDistancePerItem, maximumPushbackDistancePerItem,
					1f - (float)(GameData.currentDifficulty - settings.minumumDifficulty) /
					(float)(settings.maximumDifficulty - settings.minumumDifficulty));
			
			Knockback(knockback);
		}
	}
	
	private void OnTutorialKnockbackComplete()
	{
		// StopAllCoroutines also ends blinking, so it is marked stopped for OnUnpause to start it
		// again. Coroutines started on GameManager keep running.
		StopAllCoroutines();
		mActive = false;
		// 0 factors freeze movement on both axes until WaitForTutorialEnd removes them.
		instance.speedMultipliersX.multipliers.Add(0f);
		instance.speedMultipliersY.multipliers.Add(0f);
		StartCoroutine(WaitForTutorialEnd());
	}
	
	private void OnBadItemCollected()
	{
		if (!mStarted)
			return;
		
		// Cancels any pending pushback.
		mPushbackTarget = float.MaxValue;
		// Repeat pickups only lengthen the slowdown, e.g. two 3-second pickups give 6 seconds.
		mBadItemTimer += GameManager.Instance.fieldSettings.badItemSlowdownTime;
		
		if (mBadItemSpeedupRoutine == null)
		{
			// A setting of 2 gives a factor of 0.5, halving vertical speed; it is added only once
			// per slowdown.
			mBadItemMultiplier = 1.0f / GameManager.Instance.fieldSettings.badItemSlowdownMultiplier;
			
			speedMultipliersY.multipliers.Add(mBadItemMultiplier);
			mBadItemSpeedupRoutine = GameManager.Instance.StartCoroutine(DelayResetSpeed(mBadItemMultiplier));
		}
	}
	
	/// <summary>
	/// Stops the Bad Item Speed Up routine.
	/// </summary>
	public void StopBadItemSpeedUp()
	{
		// Clears the timer and removes the same factor DelayResetSpeed would have removed.
		if (mBadItemSpeedupRoutine != null)
		{
			GameManager.Instance.StopCoroutine(mBadItemSpeedupRoutine);
			mBadItemTimer = 0f;
			speedMultipliersY.multipliers.Remove(mBadItemMultiplier);
			mBadItemSpeedupRoutine = null;
		}
	}
	
	private IEnumerator DelayResetSpeed(float multiplier)
	{
		// Counts down once per frame, then removes exactly the factor it was given.
		while (mBadItemTimer > 0.0f)
		{
			mBadItemTimer -= Time.deltaTime;
			yield return 0;
		}
		
		mBadItemTimer = 0f;
		speedMultipliersY.multipliers.Remove(multiplier);
		mBadItemSpeedupRoutine = null;
	}

	public void CollectGoats(bool playObstacleVO = false)
	{
		currentHead = superHappyHead;
		headSprite.spriteName = currentHead;

		// Hosted on the first UIRoot because the routine disables the farmer, and OnDisable's
		// StopAllCoroutines would cancel it if it ran here.
		UIRoot.list[0].StartCoroutine(RunGameOverAnimation(playObstacleVO));
	}

	private static string VO_AW_YOU_NASTY_GOATS = "Farmer-AwYouNastyGoats";
	private static string VO_DAA_TANKS_FOR_NUTTIN = "Farmer-DaaTanksForNuttn";
	private static string VO_GHOOOOOATS = "Farmer-Ghoooooats";
	private static string VO_AHH_MY_BACK = "Farmer-AhhMyBack";
	private static string VO_ALMOST_GOTCHA = "Farmer-AlmostGotcha";
	private static string VO_BAH = "Farmer-Bah";
	private static string VO_DAH_BLARNEY = "Farmer-DahBlarney";
	private static string VO_DAH_COME_ON = "Farmer-DahComeOn";
	private static string VO_DIS_AINT_GOING_WELL = "Farmer-DisAintGoingWell";
	private static string VO_ILL_GET_YA_YET = "Farmer-IllGetYaYet";
	private static string VO_OH_NO_YOU_DIDNT = "Farmer-OhNoYouDidnt";
	private static string VO_ONE_OF_THESE_DAYS_GOATS = "Farmer-OneOfTheseDaysGoats";
	private static string VO_WHOOOAH1 = "Farmer-Whoooah1";
	private static string VO_YOU_RUINED_ME_SHOES = "Farmer-YouRuinedMeShoes";
	private static string VO_YOU_WIN_DIS_ROUND = "Farmer-YouWinDisRound";
	private static string[] VO_LOTION = new string[]
	{
		VO_AW_YOU_NASTY_GOATS,
		VO_DAA_TANKS_FOR_NUTTIN,
		VO_GHOOOOOATS,
		VO_AHH_MY_BACK,
		VO_ALMOST_GOTCHA,
		VO_BAH,
		VO_DAH_BLARNEY,
		VO_DAH_COME_ON,
		VO_DIS_AINT_GOING_WELL,
		VO_ILL_GET_YA_YET,
		VO_OH_NO_YOU_DIDNT,
		VO_ONE_OF_THESE_DAYS_GOATS,
		VO_WHOOOAH1,
		VO_YOU_RUINED_ME_SHOES,
		VO_YOU_WIN_DIS_ROUND
	};
	
	private static string VO_BACK_TO_THE_FARM_WITCHA = "Farmer-BackToTheFarmWitcha";
	private static string VO_FUNS_OVER_YOU_NASTY_GOATS = "Farmer-FunsOverYouNastyGoats";
	private static string VO_GOT_YA_GOOD = "Farmer-GotYaGood";
	private static string VO_GOT_YA_NOW = "Farmer-GotYaNow";
	private static string VO_I_KNEW_ID_GET_YA = "Farmer-IKnewIdGetYa";
	private static string VO_YOUR_GAMES_OVER = "Farmer-YourGamesOver";
	private static string[] VO_GAME_OVER = new string[]
	{
		VO_BACK_TO_THE_FARM_WITCHA, 
		VO_FUNS_OVER_YOU_NASTY_GOATS, 
		VO_GOT_YA_GOOD, 
		VO_GOT_YA_NOW, 
		VO_I_KNEW_ID_GET_YA, 
		VO_YOUR_GAMES_OVER
	};
	
	
	private IEnumerator RunGameOverAnimation(bool playObstacleVO)
	{
		enabled = false;
		mCollider.enabled = false;
		
		// Stops the GameManager-hosted routines so no pop-up or slowdown changes speed during the
		// ending.
		if (mBadItemSpeedupRoutine != null)
			GameManager.Instance.StopCoroutine(mBadItemSpeedupRoutine);
		if (mCheckForPopupRoutine != null)
			GameManager.Instance.StopCoroutine(mCheckForPopupRoutine);
		if (mPopupRoutine != null)
			GameManager.Instance.StopCoroutine(mPopupRoutine);
	
		StartRunning();
		
		Destroy(GetComponent<UIWidget>());
		
		Pair<Transform, Transform> brokenRopeEnds = Rope.Current.GetBrokenRopeEnds();
		Character charHead = Rope.Current.head.GetComponent<Character>();
		Character charTail = Rope.Current.tail.GetComponent<Character>();

		// One 0-to-1 ease-in-out curve shared by every tween in the ending.
		AnimationCurve animCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		
		// If his head got broken off, move to that
		if (charHead.didHitObstacle)
		{
			// Move to head
			yield return UIRoot.list[0].StartCoroutine(GrabRopeEnd(brokenRopeEnds.second, 1.5f, animCurve));
			
			// The second override slot goes with the head end (brokenRopeEnds.second), the first
			// with the tail end.
			Rope.Current.SetBrokenEndOverrides(null, handAnchorWidget.cachedTransform);
		}
		// If his tail got broken off, move to that
		else if (charTail.didHitObstacle)
		{
			// Move to tail
			yield return UIRoot.list[0].StartCoroutine(GrabRopeEnd(brokenRopeEnds.first, 1.5f, animCurve, true));
			
			Rope.Current.SetBrokenEndOverrides(handAnchorWidget.cachedTransform, null);
		}
		// If neither end was broken off, but he was caught in the middle, run to one and then run to the other
		else
		{
			// Figure out which end is closer to him
			if ((brokenRopeEnds.first.position - transform.position).sqrMagnitude <
				(brokenRopeEnds.second.position - transform.position).sqrMagnitude)
			{
				// Move to close tail end
				yield return UIRoot.list[0].StartCoroutine(GrabRopeEnd(brokenRopeEnds.first, 0.75f, animCurve, true));
				
				Rope.Current.SetBrokenEndOverrides(handAnchorWidget.cachedTransform, null);
				
				// Move to other head end
				yield return UIRoot.list[0].StartCoroutine(GrabRopeEnd(brokenRopeEnds.second, 0.75f, animCurve));
				
				Rope.Current.SetBrokenEndOverrides(handAnchorWidget.cachedTransform, handAnchorWidget.cachedTransform);
			}
			else
			{
				// Move to head end
				yield return UIRoot.list[0].StartCoroutine(GrabRopeEnd(brokenRopeEnds.second, 0.75f, animCurve));
				
				Rope.Current.SetBrokenEndOverrides(null, handAnchorWidget.cachedTransform);
				
				// Move to other tail end
				yield return UIRoot.list[0].StartCoroutine(GrabRopeEnd(brokenRopeEnds.first, 0.75f, animCurve, true));
				
				Rope.Current.SetBrokenEndOverrides(handAnchorWidget.cachedTransform, handAnchorWidget.cachedTransform);
			}
		}
		
		StopRunning();

		string clipName = VO_GAME_OVER.GetRandomElement();
		AudioClipManager.Instance.PlayEffect(clipName, true);
		
		// The obstacle callout is delayed by the game-over clip's length so the two lines play one
		// after the other.
		if (playObstacleVO)
			UIRoot.list[0].StartCoroutine(Extensions.DelayedAction(AudioClipManager.Instance.GetEffect(clipName).clip.length, () => AudioClipManager.Instance.PlayEffect(Announcer.VO_OBSTACLE_CALLOUTS.GetRandomElement(), true)));
		
		// The farmer exits off the nearer side: the 9:16 screen width, negated when he is left of
		// centre.
		float offscreenX = AspectRatio.GetWorldScreenWidth(AspectRatio.Ratio.r9x16);
		if (transform.position.x < 0)
			offscreenX *= -1f;
		
		TweenPosition tp = TweenPosition.Begin(gameObject, 1.5f, new Vector3(offscreenX, transform.position.y, 0f), true);
		tp.animationCurve = animCurve; tp.ignoreTimeScale = false;

		// Goats that did not hit an obstacle follow 0.3 seconds later along the same curve.
		yield return new WaitForSeconds(0.3f);

		if (!charHead.didHitObstacle)
		{
			tp = TweenPosition.Begin(charHead.gameObject, 1.5f, new Vector3(offscreenX, charHead.cachedTransform.position.y, 0f), true);
			tp.animationCurve = animCurve; tp.ignoreTimeScale = false;
		}
		
		if (!charTail.didHitObstacle)
		{
			tp = TweenPosition.Begin(charTail.gameObject, 1.5f, new Vector3(offscreenX, charTail.cachedTransform.position.y, 0f), true);
			tp.animationCurve = animCurve; tp.ignoreTimeScale = false;
		}
	}
	
	/// <summary>
	/// The farmer follows the rope end's transform for the duration, then the tween stops and a
	/// DistanceJoint2D at distance 0 links the end to the farmer's hand offset (-70, -126). In
	/// reverse mode a new joint is added on the farmer; otherwise the rope end's own joint is
	/// reconnected to the farmer.
	/// </summary>
	private IEnumerator GrabRopeEnd(Transform rope, float duration, AnimationCurve animCurve, bool reverseJointConnection = false)
	{
		TweenTransformPosition tween = TweenTransformPosition.Begin(gameObject, duration, rope);
		tween.animationCurve = animCurve; tween.ignoreTimeScale = false;
		
		yield return new WaitForSeconds(duration);
		
		tween.enabled = false;
		
		DistanceJoint2D joint = rope.GetComponent<DistanceJoint2D>();
		if (reverseJointConnection)
		{
			// A new joint is added on every reverse call, so each tail-end grab leaves one joint
			// on the farmer.
			DistanceJoint2D newJoint = gameObject.AddComponent<DistanceJoint2D>();
			newJoint.connectedBody = joint.GetComponent<Rigidbody2D>();
			newJoint.distance = 0.0f;
			newJoint.maxDistanceOnly = joint.maxDistanceOnly;
			newJoint.anchor = new Vector2(-70.0f, -126.0f);
			newJoint.connectedAnchor = Vector2.zero;
		}
		else
		{
			joint.connectedBody = mBody;
			joint.anchor = Vector2.zero;
			joint.connectedAnchor = new Vector2(-70.0f, -126.0f);
			joint.enabled = true;
			joint.distance = 0f;
		}
	}
}

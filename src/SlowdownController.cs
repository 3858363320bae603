/*
 * Runs the slow-down power-up. On activation it adds a multiplier to the farmer's speed lists,
 * starts a random slow track and shows onion-skin trails on both characters. Deactivation undoes
 * each of these. While it is active, Update moves the scroller's speed multiplier along speedCurve
 * as the timer runs. During the expiry warning the trails blink every 0.1 s.
 */
using UnityEngine;
using System.Collections;

public class SlowdownController : TimedPowerupController 
{
	[SerializeField, Header("Slowdown Controller")] float scrollSpeedMultiplier = 4f;
	[SerializeField] SegmentScroller scroller;
	[SerializeField] AnimationCurve speedCurve;
	[SerializeField] FarmerController farmer;
	[SerializeField, Header("Audio")] ExtendedAudioClip transitionSoundEffect;
	[SerializeField] ExtendedAudioClip[] slowMusic;
	[SerializeField, Header("Onion Skin Settings")] int layerCount;
	[SerializeField] float spawnDelay;
	[SerializeField] float minimumAlpha;
    [SerializeField] float maximumAlpha;
	
	private float mCurrentCurvePosition;
	private float mDurationInverse;
	private OnionSkinEffectController mEffect1;
	private OnionSkinEffectController mEffect2;
	Coroutine mFlashRoutine;
	MusicLoader mMusicLoader;
	ExtendedAudioClip mCurrentSlowMusic;
	
	protected override void Init()
	{
		// The pickup type is set before base.Init runs.
		mPickupType = Enums.PickupType.SLOW;
		base.Init();
		
		// The effects and music are set up only when the slow pickup was chosen for this run.
		if((GameData.availablePickups & mPickupType) == mPickupType)
		{
			mEffect1 = CharacterSpawner.Current.spawnedCharacter1.gameObject.AddComponent<OnionSkinEffectController>();
			mEffect2 = CharacterSpawner.Current.spawnedCharacter2.gameObject.AddComponent<OnionSkinEffectController>();
			
			mEffect1.sourceSprites = CharacterSpawner.Current.spawnedCharacter1.GetComponentsInChildren<UISprite>();
			mEffect1.layerCount = layerCount;
			mEffect1.spawnDelay = spawnDelay;
			mEffect1.minimumAlpha = minimumAlpha;
            mEffect1.maximumAlpha = maximumAlpha;
			
			mEffect2.sourceSprites = CharacterSpawner.Current.spawnedCharacter2.GetComponentsInChildren<UISprite>();
			mEffect2.layerCount = layerCount;
			mEffect2.spawnDelay = spawnDelay;
			mEffect2.minimumAlpha = minimumAlpha;
            mEffect2.maximumAlpha = maximumAlpha;
			
			mMusicLoader = FindObjectOfType<MusicLoader>();
			
			AudioClipManager.Instance.AddMusic(transitionSoundEffect);
			AudioClipManager.Instance.AddMusic(slowMusic);
		}
	}
	
	protected override void OnActivate ()
	{
		base.OnActivate();
		
		mEffect1.PlayEffects();
		mEffect2.PlayEffects();
		
		farmer.speedMultipliersX.multipliers.Add(scrollSpeedMultiplier);
		farmer.speedMultipliersY.multipliers.Add(scrollSpeedMultiplier);
		
		mCurrentSlowMusic = slowMusic.GetRandomElement();
		AudioClipManager.Instance.PlayMusic(mCurrentSlowMusic,      0.3f);
		AudioClipManager.Instance.PauseMusic(mMusicLoader.backgroundMusic, 0.3f);

		AudioClipManager.Instance.PlayMusic(transitionSoundEffect, 0f);
		
		mCurrentCurvePosition = 0f;
	}
	
	protected override void OnDeactivate ()
	{
		scroller.speedMultiplier = 1f;
		
		// List.Remove takes out one matching value, so only the entry OnActivate added comes out.
		farmer.speedMultipliersX.multipliers.Remove(scrollSpeedMultiplier);
		farmer.speedMultipliersY.multipliers.Remove(scrollSpeedMultiplier);

		AudioClipManager.Instance.PlayMusic(mMusicLoader.backgroundMusic,      0.3f);
		AudioClipManager.Instance.StopMusic(mCurrentSlowMusic, 0.3f);
		
		AudioClipManager.Instance.PlayMusic(transitionSoundEffect, 0f);
		
		mEffect1.StopEffects();
		mEffect2.StopEffects();
		
		base.OnDeactivate ();
	}
	
	protected override void OnReset ()
	{
		base.OnReset ();
		
		mDurationInverse = 1f / duration;
		
		// Caps the curve at its midpoint on a reset, so the speed drops back to half-curve and
		// stays there until the new timer passes halfway.
		if(mCurrentCurvePosition > 0.5f)
		{
			mCurrentCurvePosition = 0.5f;
			scroller.speedMultiplier = 1f + speedCurve.Evaluate(0.5f) * (scrollSpeedMultiplier - 1f);
		}
	}
	
	protected void Update()
	{
		// Goes from 0 when mTimer equals duration to 1 when mTimer reaches 0. Since the position
		// only moves forward, the speed never steps back along the curve.
		float percentage = 1f - mTimer * mDurationInverse;
		
		if(percentage > mCurrentCurvePosition)
		{
			mCurrentCurvePosition = percentage;
			// Maps the curve onto 1..scrollSpeedMultiplier. For example, with a multiplier of 4
			// and a curve value of 0.5, this gives 1 + 0.5 × 3 = 2.5.
			scroller.speedMultiplier = 1f + speedCurve.Evaluate(mCurrentCurvePosition) * (scrollSpeedMultiplier - 1f);
		}
	}

	protected override void StartExpireWarning ()
	{
		base.StartExpireWarning ();

		mFlashRoutine = StartCoroutine(FlashEffects());
	}

	protected override void StopExpireWarning ()
	{
		base.StopExpireWarning ();

		// Once the blinking stops, the renderers are switched back on so the trails don't stay
		// hidden.
		StopCoroutine(mFlashRoutine);
		mFlashRoutine = null;
		mEffect1.SetRenderersEnabled(true);
		mEffect2.SetRenderersEnabled(true);
	}

	IEnumerator FlashEffects()
	{
		while(true)
		{
			mEffect1.SetRenderersEnabled(true);
			mEffect2.SetRenderersEnabled(true);
			yield return new WaitForSeconds(0.1f);
			mEffect1.SetRenderersEnabled(false);
			mEffect2.SetRenderersEnabled(false);
			yield return new WaitForSeconds(0.1f);
		}
	}
}

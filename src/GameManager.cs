/*
 * Game-wide controller that persists across scenes. On its first Awake it picks the UI language,
 * loads saved player data, resets run statistics, registers effects and music with
 * AudioClipManager, and restores the saved tile set. It listens for onGameOver and onNewGameStart:
 * a new game resets run data, and game over schedules the gameover scene. Every scene change goes
 * through DelayLoad, which fades in an overlay, passes through the loading scene to clear pools,
 * listeners and atlases, loads the target, then fades out. While mLoadInProgress is set, new
 * LoadLevel requests are refused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : PersistentMonoBehaviourSingleton<GameManager>
{
	#region Prefab references
	public GameObject loadingPrefab;
	#endregion

	#region Audio clips
	public ExtendedAudioClip buttonClickSound;
	public ExtendedAudioClip gameOverSound;
	public ExtendedAudioClip lightningSound;
	public ExtendedAudioClip chainBreakSound;
	public ExtendedAudioClip vacuumLoopSound;
	public ExtendedAudioClip hoverLoopSound;
	public ExtendedAudioClip whooshSound;
	
	public ExtendedAudioClip environmentHazardTundra;
	public ExtendedAudioClip environmentHazardJurassic;
	public ExtendedAudioClip environmentHazardPit;
	public ExtendedAudioClip environmentHazardMoon;
	public ExtendedAudioClip environmentHazardTokyo;

	public ExtendedAudioClip[] discoLoops;
	#endregion

	#region Settings
	/// <summary>
	/// One value times the music fade, the overlay fade in and out, and the waits between those
	/// steps in DelayLoad.
	/// </summary>
	public float loadingFadeTime = 0.3f;
	
	[Header("Settings")]
	public FieldSettings fieldSettings;
	public CharacterTouchSettings touchSettings;
	public PowerupSettings powerupSettings;
	#endregion

	/// <summary>
	/// Starts as "main". DelayLoad updates it only when the target scene differs from the one
	/// currently loaded.
	/// </summary>
	public string previousLevel
	{
		get;
		private set;
	}
	
	public static bool EnvironmentChanged
	{
		get;
		set;
	}

	private bool mGameOver;
	private bool mLoadInProgress;
	
	public override bool Awake()
	{
		// When the base singleton Awake reports false, none of the data loading, listener
		// registration or audio registration below runs for this instance.
		if (!base.Awake())
		{
			return false;
		}
		
		Application.targetFrameRate = 60;
		
		// Set language, should be done here for quick access
		string userLanguage = Application.systemLanguage.ToString();

		// Falls back to English when the system language name is not in
		// Localization.knownLanguages.
		Localization.language = Localization.knownLanguages.Contains(userLanguage) ? userLanguage : "English";
		
		// Load player data
		CharacterData.LoadData();
		PowerupData.LoadData();
		StoreData.LoadData();
		PrizeData.LoadData();

		// Reset level data
		GameData.currentDifficulty = 1;
		GameData.score = 0;
		GameData.collectedJunk = 0;
		GameData.collectedCandy = 0;
		GameData.mostCollectedInNetAtOnce = 0;
		GameData.highestCombo = 0;
		previousLevel = "main";

		// Set as DontDestroyOnLoad for reuse
		DontDestroyOnLoad(gameObject);

		// Add audio clips to audio manager
		AudioClipManager.Instance.AddEffect(buttonClickSound);
		AudioClipManager.Instance.AddEffect(gameOverSound);
		AudioClipManager.Instance.AddEffect(lightningSound);
		AudioClipManager.Instance.AddEffect(chainBreakSound);
		AudioClipManager.Instance.AddEffect(vacuumLoopSound);
		AudioClipManager.Instance.AddEffect(hoverLoopSound);
		AudioClipManager.Instance.AddEffect(whooshSound);
		
		AudioClipManager.Instance.AddEffect(environmentHazardTundra);
		AudioClipManager.Instance.AddEffect(environmentHazardJurassic);
		AudioClipManager.Instance.AddEffect(environmentHazardPit);
		AudioClipManager.Instance.AddEffect(environmentHazardMoon);
        AudioClipManager.Instance.AddEffect(environmentHazardTokyo);

		foreach(ExtendedAudioClip clip in discoLoops)
		{
			AudioClipManager.Instance.AddMusic(clip);
		}

		// Listen for game over events
		Messenger.AddListener("onGameOver", OnGameOver);
		// Both events are marked permanent. Each level load runs Messenger.Cleanup, and this
		// persistent object registers its listeners only once, here in Awake.
		Messenger.MarkAsPermanent("onGameOver");
		
		Messenger.AddListener("onNewGameStart", OnStartGame);
		Messenger.MarkAsPermanent("onNewGameStart");

		// Reads the saved environment name, defaulting to "AlaskaTileSet". Any "TEMP" text is
		// removed before loading from Resources/Tilesets. Because of the as cast, a missing or
		// mismatched asset leaves tileSet null.
		string currentEnvironment = SecurePlayerPrefs.GetString("environment", "AlaskaTileSet", "SAVEDATA_PASSWORD_PLACEHOLDER");
		if (currentEnvironment != string.Empty)
		{
			Instance.fieldSettings.tileSet = Resources.Load("Tilesets/" + currentEnvironment.Replace("TEMP", string.Empty)) as TileSetSettings;
		}
		
		AtlasManager.Instance.UnloadAtlas(Enums.Atlases.Splash_Screen);

		Upsight.prepareBillboard("app_start");
		Upsight.recordMilestoneEvent("app_start", null);

		return true;
	}

	private void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			Upsight.prepareBillboard("app_resume");
			Upsight.recordMilestoneEvent("app_resume", null);
		}
	}

	private void OnApplicationFocus(bool focused)
	{
		// Mutes all audio while the application lacks focus and unmutes it when focus returns.
		if (!focused)
		{
			AudioClipManager.Instance.MuteAll();
		}
		else
		{
			AudioClipManager.Instance.UnMuteAll();
		}
	}
	
	private void OnGameOver()
	{
		// Stops repeated onGameOver broadcasts from replaying the sound and scheduling more loads.
		// OnStartGame clears the flag again.
		if (!mGameOver)
		{
			mGameOver = true;

			AudioClipManager.Instance.StopAllSound();
			AudioClipManager.Instance.PlayEffect(gameOverSound, true);
			// Gives the game over sound 3 seconds before the gameover scene starts loading.
			StartCoroutine(DelayLoad(3, "gameover"));
		}
	}
	
	private void OnStartGame()
	{
		mGameOver = false;
		GameData.currentDifficulty = GameData.startingDifficulty;
		GameData.collectedJunk = 0;
		GameData.collectedCandy = 0;
		GameData.currentCollectedInNet = 0;
		GameData.mostCollectedInNetAtOnce = 0;
		GameData.highestCombo = 0;
	}

	/// <summary>
	/// The order matters. The overlay must be opaque before pools are cleared. The loading scene
	/// replaces the old scene before Messenger.Cleanup runs and unneeded atlases are unloaded. Only
	/// then is the target scene loaded, so the old scene's atlases and listeners are gone first.
	/// mLoadInProgress stays true until the overlay is destroyed.
	/// </summary>
	private IEnumerator DelayLoad(float delay, string levelName, float unloadDelay = 0)
	{
		AudioClipManager.Instance.StopAllSound();
		
		// Set before the first yield, so LoadLevel calls made during the delay are already
		// refused.
		mLoadInProgress = true;
		
		Messenger.Broadcast("onLoadLevelStarted");

		yield return new WaitForSeconds(delay);

		AudioClipManager.Instance.StopAllMusic(loadingFadeTime);
		
		// Don't set previousLevel if reloading same level to prevent weird infinite loops from
		// going back from one level to the next in main screen
		if (!levelName.Equals(Application.loadedLevelName))
		{
			previousLevel = Application.loadedLevelName;
		}
		
		// The overlay starts as a child of the first UIRoot so it renders in the current UI. It is
		// then detached and kept across loads so it covers both scene switches.
		GameObject fader = NGUITools.AddChild(UIRoot.list[0].gameObject, loadingPrefab);
		TweenAlpha.Begin(fader, loadingFadeTime, 1f).ignoreTimeScale = false;

		DontDestroyOnLoad(fader);
		fader.transform.parent = null;
		
        // Waits at least the fade time. With a sound effect of 2 s and a delay of 0.5 s,
        // unloadDelay is 1.5, so the wait is max(0.3, 1.5) = 1.5 s.
        yield return new WaitForSeconds(Mathf.Max(loadingFadeTime, unloadDelay));

		ObjectPool.Instance.ClearAllPools();
		
		AsyncOperation loading = Application.LoadLevelAsync("loading");
		
		yield return loading;
		
		DoTransitionLoading(levelName);
		
		loading = Application.LoadLevelAsync(levelName);
		
		yield return loading;

        // A short settle before fading out. With the default 0.3 s fade, this is 0.05 s.
        yield return new WaitForSeconds(loadingFadeTime * (1 / 6f));
		
		TweenAlpha.Begin(fader, loadingFadeTime, 0).ignoreTimeScale = false;
		
        yield return new WaitForSeconds(loadingFadeTime);
		NGUITools.Destroy(fader);
		
		mLoadInProgress = false;
	}

	private void DoTransitionLoading(string nextLevel)
	{
		Messenger.Cleanup();
		// Unloads every atlas except those the scene atlas list requires for the next level.
		AtlasManager.Instance.UnloadAll(AtlasManager.Instance.sceneAtlasList.GetRequiredAtlases(nextLevel));
	}
	
	public bool LoadLevel(string levelName, float delay = 0)
	{
		if (mLoadInProgress)
		{
			return false;
		}
		
		// Resets the time scale because DelayLoad waits with WaitForSeconds and its tweens do not
		// ignore time scale. At a time scale of 0, the load would never advance.
		Time.timeScale = 1;
		
		StartCoroutine(DelayLoad(delay, levelName));
		
		return true;
	}
	
	/// <summary>
	/// Plays the effect and loads the level, keeping the loading screen up until the effect has finished.
	/// </summary>
	/// <returns><c>true</c>, if level with sound effect was loaded, <c>false</c> otherwise.</returns>
	/// <param name="levelName">Level name.</param>
	/// <param name="effect">Effect.</param>
	/// <param name="delay">Delay.</param>
	public bool LoadLevelWithSoundEffect(string levelName, ExtendedAudioClip effect, float delay = 0)
	{
		if (mLoadInProgress)
		{
			return false;
		}
		
		Time.timeScale = 1;
		
		AudioClipManager.Instance.PlayEffect(effect, true);
		// The sound's remaining length after the delay keeps the overlay up. If delay exceeds the
		// clip length, the value is negative and DelayLoad falls back to the fade time.
		float unloadDelay = effect.clip.length - delay;

		StartCoroutine(DelayLoad(delay, levelName, unloadDelay));
		
		return true;
	}

	private void OnLevelWasLoaded(int level)
	{
		// Registers the button click effect again after every scene load, in addition to the
		// registration in Awake.
		AudioClipManager.Instance.AddEffect(buttonClickSound);
	}
}

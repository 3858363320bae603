using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the whole playing field by moving every segment by one shared velocity each frame;
/// segments are reused in a ring, so only CurrentSegment and NextSegment hold live content.
/// </summary>
public class SegmentScroller : MonoBehaviour
{    
    public bool isMenuScroller;
    public Segment[] segments;
    public UIPanel uiPanel;
    public GameObject comboBreaker;
    public GameObject fencePrefab;
    public TweenAlpha warningSignAnimation;
    private int mCurrentIndex;
    private int mNextIndex;

    private float mTotalTime;
    private float mStartPosition;
    private float mDifficultyTimeInverse;
    private FieldSettings settings;
    private int mCurrentTip;
    private float mCurrentSpeed;
    private float mLastPathPosition;
    private ScrollerSnapshot mSnapshot;
    private Queue<Segment> mScrollQueue;
    private Coroutine mBadItemSpeedupRoutine;
    private float mBadItemTimer;
    private Segment mCurrentBonusSegment;
    private UISprite mBonusFadeSprite;
    private float mBonusAreaSpawnChance;
    private int mMaxBonusAreaSpawns = 2;
    private int mBonusAreaSpawns;
    private float mBonusAreaBaseSpawnChance = 0.3f;
    private float mBonusAreaSpawnChanceIncrement = 0.05f;
    private List<int> mMaxLevelDifficulties;

    /// <summary>
    /// The current segment being scrolled past.
    /// </summary>
    public Segment CurrentSegment
    {
        get
        {
            return segments[mCurrentIndex];
        }
    }

    /// <summary>
    /// The next segment about to be scrolled in.
    /// </summary>
    public Segment NextSegment
    {
        get
        {
            return segments[mNextIndex];
        }
    }

    /// <summary>
    /// The current speed multiplier of this scroller.
    /// </summary>
    public float speedMultiplier { get; set; }

    /// <summary>
    /// The current scroll speed of the scroller.
    /// </summary>
    public float CurrentSpeed
    {
        get
        {
            return mCurrentSpeed * speedMultiplier;
        }
    }

    /// <summary>
    /// Path lengths are in world units, so the UI-space speed is scaled by the root's scale before
    /// being used to advance along the scroll path.
    /// </summary>
    public float CurrentWorldSpeed
    {
        get
        {
            return mCurrentSpeed * UIRoot.list[0].transform.localScale.x * speedMultiplier;
        }
    }

    /// <summary>
    /// The vector of the scroller this frame.
    /// </summary>
    public Vector3 CurrentVelocity { get; private set; }

    private void Awake()
    {
        settings = GameManager.Instance.fieldSettings;
        SegmentDataLoader.LoadSegmentData();
        settings.tileSet.LoadAssets();
        mCurrentIndex = 0;
        mBonusAreaSpawnChance = mBonusAreaBaseSpawnChance;

        // Pool of the three top difficulties, drawn without replacement so that at max difficulty
        // each of them is used once before any repeats.
        mMaxLevelDifficulties = new List<int>(3);
        mMaxLevelDifficulties.Add(settings.maximumDifficulty);
        mMaxLevelDifficulties.Add(settings.maximumDifficulty - 1);
        mMaxLevelDifficulties.Add(settings.maximumDifficulty - 2);

        //// Add the tip box to the first segment
        if (!isMenuScroller)
        {
            // The tutorial runs on first play or when forced; the first tip segment is loaded
            // directly here because LoadNextSegment only fills the next slot.
            if (!GameData.tutorialViewed.GetValueOrDefault() || GameData.forcedTutorial) // Just use forcedTutorial to div tutorials
            {
                SegmentData initialSegment = SegmentDataLoader.GetTipSegment(0);
                segments[0].LoadSegment(initialSegment);
                segments[0].SetFieldHeight(2400);
                segments[0].tipBox.SetAlpha(0f);
                Announcer.PlayAnnouncement(segments[0].tipBox.tutorialVO[0].referenceName);

                NextSegment.tipBox.cachedTransform.localPosition = new Vector3(0f, 348f, 0f);
                mCurrentTip = 1;
            }
            
            // Added for both tutorial and regular starts, 600 units below the top of the first
            // segment.
            AddFenceToSegment(segments[0], new Vector3(0f, -600f, 0f));
        }

        segments[0].field.atlas = AtlasManager.Instance.atlases[(int)settings.tileSet.tileSprites.atlas].referenceAtlas;
        segments[0].field.spriteName = settings.tileSet.tileSprites.tiles.GetRandomElement();
        // Needs segments[0] to have its tile sprite already, since the transition sprite is chosen
        // from the current and next tile names.
        LoadNextSegment();

        // Alternates each segment with its transition segment so the player follows ground paths
        // in the order they scroll past.
        mScrollQueue = new Queue<Segment>();

        // Construct the scroll queue for track position
        for (int i = 0; i < segments.Length; i++)
        {
            mScrollQueue.Enqueue(segments[i]);
            mScrollQueue.Enqueue(segments[i].transitionSegment);
        }

        // Tracking starts halfway along the first path rather than at its start.
        mLastPathPosition = mScrollQueue.Peek().scrollPath.GetLength() * 0.5f;

        // Set up difficulty scalers
        float diffInitializer = 0f;

        // Steps in increments of 0.01 until the curve gives the saved difficulty or reaches 1, so
        // a resumed run starts at a matching time and speed.
        for (; settings.EvaluateDifficulty(diffInitializer) != GameData.currentDifficulty && diffInitializer < 1f; diffInitializer += 0.01f)
            ;

        // Move the time forward to where it should be based on the difficulty.
        diffInitializer *= settings.timeToMaxDifficulty;

        speedMultiplier = 1f;

        mCurrentSpeed = settings.scrollSpeedStart;

        if (!isMenuScroller)
            mCurrentSpeed += diffInitializer * settings.scrollSpeedAcceleration;

        mStartPosition = CurrentSegment.cachedTransform.localPosition.y;
        mDifficultyTimeInverse = 1f / settings.timeToMaxDifficulty;
        mTotalTime = diffInitializer;

        // Gameplay scrollers stay disabled until an unpause message enables them; menu scrollers
        // run at once.
        enabled = isMenuScroller;

        Messenger.AddListener("onGamePaused", OnPause);
        Messenger.AddListener("onGameUnpaused", OnUnpause);
        Messenger.AddListener("onGameOver", OnGameOver);
        Messenger.AddListener("onBadItemCollected", OnBadItemCollected);
    }

    /// <summary>
    /// Waits half a second before turning the combo breaker on and hiding the warning sign.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.5f);

        if (comboBreaker != null)
            comboBreaker.SetActive(true);

        if (warningSignAnimation != null)
            warningSignAnimation.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // reset the tutorial flag in case the player quits in the middle of the tutorial
        GameData.forcedTutorial = false;
        Messenger.RemoveListener("onGamePaused", OnPause);
        Messenger.RemoveListener("onGameUnpaused", OnUnpause);
        Messenger.RemoveListener("onGameOver", OnGameOver);
        Messenger.RemoveListener("onBadItemCollected", OnBadItemCollected);
    }

    private void OnGameOver()
    {
        OnPause();
    }

    private void OnPause()
    {
        enabled = false;
    }

    private void OnUnpause()
    {
        enabled = true;
    }

    public void LoadNextSegment()
    {
        // If the player is a beginner and hasnt seen the tutorial, load tip segments instead of regular ones
        if (!isMenuScroller)
        {
            if (!GameData.tutorialViewed.GetValueOrDefault() || GameData.forcedTutorial)
            {
                LoadNextTipSegment();

                return;
            }
        }

        float levelChange = Random.Range(0f, 1f);
        int difficultyToLoad;

        // At max difficulty the choice comes from the shuffled pool; below it the segment is the
        // current level or one or two levels higher, and level 1 always stays at 1.
        if (GameData.currentDifficulty == settings.maximumDifficulty)
        {
            // pick one at random
            int randomMaxSegmentDifficulty = Random.Range(0, mMaxLevelDifficulties.Count);
            difficultyToLoad = mMaxLevelDifficulties[randomMaxSegmentDifficulty];
            mMaxLevelDifficulties.RemoveAt(randomMaxSegmentDifficulty);

            if (mMaxLevelDifficulties.Count == 0)
            {
                mMaxLevelDifficulties.Add(settings.maximumDifficulty);
                mMaxLevelDifficulties.Add(settings.maximumDifficulty - 1);
                mMaxLevelDifficulties.Add(settings.maximumDifficulty - 2);
            }
        }
        else if (GameData.currentDifficulty == 1 || levelChange < 1f - settings.chanceOfOneLevelLower - settings.chanceOfTwoLevelsLower)
        {
            difficultyToLoad = GameData.currentDifficulty;
        }
        else if (levelChange < 1f - settings.chanceOfTwoLevelsLower)
        {
            difficultyToLoad = GameData.currentDifficulty + 1;
        }
        else
        {
            difficultyToLoad = GameData.currentDifficulty + 2;
        }

        // Covers the +1 and +2 picks taken near the top of the range.
        if (difficultyToLoad > settings.maximumDifficulty)
            difficultyToLoad = settings.maximumDifficulty;

        // Wraps around the segment ring, e.g. with 3 segments index 2 is followed by 0.
        mNextIndex = mCurrentIndex == segments.Length - 1 ? 0 : mCurrentIndex + 1;

        if (segments[mNextIndex].tipBox != null)
        {
            // Remove the tip box from the next segment if the tutorial has been viewed
            if (GameData.tutorialViewed.GetValueOrDefault() && !GameData.forcedTutorial && !isMenuScroller)
                segments[mNextIndex].RemoveTipBox();
        }

        int attempts = 0;
        SegmentData randomSegment = null;

        // Rerolls up to 10 times to avoid repeating the segment on screen; after that a repeat is
        // accepted and that flag is passed to LoadSegment.
        while (true)
        {
            randomSegment = SegmentDataLoader.GetRandomSegment(difficultyToLoad);

            if (randomSegment != CurrentSegment.LoadedData || attempts >= 10)
                break;

            ++attempts;
        }

        // Tiles and positions depend on the freshly loaded data, so they are updated only after
        // loading.
        NextSegment.LoadSegment(randomSegment, false, randomSegment == CurrentSegment.LoadedData);
        UpdateTileSprites(settings.tileSet);
        UpdateSegmentAndTransitionPositions();

        // bonus segments dont have the stuff that spawns them
        if (!isMenuScroller && randomSegment.bonusNodes.Count > 0)
        {
            // Each miss raises the chance by 0.05; each hit halves the base chance, e.g. 0.3 falls
            // to 0.15, and at most 2 bonus areas open.
            if (mBonusAreaSpawns == mMaxBonusAreaSpawns)
            {
                // Remove the entrance from the segment because the max spawns were met
                NextSegment.bonusEntranceCollection.ClearItems();
            }
            else
            {
                if (Random.Range(0f, 1f) > mBonusAreaSpawnChance)
                {
                    // Remove the entrance from the segment
                    NextSegment.bonusEntranceCollection.ClearItems();
                    // Apply the next iteration of the spawn chance
                    mBonusAreaSpawnChance += mBonusAreaSpawnChanceIncrement;
                }
                else
                {
                    // Increment the bonus area spawn counter and reset the spawn chances
                    ++mBonusAreaSpawns;
                    mBonusAreaBaseSpawnChance *= 0.5f;
                    mBonusAreaSpawnChance = mBonusAreaBaseSpawnChance;
                }
            }
        }
    }

    private void LoadNextTipSegment()
    {
        // If the last tip was triggered on the last tutorial segment, instead load the next regular segment
        if (mCurrentTip >= SegmentDataLoader.tipSegmentCount)
        {
            GameData.tutorialViewed = true;
            GameData.forcedTutorial = false;
            LoadNextSegment();

            return;
        }

        mNextIndex = mCurrentIndex == segments.Length - 1 ? 0 : mCurrentIndex + 1;

        SegmentData tutorialSegment = SegmentDataLoader.GetTipSegment(mCurrentTip);
        NextSegment.LoadSegment(tutorialSegment);
        UpdateTileSprites(settings.tileSet);
        UpdateSegmentAndTransitionPositions();

        // Update the tutorial's text and make sure the tip is in the right position
        NextSegment.tipBox.SetText(Localization.Get("TUTORIAL_TEXT_" + NGUIMath.RepeatIndex(mCurrentTip, int.Parse(Localization.Get("TUTORIAL_TEXT_COUNT")))));
        NextSegment.tipBox.SetAlpha(1f);
        NextSegment.tipBox.cachedTransform.localPosition = new Vector3(0f, 348f, 0f);
        NextSegment.tipBox.enabled = true;
        NextSegment.tipBox.SetTutorialIndex(mCurrentTip);

		if (tutorialSegment.powerupNodes.Count > 0)
		{
            // Looked up by name each time, so a PowerupSpawnManager object must exist in the
            // scene.
            PowerupSpawnManager powerupSpawner = GameObject.Find("PowerupSpawnManager").GetComponent<PowerupSpawnManager>();
            powerupSpawner.SpawnRandomPowerup();
		}

        mCurrentTip++;
    }

    /// <summary>
    /// Loads the bonus area into the next slot whatever the random picks were, and watches for its
    /// end with a coroutine.
    /// </summary>
    public void LoadBonusSegment()
    {
        mNextIndex = mCurrentIndex == segments.Length - 1 ? 0 : mCurrentIndex + 1;

        if (segments[mNextIndex].tipBox != null)
        {
            // Remove the tip box from the next segment if the tutorial has been viewed
            if (GameData.tutorialViewed.GetValueOrDefault() && !GameData.forcedTutorial && !isMenuScroller)
                segments[mNextIndex].RemoveTipBox();
        }

        SegmentData bonusAreaSegment = SegmentDataLoader.GetBonusAreaSegment();
        NextSegment.LoadSegment(bonusAreaSegment, true);
        mCurrentBonusSegment = NextSegment;
        UpdateTileSprites(settings.tileSet.bonusAreaTileSet);
        UpdateSegmentAndTransitionPositions();

        // Create the fade sprite above the high bonus line
        mBonusFadeSprite = NGUITools.AddSprite(mCurrentBonusSegment.cachedGameObject, AtlasManager.Instance.atlases[0].referenceAtlas, "white_to_white", NextSegment.field.depth + 10);
        mBonusFadeSprite.width = mCurrentBonusSegment.field.width;
        mBonusFadeSprite.height = 800;
        mBonusFadeSprite.pivot = UIWidget.Pivot.Top;
        mBonusFadeSprite.cachedTransform.position = mCurrentBonusSegment.cachedTransform.TransformPoint(mCurrentBonusSegment.LoadedData.exitNodes.end + Vector2.up * 50f);

        StartCoroutine(CheckForBonusSegmentEnd());
    }

    private void UpdateSegmentAndTransitionPositions()
    {
        // Plant the transition segment on top of this segment
        float lastHeight = CurrentSegment.field.height * 0.00125f * 4f;
        CurrentSegment.transitionSegment.cachedTransform.localPosition = CurrentSegment.LoadedData.exitNodes.end + Vector2.down * lastHeight;

        // Position the next segment exit location to the transition segment exit location
        NextSegment.cachedTransform.position += (CurrentSegment.transitionSegment.cachedTransform.TransformPoint(CurrentSegment.transitionSegment.LoadedData.exitNodes.end + Vector2.down) - NextSegment.cachedTransform.TransformPoint(NextSegment.LoadedData.exitNodes.start));

        // Every segment needs a little dirt at the end to complement the grass transition
        lastHeight = NextSegment.field.height * 0.00125f * 4f;
        NextSegment.transitionSegment.cachedTransform.localPosition = NextSegment.LoadedData.exitNodes.end + Vector2.down * lastHeight;
    }

    private void UpdateTileSprites(TileSetSettings tileSet)
    {
        UIAtlas atlas = AtlasManager.Instance.atlases[(int)tileSet.tileSprites.atlas].referenceAtlas;
        UIAtlas transitionAtlas = atlas;

        int index = Random.Range(0, tileSet.tileSprites.tiles.Length);
        string tileSprite = tileSet.tileSprites.tiles[index];
        // An empty transition name means the two tiles need no seam, so the transition strip is
        // collapsed and hidden below.
        string transitionSprite = tileSet.tileSprites.GetTransitionSpriteForTiles(segments[mCurrentIndex].field.spriteName, tileSprite);

        NextSegment.SpawnTileDetail(index);

        // If the sprite names are empty, don't draw the transition segment
        if (transitionSprite.Length == 0)
        {
            CurrentSegment.transitionSegment.SetFieldHeight(0);
            CurrentSegment.transitionSegment.field.alpha = 0f;
        }
        else
        {
            CurrentSegment.transitionSegment.SetFieldHeight(160);
            CurrentSegment.transitionSegment.field.alpha = 1f;
        }

        // Update sprite and atlas
        NextSegment.field.atlas = atlas;
        NextSegment.field.spriteName = tileSprite;
        CurrentSegment.transitionSegment.field.atlas = transitionAtlas;
        CurrentSegment.transitionSegment.field.spriteName = transitionSprite;
    }

    /// <summary>
    /// Speed and difficulty time only build up once the tutorial is over.
    /// </summary>
    private void LateUpdate()
    {
        if (!isMenuScroller)
        {
            if (GameData.tutorialViewed.GetValueOrDefault() && !GameData.forcedTutorial)
            {
                mTotalTime += Time.deltaTime;
                mCurrentSpeed += settings.scrollSpeedAcceleration * Time.deltaTime;
            }
        }

        // Track the player based on the current scroll path that represents the ground
        float pathLength = mScrollQueue.Peek().scrollPath.GetLength();
        // The scroll path's offset is measured in world units, so this step uses the world-space
        // speed.
        float currentPosition = mLastPathPosition + CurrentWorldSpeed * Time.deltaTime;
        Vector3 initialPosition = mScrollQueue.Peek().scrollPath.rectTransform.position + mScrollQueue.Peek().scrollPath.GetPoint3D(mLastPathPosition);

        // Moves to the next path in the queue by the overflow, so progress carries over and is not
        // lost; one frame skips at most one path.
        if (currentPosition > pathLength)
        {
            currentPosition -= pathLength;
            mScrollQueue.Enqueue(mScrollQueue.Dequeue());
        }

        // Check position of next segment as a way to determine when to stop scrolling the last segment
        if (segments[mNextIndex].cachedTransform.localPosition.y < mStartPosition)
        {
            // Raise the difficulty level of the scroller
            if (!isMenuScroller)
                GameData.currentDifficulty = settings.EvaluateDifficulty(mTotalTime * mDifficultyTimeInverse);

            segments[mCurrentIndex].ClearItems();
            mCurrentIndex = mNextIndex;
            LoadNextSegment();
        }

        // We will use this to move the player accordingly
        CurrentVelocity = (initialPosition - (mScrollQueue.Peek().scrollPath.rectTransform.position + mScrollQueue.Peek().scrollPath.GetPoint3D(currentPosition)));

        // Every transform in this object is controllerd by this velocity vector
        for (int i = 0; i < segments.Length; i++)
        {
            segments[i].cachedTransform.position += CurrentVelocity;
        }

        mLastPathPosition = currentPosition;
    }

    private IEnumerator CheckForBonusSegmentEnd()
    {
        while (true)
        {
            // Ends once the top of the bonus segment drops below 960, or sooner if the player hits
            // an obstacle.
            if (mCurrentBonusSegment.cachedTransform.localPosition.y + mCurrentBonusSegment.field.height < 960f)
            {
                BonusAreaTransition.EndBonusArea(mCurrentBonusSegment.cachedTransform.TransformPoint(mCurrentBonusSegment.LoadedData.exitNodes.end));
                break;
            }

            // Check if the player hit an obstacle early just in case
            if (BonusAreaTransition.HitObstacle.HasValue)
            {
                BonusAreaTransition.EndBonusArea(BonusAreaTransition.HitObstacle.Value);
                break;
            }

            yield return 0;
        }

        // Registered only after the end is triggered, and it removes itself after one use.
        Messenger.AddListener("onBonusAreaUnloading", DestroyBonusFadeSprite);
    }

    private void DestroyBonusFadeSprite()
    {
        NGUITools.Destroy(mBonusFadeSprite);
        Messenger.RemoveListener("onBonusAreaUnloading", DestroyBonusFadeSprite);
    }

    /// <summary>
    /// Saves the current configuration of segments on this scroller.
    /// </summary>
    public void SaveCurrentSnapshot()
    {
        mSnapshot = new ScrollerSnapshot(segments, CurrentSegment.LoadedData, NextSegment.LoadedData, mCurrentIndex, mNextIndex, mScrollQueue, mLastPathPosition);
    }

    /// <summary>
    /// Loads the previous segment configuration stored on the last snapshot if there was one.
    /// </summary>
    public void LoadFromSnapshot()
    {
        ResetToDefault();
        mCurrentIndex = mSnapshot.currentIndex;
        mNextIndex = mSnapshot.nextIndex;
        CurrentSegment.LoadSegment(mSnapshot.currentData, false, true);
        NextSegment.LoadSegment(mSnapshot.nextData, false, true);
        mScrollQueue = mSnapshot.scrollQueue;
        mLastPathPosition = mSnapshot.lastPathPosition;

        for (int i = 0; i < segments.Length; i++)
        {
            Segment s = segments[i];

            s.cachedTransform.position = mSnapshot.positions[i];
            s.field.atlas = mSnapshot.bgAtlases[i];
            s.field.spriteName = mSnapshot.bgSprites[i];
            s.transitionSegment.field.atlas = mSnapshot.transitionAtlases[i];
            s.transitionSegment.field.spriteName = mSnapshot.transitionSprites[i];
            s.transitionSegment.cachedTransform.position = mSnapshot.transitionPositions[i];
            s.transitionSegment.SetFieldHeight(mSnapshot.transitionHeights[i]);
            s.transitionSegment.field.alpha = mSnapshot.transitionAlphas[i];
        }

        mSnapshot = null;
    }

    /// <summary>
    /// Resets the contents of this segment scroller to the default position (determinedy by CurrentIndex and NextIndex).
    /// </summary>
    public void ResetToDefault()
    {
        CurrentSegment.ClearItems();
        NextSegment.ClearItems();
        mCurrentIndex = 0;
        mNextIndex = 1;
        mScrollQueue.Clear();

        for (int i = 0; i < segments.Length; i++)
        {
            mScrollQueue.Enqueue(segments[i]);
            mScrollQueue.Enqueue(segments[i].transitionSegment);
            // Parks every segment far off screen; only the current and next ones are moved back
            // below.
            segments[i].cachedTransform.localPosition = new Vector3(-99999f, -99999f);
        }

        // Both slots get empty 2400-high segments, so a restored run starts on content-free ground
        // before the snapshot data is reloaded.
        CurrentSegment.LoadSegment(new SegmentData(2400f, CurrentSegment.baseHeight), false, true);
        NextSegment.LoadSegment(new SegmentData(2400f, NextSegment.baseHeight), false, true);
        CurrentSegment.cachedTransform.position = new Vector3(0f, -1f);

        // Plant the transition segment on top of this segment
        CurrentSegment.transitionSegment.cachedTransform.localPosition = CurrentSegment.LoadedData.exitNodes.end + Vector2.down;

        // Position the next segment exit location to the transition segment exit location
        NextSegment.cachedTransform.position += (CurrentSegment.transitionSegment.cachedTransform.TransformPoint(CurrentSegment.transitionSegment.LoadedData.exitNodes.end + Vector2.down) - NextSegment.cachedTransform.TransformPoint(NextSegment.LoadedData.exitNodes.start));
        mLastPathPosition = mScrollQueue.Peek().scrollPath.GetLength() * 0.5f;
    }

    /// <summary>
    /// A repeated bad pickup while slowed only adds time; the multiplier is lowered once, not again
    /// for each pickup.
    /// </summary>
    private void OnBadItemCollected()
    {
        // Extend the slow down timer
        mBadItemTimer += GameManager.Instance.fieldSettings.badItemSlowdownTime;

        // Set the new slow down routine if it doesn't exist
        if (mBadItemSpeedupRoutine == null)
        {
            // The exact amount removed is kept so it can be added back later, e.g. multiplier 1
            // with 0.6 removes 0.4.
            float speedDecrease = speedMultiplier - (speedMultiplier * GameManager.Instance.fieldSettings.badItemSlowdownMultiplier);
            speedMultiplier -= speedDecrease;
            mBadItemSpeedupRoutine = StartCoroutine(DelayResetSpeed(speedDecrease));
            CharacterSpawner.Current.spawnedCharacter1.SetSpriteStates(CharacterSpawner.Current.spawnedCharacter1.info.hotSprite);
            CharacterSpawner.Current.spawnedCharacter2.SetSpriteStates(CharacterSpawner.Current.spawnedCharacter2.info.hotSprite);
        }
    }

    /// <summary>
    /// Coroutine that waits while <c>mBadItemTimer</c> is greater than zero.
    /// Once it is, it resets the speed multiplier to the original value.
    /// </summary>
    private IEnumerator DelayResetSpeed(float speedDecrease)
    {
        while (mBadItemTimer > 0f)
        {
            mBadItemTimer -= Time.deltaTime;
            yield return 0;
        }

        mBadItemTimer = 0f;
        speedMultiplier += speedDecrease;
        mBadItemSpeedupRoutine = null;
        CharacterSpawner.Current.spawnedCharacter1.SetSpriteStates(CharacterSpawner.Current.spawnedCharacter1.info.defaultSprite);
        CharacterSpawner.Current.spawnedCharacter2.SetSpriteStates(CharacterSpawner.Current.spawnedCharacter2.info.defaultSprite);
    }

    private void AddFenceToSegment(Segment segment, Vector3 offsetFromTop)
    {
        float pivotOffset = fencePrefab.GetComponent<UISprite>().height * 0.5f;
        // Offset from the segment top, corrected by half the fence height because the fence sprite
        // is pivoted at its center.
        NGUITools.AddChild(segment.cachedGameObject, fencePrefab).transform.localPosition = new Vector3(0f, (segment.field.height - pivotOffset)) + offsetFromTop;
    }

    /// <summary>
    /// Represents a stored configuration of the segment queue so we can easily revive the scroller for continues.
    /// </summary>
    private class ScrollerSnapshot
    {
        public SegmentData currentData;
        public int currentIndex;
        public SegmentData nextData;
        public int nextIndex;
        public Queue<Segment> scrollQueue;
        public float lastPathPosition;

        public Vector3[] positions;
        public Vector3[] transitionPositions;

        public string[] bgSprites;
        public UIAtlas[] bgAtlases;

        public string[] transitionSprites;
        public UIAtlas[] transitionAtlases;

        public int[] transitionHeights;
        public float[] transitionAlphas;

        public ScrollerSnapshot(Segment[] segments, SegmentData currentData, SegmentData nextData, int currentIndex, int nextIndex, Queue<Segment> scrollqueue, float lastPathPosition)
        {
            // Only the current data is deep cloned; the queue is copied into a new queue so later
            // rotations do not change it.
            this.currentData = currentData.DeepClone();
            this.currentIndex = currentIndex;
            this.nextIndex = nextIndex;
            this.nextData = nextData;
            this.scrollQueue = new Queue<Segment>(scrollqueue);
            this.lastPathPosition = lastPathPosition;

            positions = new Vector3[segments.Length];
            bgSprites = new string[segments.Length];
            transitionSprites = new string[segments.Length];
            bgAtlases = new UIAtlas[segments.Length];
            transitionAtlases = new UIAtlas[segments.Length];
            transitionPositions = new Vector3[segments.Length];
            transitionHeights = new int[segments.Length];
            transitionAlphas = new float[segments.Length];

            for (int i = 0; i < segments.Length; i++)
            {
                positions[i] = segments[i].cachedTransform.position;
                bgSprites[i] = segments[i].field.spriteName;
                bgAtlases[i] = segments[i].field.atlas;
                transitionSprites[i] = segments[i].transitionSegment.field.spriteName;
                transitionAtlases[i] = segments[i].transitionSegment.field.atlas;
                transitionPositions[i] = segments[i].transitionSegment.cachedTransform.position;
                transitionHeights[i] = segments[i].transitionSegment.field.height;
                transitionAlphas[i] = segments[i].transitionSegment.field.alpha;
            }
        }
    }
}

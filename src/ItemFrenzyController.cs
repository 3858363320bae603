/*
 * Runs the item-frenzy powerup. While it is active, the scrolling field stops, the farmer is
 * frozen and side objects fade out. The segments' bad items, obstacles, bonus entrances and
 * enemies lose their colliders, and a disco floor fills with rapidly spawned junk, each piece
 * marked by a pooled highlight. OnActivate eases the scroller to zero and then pins it there with
 * a second routine, while SpawnItems adds junk until the expire warning. Deactivation runs in two
 * stages: OnDeactivate clears the junk and starts the floor's exit transition, and its callback
 * restores music, speed, farmer and spawning before calling the base deactivation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ItemFrenzyController : TimedPowerupController
{
	[SerializeField] [Header("Item Frenzy Controller")] private SegmentScroller scroller;
	[SerializeField] private FarmerController farmer;
	[SerializeField] private PowerupSpawnManager spawnManager;
	[SerializeField] private GameObject discoFloorPrefab;
	[SerializeField] private JunkHighlightController highlightPrefab;
	
	private Coroutine mTweenRoutine;
	private Coroutine mSpawnRoutine;
	
	private DiscoFloor mDiscoFloor;
	private ExtendedAudioClip discoLoop;
	
	/// <summary>
	/// Junk spawned during this activation; OnDeactivate pops out the enabled entries and empties
	/// the list, and 50 is only its starting capacity.
	/// </summary>
	private List<JunkController> mSpawnedJunk;
	
	
	protected override void Init()
	{
		base.Init();
		
		mPickupType = Enums.PickupType.ITEM_FRENZY;
		
		// The highlight pool, the disco floor and the junk list are created only when this pickup
		// is available; otherwise mDiscoFloor and mSpawnedJunk stay null.
		if ((GameData.availablePickups & mPickupType) == mPickupType)
		{
			highlightPrefab.AddSelfToPool<JunkHighlightController>(scroller.gameObject, 70, 10, true);
			mDiscoFloor = NGUITools.AddChild(scroller.gameObject, discoFloorPrefab).GetComponent<DiscoFloor>();
			mSpawnedJunk = new List<JunkController>(50);
		}
	}
	
	
	protected override void OnActivate()
	{
		base.OnActivate();
		
		// Colliders are switched off only on enabled entries; OnScrollTweenComplete turns the same
		// ten collections back on once the scroller is at full speed again.
		SetCollidersEnabled(scroller.CurrentSegment.badItemCollection.spawnedItems, false);
		SetCollidersEnabled(scroller.CurrentSegment.obstacleCollection.spawnedItems, false);
		SetCollidersEnabled(scroller.CurrentSegment.bonusEntranceCollection.spawnedItems, false);
		SetCollidersEnabled(scroller.CurrentSegment.chargerEnemyCollection.spawnedItems, false);
		SetCollidersEnabled(scroller.CurrentSegment.throwerEnemyCollection.spawnedItems, false);
		
		SetCollidersEnabled(scroller.NextSegment.badItemCollection.spawnedItems, false);
		SetCollidersEnabled(scroller.NextSegment.obstacleCollection.spawnedItems, false);
		SetCollidersEnabled(scroller.NextSegment.bonusEntranceCollection.spawnedItems, false);
		SetCollidersEnabled(scroller.NextSegment.chargerEnemyCollection.spawnedItems, false);
		SetCollidersEnabled(scroller.NextSegment.throwerEnemyCollection.spawnedItems, false);
		
		SetSideObjectsVisible(scroller.CurrentSegment.sideObjectCollection.spawnedItems, false);
		SetSideObjectsVisible(scroller.NextSegment.sideObjectCollection.spawnedItems, false);
		
		// A tween still running from a previous deactivation is stopped so it does not fight the
		// new slowdown over speedMultiplier.
		if (mTweenRoutine != null)
		{
			StopCoroutine(mTweenRoutine);
		}
		// Over 0.5 s the speed eases to 0, then OnSlowdownComplete holds it at 0 every frame.
		mTweenRoutine = StartCoroutine(TweenSpeed(0f, 0.5f, OnSlowdownComplete));
		mSpawnRoutine = StartCoroutine(SpawnItems());
		
		farmer.StopPopUpAnimation();
		farmer.StopBadItemSpeedUp();
		farmer.collider.enabled = false;
		// Y speed gets a 2 multiplier during the knockback; OnFarmerKnockedBack swaps it for zero
		// multipliers on both axes, which OnFloorTransitionOutComplete removes.
		farmer.KnockbackFully(OnFarmerKnockedBack, false);
		farmer.speedMultipliersY.multipliers.Add(2f);
		spawnManager.OnPause();
		
		mDiscoFloor.Activate();
		
		discoLoop = GameManager.Instance.discoLoops.GetRandomElement();
		AudioClipManager.Instance.PauseMusic(MusicLoader.Current.backgroundMusic, 0.2f);
		AudioClipManager.Instance.PlayMusic(discoLoop, 0.2f);

		Messenger.AddListener("onLoadLevelStarted", OnLevelLoad);
	}
	
	
	protected override void OnDeactivate()
	{
		// Junk that is still enabled loses its colliders and plays its pop animation; the list is
		// cleared whatever the state of its entries.
		for (int i = 0, iMax = mSpawnedJunk.Count; i < iMax; ++i)
		{
			if (mSpawnedJunk[i].isEnabled)
			{
				mSpawnedJunk[i].SetCollidersEnabled(false);
				mSpawnedJunk[i].PlayPopInAnimation(false, true);
			}
		}
		mSpawnedJunk.Clear();
		
		// base.OnDeactivate is not called here; it runs at the end of
		// OnFloorTransitionOutComplete, so base deactivation waits for the floor's exit
		// transition.
		mDiscoFloor.Deactivate(OnFloorTransitionOutComplete);
		
		SetSideObjectsVisible(scroller.CurrentSegment.sideObjectCollection.spawnedItems, true);
		SetSideObjectsVisible(scroller.NextSegment.sideObjectCollection.spawnedItems, true);
		
		// Added in OnActivate: only a running frenzy has routines that a level load must stop.
		Messenger.RemoveListener("onLoadLevelStarted", OnLevelLoad);
	}
	
	
	private void OnFloorTransitionOutComplete()
	{
		AudioClipManager.Instance.StopMusic(discoLoop, 0.2f);
		AudioClipManager.Instance.PlayMusic(MusicLoader.Current.backgroundMusic, 0.2f);
		
		// StopAllCoroutines ends ForceScrollSpeed, which would otherwise keep resetting the speed
		// to 0 and defeat the tween below, along with any spawn routine still running.
		StopAllCoroutines();
		mTweenRoutine = null;
		mSpawnRoutine = null;
		mTweenRoutine = StartCoroutine(TweenSpeed(1f, 0.5f, OnScrollTweenComplete));
		// List.Remove drops one matching entry each, undoing the two zero multipliers added in
		// OnFarmerKnockedBack.
		farmer.speedMultipliersX.multipliers.Remove(0f);
		farmer.speedMultipliersY.multipliers.Remove(0f);
		farmer.collider.enabled = true;
		spawnManager.OnUnpause();
		
		base.OnDeactivate();
	}
	
	
	private void OnSlowdownComplete()
	{
		// Replaces the finished tween's handle with a routine that keeps the speed at 0 until
		// StopAllCoroutines ends it.
		mTweenRoutine = StartCoroutine(ForceScrollSpeed(0f));
	}
	
	
	protected override void StartExpireWarning()
	{
		base.StartExpireWarning();
		// Spawning ends when the expire warning starts, so no new junk appears in the final
		// stretch.
		StopCoroutine(mSpawnRoutine);
		mSpawnRoutine = null;
	}
	
	
	private void OnLevelLoad()
	{
		// Ends this component's routines, including the endless ForceScrollSpeed and SpawnItems
		// loops, and the disco floor's own routines.
		StopAllCoroutines();
		mDiscoFloor.StopAllCoroutines();
	}
	
	
	/// <summary>
	/// Runs when the knockback ends: the temporary 2 on Y is removed and zero multipliers are added
	/// on both axes.
	/// </summary>
	private void OnFarmerKnockedBack()
	{
		farmer.speedMultipliersY.multipliers.Remove(2f);
		farmer.speedMultipliersX.multipliers.Add(0f);
		farmer.speedMultipliersY.multipliers.Add(0f);
	}
	
	
	/// <summary>
	/// Called after the speed tween back to 1 completes, so hazards regain colliders only once
	/// scrolling is restored.
	/// </summary>
	private void OnScrollTweenComplete()
	{
		SetCollidersEnabled(scroller.CurrentSegment.badItemCollection.spawnedItems, true);
		SetCollidersEnabled(scroller.CurrentSegment.obstacleCollection.spawnedItems, true);
		SetCollidersEnabled(scroller.CurrentSegment.bonusEntranceCollection.spawnedItems, true);
		SetCollidersEnabled(scroller.CurrentSegment.chargerEnemyCollection.spawnedItems, true);
		SetCollidersEnabled(scroller.CurrentSegment.throwerEnemyCollection.spawnedItems, true);
		
		SetCollidersEnabled(scroller.NextSegment.badItemCollection.spawnedItems, true);
		SetCollidersEnabled(scroller.NextSegment.obstacleCollection.spawnedItems, true);
		SetCollidersEnabled(scroller.NextSegment.bonusEntranceCollection.spawnedItems, true);
		SetCollidersEnabled(scroller.NextSegment.chargerEnemyCollection.spawnedItems, true);
		SetCollidersEnabled(scroller.NextSegment.throwerEnemyCollection.spawnedItems, true);
	}
	
	
	/// <summary>
	/// Lerps scroller.speedMultiplier linearly from its current value to targetSpeed, then snaps to
	/// the target exactly. Example: from 1 to 0 over 0.5 s, inverse is 2, so at 0.25 s the fraction
	/// is 0.5 and the speed is 0.5. A zero duration skips the loop and sets the target at once.
	/// </summary>
	private IEnumerator TweenSpeed(float targetSpeed, float duration, Action onComplete = null)
	{
		float startSpeed = scroller.speedMultiplier;
		float timer = 0f;
		float inverse = 1/duration;
		
		while (timer < duration)
		{
			scroller.speedMultiplier = Mathf.Lerp(startSpeed, targetSpeed, timer*inverse);
			timer += Time.deltaTime;
			yield return 0;
		}
		
		scroller.speedMultiplier = targetSpeed;
		// The handle is cleared before onComplete runs, so a callback that starts a new routine,
		// as OnSlowdownComplete does, keeps the new handle.
		mTweenRoutine = null;
		if (onComplete != null)
		{
			onComplete();
		}
	}
	
	
	/// <summary>
	/// Rewrites the speed every frame, overriding any other writer, and ends only when stopped from
	/// outside.
	/// </summary>
	private IEnumerator ForceScrollSpeed(float speed)
	{
		while (true)
		{
			scroller.speedMultiplier = speed;
			yield return 0;
		}
	}
	
	
	private IEnumerator SpawnItems()
	{
		// The first spawn waits 0.5 s, the same time the slowdown tween takes.
		yield return new WaitForSeconds(0.5f);
		
		// x covers ±40% of the 9:16 world screen width, the middle 80% of it; y covers ±0.9 world
		// units.
		float spawnWidth = AspectRatio.GetWorldScreenWidth(AspectRatio.Ratio.r9x16)*0.4f;
		
		while (true)
		{
			Vector2 spawnPos = new Vector2(UnityEngine.Random.Range(-spawnWidth, spawnWidth), UnityEngine.Random.Range(-0.9f, 0.9f));
			SpawnItem(spawnPos);
			// Random gaps of 0.05–0.2 s give about 5 to 20 spawns a second until
			// StartExpireWarning or StopAllCoroutines ends the loop.
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.2f));
		}
	}
	

	private void SpawnItem(Vector2 worldPosition)
	{
		// The segment spawns at local positions, so the random world point is converted into its
		// field's space first.
		Vector2 localPosition = scroller.CurrentSegment.field.cachedTransform.InverseTransformPoint(worldPosition);
		
		GameObject prefab = GameManager.Instance.fieldSettings.tileSet.itemPrefabs.GetRandomElement();
		
		ItemController spawnedItem = scroller.CurrentSegment.SpawnItem(prefab, localPosition);
		
		// The item is moved under the disco floor, and MarkParentAsChanged tells NGUI about its
		// new parent; the highlight below is handled the same way.
		spawnedItem.transform.parent = mDiscoFloor.transform;
		NGUITools.MarkParentAsChanged(spawnedItem.gameObject);
		
		JunkController junk = spawnedItem as JunkController;
		junk.PlayPopInAnimation(true, false);
		mSpawnedJunk.Add(junk);
		
		// Each junk gets a pooled highlight placed at its position and linked to it through
		// targetJunk.
		JunkHighlightController highlight = highlightPrefab.GetCopyFromPool<JunkHighlightController>();
		highlight.transform.parent = mDiscoFloor.transform;
		NGUITools.MarkParentAsChanged(highlight.gameObject);
		highlight.transform.position = junk.transform.position;
		highlight.targetJunk = junk;
	}
	
	
	private void SetCollidersEnabled(List<ItemController> list, bool enabled)
	{
		for (int i = 0, iMax = list.Count; i < iMax; ++i)
		{
			if (list[i].isEnabled)
			{
				list[i].SetCollidersEnabled(enabled);
			}
		}
	}
	
	
	private void SetCollidersEnabled(List<EnemyController> list, bool enabled)
	{
		for (int i = 0, iMax = list.Count; i < iMax; ++i)
		{
			if (list[i].isEnabled)
			{
				list[i].SetCollidersEnabled(enabled);
			}
		}
	}
	
	
	/// <summary>
	/// Fades every entry over 0.2 s without checking isEnabled, unlike the collider helpers.
	/// </summary>
	private void SetSideObjectsVisible(List<PoolableItem> list, bool visible)
	{
		for (int i = 0, iMax = list.Count; i < iMax; ++i)
		{
			TweenAlpha.Begin(list[i].gameObject, 0.2f, visible ? 1 : 0);
		}
	}
}

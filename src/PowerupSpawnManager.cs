/*
 * Times and places powerup pickups during a run. Start builds the list of unlocked general
 * powerups from PowerupSettings and GameData.availablePickups. If knockback is unlocked, Start
 * also begins a separate coroutine for it. Update counts down mTimer for general powerups, while
 * UpdateKnockback counts down mKnockbackTimer. Both paths end in SpawnPowerup, which applies
 * per-type rules and then looks for the nearest free node in the scroller's current segment, then
 * the next one. Pause, bonus-area and game-over events disable the component and stop the
 * knockback coroutine, and unpause restarts them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PowerupSpawnManager : MonoBehaviour
{
	/// <summary>
	/// Pairs a pickup prefab with its type, so placement rules can be chosen without inspecting the
	/// prefab again.
	/// </summary>
	public struct PowerupInfo
	{
		public GameObject prefab;
		public Enums.PickupType type;

		public PowerupInfo(GameObject prefab, Enums.PickupType type)
		{
			this.prefab = prefab;
			this.type = type;
		}
	};

	#region Inspector variables
	[SerializeField] private SegmentScroller scroller;
	[SerializeField] private FarmerController farmer;
	#endregion

	#region Instance variables
	/// <summary>
	/// Assigned in Start, so it is not available to other scripts' Awake.
	/// </summary>
	public static PowerupSpawnManager Instance;
	
	private PowerupSettings mSettings;
	private List<PowerupInfo> mGeneralPowerups;

	/// <summary>
	/// Seconds until the next general spawn attempt. Update decreases it, and it fires at zero or
	/// below.
	/// </summary>
	private float mTimer;
	private float mKnockbackTimer;
	/// <summary>
	/// Shortens base delays when more pickups are unlocked. It is set once in Start.
	/// </summary>
	private float mTimerMultiplier;
	/// <summary>
	/// Stays non-null after StopCoroutine. OnUnpause uses it as the sign that knockback is unlocked
	/// and its coroutine should be restarted.
	/// </summary>
	private Coroutine mKnockbackRoutine;
	private bool mPaused;

	/// <summary>
	/// Counts successful spawns. Each one adds increasePerPowerupSpawned to both delay formulas, so
	/// spawns thin out over a run.
	/// </summary>
	private int mSpawnCounter;
	#endregion

	private void Start()
	{
		Instance = this;
		
		// Get all general powerups that can be spawned
		int availablePowerupCount = 0;
		mSettings = GameManager.Instance.powerupSettings;
		mGeneralPowerups = new List<PowerupInfo>();
		
		// Listeners are added before the NONE early return, so OnDestroy can remove them in every
		// case. OnUnpause then leaves the component disabled, because there is no list entry and
		// no knockback routine.
		Messenger.AddListener("onGamePaused", OnPause);
		Messenger.AddListener("onGameUnpaused", OnUnpause);
		Messenger.AddListener("onGameOver", OnGameOver);
		Messenger.AddListener("onBonusAreaLoading", OnPause);
		Messenger.AddListener("onBonusAreaUnloading", OnUnpause);
		
		// Disable spawn manager if no powerups are active
		if (GameData.availablePickups == Enums.PickupType.NONE)
		{
			enabled = false;
			return;
		}
		
		// Add knockback
		if ((GameData.availablePickups & Enums.PickupType.KNOCKBACK) == Enums.PickupType.KNOCKBACK)
		{
			// Knockback is not added to mGeneralPowerups. It is timed only by its own coroutine,
			// but it still counts toward the multiplier.
			mKnockbackRoutine = StartCoroutine(UpdateKnockback());
			availablePowerupCount++;
		}

		// Add other powerups if they are unlocked
		for (int i = 0; i < mSettings.generalPowerups.Length; i++)
		{
			Enums.PickupType type = mSettings.generalPowerups[i].GetComponent<PickupType>().type;

			// Adds a prefab only when all bits of its type are unlocked.
			if ((GameData.availablePickups & type) == type)
			{
				PowerupInfo generalPowerup = new PowerupInfo(mSettings.generalPowerups[i], type);

				mGeneralPowerups.Add(generalPowerup);
				availablePowerupCount++;
			}
		}
		
		// Adjust delay so that if multiple powerups exist, they all appear faster
		mTimerMultiplier = 1 - ((availablePowerupCount - 1) * 0.2f);
		
		// Start delay
		mTimer = 0;
		mKnockbackTimer = 0;
	}
	
	private void OnDestroy()
	{
		Messenger.RemoveListener("onGamePaused", OnPause);
		Messenger.RemoveListener("onGameUnpaused", OnUnpause);
		Messenger.RemoveListener("onGameOver", OnGameOver);
		Messenger.RemoveListener("onBonusAreaLoading", OnPause);
		Messenger.RemoveListener("onBonusAreaUnloading", OnUnpause);
	}

	public void OnPause()
	{
		// Disabling the component stops Update and the general timer. mPaused records that the
		// knockback coroutine must be restarted.
		enabled = false;
		
		if (mKnockbackRoutine != null)
		{
			StopCoroutine(mKnockbackRoutine);
		}
		
		mPaused = true;
	}

	public void OnUnpause()
	{
		if(mGeneralPowerups.Count > 0 || mKnockbackRoutine != null)
		{
			enabled = true;
			
			// Restarts only after a real pause, so an unpause without a matching pause does not
			// start a second knockback coroutine.
			if (mPaused && mKnockbackRoutine != null)
			{
				mKnockbackRoutine = StartCoroutine(UpdateKnockback());
			}
			
			mPaused = false;
		}
	}

	private void OnGameOver()
	{
		OnPause();
	}
	
	private float GetGeneralDelay()
	{
		// Example: spawn time 10, variance 2, multiplier 0.6, 3 prior spawns and an increase of
		// 0.5 give (8 to 12) * 0.6 + 1.5, which is between 6.3 and 8.7 s.
		return ((mSettings.generalSpawnTime + UnityEngine.Random.Range(-mSettings.generalSpawnTimeVariance, mSettings.generalSpawnTimeVariance)) * mTimerMultiplier) + (mSpawnCounter * GameManager.Instance.powerupSettings.increasePerPowerupSpawned);
	}

	private float GetKnockbackDelay()
	{
		// Like the general delay, but with no random variance.
		return (mSettings.minimumKnockbackDelay * mTimerMultiplier) + (mSpawnCounter * GameManager.Instance.powerupSettings.increasePerPowerupSpawned);
	}

	private void Update()
	{
		if (mGeneralPowerups.Count == 0)
		{
			return;
		}

		mTimer -= Time.deltaTime;

		if (mTimer <= 0)
		{
			// A new general powerup is deferred while any enabled powerup is still in the current
			// or next segment, which keeps one on screen at a time.
			bool shouldDefer = false;

			List<ItemController> powerups = scroller.CurrentSegment.powerupCollection.spawnedItems;

			for (int i = 0, length = powerups.Count; i < length; i++)
			{
				if (powerups[i].isEnabled)
				{
					shouldDefer = true;
					break;
				}
			}
			
			if (!shouldDefer)
			{
				powerups = scroller.NextSegment.powerupCollection.spawnedItems;

				for (int i = 0, length = powerups.Count; i < length; i++)
				{
					if (powerups[i].isEnabled)
					{
						shouldDefer = true;
						break;
					}
				}
			}

			if (!shouldDefer && SpawnPowerup(mGeneralPowerups.GetRandomElement()))
			{
				mTimer = GetGeneralDelay();
			}
			else
			{
				// When deferred or refused, the next try comes after a fifth of a normal delay
				// instead of a full wait.
				mTimer = GetGeneralDelay() * 0.2f;
			}
		}
	}

	private IEnumerator UpdateKnockback()
	{
		while (true)
		{
			// Runs once per frame. If ShouldSpawnKnockback is false, SpawnKnockback leaves the
			// timer at or below zero, so the check repeats every frame until the farmer passes the
			// threshold.
			yield return 0;

			mKnockbackTimer -= Time.deltaTime;
			
			if (mKnockbackTimer <= 0)
			{
				SpawnKnockback();
			}
		}
	}

	/// <summary>
	/// Chooses in order: a random unlocked general powerup not in excludes; knockback, if unlocked
	/// and not excluded; the ROPE_UPGRADE prefab from settings; and finally the first general
	/// prefab.
	/// </summary>
	public bool SpawnRandomPowerup(Enums.PickupType[] excludes = null)
	{
		PowerupInfo powerup = new PowerupInfo();
		List<PowerupInfo> available = new List<PowerupInfo>();

		for (int i = 0, length = mGeneralPowerups.Count; i < length; i++)
		{
			if (excludes != null)
			{
				if (!excludes.Contains(mGeneralPowerups[i].type))
				{
					available.Add(mGeneralPowerups[i]);
				}
			}
			else
			{
				available.Add(mGeneralPowerups[i]);
			}
		}
		
		if (available.Count > 0)
		{
			powerup = available.GetRandomElement();
		}
		else if (!excludes.Contains(Enums.PickupType.KNOCKBACK) && (GameData.availablePickups & Enums.PickupType.KNOCKBACK) == Enums.PickupType.KNOCKBACK)
		{
			powerup.prefab = mSettings.knockbackPowerup;
			powerup.type = Enums.PickupType.KNOCKBACK;
		}
		else
		{
			Enums.PickupType type = Enums.PickupType.ROPE_UPGRADE;
			
			for (int i = 0; i < mSettings.generalPowerups.Length; i++)
			{
				if (mSettings.generalPowerups[i].GetComponent<PickupType>().type == type)
				{
					powerup.prefab = mSettings.generalPowerups[i];
					powerup.type = type;
					break;
				}
			}
		}

		// A default PowerupInfo has a null prefab. That happens when the ROPE_UPGRADE search finds
		// nothing.
		if (powerup.prefab == null)
		{
			powerup.prefab = mSettings.generalPowerups[0];
			powerup.type = powerup.prefab.GetComponent<PickupType>().type;
		}
		
		return SpawnPowerup(powerup);
	}

	public bool SpawnPowerup(PowerupInfo powerup, bool forceSpawn = false)
	{
		int spawnIndex = -1;

		// Ensure there are no items that may annoy the player
		switch (powerup.type)
		{
		case Enums.PickupType.CONVERT:
			if (!forceSpawn && !DoObstaclesExist(false, true)) return false;
			break;

		case Enums.PickupType.HOVER:
			if (!forceSpawn && !DoObstaclesExist()) return false;
			break;

		case Enums.PickupType.ROPE_UPGRADE:
			if (Rope.Current.chainActive) return false;
			break;
		}

		// The current segment is tried before the next one. The counter grows only when a prefab
		// is actually placed.
		if (GetNearestSpawnPointForSegment(scroller.CurrentSegment, ref spawnIndex))
		{
			scroller.CurrentSegment.SpawnPowerup(powerup.prefab, spawnIndex);
			mSpawnCounter++;
			return true;
		}
		else if (GetNearestSpawnPointForSegment(scroller.NextSegment, ref spawnIndex))
		{
			scroller.NextSegment.SpawnPowerup(powerup.prefab, spawnIndex);
			mSpawnCounter++;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Among free nodes whose world-space y is above 1.1, picks the one with the lowest local y,
	/// which is the nearest ahead. If none qualifies, it returns false and leaves dataIndex
	/// unchanged.
	/// </summary>
	private bool GetNearestSpawnPointForSegment(Segment segment, ref int dataIndex)
	{
		Vector2 nearest = new Vector2(0, Single.MaxValue);
		int nearestIndex = -1;
		
		for (int i = 0; i < segment.LoadedData.powerupNodes.Count; i++)
		{
			if (!segment.IsPowerupIndexAvailable(i))
			{
				continue;
			}
			
			if (segment.field.cachedTransform.TransformPoint(segment.LoadedData.powerupNodes[i]).y > 1.1f)
			{
				// nearest starts at Single.MaxValue, so the first qualifying node always wins the
				// first comparison.
				if (segment.LoadedData.powerupNodes[i].y < nearest.y)
				{
					nearest = segment.LoadedData.powerupNodes[i];
					nearestIndex = i;
				}
			}
		}
		
		if (nearestIndex > -1)
		{
			dataIndex = nearestIndex;
			return true;
		}
		
		return false;
	}

	private bool ShouldSpawnKnockback()
	{
		// Knockback is only offered once the farmer's local y is above the configured threshold.
		return farmer.transform.localPosition.y > mSettings.knockBackSpawnThresholdPosition;
	}
	
	private void SpawnKnockback()
	{
		if (ShouldSpawnKnockback())
		{
			if (SpawnPowerup(new PowerupInfo(mSettings.knockbackPowerup, Enums.PickupType.KNOCKBACK)))
			{
				mKnockbackTimer = GetKnockbackDelay();				
			}
			else
			{
				mKnockbackTimer = GetKnockbackDelay() * 0.2f;
			}
		}
	}

	/// <summary>
	/// Picks the spawn point the same way SpawnPowerup would, then reports whether hazards lie
	/// above it. Returns false when neither segment has a free node.
	/// </summary>
	private bool DoObstaclesExist(bool checkObstacles = true, bool checkBadItems = true)
	{
		// Make sure there aren't any items that nearby that could hinder pickup
		int spawnIndex = -1;
		bool foundObstacle = false;
		
		// Find a spawn point that is ahead of the original player position in case the player quickly encounters this pickup
		if (GetNearestSpawnPointForSegment(scroller.CurrentSegment, ref spawnIndex))
		{
			if (checkObstacles)
			{
				// Check if the current segment has obstacles ahead of the chosen spawn point
				for (int i = 0; i < scroller.CurrentSegment.obstacleCollection.spawnedItems.Count; i++)
				{
					if (scroller.CurrentSegment.obstacleCollection.spawnedItems[i].transform.localPosition.y > scroller.CurrentSegment.LoadedData.powerupNodes[spawnIndex].y)
					{
						foundObstacle = true;
						break;
					}
				}
			
				// Any obstacle in the next segment counts, because the whole next segment lies
				// ahead of a node in the current one.
				if (!foundObstacle && scroller.NextSegment.obstacleCollection.spawnedItems.Count > 0)
				{
					foundObstacle = true;
				}
			}

			if (!foundObstacle && checkBadItems)
			{
				// Check if the current segment has bad items ahead of the chosen spawn point
				for (int i = 0; i < scroller.CurrentSegment.badItemCollection.spawnedItems.Count; i++)
				{
					if (scroller.CurrentSegment.badItemCollection.spawnedItems[i].transform.localPosition.y > scroller.CurrentSegment.LoadedData.powerupNodes[spawnIndex].y)
					{
						foundObstacle = true;
						break;
					}
				}
				
				if (!foundObstacle && scroller.NextSegment.badItemCollection.spawnedItems.Count > 0)
				{
					foundObstacle = true;
				}
			}
		}
		else if (GetNearestSpawnPointForSegment(scroller.NextSegment, ref spawnIndex))
		{
			if (checkObstacles)
			{
				// We're assuming the obstacles in the next segment will always spawn after the ones in the current segment
				for (int i = 0; i < scroller.NextSegment.obstacleCollection.spawnedItems.Count; i++)
				{
					// In the next-segment branch, only items above the chosen node are checked,
					// since nothing beyond the next segment is searched.
					if (scroller.NextSegment.obstacleCollection.spawnedItems[i].transform.localPosition.y > scroller.NextSegment.LoadedData.powerupNodes[spawnIndex].y)
					{
						foundObstacle = true;
						break;
					}
				}
			}

			if (!foundObstacle && checkBadItems)
			{
				// We're assuming the bad items in the next segment will always spawn after the ones in the current segment
				for (int i = 0; i < scroller.NextSegment.badItemCollection.spawnedItems.Count; i++)
				{
					if (scroller.NextSegment.badItemCollection.spawnedItems[i].transform.localPosition.y > scroller.NextSegment.LoadedData.powerupNodes[spawnIndex].y)
					{
						foundObstacle = true;
						break;
					}
				}
			}
		}

		return foundObstacle;
	}
}

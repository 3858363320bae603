/*
 * Runs the multiplier powerup. While it is active, items and bad items in the current and next
 * segments become pooled candy once they drop below a height, and a candy counter is shown.
 * ConvertItems walks one of four lists per frame, and each new candy is given the counter label.
 * On deactivation, WaitForCandyToDisappear runs on the scroller and fades the counter out once no
 * enabled candy remains above y = -1. A new activation stops that wait so the counter stays
 * visible.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class MultiplierController : TimedEffectPowerupController<GenericCombinedEffectController>
{
	[SerializeField] [Header("Multiplier Controller")] private SegmentScroller scroller;
	[SerializeField] private UIPanel counterPanel;
	[SerializeField] private UILabel counterLabel;
	[SerializeField] private UISprite counterSprite;
	[SerializeField] [SpriteName] private string counterSpriteName;
	
	[SerializeField] private GameObject candyPrefab;
	
	private Coroutine mConvertRoutine;
	private Coroutine mWaitForCandyRoutine;

	protected override void Init()
	{
		mPickupType = Enums.PickupType.MULTIPLIER;
		
		base.Init();
		
		if ((GameData.availablePickups & mPickupType) == mPickupType)
		{
			// Candy is pooled, and the effects are moved under each character's "background"
			// child, only when this pickup is available.
			candyPrefab.GetComponent<ItemController>().AddSelfToPool<ItemController>(scroller.gameObject, 50, 10, true);
			mEffect1.transform.parent = mCharacter1.cachedTransform.FindChild("background");
			mEffect2.transform.parent = mCharacter2.cachedTransform.FindChild("background");
			
			NGUITools.MarkParentAsChanged(mEffect1.gameObject);
			NGUITools.MarkParentAsChanged(mEffect2.gameObject);
		}
	}
	
	
	protected override void OnActivate()
	{
		base.OnActivate();
		
		mConvertRoutine = StartCoroutine(ConvertItems());
		
		TweenAlpha.Begin(counterPanel.cachedGameObject, 0.3f, 1f);
		// N0 formats with group separators and no decimals, e.g. 12345 as "12,345" in an English
		// culture.
		counterLabel.text = GameData.collectedCandy.ToString("N0", CultureInfo.CurrentCultureInfo);
		counterSprite.spriteName = counterSpriteName;
		counterSprite.MakePixelPerfect();
		
		// The fade-out wait from the last deactivation runs on the scroller, so it is stopped
		// through the scroller; left running, it would fade the counter out during this
		// activation.
		if (mWaitForCandyRoutine != null)
		{
			scroller.StopCoroutine(mWaitForCandyRoutine);
		}
	}
	
	
	protected override void OnDeactivate()
	{
		StopCoroutine(mConvertRoutine);
		// Started on the scroller rather than on this component, so stopping this component's
		// coroutines does not end it.
		mWaitForCandyRoutine = scroller.StartCoroutine(WaitForCandyToDisappear());
		
		base.OnDeactivate();
	}
	
	
	/// <summary>
	/// One list per frame, so a full pass over both segments takes four frames.
	/// </summary>
	private IEnumerator ConvertItems()
	{
		while (true)
		{
			CheckItemList(scroller.CurrentSegment.itemCollection.spawnedItems, scroller.CurrentSegment);
			yield return 0;
			CheckBadItemList(scroller.CurrentSegment.badItemCollection.spawnedItems, scroller.CurrentSegment);
			yield return 0;
			CheckItemList(scroller.NextSegment.itemCollection.spawnedItems, scroller.NextSegment);
			yield return 0;
			CheckBadItemList(scroller.NextSegment.badItemCollection.spawnedItems, scroller.NextSegment);
			yield return 0;
		}
	}
	
	
	private IEnumerator WaitForCandyToDisappear()
	{
		// Checks every 0.1 s and exits only when neither segment has enabled candy above y = -1;
		// the next segment is scanned only if the current one had none.
		bool exit = true;
		
		do
		{
			yield return new WaitForSeconds(0.1f);
			
			exit = true;
			
			List<ItemController> items = scroller.CurrentSegment.itemCollection.spawnedItems;
			for (int i = 0, count = items.Count; i < count; ++i)
			{
				// Candy is matched by name against the prefab, so spawned copies must carry the
				// prefab's name.
				if (items[i].isEnabled && items[i].name.Equals(candyPrefab.name))
				{
					if (items[i].transform.position.y > -1f)
					{
						exit = false;
					}
				}
			}
			
			if (exit)
			{
				items = scroller.NextSegment.itemCollection.spawnedItems;
				for (int i = 0, count = items.Count; i < count; ++i)
				{
					if (items[i].isEnabled && items[i].name.Equals(candyPrefab.name))
					{
						if (items[i].transform.position.y > -1f)
						{
							exit = false;
						}
					}
				}
			}
		} while (!exit);
		
		TweenAlpha.Begin(counterPanel.cachedGameObject, 0.3f, 0f);
		mWaitForCandyRoutine = null;
	}
	
	
	private void CheckItemList(List<ItemController> items, Segment segment)
	{
		for (int i = 0; i < items.Count; ++i)
		{
			// Existing candy is skipped so it is not replaced again.
			if (items[i].name.Equals(candyPrefab.name))
			{
				continue;
			}
			
			// Items below y = 1.1 become candy; i is then stepped back so the entry now at index i
			// is checked as well.
			if (items[i].transform.position.y < 1.1f)
			{
				CandyJunkController candy = segment.ReplaceItem(i, candyPrefab) as CandyJunkController;
				candy.counterLabel = counterLabel;
				i--;
			}
		}
	}
	
	
	private void CheckBadItemList(List<ItemController> items, Segment segment)
	{
		for (int i = 0; i < items.Count; ++i)
		{
			// There is no name check here, so every bad item below y = 1.1 is converted.
			if (items[i].transform.position.y < 1.1f)
			{
				CandyJunkController candy = segment.ReplaceBadItem(i, candyPrefab) as CandyJunkController;
				candy.counterLabel = counterLabel;
				i--;
			}
		}
	}
}

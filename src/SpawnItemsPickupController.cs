
/*
 * Pickup that bursts and scatters junk. A trigger disables its colliders, records its world
 * position, swaps in a burst sprite, restarts the burst animation and starts a junk-spawning
 * coroutine on the scroller. The base pickup handling is deferred until the burst animation
 * completes, and then uses the saved collider. Leaving the pool restores the original sprite and
 * re-enables the colliders.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SpawnItemsPickupController : PickupController {
	[Header("Spawn Items Controller")]
	[SerializeField]
	private UISpriteAnimation burstAnimation;
	
	/// <summary>
	/// Holds the triggering collider until the burst animation finishes and OnAnimationComplete
	/// passes it to the base handling.
	/// </summary>
	private Collider2D mOther = null;

	private SegmentScroller mScroller = null;
	private string mOriginalSprite;

	/// <summary>
	/// Static, so it holds the position of the most recent burst from any instance.
	/// </summary>
	public static Vector2 LastCollisionPosition = Vector3.zero;

	public override void Init() {
		base.Init();
		
		AudioClipManager.Instance.AddEffect(soundSettings.spawnItemsPickupSound);
		mScroller = FindObjectOfType<SegmentScroller>();
		// Saved so that OnLeavePool can undo the burst sprite swap.
		mOriginalSprite = mSprites[0].spriteName;
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(other != null && other.name == "ComboBreaker") {
			return;
		}
		mOther = other;

		AudioClipManager.Instance.PlayEffect(soundSettings.spawnItemsPickupSound, true);
		Messenger.Broadcast<Enums.PickupType>("onPowerupCollected", Enums.PickupType.SPAWN_ITEMS);

		// Disabling the colliders first keeps further triggers from restarting the burst while the
		// animation plays.
		SetCollidersEnabled(false);
		
		LastCollisionPosition = this.transform.position;
		burstAnimation.enabled = true;
		mSprites[0].spriteName = "fx_bagburst01";
		mSprites[0].MakePixelPerfect();
		burstAnimation.ResetToBeginning();
		burstAnimation.onComplete = OnAnimationComplete;
		// The coroutine runs on the scroller, so it belongs to the scroller's lifetime rather than
		// this pickup's.
		mScroller.StartCoroutine(SpawnFlyingJunk(30));
		
		Announcer.AnnouncePickup(Enums.PickupType.SPAWN_ITEMS);
	}
	
	public override void OnLeavePool() {
		base.OnLeavePool();
		SetCollidersEnabled(true);
		mSprites[0].spriteName = mOriginalSprite;
		mSprites[0].MakePixelPerfect();
	}

	void OnAnimationComplete() {
		base.OnTriggerEnter2D(this.mOther);
	}
	
	/// <summary>
	/// Spawns numJunk items, one per frame, at this pickup's local position, each in frenzy mode
	/// with colliders off. Each gets an upward impulse of 3 to 4 tilted up to 25 degrees either
	/// way. After one second they end frenzy mode and go back to the pool, one per frame.
	/// </summary>
	IEnumerator SpawnFlyingJunk(int numJunk) {
		List<JunkController> spawnedJunk = new List<JunkController>(numJunk);
		// Captured before the first yield, so every spawn uses the segment this pickup had when it
		// was triggered.
		Segment parentSeg = this.parentSegment;
		Vector3 pos = this.transform.localPosition;
		for(int i = 0; i < numJunk; i++) {
			JunkController junk = parentSeg.itemCollection.SpawnRandomItem(pos) as JunkController;
			// Detaching each item from the segment's list and parent links and reparenting it to
			// the scroller leaves the flying junk out of the segment's tracked items.
			parentSeg.itemCollection.spawnedItems.Remove(junk);
			junk.parentSegment = null;
			junk.transform.parent = mScroller.transform;
			NGUITools.MarkParentAsChanged(junk.gameObject);
			junk.EnableFrenzyMode();
			junk.SetCollidersEnabled(false);
			
			Vector2 launchForce = Vector2.up * Random.Range(3f, 4f);
			launchForce = Quaternion.AngleAxis(Random.Range(-25f, 25f), Vector3.forward) * launchForce;
			junk.body.AddForce(launchForce, ForceMode2D.Impulse);
			
			spawnedJunk.Add(junk);
			
			yield return null;
		}
		
		yield return new WaitForSeconds(1f);
		
		for(int i = 0; i < numJunk; i++) {
			spawnedJunk[i].EndFrenzyMode();
			PoolableItem.ReturnCopyToPool<ItemController>(spawnedJunk[i]);
			yield return null;
		}
	}

	
}

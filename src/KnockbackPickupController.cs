
/*
 * Knockback pickup. On collection it plays its sound, broadcasts KNOCKBACK, moves a shared lotion
 * splat to its own position and activates it, then runs the base handling and announces it.
 */
using UnityEngine;

public class KnockbackPickupController : PickupController {

	[SerializeField]
	private GameObject lotionPrefab;

	/// <summary>
	/// All knockback pickups share this one splat. The first Init creates it, and only while
	/// KNOCKBACK is among the available pickups.
	/// </summary>
	private static LotionEffectController mLotionSplat = null;

	public override void Init() {
		AudioClipManager.Instance.AddEffect(soundSettings.KnockbackPickupSound);
		if(mLotionSplat == null && (GameData.availablePickups & Enums.PickupType.KNOCKBACK) == Enums.PickupType.KNOCKBACK) {
			mLotionSplat = NGUITools.AddChild(this.transform.parent.gameObject, this.lotionPrefab).GetComponent<LotionEffectController>();
		}

		base.Init();
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(other != null && other.name == "ComboBreaker") {
			return;
		}
		AudioClipManager.Instance.PlayEffect(soundSettings.KnockbackPickupSound, true);
		Messenger.Broadcast<Enums.PickupType>("onPowerupCollected", Enums.PickupType.KNOCKBACK);

		// The shared splat is reparented under this pickup's parent and placed at its position on
		// each collection.
		mLotionSplat.transform.parent = this.transform.parent;
		NGUITools.MarkParentAsChanged(mLotionSplat.gameObject);
		mLotionSplat.transform.localPosition = this.transform.localPosition;
		mLotionSplat.Activate();

		base.OnTriggerEnter2D(other);
		Announcer.AnnouncePickup(Enums.PickupType.KNOCKBACK);
	}
}

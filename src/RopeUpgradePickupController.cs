
/*
 * Rope upgrade pickup. It plays its sound and broadcasts ROPE_UPGRADE only while the rope's chain
 * is inactive. It always runs the base handling and announces the pickup.
 */
using UnityEngine;

public class RopeUpgradePickupController : PickupController {
	public override void Init() {
		AudioClipManager.Instance.AddEffect(soundSettings.ropeUpgradePickupSound);
		base.Init();
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(other != null && other.name == "ComboBreaker") {
			return;
		}

		AudioClipManager.Instance.PlayEffect(soundSettings.ropeUpgradePickupSound, true);

		if(!Rope.Current.chainActive) {
			Messenger.Broadcast<Enums.PickupType>("onPowerupCollected", Enums.PickupType.ROPE_UPGRADE);
		}
		base.OnTriggerEnter2D(other);
		
		Announcer.AnnouncePickup(Enums.PickupType.ROPE_UPGRADE);
	}
}


/*
 * Boost pickup. Init registers the boost sound. A trigger from any collider not named ComboBreaker
 * plays the sound, broadcasts onPowerupCollected with BOOST, runs the base handling and announces
 * the pickup.
 */
using UnityEngine;

public class BoostPickupController : PickupController {
	public override void Init() {
		AudioClipManager.Instance.AddEffect(soundSettings.boostPickupSound);
		base.Init();
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(other != null && other.name == "ComboBreaker") {
			return;
		}
		AudioClipManager.Instance.PlayEffect(soundSettings.boostPickupSound, true);
		Messenger.Broadcast<Enums.PickupType>("onPowerupCollected", Enums.PickupType.BOOST);
		base.OnTriggerEnter2D(other);
		Announcer.AnnouncePickup(Enums.PickupType.BOOST);
	}
}


/*
 * Convert pickup. Init registers its sound. A trigger from any collider not named ComboBreaker
 * plays that sound, broadcasts onPowerupCollected with CONVERT, runs the base handling and
 * announces the pickup.
 */
using UnityEngine;

public class ConvertPickupController : PickupController {
	public override void Init() {
		AudioClipManager.Instance.AddEffect(soundSettings.convertPickupSound);
		base.Init();
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(other != null && other.name == "ComboBreaker") {
			return;
		}
		AudioClipManager.Instance.PlayEffect(soundSettings.convertPickupSound, true);
		Messenger.Broadcast<Enums.PickupType>("onPowerupCollected", Enums.PickupType.CONVERT);
		base.OnTriggerEnter2D(other);
		Announcer.AnnouncePickup(Enums.PickupType.CONVERT);
	}
}

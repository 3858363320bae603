
/*
 * Slow pickup. Init registers its sound. A trigger from any collider not named ComboBreaker plays
 * it, broadcasts onPowerupCollected with SLOW, runs the base handling and announces it.
 */
using UnityEngine;

public class SlowPickupController : PickupController {
	public override void Init() {
		AudioClipManager.Instance.AddEffect(soundSettings.slowPickupSound);
		base.Init();
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(other != null && other.name == "ComboBreaker") {
			return;
		}
		AudioClipManager.Instance.PlayEffect(soundSettings.slowPickupSound, true);
		Messenger.Broadcast<Enums.PickupType>("onPowerupCollected", Enums.PickupType.SLOW);
		base.OnTriggerEnter2D(other);
		Announcer.AnnouncePickup(Enums.PickupType.SLOW);
	}
}

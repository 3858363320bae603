
/*
 * Funnel pickup. Init registers its sound. A trigger from any collider not named ComboBreaker
 * plays the sound, broadcasts onPowerupCollected with FUNNEL, runs the base handling and announces
 * it.
 */
using UnityEngine;

public class FunnelPickupController : PickupController {
	public override void Init() {
		AudioClipManager.Instance.AddEffect(soundSettings.funnelPickupSound);
		base.Init();
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(other != null && other.name == "ComboBreaker") {
			return;
		}
		AudioClipManager.Instance.PlayEffect(soundSettings.funnelPickupSound, true);
		Messenger.Broadcast<Enums.PickupType>("onPowerupCollected", Enums.PickupType.FUNNEL);
		base.OnTriggerEnter2D(other);
		Announcer.AnnouncePickup(Enums.PickupType.FUNNEL);
	}
}

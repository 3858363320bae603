
/*
 * Net pickup. It plays its sound, broadcasts NET and runs the base handling. It then resets the
 * net's collected count to zero before announcing the pickup.
 */
using UnityEngine;

public class NetPickupController : PickupController {
	public override void Init() {
		AudioClipManager.Instance.AddEffect(soundSettings.netPickupSound);
		base.Init();
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(other != null && other.name == "ComboBreaker") {
			return;
		}
		AudioClipManager.Instance.PlayEffect(soundSettings.netPickupSound, true);
		Messenger.Broadcast<Enums.PickupType>("onPowerupCollected", Enums.PickupType.NET);
		base.OnTriggerEnter2D(other);
		GameData.currentCollectedInNet = 0;
		Announcer.AnnouncePickup(Enums.PickupType.NET);
	}
}

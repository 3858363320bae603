
/*
 * Item frenzy pickup. It ignores ComboBreaker triggers; any other trigger broadcasts ITEM_FRENZY,
 * runs the base handling and announces it, with no sound.
 */
using UnityEngine;

public class ItemFrenzyPickupController : PickupController {
	public override void Init() {
		base.Init();
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(other != null && other.name == "ComboBreaker") {
			return;
		}
		Messenger.Broadcast<Enums.PickupType>("onPowerupCollected", Enums.PickupType.ITEM_FRENZY);
		base.OnTriggerEnter2D(other);
		Announcer.AnnouncePickup(Enums.PickupType.ITEM_FRENZY);
	}
}

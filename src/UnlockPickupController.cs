
/*
 * Unlock pickup. It ignores ComboBreaker triggers; otherwise it adds one coin, plays its sound and
 * runs the base handling, without broadcasting or announcing.
 */
using UnityEngine;

public class UnlockPickupController : PickupController {
	public override void Init() {
		AudioClipManager.Instance.AddEffect(soundSettings.unlockPickupSound);
		base.Init();
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(other != null && other.name == "ComboBreaker") {
			return;
		}
		GameData.coins++;
		AudioClipManager.Instance.PlayEffect(soundSettings.unlockPickupSound, true);
		base.OnTriggerEnter2D(other);
	}
}

/*
 * Base for pickups. Init subscribes to onGameOver so the colliders get disabled, and OnDestroy
 * unsubscribes. Each time the pickup leaves the pool, the burst tween and particles replay;
 * entering the pool resets them.
 */
using UnityEngine;

public class PickupController : ItemController {

	[Header("Pickup Controller")]
	public PickupSoundSettings soundSettings;

	public TweenAlpha burstSpriteTween;

	public ParticleSystem particleEffect;

	public override void Init() {
		Messenger.AddListener("onGameOver", OnGameOver);
		base.Init();
	}

	public override void OnEnterPool() {
		base.OnEnterPool();
		if(burstSpriteTween != null) {
			// Snaps the tween to its start value and disables it so it does not run while pooled.
			burstSpriteTween.Sample(0f, true);
			burstSpriteTween.enabled = false;
		}
		if(particleEffect != null) {
			particleEffect.Stop();
		}
	}
	
	public override void OnLeavePool() {
		base.OnLeavePool();
		if(burstSpriteTween != null) {
			burstSpriteTween.ResetToBeginning();
			burstSpriteTween.PlayForward();
		}
		if(particleEffect != null) {
			particleEffect.Play();
		}
	}

	void OnDestroy() {
		Messenger.RemoveListener("onGameOver", OnGameOver);
	}
	
	void OnGameOver() {
		SetCollidersEnabled(false);
	}
}

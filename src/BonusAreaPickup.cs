/*
 * An obstacle that glows while pooled-out and, when something on the character layer touches it,
 * broadcasts a bonus-area transition at its entry point. The pool hooks pair up: entering the pool
 * hides the glow and stops its tweens, and leaving restarts them.
 */
using UnityEngine;

public class BonusAreaPickup : ObstacleController
{
	[Header("Bonus Area Controller")]
	public Transform transitionEntryPoint;
	
	public UITweener[] glowTweens;
	
	private UISprite mGlowSprite;
	
	public override void Init()
	{
		base.Init();
		
		// Takes the glow sprite from the first tween's object, so glowTweens needs at least one
		// entry before Init runs.
		mGlowSprite = glowTweens[0].GetComponent<UISprite>();
	}
	
	public override void OnEnterPool()
	{
		mGlowSprite.alpha = 0;
		
		//disable the glowing tween
		for(int i = 0; i < glowTweens.Length; i++)
			glowTweens[i].enabled = false;
		
		base.OnEnterPool();
	}
	
	public override void OnLeavePool()
	{
		base.OnLeavePool();
		
		mGlowSprite.alpha = 1;
		
		//restart the glowing tween
		for(int i = 0; i < glowTweens.Length; i++)
		{
			// Rewinding to 0 makes PlayForward start each glow from the beginning rather than from
			// where it stopped.
			glowTweens[i].tweenFactor = 0;
			glowTweens[i].PlayForward();
		}
	}
	
	public override void OnTriggerEnter2D(Collider2D other)
	{
		if(other != null && other.name == "ComboBreaker")
			return;
		
		//if character touches it, then trigger a bonus area transition
		if(other.gameObject.layer == mCharacterLayer)
		{
			Messenger.Broadcast<Vector3>("onBonusAreaPickupActivated", transitionEntryPoint.position);
			// Turning colliders off stops further broadcasts while the character stays inside the
			// trigger.
			SetCollidersEnabled(false);
		}
	}
}

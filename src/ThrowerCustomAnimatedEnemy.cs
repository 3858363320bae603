/*
 * Thrower variant animated by two CustomSpriteAnimationSequence components. Idle plays while the
 * enemy is out of the pool, and each throw swaps it for one throw pass whose completion restarts
 * idle.
 */
using System.Collections;
using UnityEngine;

public class ThrowerCustomAnimatedEnemy : ThrowerEnemyController
{
	[Header( "Custom Animations (Use these and not the UISpriteAnimations)" )]
	[SerializeField]
	private CustomSpriteAnimationSequence customIdleAnimation;
	[SerializeField]
	private CustomSpriteAnimationSequence customThrowAnimation;

	public override void Init()
	{
		base.Init();
	}

	public override void OnEnterPool()
	{
		base.OnEnterPool();
		customIdleAnimation.Stop();
		customThrowAnimation.Stop();
	}

	public override void OnLeavePool()
	{
		base.OnLeavePool();
		customIdleAnimation.Play();
	}

	protected override IEnumerator OnPlayThrowAnimation( float lerpPercent )
	{
		customIdleAnimation.Stop();
		customThrowAnimation.Play( () => {
			customIdleAnimation.Play();
		} );
		// Waits to the release frame at the throw sequence's own fps, so frame 3 at 12 fps waits
		// 1/6 s.
		yield return new WaitForSeconds( ( throwAnimationFrame - 1 ) / customThrowAnimation.fps );
	}
}

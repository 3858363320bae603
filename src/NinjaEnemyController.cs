/*
 * Thrower whose throw also plays a separate whoosh sprite effect. The whoosh is hidden while
 * pooled and is reset and hidden again after each run.
 */
using System.Collections;
using UnityEngine;

public class NinjaEnemyController : ThrowerEnemyController
{
	[SerializeField]
	private UISprite whooshSprite;
	[SerializeField]
	private UISpriteAnimation whooshAnimation;

	public override void OnEnterPool()
	{
		whooshAnimation.enabled = false;
		whooshSprite.enabled = false;
		base.OnEnterPool();
	}

	public override void OnLeavePool()
	{
		base.OnLeavePool();
		whooshAnimation.enabled = true;
		whooshAnimation.ResetToBeginning();
		whooshAnimation.Pause();
	}

	protected override IEnumerator OnPlayThrowAnimation( float lerpPercent )
	{
		idleAnimation.Pause();

		throwAnimation.framesPerSecond = Mathf.RoundToInt( Mathf.Lerp( minThrowFps, maxThrowFps, lerpPercent ) );
		throwAnimation.ResetToBeginning();
		throwAnimation.Play();
		throwAnimation.onComplete = () => {
			throwAnimation.Pause();
			idleAnimation.Play();
		};

		// Waits until the release frame, so throwAnimationFrame 4 at 12 fps waits 0.25 s. The
		// whoosh starts then, and the base class fires right after this routine returns.
		yield return new WaitForSeconds( ( throwAnimationFrame - 1 ) / ( float ) throwAnimation.framesPerSecond );

		whooshSprite.enabled = true;
		whooshAnimation.Play();
		whooshAnimation.onComplete = () => {
			whooshAnimation.ResetToBeginning();
			whooshAnimation.Pause();
			whooshSprite.enabled = false;
		};
	}
}

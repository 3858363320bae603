/*
 * Runs random sprite animations on a pooled obstacle. Init pauses every animation. Leaving the
 * pool starts a loop that picks one animation at random and restarts it, then waits a random time
 * between the min and max delay. Entering the pool stops that loop.
 */
using System.Collections;
using UnityEngine;

public class AnimatedObstacleController : ObstacleController {
	[SerializeField]
	public UISpriteAnimation[] animations;
	
	private Coroutine mPlayRoutine;
	
	[SerializeField]
	public float minAnimationDelay = 0.5f;
	
	[SerializeField]
	public float maxAnimationDelay = 1.5f;

	public override void Init() {
		base.Init();

		for(int i = 0; i < animations.Length; i++) {
			animations[i].Pause();
		}
	}

	public override void OnEnterPool() {
		base.OnEnterPool();
		if(mPlayRoutine != null) {
			StopCoroutine(mPlayRoutine);
			mPlayRoutine = null;
		}
	}

	public override void OnLeavePool() {
		base.OnLeavePool();

		mPlayRoutine = StartCoroutine(PlayAnimationLoop());
	}

	IEnumerator PlayAnimationLoop() {
		while(true) {
			UISpriteAnimation anim = animations.GetRandomElement();
			// If the picked animation is still running, it is not restarted; the loop tries again
			// after 0.2 s.
			if(anim.isPlaying) {
				yield return new WaitForSeconds(0.2f);
				continue;
			}
			else {
				anim.ResetToBeginning();
				anim.Play();
			}
			yield return new WaitForSeconds(Random.Range(minAnimationDelay, maxAnimationDelay));
		}
	}
}

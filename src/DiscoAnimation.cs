using System.Collections;
using UnityEngine;

/// <summary>
/// A light pattern for the disco floor: frames of tile coordinates, played by general sequences
/// that repeat loops times and a transition sequence that closes the run, at fps steps per second
/// of game time.
/// </summary>
public class DiscoAnimation
{
	private float mFps;
	private int mLoops;
	private Pair<int, int>[][] mFrames;
	private DiscoAnimationSequence[] mGeneralSequences;
	private DiscoAnimationSequence mTransitionSequence;

	public DiscoAnimation(float fps, int loops, Pair<int, int>[][] frames, DiscoAnimationSequence[] general, DiscoAnimationSequence transition)
	{
		mFps = fps;
		mLoops = loops;
		mFrames = frames;
		mGeneralSequences = general;
		mTransitionSequence = transition;
	}

	/// <summary>
	/// Plays the animation on the floor in the given colour as a coroutine of the floor, so the
	/// floor's StopAllCoroutines ends it; onComplete runs after the transition sequence.
	/// </summary>
	public void RunAnimationOnGrid(DiscoFloor floor, Color color, System.Action onComplete)
	{
		floor.StartCoroutine(Run(floor, color, onComplete));
	}

	private IEnumerator Run(DiscoFloor floor, Color color, System.Action onComplete)
	{
		for (int loop = 0; loop < mLoops; loop++)
		{
			for (int i = 0; i < mGeneralSequences.Length; i++)
				yield return Play(mGeneralSequences[i], floor, color);
		}

		yield return Play(mTransitionSequence, floor, color);

		onComplete();
	}

	private IEnumerator Play(DiscoAnimationSequence sequence, DiscoFloor floor, Color color)
	{
		for (int step = 0; step < sequence.length; step++)
		{
			sequence.PaintStep(step, mFrames, floor, color);
			yield return new WaitForSeconds(1f / mFps);
		}
	}
}

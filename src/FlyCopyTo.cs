using System.Collections;
using UnityEngine;

/// <summary>
/// Sends copies of this widget flying to a target, one after another, on unscaled time so it also
/// runs while the game is frozen. The copies are left for whoever handles their landing to
/// destroy.
/// </summary>
public class FlyCopyTo : MonoBehaviour
{
	/// <summary>
	/// Where the copies fly to; followed if it moves during a flight.
	/// </summary>
	public Transform target;

	private Coroutine mLaunchRoutine;

	/// <summary>
	/// Launches count copies, each delay seconds after the last, flying for duration seconds.
	/// onEachStart runs at each launch and onEachFinished as each copy lands, from its tween's
	/// onFinished, so UITweener.current is that copy's tween. All copies fly for the same time, so
	/// they land in launch order.
	/// </summary>
	public void Fly(int count, float duration, float delay, EventDelegate onEachStart, EventDelegate onEachFinished)
	{
		Stop();
		mLaunchRoutine = StartCoroutine(LaunchCopies(count, duration, delay, onEachStart, onEachFinished));
	}

	/// <summary>
	/// Launches no more copies; those already flying still land.
	/// </summary>
	public void Stop()
	{
		if (mLaunchRoutine != null)
		{
			StopCoroutine(mLaunchRoutine);
			mLaunchRoutine = null;
		}
	}

	private IEnumerator LaunchCopies(int count, float duration, float delay, EventDelegate onEachStart, EventDelegate onEachFinished)
	{
		for (int i = 0; i < count; i++)
		{
			yield return Extensions.WaitForRealSeconds(delay);

			// A sibling copy placed over this widget, so it starts out looking the same.
			GameObject copy = NGUITools.AddChild(transform.parent.gameObject, gameObject);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;

			onEachStart.Execute();

			TweenTransformPosition tween = TweenTransformPosition.Begin(copy, duration, target);
			tween.ignoreTimeScale = true;
			tween.AddOnFinished(onEachFinished);
		}

		mLaunchRoutine = null;
	}
}

using UnityEngine;

/// <summary>
/// Tweens Time.timeScale from one value to another. Set ignoreTimeScale, or the tween slows down
/// with the time it changes and stalls as it nears zero.
/// </summary>
public class TweenTimeScale : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Time.timeScale = from * (1f - factor) + to * factor;
	}
}

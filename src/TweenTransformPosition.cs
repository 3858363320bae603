using UnityEngine;

/// <summary>
/// Tweens the world position from a fixed point to a moving transform, following the target
/// wherever it is on each frame, so the object lands on it even while it moves. With no target
/// the object stays at from.
/// </summary>
public class TweenTransformPosition : UITweener
{
	/// <summary>Start point, in world space.</summary>
	public Vector3 from;
	public Transform to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Vector3 end = to != null ? to.position : from;
		transform.position = from * (1f - factor) + end * factor;
	}

	/// <summary>
	/// Moves the object from where it is now to the target over duration seconds.
	/// </summary>
	public static TweenTransformPosition Begin(GameObject go, float duration, Transform to)
	{
		TweenTransformPosition comp = UITweener.Begin<TweenTransformPosition>(go, duration);
		comp.from = go.transform.position;
		comp.to = to;
		return comp;
	}
}

using UnityEngine;

/// <summary>
/// Tweens the local position only on the axes where from and to differ, leaving the other axes to
/// whatever else moves them. Several of these on one object, say one along x and one along y with
/// different durations, so combine instead of overwriting each other.
/// </summary>
public class TweenPositionIndependant : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Vector3 value = from * (1f - factor) + to * factor;
		Vector3 position = transform.localPosition;

		if (from.x != to.x)
			position.x = value.x;

		if (from.y != to.y)
			position.y = value.y;

		if (from.z != to.z)
			position.z = value.z;

		transform.localPosition = position;
	}
}

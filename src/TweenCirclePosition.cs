using UnityEngine;

/// <summary>
/// Tweens the local position along a half circle instead of a straight line: from and to lie
/// opposite each other on the circle, and the path turns anticlockwise from one to the other.
/// </summary>
public class TweenCirclePosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Vector3 centre = (from + to) * 0.5f;
		transform.localPosition = centre + Quaternion.AngleAxis(180f * factor, Vector3.forward) * (from - centre);
	}
}

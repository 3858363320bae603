// Part of a plain stand-in of the NGUI plug-in: TweenRotation, a tween of a transform's rotation.
using UnityEngine;

/// <summary>Tweens the local rotation between two sets of Euler angles (each angle moves on its own).</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(from * (1f - factor) + to * factor);
	}
}

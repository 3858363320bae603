// Part of a plain stand-in of the NGUI plug-in: TweenPosition, a tween of a transform's position.
using UnityEngine;

/// <summary>Tweens the local position, or the world position when <see cref="worldSpace"/> is set.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	public Transform cachedTransform
	{
		get { return transform; }
	}

	Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set
		{
			if (worldSpace)
			{
				transform.position = value;
			}
			else
			{
				transform.localPosition = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	/// <summary>Moves the object from its current local position to <paramref name="pos"/>.</summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		return Begin(go, duration, pos, false);
	}

	/// <summary>Moves the object from its current position to <paramref name="pos"/>, in world space if asked.</summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.worldSpace = worldSpace;
		comp.from = comp.value;
		comp.to = pos;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

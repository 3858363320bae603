// Part of a plain stand-in of the NGUI plug-in: TweenAlpha, a tween of a widget's or panel's alpha.
using UnityEngine;

/// <summary>
/// Tweens the alpha of the UIRect (widget or panel) on its object, or of the first one below it
/// when the object has none.
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	UIRect cachedRect
	{
		get
		{
			if (mRect == null)
			{
				mRect = GetComponent<UIRect>();
				if (mRect == null)
				{
					mRect = GetComponentInChildren<UIRect>();
				}
			}
			return mRect;
		}
	}

	/// <summary>The alpha now (1 when there is nothing to fade).</summary>
	float value
	{
		get { return cachedRect != null ? cachedRect.alpha : 1f; }
		set
		{
			if (cachedRect != null)
			{
				cachedRect.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	/// <summary>Fades the object from its current alpha to <paramref name="alpha"/>.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

// Part of a plain stand-in of the NGUI plug-in: TweenWidth, a tween of a widget's width.
using UnityEngine;

/// <summary>Tweens the width of the widget on its object.</summary>
public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.width = Mathf.RoundToInt(from * (1f - factor) + to * factor);
		}
	}

	/// <summary>Resizes <paramref name="widget"/> from its current width to <paramref name="width"/>.</summary>
	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth comp = UITweener.Begin<TweenWidth>(widget.gameObject, duration);
		comp.from = widget.width;
		comp.to = width;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

// Part of a plain stand-in of the NGUI plug-in: TweenHeight, a tween of a widget's height.
using UnityEngine;

/// <summary>Tweens the height of the widget on its object.</summary>
public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.height = Mathf.RoundToInt(from * (1f - factor) + to * factor);
		}
	}

	/// <summary>Resizes <paramref name="widget"/> from its current height to <paramref name="height"/>.</summary>
	public static TweenHeight Begin(UIWidget widget, float duration, int height)
	{
		TweenHeight comp = UITweener.Begin<TweenHeight>(widget.gameObject, duration);
		comp.from = widget.height;
		comp.to = height;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

// Part of a plain stand-in of the NGUI plug-in: TweenColor, a tween of a widget's colour.
using UnityEngine;

/// <summary>Tweens the colour (alpha included) of the widget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.color = Color.Lerp(from, to, factor);
		}
	}
}

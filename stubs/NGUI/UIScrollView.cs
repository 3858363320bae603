// Part of a plain stand-in of the NGUI plug-in: UIScrollView, a clipped panel whose content scrolls.
using UnityEngine;

/// <summary>
/// A scrolling list: the object moves while its panel's clip offset moves the other way, so the
/// visible area stays put. The stand-in does not scroll by dragging, so
/// <see cref="onDragStarted"/> is never raised; code can still move it and
/// <see cref="ResetPosition"/> brings it back.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public enum Movement
	{
		Horizontal,
		Vertical,
	}

	/// <summary>The axis the content scrolls along.</summary>
	public Movement movement = Movement.Horizontal;
	public OnDragNotification onDragStarted;

	Vector3 mStartPosition;
	Vector2 mStartClipOffset;

	/// <summary>The panel on this object.</summary>
	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	void Awake()
	{
		mStartPosition = transform.localPosition;
		mStartClipOffset = panel.clipOffset;
	}

	/// <summary>Scrolls back to the start: the position and clip offset the view had when it woke.</summary>
	public void ResetPosition()
	{
		transform.localPosition = mStartPosition;
		panel.clipOffset = mStartClipOffset;
	}
}

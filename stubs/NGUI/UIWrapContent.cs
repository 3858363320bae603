// Part of a plain stand-in of the NGUI plug-in: UIWrapContent, lines up a scroll view's items.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lines its children up <see cref="itemSize"/> units apart along the scroll axis of the
/// scroll view above it (right for horizontal, down for vertical; horizontal when there is none).
/// </summary>
public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;

	/// <summary>Sorts the children by name and lines them up in that order from this object's origin.</summary>
	public void SortAlphabetically()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			list.Add(transform.GetChild(i));
		}
		list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		UIScrollView scroll = GetComponentInParent<UIScrollView>();
		bool horizontal = scroll == null || scroll.movement == UIScrollView.Movement.Horizontal;
		for (int i = 0; i < list.Count; ++i)
		{
			list[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
		}
	}
}

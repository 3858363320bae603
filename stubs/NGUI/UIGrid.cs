// Part of a plain stand-in of the NGUI plug-in: UIGrid, lays its children out in rows and columns.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places its children on a grid of <see cref="cellWidth"/> x <see cref="cellHeight"/> cells,
/// starting at its own origin and going right (x) and down (-y). A horizontal arrangement fills
/// rows of <see cref="maxPerLine"/> cells (0 = one row); a vertical one fills columns.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Leaves inactive children out of the layout.</summary>
	public bool hideInactive = true;

	/// <summary>The children to lay out, in layout order (by name when sorting is Alphabetic).</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf)
			{
				list.Add(child);
			}
		}
		if (sorting == Sorting.Alphabetic)
		{
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}
		return list;
	}

	/// <summary>Lays the children out again.</summary>
	public void Reposition()
	{
		ResetPosition(GetChildList());
	}

	/// <summary>Puts each transform of <paramref name="list"/> in its cell, in order; z is kept.</summary>
	protected virtual void ResetPosition(List<Transform> list)
	{
		int x = 0;
		int y = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

/**
 * Custom table layout class to implement sideway staggering of table cells.
 * source: http://www.tasharen.com/forum/index.php?topic=1477.0
 * 
 * Instructions: Since we want sideway staggering, the grid should use
 * the Horizontal Width arrangement or Horizontal Cell arrangement.
 **/
public class UIStaggerGrid : UIGrid
{
	/// <summary>
	/// After the base layout, children at odd indices (1, 3, 5…) drop 100 units, giving a zigzag
	/// row. This requires a horizontal arrangement.
	/// </summary>
	protected override void ResetPosition (List<Transform> list)
	{
		base.ResetPosition(list);
		List<Transform> children = GetChildList();
		for (int i = 1; i < children.Count; i += 2)
		{
			Vector3 position = children[i].transform.localPosition;
			position.y -= 100;
			children[i].transform.localPosition = position;
		}
	}
}

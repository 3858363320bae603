// Part of a plain stand-in of the NGUI plug-in: UIRect, the base of widgets and panels.
using System;
using UnityEngine;

/// <summary>
/// Something with an alpha that its children's alphas are multiplied by: a widget or a panel.
/// Nothing is drawn; the values are kept for the code that reads them.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One edge of a widget tied to a <see cref="target"/>: the edge sits at
	/// <see cref="relative"/> of the way across the target's rectangle (0 = its left or bottom
	/// edge, 1 = its right or top edge), plus <see cref="absolute"/> units.
	/// </summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}
	}

	/// <summary>This object's own alpha, 0 to 1.</summary>
	public abstract float alpha { get; set; }

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	/// <summary>
	/// The nearest widget or panel on a parent object (this object's own are not counted), or
	/// null. It is looked up on every read, so a reparented rect follows its new parents at once.
	/// </summary>
	UIRect parentRect
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect rect = t.GetComponent<UIRect>();
				if (rect != null)
				{
					return rect;
				}
			}
			return null;
		}
	}

	/// <summary>The alpha as shown: this alpha times the final alpha of the nearest widget or panel above it.</summary>
	public float finalAlpha
	{
		get
		{
			UIRect p = parentRect;
			return p != null ? p.finalAlpha * alpha : alpha;
		}
	}
}

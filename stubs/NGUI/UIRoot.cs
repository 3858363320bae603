// Part of a plain stand-in of the NGUI plug-in: UIRoot, the top of a UI hierarchy.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The top object of a UI. The UI is laid out for <see cref="manualWidth"/> x
/// <see cref="manualHeight"/> units; the root does not scale itself, its transform keeps the
/// scale it is given.
/// </summary>
public class UIRoot : MonoBehaviour
{
	/// <summary>The enabled roots, in the order they were enabled.</summary>
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualWidth = 1080;
	public int manualHeight = 1920;

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}

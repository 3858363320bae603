using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts: random picks, array utilities and coroutine
/// timers.
/// </summary>
public static class Extensions
{
	/// <summary>
	/// A random element of a non-empty array or list.
	/// </summary>
	public static T GetRandomElement<T>(this IList<T> list)
	{
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Whether the array holds the value; a null array holds nothing.
	/// </summary>
	public static bool Contains<T>(this T[] array, T value)
	{
		return array != null && System.Array.IndexOf(array, value) >= 0;
	}

	public static void Swap<T>(this T[] array, int a, int b)
	{
		T temp = array[a];
		array[a] = array[b];
		array[b] = temp;
	}

	/// <summary>
	/// A random point inside the widget's rectangle, in world space or in the widget's own local
	/// space.
	/// </summary>
	public static Vector3 GetRandomPointInside(this UIWidget widget, bool worldSpace)
	{
		// Corners run bottom-left, top-left, top-right, bottom-right, so the two edges from the
		// bottom-left corner span the rectangle however it is rotated.
		Vector3[] corners = widget.worldCorners;
		Vector3 point = corners[0] + (corners[3] - corners[0]) * Random.Range(0f, 1f) + (corners[1] - corners[0]) * Random.Range(0f, 1f);
		return worldSpace ? point : widget.cachedTransform.InverseTransformPoint(point);
	}

	/// <summary>
	/// True or false with even odds.
	/// </summary>
	public static bool CoinFlip()
	{
		return Random.Range(0, 2) == 0;
	}

	/// <summary>
	/// Waits the given seconds of scaled time, then runs the action; start it with StartCoroutine.
	/// </summary>
	public static IEnumerator DelayedAction(float delay, System.Action action)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	/// <summary>
	/// Waits the given seconds of unscaled time, so it also runs out while timeScale is 0.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float seconds)
	{
		float waited = 0f;
		while (waited < seconds)
		{
			yield return null;
			waited += Time.unscaledDeltaTime;
		}
	}
}

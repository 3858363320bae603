// Part of a plain stand-in of the NGUI plug-in: NGUITools, helpers for building UI objects.
using UnityEngine;

/// <summary>Helpers for making, removing and moving UI objects.</summary>
public static class NGUITools
{
	/// <summary>
	/// A copy of <paramref name="prefab"/> (named with "(Clone)") as a child of
	/// <paramref name="parent"/>, at the parent's origin with no rotation and scale 1, on the
	/// parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Attach(parent, go);
		return go;
	}

	/// <summary>A new empty child of <paramref name="parent"/>, placed as in <see cref="AddChild(GameObject, GameObject)"/>.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("New Game Object");
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>
	/// A new child object "Sprite" of <paramref name="go"/> with a UISprite showing
	/// <paramref name="spriteName"/> from <paramref name="atlas"/>. With no depth given it goes in
	/// front of every widget already under <paramref name="go"/>.
	/// </summary>
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName, int depth = int.MaxValue)
	{
		if (depth == int.MaxValue)
		{
			depth = 0;
			foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			{
				depth = Mathf.Max(depth, w.depth + 1);
			}
		}
		GameObject child = AddChild(go);
		child.name = "Sprite";
		UISprite sprite = child.AddComponent<UISprite>();
		sprite.depth = depth;
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>
	/// Destroys <paramref name="obj"/> at the end of the frame. A GameObject is taken off its
	/// parent at once, so it no longer counts among the parent's children; a component is removed
	/// alone.
	/// </summary>
	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	/// <summary>
	/// Tells the widgets under <paramref name="go"/> that it was moved to another parent. Widgets
	/// here look up the panels and widgets above them on every read, so there is nothing to
	/// refresh.
	/// </summary>
	public static void MarkParentAsChanged(GameObject go)
	{
	}

	/// <summary>Puts <paramref name="go"/> and everything under it on <paramref name="layer"/>.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayer(child.gameObject, layer);
		}
	}

	/// <summary>A random whole number from <paramref name="min"/> to <paramref name="max"/>, both included.</summary>
	public static int RandomRange(int min, int max)
	{
		return min == max ? min : Random.Range(min, max + 1);
	}
}

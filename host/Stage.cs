using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the plain objects that the scenes are made of, as a scene file would hold them: the UI
/// root with its camera, panels, sprites, labels and buttons. Positions are in screen pixels from
/// the middle of the screen (the camera shows one unit as one pixel).
/// </summary>
public static class Stage
{
	public const int UILayer = 5;

	/// <summary>
	/// The UI root with the camera that turns the pointer into NGUI events; every scene has one.
	/// </summary>
	public static GameObject Root()
	{
		GameObject root = new GameObject("UI Root");
		root.layer = UILayer;
		root.AddComponent<UIRoot>();
		GameObject camera = Child(root, "Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		return root;
	}

	/// <summary>
	/// An empty object under parent (a root object when parent is null) at a local position.
	/// </summary>
	public static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	public static UIPanel Panel(GameObject parent, string name, float alpha = 1f, int depth = 0)
	{
		UIPanel panel = Child(parent, name).AddComponent<UIPanel>();
		panel.alpha = alpha;
		panel.depth = depth;
		return panel;
	}

	public static UISprite Sprite(GameObject parent, string name, string spriteName, float x, float y, int width = 100, int height = 100, int depth = 1)
	{
		UISprite sprite = Child(parent, name, x, y).AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		sprite.width = width;
		sprite.height = height;
		sprite.depth = depth;
		return sprite;
	}

	public static UIWidget Widget(GameObject parent, string name, float x, float y, int depth)
	{
		UIWidget widget = Child(parent, name, x, y).AddComponent<UIWidget>();
		widget.depth = depth;
		return widget;
	}

	public static UILabel Label(GameObject parent, string name, string text, float x, float y, int depth = 2)
	{
		UILabel label = Child(parent, name, x, y).AddComponent<UILabel>();
		label.text = text;
		label.depth = depth;
		return label;
	}

	/// <summary>
	/// A sprite with a click area of its size and a UIButton; <see cref="OnClick"/> wires it.
	/// </summary>
	public static UIButton Button(GameObject parent, string name, string spriteName, float x, float y, int width = 300, int height = 120, int depth = 3)
	{
		UISprite sprite = Sprite(parent, name, spriteName, x, y, width, height, depth);
		BoxCollider box = sprite.gameObject.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, 1f);
		UIButton button = sprite.gameObject.AddComponent<UIButton>();
		button.normalSprite = spriteName;
		button.pressedSprite = spriteName + "_pressed";
		return button;
	}

	/// <summary>
	/// A button click calls a method of the target by name, as the inspector wires it.
	/// </summary>
	public static void OnClick(UIButton button, MonoBehaviour target, string method)
	{
		button.onClick.Add(new EventDelegate(target, method));
	}

	/// <summary>
	/// Sets a serialized field declared on the object's class or one of its bases, private ones
	/// too, as the inspector does.
	/// </summary>
	public static void Set(object target, string field, object value)
	{
		FieldOf(target, field).SetValue(target, value);
	}

	/// <summary>
	/// Reads a serialized field as <see cref="Set"/> finds it.
	/// </summary>
	public static object Get(object target, string field)
	{
		return FieldOf(target, field).GetValue(target);
	}

	private static FieldInfo FieldOf(object target, string field)
	{
		FieldInfo info = null;
		for (System.Type type = target.GetType(); info == null; type = type.BaseType)
		{
			info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
		}
		return info;
	}
}

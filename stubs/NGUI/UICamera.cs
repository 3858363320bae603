// Part of a plain stand-in of the NGUI plug-in: UICamera, turns the pointer into UI events.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put on the camera object. Each frame the first enabled UICamera reads the pointer (mouse
/// button 0 and <c>Input.mousePosition</c>) and turns it into events for the object under it:
/// <list type="bullet">
/// <item>press: the touched object becomes <see cref="MouseOrTouch.current"/>, pressed, dragged
/// and <see cref="selectedObject"/>; <see cref="onPress"/>(go, true) runs, then OnPress(true) is
/// sent to <see cref="MouseOrTouch.pressed"/> (which a handler of onPress may have changed);</item>
/// <item>move while held: OnDrag(delta) to <see cref="MouseOrTouch.dragged"/>;</item>
/// <item>release: <see cref="onPress"/>(pressed, false) and OnPress(false) for the pressed
/// object, then OnClick to it when the pointer is still over it.</item>
/// </list>
/// The touched object is the topmost of the enabled colliders on active objects (3D colliders by
/// their bounds, 2D colliders by their shape) that contain the pointer's world point, that are on
/// a layer of <see cref="eventReceiverMask"/>, and whose widget is visible (an object without a
/// widget counts as hidden when the nearest widget or panel above it is faded out). Topmost means
/// the highest panel depth, then widget depth, of the widget and panel on the object or above
/// it; on a tie the collider found later wins. Messages go through SendMessage.
/// </summary>
public class UICamera : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);

	/// <summary>The pointer's state during an event.</summary>
	public class MouseOrTouch
	{
		/// <summary>Screen position in pixels.</summary>
		public Vector2 pos;
		/// <summary>Movement since the last frame, in pixels.</summary>
		public Vector2 delta;
		/// <summary>The object under the pointer at the last press or release.</summary>
		public GameObject current;
		/// <summary>The object that gets the release (and the click).</summary>
		public GameObject pressed;
		/// <summary>The object that gets OnDrag while the pointer is held.</summary>
		public GameObject dragged;
	}

	/// <summary>Raised on every press (true) and release (false), before OnPress is sent.</summary>
	public static BoolDelegate onPress;
	/// <summary>The pointer; the mouse is the only one, with touch id -1.</summary>
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static int currentTouchID = -1;
	/// <summary>The object pressed last (code may set it).</summary>
	public static GameObject selectedObject;

	static List<UICamera> mList = new List<UICamera>();

	/// <summary>Only colliders on these layers are touched (all layers by default).</summary>
	public LayerMask eventReceiverMask = -1;

	bool mHeld;

	/// <summary>The camera of the first enabled UICamera, or <c>Camera.main</c> when there is none.</summary>
	public static Camera mainCamera
	{
		get
		{
			UICamera first = FirstCamera();
			return first != null ? first.GetComponent<Camera>() : Camera.main;
		}
	}

	static UICamera FirstCamera()
	{
		mList.RemoveAll(c => c == null);
		return mList.Count > 0 ? mList[0] : null;
	}

	void OnEnable()
	{
		mList.Add(this);
	}

	void OnDisable()
	{
		mList.Remove(this);
	}

	void Update()
	{
		if (FirstCamera() != this)
		{
			return;
		}
		Vector2 pos = Input.mousePosition;
		bool down = Input.GetMouseButton(0);
		currentTouchID = -1;
		currentTouch.delta = pos - currentTouch.pos;
		currentTouch.pos = pos;

		if (mHeld && currentTouch.delta != Vector2.zero && currentTouch.dragged != null)
		{
			currentTouch.dragged.SendMessage("OnDrag", currentTouch.delta, SendMessageOptions.DontRequireReceiver);
		}

		if (down && !mHeld)
		{
			mHeld = true;
			GameObject hit = Raycast(pos);
			currentTouch.current = hit;
			currentTouch.pressed = hit;
			currentTouch.dragged = hit;
			selectedObject = hit;
			if (hit != null)
			{
				if (onPress != null)
				{
					onPress(hit, true);
				}
				if (currentTouch.pressed != null)
				{
					currentTouch.pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else if (!down && mHeld)
		{
			mHeld = false;
			GameObject pressed = currentTouch.pressed;
			currentTouch.current = Raycast(pos);
			if (pressed != null)
			{
				if (onPress != null)
				{
					onPress(pressed, false);
				}
				pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				if (currentTouch.current == pressed)
				{
					pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
			}
			currentTouch.pressed = null;
			currentTouch.dragged = null;
		}
	}

	/// <summary>The topmost touchable object under the screen point, or null.</summary>
	GameObject Raycast(Vector2 screenPos)
	{
		Camera cam = GetComponent<Camera>();
		if (cam == null)
		{
			cam = Camera.main;
		}
		if (cam == null)
		{
			return null;
		}
		Vector3 world = cam.ScreenToWorldPoint(screenPos);
		GameObject best = null;
		long bestDepth = long.MinValue;
		foreach (Collider box in Object.FindObjectsOfType<Collider>())
		{
			Bounds b = box.bounds;
			if (box.enabled && world.x >= b.min.x && world.x <= b.max.x && world.y >= b.min.y && world.y <= b.max.y)
			{
				Consider(box.gameObject, ref best, ref bestDepth);
			}
		}
		foreach (Collider2D shape in Object.FindObjectsOfType<Collider2D>())
		{
			if (shape.enabled && shape.OverlapPoint(world))
			{
				Consider(shape.gameObject, ref best, ref bestDepth);
			}
		}
		return best;
	}

	void Consider(GameObject go, ref GameObject best, ref long bestDepth)
	{
		int mask = eventReceiverMask;
		if (!go.activeInHierarchy || (mask & (1 << go.layer)) == 0)
		{
			return;
		}
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null ? !widget.isVisible : IsFadedOut(go))
		{
			return;
		}
		if (widget == null)
		{
			widget = go.GetComponentInParent<UIWidget>();
		}
		UIPanel panel = go.GetComponentInParent<UIPanel>();
		long depth = (panel != null ? panel.depth : 0) * 1000000L + (widget != null ? widget.depth : 0);
		if (depth >= bestDepth)
		{
			best = go;
			bestDepth = depth;
		}
	}

	/// <summary>True when the nearest widget or panel on the object or above it has a final alpha of about 0.</summary>
	static bool IsFadedOut(GameObject go)
	{
		UIRect rect = go.GetComponentInParent<UIRect>();
		return rect != null && rect.finalAlpha < 0.001f;
	}
}

// Part of a plain stand-in of the Unity engine: Input, fed by the host (mouse, button presses, keys).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Keys and mouse buttons, with Unity's values.</summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Mouse0 = 323, Mouse1, Mouse2,
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	/// <summary>A finger on a touch screen.</summary>
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	/// <summary>
	/// What the player presses, as the host injects it (not Unity's: the mousePosition setter,
	/// SetMouseButton and PressKey). There is no touch screen: touchCount is 0.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> sUp = new HashSet<KeyCode>();
		static readonly bool[] sButtons = new bool[3];
		static readonly bool[] sLastButtons = new bool[3];
		static readonly Touch[] sTouches = new Touch[0];

		public static Vector3 mousePosition;
		public static bool multiTouchEnabled = true;

		/// <summary>Presses and releases a key: GetKeyDown and GetKey are true during the next frame, GetKeyUp in the one after.</summary>
		public static void PressKey(KeyCode key)
		{
			sDown.Add(key);
			sHeld.Add(key);
		}

		/// <summary>Holds a mouse button down or lets it go; GetMouseButtonDown/Up are true during the frame that follows.</summary>
		public static void SetMouseButton(int button, bool down)
		{
			sButtons[button] = down;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return sDown.Contains(key);
		}

		public static bool GetKey(KeyCode key)
		{
			return sHeld.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return sUp.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return sButtons[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return sButtons[button] && !sLastButtons[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !sButtons[button] && sLastButtons[button];
		}

		public static int touchCount
		{
			get { return sTouches.Length; }
		}

		public static Touch[] touches
		{
			get { return sTouches; }
		}

		public static Touch GetTouch(int index)
		{
			return sTouches[index];
		}

		/// <summary>End of a frame: presses become releases, button states become the last ones.</summary>
		internal static void EndFrame()
		{
			sUp.Clear();
			sUp.UnionWith(sHeld);
			sHeld.Clear();
			sDown.Clear();
			sButtons.CopyTo(sLastButtons, 0);
		}

		internal static void Reset()
		{
			sDown.Clear();
			sHeld.Clear();
			sUp.Clear();
			System.Array.Clear(sButtons);
			System.Array.Clear(sLastButtons);
			mousePosition = Vector3.zero;
		}
	}
}

using UnityEngine;

/// <summary>
/// Copy of Unity's Touch fields so events can be raised with built or recorded touches.
/// </summary>
public struct ManagedTouch
{
	public Vector2 deltaPosition;
	public float deltaTime;
	public int fingerId;
	public TouchPhase phase;
	public Vector2 position;
	public int tapCount;

	public ManagedTouch(Vector2 deltaPosition, float deltaTime, int fingerId, TouchPhase phase, Vector2 position, int tapCount)
	{
		this.deltaPosition = deltaPosition;
		this.deltaTime = deltaTime;
		this.fingerId = fingerId;
		this.phase = phase;
		this.position = position;
		this.tapCount = tapCount;
	}

	public ManagedTouch(Touch touch)
	{
		this.deltaPosition = touch.deltaPosition;
		this.deltaTime = touch.deltaTime;
		this.fingerId = touch.fingerId;
		this.phase = touch.phase;
		this.position = touch.position;
		this.tapCount = touch.tapCount;
	}
}

public class TouchManager : MonoBehaviour
{
	public delegate void TouchEvent(ManagedTouch touch);
	
	#region Events
	/// <summary>
	/// A new touch has been registered on the touch screen
	/// </summary>
	public static TouchEvent onTouchBegan;
	
	/// <summary>
	/// A touch on the touch screen has moved
	/// </summary>
	public static TouchEvent onTouchMoved;
	
	/// <summary>
	/// A touch is still on the touch screen
	/// </summary>
	public static TouchEvent onTouchStationary;
	
	/// <summary>
	/// A touch has moved off screen
	/// </summary>
	public static TouchEvent onTouchEnded;
	
	/// <summary>
	/// The system has cancelled tracking (for any of a number of reasons)
	/// </summary>
	public static TouchEvent onTouchCanceled;
	
	private static TouchEvent mOnTouchBegan;
	private static TouchEvent mOnTouchMoved;
	private static TouchEvent mOnTouchStationary;
	private static TouchEvent mOnTouchEnded;
	private static TouchEvent mOnTouchCanceled;

	#endregion
	
	#region Awake
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		// Subscribe empty handlers so the delegates are never null
		onTouchBegan += touch => {};

		onTouchMoved += touch => {};
		
		onTouchEnded += touch => {};
		
		onTouchCanceled += touch => {};
		
		onTouchStationary += touch => {};
	}
	#endregion
	
	private void Update()
	{
    }
}

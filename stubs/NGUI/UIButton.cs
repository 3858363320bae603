// Part of a plain stand-in of the NGUI plug-in: UIButton, a clickable widget.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs <see cref="onClick"/> on the OnClick message (sent by UICamera, or by code) while the
/// button is enabled, with <see cref="current"/> set. While pressed, the UISprite on its object
/// shows <see cref="pressedSprite"/>, otherwise <see cref="normalSprite"/>.
/// </summary>
public class UIButton : MonoBehaviour
{
	/// <summary>The button whose list is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] string mNormalSprite;
	[SerializeField] string mPressedSprite;

	bool mPressed;

	/// <summary>
	/// Whether the button takes clicks: the component is enabled and its collider (3D or 2D), if
	/// it has one, is enabled. Setting it turns the collider on or off (the component itself
	/// when there is no collider), so a disabled button is not hit by touches either.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider box = GetComponent<Collider>();
			if (box != null)
			{
				return box.enabled;
			}
			Collider2D shape = GetComponent<Collider2D>();
			return shape == null || shape.enabled;
		}
		set
		{
			Collider box = GetComponent<Collider>();
			Collider2D shape = GetComponent<Collider2D>();
			if (box != null)
			{
				box.enabled = value;
			}
			else if (shape != null)
			{
				shape.enabled = value;
			}
			else
			{
				enabled = value;
			}
		}
	}

	/// <summary>The sprite shown when not pressed (the sprite's own name when none was set).</summary>
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			ShowSprite();
		}
	}

	/// <summary>The sprite shown while pressed (none: the normal one stays).</summary>
	public string pressedSprite
	{
		get { return mPressedSprite; }
		set
		{
			mPressedSprite = value;
			ShowSprite();
		}
	}

	void Awake()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (string.IsNullOrEmpty(mNormalSprite) && sprite != null)
		{
			mNormalSprite = sprite.spriteName;
		}
	}

	void OnPress(bool pressed)
	{
		if (isEnabled)
		{
			mPressed = pressed;
			ShowSprite();
		}
	}

	void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			EventDelegate.Execute(onClick);
			current = null;
		}
	}

	void ShowSprite()
	{
		UISprite sprite = GetComponent<UISprite>();
		string name = mPressed && !string.IsNullOrEmpty(mPressedSprite) ? mPressedSprite : mNormalSprite;
		if (sprite != null && !string.IsNullOrEmpty(name))
		{
			sprite.spriteName = name;
		}
	}
}

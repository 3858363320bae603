/*
 * Toggles sound effects between muted and full volume and saves the choice. It also swaps the
 * button's normal and pressed sprites to the off pair, or back to the originals captured in Start.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class SFXButton : MonoBehaviour
{
	[SpriteName] public string offSpriteDefault;
	[SpriteName] public string offSpriteTouched;

	string onSpriteDefault, onSpriteTouched;

	UIButton mButton;

	bool mMuted;

	void Start()
	{
		mButton = GetComponent<UIButton>();
		onSpriteDefault = mButton.normalSprite;
		onSpriteTouched = mButton.pressedSprite;

		// A saved volume of zero starts the button muted by running the click once, which flips
		// mMuted and saves zero again.
		if (AudioClipManager.Instance.EffectVolume == 0f)
			OnButtonClicked();
	}

	public void OnButtonClicked()
	{
		mMuted = !mMuted;

		if (mMuted)
		{
			AudioClipManager.Instance.EffectVolume = 0f;
			AudioClipManager.Instance.SaveEffectVolume();
			mButton.normalSprite = offSpriteDefault;
			mButton.pressedSprite = offSpriteTouched;
		}
		else
		{
			AudioClipManager.Instance.EffectVolume = 1f;
			AudioClipManager.Instance.SaveEffectVolume();
			mButton.normalSprite = onSpriteDefault;
			mButton.pressedSprite = onSpriteTouched;
		}
	}
}

/*
 * Shows the first tutorial text until the game is unpaused, then fades it out and destroys it. If
 * the tutorial was already viewed, the object is destroyed at Start. Init runs from Start or from
 * the first unpause, whichever comes first, and mInitialized keeps it to once.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class InitialTutorialMessage : MonoBehaviour
{
	private UILabel mLabel;
	private Coroutine mFadeRoutine;
	private bool mInitialized;
	
	// Use this for initialization
	void Start ()
	{
		if (GameData.tutorialViewed == true)
		{
			NGUITools.Destroy(gameObject);
		}
		else if (!mInitialized)
		{ 
			Init();
		}
	}

	private void Init()
	{
		mLabel = GetComponent<UILabel>();
		mLabel.text = Localization.Get("TUTORIAL_TEXT_0");
		mLabel.color = GameManager.Instance.fieldSettings.tileSet.textColor;
		mInitialized = true;
	}

	void OnEnable()
	{
		Messenger.AddListener(EventStrings.GAME_UNPAUSED, OnUnpause);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener(EventStrings.GAME_UNPAUSED, OnUnpause);
	}

	void OnUnpause()
	{
		if (!mInitialized)
		{
			Init();
		}

		if (mFadeRoutine == null)
		{
			mFadeRoutine = StartCoroutine(FadeOut());
		}
	}

	IEnumerator FadeOut()
	{
		while (mLabel.alpha > 0)
		{
			// Alpha drops by 1 per second, so fully opaque text fades in about one second.
			mLabel.alpha -= 1 * Time.deltaTime;
			yield return 0;
		}

		NGUITools.Destroy(gameObject);
		mFadeRoutine = null;
	}
}

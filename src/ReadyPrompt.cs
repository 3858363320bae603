using UnityEngine;

public class ReadyPrompt : MonoBehaviour
{
	public UISprite countSprite;
	private Transform mTransform;

	/// <summary>
	/// Registered in Awake and removed in OnDestroy, so the prompt still hears unpause while
	/// disabled.
	/// </summary>
	void Awake()
	{
		Messenger.AddListener(EventStrings.GAME_UNPAUSED, OnUnpause);
	}

	void OnDestroy()
	{
		Messenger.RemoveListener(EventStrings.GAME_UNPAUSED, OnUnpause);
	}

	// Use this for initialization
	void Start()
	{
		mTransform = transform;
	}

	// Update is called once per frame
	void Update()
	{
		// Once it is offscreen, destroy it
		if (mTransform.position.y < -1.5f)
		{
			NGUITools.Destroy(gameObject);
		}
	}

	void OnUnpause()
	{
		countSprite.spriteName = "header_intro_go";
		TweenAlpha.Begin(countSprite.gameObject, 0.3f, 1f);
	}
}

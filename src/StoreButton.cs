/*
 * Opens the store scene. On Start it shows the badge when StoreData reports something affordable
 * and registers the stinger. A click loads the store with the click sound, plays the stinger 0.01
 * seconds later, broadcasts onNewGameStart and disables the collider.
 */
using UnityEngine;

public class StoreButton : MonoBehaviour
{
	[SerializeField]
	GameObject badge;

	public ExtendedAudioClip stingerSound;
	public void Start() {
		if (badge != null) {
			badge.SetActive(StoreData.CanAffordSomething);
		}

		if(stingerSound != null && stingerSound.clip != null) {
			AudioClipManager.Instance.AddMusic(stingerSound);
		}
	}

	public void OnButtonClicked()
	{
		if (!GameManager.Instance.LoadLevelWithSoundEffect("store", GameManager.Instance.buttonClickSound))
			return;

		// Skipped when no stinger or clip is assigned, matching the registration check in Start.
		if (stingerSound != null && stingerSound.clip != null)
			StartCoroutine(Extensions.DelayedAction(0.01f, () => AudioClipManager.Instance.PlayMusic(stingerSound)));

		Messenger.Broadcast("onNewGameStart");

		Collider collider = GetComponent<BoxCollider>();
		if (collider == null)
		{
			Collider2D collider2d = GetComponent<BoxCollider2D>();
			if (collider2d != null)
				collider2d.enabled = false;
		}
		else
			collider.enabled = false;
	}
}

/*
 * Once the tutorial has been viewed, a click loads the powerup select scene and plays a registered
 * stinger 0.01 seconds after the load call. Otherwise it goes straight to the game scene and
 * broadcasts onNewGameStart. In both cases a successful load disables the button's collider.
 */
using UnityEngine;

public class PowerupSelectButton : MonoBehaviour
{
	public ExtendedAudioClip stingerSound;
	private void Start(){
		if(stingerSound != null && stingerSound.clip != null)
			AudioClipManager.Instance.AddMusic(stingerSound);
	}
	public void OnButtonClicked()
	{
		// A null tutorialViewed counts as not viewed.
		if(GameData.tutorialViewed.GetValueOrDefault())
		{
			if (!GameManager.Instance.LoadLevelWithSoundEffect("powerupselect", GameManager.Instance.buttonClickSound))
				return;

			if (stingerSound != null && stingerSound.clip != null)
				StartCoroutine(Extensions.DelayedAction(0.01f, () => AudioClipManager.Instance.PlayMusic(stingerSound)));
			
		}else
		{
			if (!GameManager.Instance.LoadLevelWithSoundEffect("game", GameManager.Instance.buttonClickSound))
				return;
			Messenger.Broadcast("onNewGameStart");
		}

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

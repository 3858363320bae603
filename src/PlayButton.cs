/*
 * Starts a new game: unmarks the menu loop for keeping across loads, loads the game scene with the
 * click sound and, if that succeeds, broadcasts onNewGameStart.
 */
using UnityEngine;

public class PlayButton : MonoBehaviour
{
	public void OnButtonClicked()
	{
		AudioClipManager.Instance.StopSavingWhenStoppingAllMusic("nasty_goats_musicloopv1");

		if (!GameManager.Instance.LoadLevelWithSoundEffect("game", GameManager.Instance.buttonClickSound))
			return;

		Messenger.Broadcast("onNewGameStart");

		// Disables whichever box collider is present, 3D or 2D, to block further clicks.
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

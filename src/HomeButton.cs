/*
 * Loads the main scene, or GameManager's previous level, with the click sound. The 2D collider is
 * disabled only when the load call succeeds, which blocks repeat clicks.
 */
using UnityEngine;

public class HomeButton : MonoBehaviour
{
	public void OnButtonClicked()
	{
		if (!GameManager.Instance.LoadLevelWithSoundEffect("main", GameManager.Instance.buttonClickSound))
			return;

		GetComponent<Collider2D>().enabled = false;
	}
	public void GoToPreviousLevel()
	{
		if (!GameManager.Instance.LoadLevelWithSoundEffect(GameManager.Instance.previousLevel, GameManager.Instance.buttonClickSound))
			return;

		GetComponent<Collider2D>().enabled = false;
	}
}

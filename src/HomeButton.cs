using UnityEngine;

public class HomeButton : MonoBehaviour
{
	public void OnButtonClicked()
	{
		if (!MonoBehaviourSingleton<GameManager>.Instance.LoadLevelWithSoundEffect("main", MonoBehaviourSingleton<GameManager>.Instance.buttonClickSound))
			return;

		GetComponent<Collider2D>().enabled = false;
	}
	public void GoToPreviousLevel()
	{
		if (!MonoBehaviourSingleton<GameManager>.Instance.LoadLevelWithSoundEffect(MonoBehaviourSingleton<GameManager>.Instance.previousLevel, MonoBehaviourSingleton<GameManager>.Instance.buttonClickSound))
			return;

		GetComponent<Collider2D>().enabled = false;
	}
}

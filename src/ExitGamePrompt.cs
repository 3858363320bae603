/*
 * Toggles an exit prompt with Escape: it opens only while hidden and no listed panel is visible,
 * any Escape hides it again, and Yes quits the application.
 */
using UnityEngine;

public class ExitGamePrompt : MonoBehaviour
{
	public UIPanel promptPanel;
	public UIPanel[] otherPanels;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (promptPanel.alpha == 0)
			{
				bool disable = true;
				for (int i = 0; i < otherPanels.Length; i++)
				{
					if (otherPanels[i].alpha > 0)
					{
						disable = false;
						break;
					}
				}
				if (disable)
				{
					promptPanel.alpha = 1;
					AudioClipManager.Instance.PlayEffect("nggs_selectionv7", true);
				}
			}
			else
			{
				promptPanel.alpha = 0;
			}
		}
	}

	public void OnYesClicked()
	{
		Application.Quit();
	}
	public void OnNoClicked()
	{
		promptPanel.alpha = 0f;
	}
}

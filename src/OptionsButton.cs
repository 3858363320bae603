using UnityEngine;

/// <summary>
/// Shows or hides the options panel by setting its alpha.
/// </summary>
public class OptionsButton : MonoBehaviour
{
	[SerializeField]
	UIPanel optionsPanel;

	public void OpenPanel()
	{
		optionsPanel.alpha = 1f;
	}
	public void ClosePanel()
	{
		optionsPanel.alpha = 0f;
	}
}

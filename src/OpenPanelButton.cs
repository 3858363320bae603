/*
 * Shows the assigned panel on click by setting its alpha to one.
 */
using UnityEngine;

public class OpenPanelButton : MonoBehaviour
{
	[SerializeField]
	UIPanel creditsPanel;

	public void OnButtonClicked()
	{
		creditsPanel.alpha = 1f;
	}
}

/*
 * Hides the assigned panel on click by setting its alpha to zero.
 */
using UnityEngine;

public class ClosePanelButton : MonoBehaviour
{
	[SerializeField]
	UIPanel creditsPanel;

	public void OnButtonClicked()
	{
		creditsPanel.alpha = 0f;
	}
}

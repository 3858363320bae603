/*
 * On click, sets GameData to force the tutorial and clears the available pickups.
 */
using UnityEngine;

public class HowToPlayButton : MonoBehaviour
{
	public void OnButtonClicked()
	{
		GameData.forcedTutorial = true;
		GameData.availablePickups = Enums.PickupType.NONE;
	}
}

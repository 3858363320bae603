/*
 * Shows one powerup on the select screen. Setup fills the icon and price from a
 * PowerupData.PowerupInfo. A click toggles selection through PowerupSelectScreen, depending on
 * whether the background sprite name contains "selected".
 */
using UnityEngine;

public class PowerupButton : MonoBehaviour
{
	#region Variables
	[SerializeField]
	GameObject priceContainer;

	[SerializeField]
	UILabel priceLabel;

	[SerializeField]
	UISprite background;

	public UISprite sprite;

	PowerupData.PowerupInfo powerup;
	PowerupSelectScreen powerupSelectScreen;
	#endregion

	public void Setup(PowerupData.PowerupInfo powerup, PowerupSelectScreen powerupSelectScreen)
	{
		this.powerup = powerup;
		this.powerupSelectScreen = powerupSelectScreen;

		sprite.spriteName = this.powerup.icon;
		
		priceLabel.text = this.powerup.priceToUnlock.ToString();
	}

	public string GetDescription()
	{
		return powerup.description;
	}

	public void OnButtonClicked()
	{
		// The background sprite name doubles as the selected state, which SetSelected sets.
		if (!background.spriteName.Contains("selected"))
			powerupSelectScreen.SelectPowerup(powerup, this);
		else
			powerupSelectScreen.RemovePowerup();
	}
	public void SetSelected(bool selected)
	{
		// Selected buttons fade to half alpha and hide their price.
		TweenAlpha.Begin(gameObject, 0.1f, selected ? 0.5f : 1f);
		priceContainer.SetActive(!selected);
		
		if (selected && !background.spriteName.Contains("selected"))
			background.spriteName += "_selected";
		else if (!selected)
			background.spriteName = background.spriteName.Replace("_selected", string.Empty);
	}
}

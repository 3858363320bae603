using UnityEngine;

/// <summary>
/// The prefab of the power-up select screen: one button of its grid.
/// </summary>
public static partial class Assets
{
	private static GameObject mPowerupButtonPrefab;

	/// <summary>
	/// A power-up of the grid: its background takes the click (through a UIEventTrigger, so that
	/// the screen can tell a selected button by its name), with the power-up's icon and its price.
	/// </summary>
	public static GameObject PowerupButtonPrefab
	{
		get
		{
			if (mPowerupButtonPrefab == null)
			{
				mPowerupButtonPrefab = Prefab("PowerupButton");
				UISprite icon = Stage.Sprite(mPowerupButtonPrefab, "Icon", "powerup_boost", 0f, 10f, 140, 140, 3);
				GameObject price = Stage.Child(mPowerupButtonPrefab, "Price", 0f, -70f);
				UILabel priceLabel = Stage.Label(price, "PriceLabel", "0", 0f, 0f, 4);

				UISprite background = mPowerupButtonPrefab.AddComponent<UISprite>();
				background.spriteName = "powerup_button";
				background.width = 180;
				background.height = 180;
				background.depth = 2;
				mPowerupButtonPrefab.AddComponent<BoxCollider>().size = new Vector3(180f, 180f, 1f);
				PowerupButton button = mPowerupButtonPrefab.AddComponent<PowerupButton>();
				button.sprite = icon;
				Stage.Set(button, "priceContainer", price);
				Stage.Set(button, "priceLabel", priceLabel);
				Stage.Set(button, "background", background);
				mPowerupButtonPrefab.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(button, "OnButtonClicked"));
			}
			return mPowerupButtonPrefab;
		}
	}
}

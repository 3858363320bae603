using UnityEngine;

/// <summary>
/// The store's prefab: one item of its grid.
/// </summary>
public static partial class Assets
{
	private static GameObject mItemButtonPrefab;

	/// <summary>
	/// An item of the store's grid: the whole cell takes the click, over a plate (whose sprite name
	/// gains "_selected" while the item is equipped), the item's icon, an environment's name, the
	/// tick of an owned item and, while the item is locked, a lock with its price.
	/// </summary>
	public static GameObject ItemButtonPrefab
	{
		get
		{
			if (mItemButtonPrefab == null)
			{
				mItemButtonPrefab = Prefab("ItemButton");
				UISprite plate = Stage.Sprite(mItemButtonPrefab, "Plate", "item_plate", 0f, 0f, 180, 180, 1);
				UISprite icon = Stage.Sprite(mItemButtonPrefab, "Icon", string.Empty, 0f, 10f, 160, 160, 2);
				UILabel name = Stage.Label(mItemButtonPrefab, "Name", string.Empty, 0f, -40f, 3);
				UISprite checkmark = Stage.Sprite(mItemButtonPrefab, "Checkmark", "checkmark", 60f, 60f, 50, 50, 3);
				GameObject price = Stage.Child(mItemButtonPrefab, "Price", 0f, -70f);
				Stage.Sprite(price, "Lock", "icon_lock", -60f, 0f, 40, 40, 4);
				UILabel priceLabel = Stage.Label(price, "PriceLabel", "0", 10f, 0f, 4);

				UIWidget cell = mItemButtonPrefab.AddComponent<UIWidget>();
				cell.width = 180;
				cell.height = 180;
				cell.depth = 1;
				mItemButtonPrefab.AddComponent<BoxCollider>().size = new Vector3(180f, 180f, 1f);
				UIButton button = mItemButtonPrefab.AddComponent<UIButton>();
				ItemButton item = mItemButtonPrefab.AddComponent<ItemButton>();
				Stage.Set(item, "priceContainer", price);
				Stage.Set(item, "priceLabel", priceLabel);
				Stage.Set(item, "nameLabel", name);
				Stage.Set(item, "sprite", icon);
				Stage.Set(item, "plateSprite", plate);
				Stage.Set(item, "checkmark", checkmark);
				Stage.OnClick(button, item, "OnButtonClicked");
			}
			return mItemButtonPrefab;
		}
	}
}

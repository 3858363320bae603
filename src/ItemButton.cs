/*
 * Drives one store item tile. Setup fills the icon, name and price from a StoreData.ItemInfo. A
 * click sends a locked item to the purchase screen and selects an unlocked one through
 * StoreScreen. Unlock saves the item's unlocked flag under its name with a "_locked" suffix and
 * swaps the price for a checkmark. Purchased, passed to the purchase screen as its callback,
 * unlocks the item and then selects it.
 */
using UnityEngine;
using System.Globalization;

public class ItemButton : MonoBehaviour
{
	#region Variables

	[SerializeField]
	GameObject priceContainer;

	[SerializeField]
	UILabel priceLabel, nameLabel;

	[SerializeField]
	UISprite sprite, plateSprite, checkmark;

	public StoreData.ItemType itemType;

	StoreData.ItemInfo item;
	StoreScreen storeScreen;
	ItemPurchaseScreen itemPurchaseScreen;

	#endregion

	public StoreData.ItemInfo Item
	{
		get
		{
			return item;
		}
	}

	public void Setup(StoreData.ItemType itemType, StoreData.ItemInfo item, StoreScreen storeScreen, ItemPurchaseScreen itemPurchaseScreen)
	{
		this.item = item;
		this.storeScreen = storeScreen;
		this.itemPurchaseScreen = itemPurchaseScreen;
		this.itemType = itemType;

		// change content based on item type
		sprite.spriteName = this.item.icon;
		// Environment icons are halved from their native size, grown by 2 pixels and raised; for
		// example, a 200x100 sprite becomes 102x52.
		if (itemType == StoreData.ItemType.ENVIRONMENT)
		{
			sprite.MakePixelPerfect();
			sprite.width = Mathf.RoundToInt(sprite.width * 0.5f);
			sprite.height = Mathf.RoundToInt(sprite.height * 0.5f);
			sprite.width += 2;
			sprite.height += 2;
			sprite.cachedTransform.localPosition = new Vector3(0f, 38f, 0f);
			nameLabel.enabled = true;
			// A tileset name that matches none of these leaves nameLabel's existing text in place.
			if (item.tileset.Equals("AlaskaTileSet"))
			{
				nameLabel.text = Localization.Get("ENV_ARCTIC");
			}
			else if (item.tileset.Equals("JurassicTileSet"))
			{
				nameLabel.text = Localization.Get("ENV_JURASSIC");
			}
			else if (item.tileset.Equals("ApocalypticTileSet"))
			{
				nameLabel.text = Localization.Get("ENV_WASTELAND");
			}
			else if (item.tileset.Equals("MoonTileSet"))
			{
				nameLabel.text = Localization.Get("ENV_MOON");
			}
			else if (item.tileset.Equals("TokyoTileSet"))
			{
				nameLabel.text = Localization.Get("ENV_TOKYO");
			}
		}
		else
		{
			// Non-environment prefabs may leave nameLabel unassigned; only this branch allows for
			// that.
			if (nameLabel != null) nameLabel.enabled = false;
		}

		if (this.item.locked)
		{
			priceLabel.text = this.item.priceToUnlock.ToString("N0", CultureInfo.CurrentCultureInfo);
			checkmark.enabled = false;
		}
		else
		{
			// Also rewrites the saved unlocked flag each time an already unlocked item is set up.
			Unlock();
		}
	}

	private void Unlock()
	{
		SecurePlayerPrefs.SetBool(item.name + "_locked", false, "SECURE_PREFS_KEY_PLACEHOLDER");
		priceContainer.SetActive(false);
		checkmark.enabled = true;
	}

	private void Purchased()
	{
		Unlock();
		storeScreen.SelectItem(item, this, itemType);
	}

	public string GetDescription()
	{
		return item.name;
	}

	public void OnButtonClicked()
	{
		if (item.locked)
		{
			// The purchase screen opens either way; affordability only changes which sound plays.
			if (!item.canAfford)
			{
				AudioClipManager.Instance.PlayEffect("nggs_nomoneyv1", true);
			}
			else
			{
				AudioClipManager.Instance.PlayEffect(storeScreen.itemSelectedSound, true);
			}
			itemPurchaseScreen.Show(item, itemType, new Callback(Purchased));
		}
		else
		{
			storeScreen.SelectItem(item, this, itemType);
			AudioClipManager.Instance.PlayEffect(storeScreen.itemSelectedSound, true);
		}
	}
	public void SetSelected(bool selected)
	{
		// The Contains check stops repeated selection from appending the suffix twice, and
		// deselecting strips every "_selected" occurrence.
		if (selected && !plateSprite.spriteName.Contains("selected"))
			plateSprite.spriteName += "_selected";
		else if (!selected)
			plateSprite.spriteName = plateSprite.spriteName.Replace("_selected", string.Empty);
	}
}

/*
 * Confirmation panel for buying a store item. Show fills in the price, affordability, environment
 * sprite and a preview character wearing the item, then reveals the panel through its alpha.
 * YesButtonPressed deducts coins, saves, runs the success callback, hides the panel and reports
 * the purchase.
 */
using UnityEngine;
using System.Globalization;
using System.Collections.Generic;

[RequireComponent(typeof(UIPanel))]
public class ItemPurchaseScreen : MonoBehaviour 
{
	public bool isVisible
	{
		// Visibility follows the panel alpha, which Show sets to 1 and Hide sets to 0.
		get { return panel.alpha > 0; }
	}

	[SerializeField] UILabel priceLabel;
	[SerializeField] UIButton purchaseButton;
	[SerializeField] CoinsBankLabel bankLabel;
	[SerializeField] ExtendedAudioClip buySound;

	[SerializeField] Character character;
	[SerializeField] GameObject characterObject;
	[SerializeField] UISprite environmentSprite;

	UIPanel panel;
	StoreData.ItemInfo item;
	StoreData.ItemType type;
	Callback callback;

	void Awake()
	{
		panel = GetComponent<UIPanel>();
		AudioClipManager.Instance.AddEffect(buySound);
	}

	public void Show(StoreData.ItemInfo item, StoreData.ItemType type, Callback success)
	{
		this.item = item;
		this.type = type;
		// Formats the price with group separators and no decimals in the current culture, for
		// example 12500 as 12,500.
		priceLabel.text = this.item.priceToUnlock.ToString("N0", CultureInfo.CurrentCultureInfo);
		callback = success;
		purchaseButton.isEnabled = this.item.canAfford;
		environmentSprite.spriteName = this.item.largeIcon;
		
		// The preview character is shown only for items without a tileset.
		characterObject.SetActive(this.item.tileset == string.Empty);

		character.StopCoroutine("BleatRandomly");
		// An icon that is a character key previews that character; any other item uses the store's
		// current character.
		character.info = CharacterData.Characters.ContainsKey(item.icon) ? CharacterData.Characters[item.icon] : StoreScreen.CurrentCharacter.info;
		
		// A slot shows the item when its icon has that slot's prefix and a default wearable
		// otherwise, so only the item being bought is changed.
		character.SetHeadwearWearable(item.icon.StartsWith("wear_head") ? item.icon : "acc_hat01", true);
		character.SetEyewearWearable(item.icon.StartsWith("wear_eye") ? item.icon : "acc_glasses01", true);
		character.SetMiscWearable(item.icon.StartsWith("wear_misc") ? item.icon : "acc_mask01", true);

		panel.alpha = 1;
	}

	public void Hide ()
	{
		panel.alpha = 0;
	}

	public void YesButtonPressed()
	{
		if(item.canAfford)
		{
			AudioClipManager.Instance.PlayEffect(buySound, true);
			// Coins are deducted and saved before the callback runs, so the callback sees the new
			// balance.
			GameData.coins -= item.priceToUnlock;
			bankLabel.UpdateValue();
			GameData.Save();
			if(callback != null) callback.Invoke();
			Hide();
			
			Dictionary<string, string> info = new Dictionary<string, string>();
	
					
			string theme = string.Empty;
			
			// Maps the item type to the name sent with the event; any unlisted type sends an empty
			// string.
			switch(type)
			{
			case StoreData.ItemType.ENVIRONMENT:
				theme = "Environment";
				break;
				
			case StoreData.ItemType.EYEWEAR:
				theme = "Eyewear";
				break;
				
			case StoreData.ItemType.HEADWEAR:
				theme = "Headwear";
				break;
				
			case StoreData.ItemType.MISC:
				theme = "Misc";
				break;

			case StoreData.ItemType.GOAT:
				theme = "Goat";
				break;
				
			default:
				theme = string.Empty;
				break;
			}
			
			info.Add("dortatianastygoats.itemType", theme);
			info.Add("dortatianastygoats.itemName", item.name);
			info.Add("dortatianastygoats.appVersion", "Version " + RuntimePlayerSettings.bundleVersion + "." + RuntimePlayerSettings.androidVersionCode);

			Omniture.TrackAction("Item Purchased", info);
		}
	}

	public void NoButtonPressed()
	{
		AudioClipManager.Instance.PlayEffect("nggs_slide_selectionv2", true);
	}
}

/*
 * Runs the screen where the player picks power-ups before a round. Start builds one button per
 * unlocked power-up. Each button calls SelectPowerup, which fills the first free slot, charges a
 * working coin count and animates the icon into place. RemovePowerup empties a slot and refunds
 * its price, and UpdateCost keeps the total label in step after either change. The coins and the
 * chosen pickup flags reach GameData only when PlayUsingPowerups runs, so leaving by Escape keeps
 * the saved coin balance as it was.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class PowerupSelectScreen : MonoBehaviour 
{
	[SerializeField] GameObject         powerupPrefab;
	[SerializeField] UIGrid             powerupGrid;
	[SerializeField] UIPanel            notEnoughCurrencyScreen;
	[SerializeField] UILabel            descriptionLabel;
	[SerializeField] UILabel            costLabel;
	[SerializeField] CoinsBankLabel     coinBankLevel;
	[SerializeField] UIWrapContent      gridWrapContent;
	[SerializeField] UIScrollView       scrollView;
	[SerializeField] UISprite[]         selectedPowerupIcons;
	[SerializeField] UIWidget[]         selectedPowerupSlots;
	[SerializeField] ExtendedAudioClip[] selectPowerupVO;
	
	/// <summary>
	/// Taken from the grid in Awake; OnEnable subscribes to its events, so Awake must run first.
	/// </summary>
	UICenterOnChild       centerOnChild;
	/// <summary>
	/// Each slot is null while empty; its index matches selectedPowerupIcons and
	/// selectedPowerupButtons.
	/// </summary>
	PowerupData.PowerupInfo[] selectedPowerups;
	PowerupButton[]           selectedPowerupButtons;
	
	/// <summary>
	/// Working balance for this screen: purchases and refunds change only this value until
	/// PlayUsingPowerups writes it back to GameData.
	/// </summary>
	int mCoins;

	void Update()
	{
		// Escape first hides the not-enough-coins panel if it is visible, and only otherwise
		// leaves to the main level.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(notEnoughCurrencyScreen.alpha > 0f)
			{
				notEnoughCurrencyScreen.alpha = 0f;
			}
			else
			{
				GameManager.Instance.LoadLevel("main", 0f);
			}
		}
	}
	
	void Awake()
	{
		mCoins = GameData.coins;
		centerOnChild = powerupGrid.GetComponent<UICenterOnChild>();
		
		// Clears the pickup flags so nothing from an earlier run counts until PlayUsingPowerups
		// sets them again.
		GameData.availablePickups = Enums.PickupType.NONE;
		
		// Both slot arrays take their size from the icon array, so the number of icons sets the
		// number of slots.
		selectedPowerups = new PowerupData.PowerupInfo[selectedPowerupIcons.Length];
		selectedPowerupButtons = new PowerupButton[selectedPowerupIcons.Length];
		
		AudioClipManager.Instance.AddEffect(selectPowerupVO);
		
		// Setup Empty Icons
		for(int i = 0; i < selectedPowerupIcons.Length; i++)
		{
			selectedPowerupIcons[i].spriteName = string.Empty;
		}
		
		UpdateCost();
	}
	
	void OnEnable()
	{
		centerOnChild.onCenter         += ClearDescription;
		centerOnChild.onFinished       += SetDescription;
		scrollView.onDragStarted       += ClearDescriptionOnScrollStart;
	}
	
	void OnDisable()
	{
		centerOnChild.onCenter         -= ClearDescription;
		centerOnChild.onFinished       -= SetDescription;
		scrollView.onDragStarted       -= ClearDescriptionOnScrollStart;
	}
	
	void SetDescription()
	{
		// Runs once centering finishes, after ClearDescription blanked the text when centering
		// began.
		descriptionLabel.text = centerOnChild.centeredObject.GetComponent<PowerupButton>().GetDescription();
	}
	
	void SetDescriptionWithPowerupButton(PowerupButton pb)
	{
		descriptionLabel.text = pb.GetDescription();
	}
	
	void ClearDescriptionOnScrollStart()
	{
		descriptionLabel.text = string.Empty;
		AudioClipManager.Instance.PlayEffect("nggs_slide_selectionv1", true);
	}
	
	void ClearDescription(GameObject go)
	{
		descriptionLabel.text = string.Empty;
	}
	
	IEnumerator Start()
	{
		foreach(KeyValuePair<string, PowerupData.PowerupInfo> entry in PowerupData.Powerups)
		{
			if(!entry.Value.locked)
			{
				PowerupButton powerup = NGUITools.AddChild(powerupGrid.gameObject, powerupPrefab).GetComponent<PowerupButton>();
				powerup.Setup(entry.Value, this);
				
				// Padding the price to ten digits makes alphabetical order follow price. For
				// example, 250 gives "0000000250 - …", which sorts before 1000 as "0000001000 -
				// …"; SortAlphabetically below relies on this.
				powerup.gameObject.name = entry.Value.priceToUnlock.ToString("D10") + " - " + entry.Value.name;
			}
		}
		
		powerupGrid.Reposition();
		gridWrapContent.SortAlphabetically();
		
		descriptionLabel.text = string.Empty;
		
		AudioSource source = AudioClipManager.Instance.GetMusic("Nasty Goat splash stingerv1");
		
		// Waits until the stinger stops before starting the looping track, checking once per
		// frame.
		while(source.isPlaying)
			yield return null;
		
		AudioClipManager.Instance.PlayMusic("Nasty Goats alt version v1",     0f);
	}
	
	public void RemovePowerup()
	{
		// Only the last character of the triggering object's name is read, so a slot can be named
		// only by one digit, 0 to 9.
		int slot = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1, 1));
		
		// An empty slot has nothing to give back.
		if(slot != -1 && selectedPowerups[slot] != null)
		{
			// Refunds the full price that SelectPowerup subtracted for this slot.
			mCoins += selectedPowerups[slot].priceToUnlock;
			coinBankLevel.UpdateValue(mCoins);
			
			selectedPowerups[slot] = null;
			selectedPowerupIcons[slot].spriteName = string.Empty;
			
			if(selectedPowerupButtons[slot] != null)
				selectedPowerupButtons[slot].SetSelected(false);
			selectedPowerupButtons[slot] = null;
		}
		
		UpdateCost();
		
		AudioClipManager.Instance.PlayEffect("nggs_selectionv6", true);
	}
	
	public void SelectPowerup(PowerupData.PowerupInfo powerup, PowerupButton selected)
	{
		SetDescriptionWithPowerupButton(selected);
		
		// Takes the lowest-index empty slot. If every slot is full, only the description changes.
		int slot = -1;
		for(int i = 0; i < selectedPowerups.Length; i++)
		{
			if(selectedPowerups[i] == null)
			{
				slot = i;
				break;
			}
		}
		
		if(slot != -1)
		{
			// The price is checked before anything is written, so a refused purchase leaves the
			// slots and the balance as they were.
			if(powerup.priceToUnlock > mCoins)
			{
				notEnoughCurrencyScreen.alpha = 1f;
				AudioClipManager.Instance.PlayEffect("nggs_nomoneyv1", true);
				return;
			}
			
			selected.name = "slot_" + slot;
			
			selectedPowerups[slot] = powerup;
			
			// Animate on to the selected powerup icon
			selectedPowerupIcons[slot].spriteName = powerup.icon;
			selectedPowerupButtons[slot] = selected;
			selectedPowerupButtons[slot].SetSelected(true);
			
			Vector3 pos = selectedPowerupSlots[slot].cachedTransform.position;
			
			// Saves the slot icon's own size before it is overwritten; the tweens below use these
			// saved values to restore it.
			int height = selectedPowerupIcons[slot].height;
			int width = selectedPowerupIcons[slot].width;
			
			// The icon first snaps to the size and position of the pressed button's sprite, then
			// tweens over 0.25 s to the slot's position and its saved size.
			selectedPowerupIcons[slot].height = selectedPowerupButtons[slot].sprite.height;
			selectedPowerupIcons[slot].width = selectedPowerupButtons[slot].sprite.width;
			
			selectedPowerupIcons[slot].transform.position = selectedPowerupButtons[slot].sprite.transform.position;
			
			TweenPosition.Begin(selectedPowerupIcons[slot].gameObject, 0.25f, pos, true);      
			TweenHeight.Begin(selectedPowerupIcons[slot], 0.25f, height);
			TweenWidth.Begin(selectedPowerupIcons[slot], 0.25f, width);
			
			AudioClipManager.Instance.PlayEffect("nggs_select_powerupv1", true);
			Announcer.PlayAnnouncementOverride(selectPowerupVO.GetRandomElement().referenceName, null);
			
			mCoins -= powerup.priceToUnlock;
			coinBankLevel.UpdateValue(mCoins);
			
			UpdateCost();
		}
	}
	
	public void UpdateCost()
	{
		int cost = 0;
		
		for(int i = 0; i < selectedPowerups.Length; i++)
		{
			if(selectedPowerups[i] != null)
			{
				cost += selectedPowerups[i].priceToUnlock;
			}
		}
		
		// An empty selection shows a blank label rather than 0.
		costLabel.text = cost > 0 ? cost.ToString("N0", CultureInfo.CurrentCultureInfo) : string.Empty;
	}
	
	public void PlayUsingPowerups()
	{
		// Rebuilt from scratch so that only the types still in slots are set; each type is ORed in
		// as a flag.
		GameData.availablePickups = Enums.PickupType.NONE;
		
		for(int i = 0; i < selectedPowerups.Length; i++)
		{
			if(selectedPowerups[i] != null)
			{
				PowerupData.PowerupInfo p = selectedPowerups[i];
				
				GameData.availablePickups |= p.type;
				
				// Enum.GetName returns null for a value with no single named member, and such a
				// type is left out of tracking.
				string name = Enum.GetName(typeof(Enums.PickupType), p.type);
				if(name != null)
				{
					Dictionary<string, string> omniData = new Dictionary<string, string>(2);
					omniData.Add("dortatianastygoats.powerUpName",  name);
					omniData.Add("dortatianastygoats.appVersion",   "Version " + RuntimePlayerSettings.bundleVersion + "." + RuntimePlayerSettings.androidVersionCode); 
					
					Omniture.TrackAction("Power Up Collected", omniData);
				}
			}
		}
		
		GameData.coins = mCoins;
		GameData.Save();
		GameData.coinsEarned = false;
	}
}

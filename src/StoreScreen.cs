/*
 * Builds and runs the item store. It fills an NGUI grid with buttons for environments, goats and
 * three kinds of wearables, and marks the saved choice of whichever spawned character is selected.
 * When a button is picked, it applies, saves and announces the new choice. Choices live in
 * SecurePlayerPrefs under keys like character1-headwear, character2 or environment, so
 * SelectCharacter reads back what SelectItem wrote. Picking an environment reloads the store
 * scene; the scroll offset and the voice-over coroutine sit in static fields so they carry across
 * that reload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class StoreScreen : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; CurrentCharacter reads through it, so it is null until a store has woken.
    /// </summary>
    static StoreScreen    instance        = null;
    /// <summary>
    /// -1 means there is no scroll offset to restore; otherwise it holds the scroll view's y, saved
    /// just before an environment reload.
    /// </summary>
    static float          gridScrollPosition = -1;
    public static Character CurrentCharacter { get { return instance.currentSelectedCharacter; } }
    [SerializeField]
    private GameObject    itemPrefab      = null;
    [SerializeField]
    private UIGrid        itemsGrid       = null;
    [SerializeField]
    private UIPanel       itemsPanel      = null;
    [SerializeField]
    private UIScrollView  itemsScrollView = null;
    [SerializeField]
    private ItemPurchaseScreen confirmPurchaseScreen    = null;
    [SerializeField]
    private CoinsBankLabel coinBankLevel          = null;
    [SerializeField]
    private GameObject    sectionGlow     = null;
    private List<ItemButton>    currentItemButtons  = new List<ItemButton>();
    private Character     currentSelectedCharacter = null;
    public ExtendedAudioClip itemSelectedSound;
    public ExtendedAudioClip environmentPrefix;
    public ExtendedAudioClip characterPrefix;
    public ExtendedAudioClip tundraVO;
    public ExtendedAudioClip jurassicVO;
    public ExtendedAudioClip postApocalypticVO;
    public ExtendedAudioClip moonVO;
    public ExtendedAudioClip tokyoVO;
    public ExtendedAudioClip[] characterVO;
    // Static, as the store reloads on each environment pick and the routine outlives the screen.
    private static Coroutine mEnvironmentVORoutine = null;
    //===================================================================
    // Unity Methods
    //===================================================================
    void Update()
    {
        // Escape first closes an open purchase prompt as a "no". Otherwise it leaves the store,
        // going to main instead of back to gameover.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (confirmPurchaseScreen.isVisible)
            {
                confirmPurchaseScreen.NoButtonPressed();
                confirmPurchaseScreen.Hide();
            }
            else
            {
                GameManager.Instance.LoadLevel(GameManager.Instance.previousLevel != "gameover" ? GameManager.Instance.previousLevel : "main");
            }
        }
    }
    void Awake()
    {
        instance                = this;

        // Registers every clip with the manager so later calls can find them by reference name, as
        // SelectItem and WaitForClipToEnd do.
        AudioClipManager acm = AudioClipManager.Instance;
        acm.AddEffect(itemSelectedSound);
        acm.AddEffect(environmentPrefix);
        acm.AddEffect(characterPrefix);
        acm.AddEffect(characterVO);

        acm.AddEffect(tundraVO);
        acm.AddEffect(jurassicVO);
        acm.AddEffect(postApocalypticVO);
        acm.AddEffect(moonVO);
        acm.AddEffect(tokyoVO);
    }
    IEnumerator Start()
    {
        currentSelectedCharacter                    = CharacterSpawner.Current.spawnedCharacter1;
        // Clicks on either spawned character call SelectCharacter by name through the event
        // delegate, so renaming that method breaks the link.
        UIEventTrigger trigger                      = CharacterSpawner.Current.spawnedCharacter1.gameObject.AddComponent<UIEventTrigger>();
        trigger.onClick.Add(new EventDelegate(this, "SelectCharacter"));
        trigger                                     = CharacterSpawner.Current.spawnedCharacter2.gameObject.AddComponent<UIEventTrigger>();
        trigger.onClick.Add(new EventDelegate(this, "SelectCharacter"));

        // Each button's name gets a section prefix ahead of the item name. The three wearable
        // kinds share one prefix, so if the grid orders by name they fall into one mixed section.
        AddToItemList(StoreData.ItemType.ENVIRONMENT, StoreData.Environments, "00000 - ");
        AddToItemList(StoreData.ItemType.GOAT, StoreData.Goats, "11111 - ");
        AddToItemList(StoreData.ItemType.EYEWEAR, StoreData.EyewearWearables, "22222 - ");
        AddToItemList(StoreData.ItemType.HEADWEAR, StoreData.HeadwearWearables, "22222 - ");
        AddToItemList(StoreData.ItemType.MISC, StoreData.MiscWearables, "22222 - ");

        // Waits one frame so the new buttons exist before the grid lays them out and the scroll
        // view resets.
        yield return null;

        itemsGrid.Reposition();
        itemsScrollView.ResetPosition();
        // Restores the offset saved before an environment reload. The panel's clip offset moves
        // opposite to the view's position, so the clipped area stays put on screen while the
        // content scrolls. The value is cleared afterward, so a later visit starts from
        // ResetPosition.
        if (gridScrollPosition != -1)
        {
            itemsScrollView.transform.localPosition         = new Vector3(0, gridScrollPosition);
            itemsScrollView.panel.clipOffset                = new Vector2(0, -gridScrollPosition);
        }
        gridScrollPosition                                  = -1;

        // Called with no click in progress, so it falls back to character 1 and marks that
        // character's saved items.
        SelectCharacter();

        AudioSource s = AudioClipManager.Instance.GetMusic("Nasty Goat splash stingerv1");
        // Polls each frame until the stinger finishes, then starts the store music.
        while (s.isPlaying)
        {
            yield return null;
        }

        AudioClipManager.Instance.PlayMusic("Nasty Goats alt version v1", 0);
    }
    //===================================================================
    // Interaction Methods
    //===================================================================
    public void SelectCharacter()
    {
        // With no trigger firing, current is null and character 1 is chosen.
        currentSelectedCharacter        = UIEventTrigger.current == null ? CharacterSpawner.Current.spawnedCharacter1 : UIEventTrigger.current.GetComponent<Character>();
        Vector3 sectionPosition         = sectionGlow.transform.position;
        sectionPosition.x               = currentSelectedCharacter == CharacterSpawner.Current.spawnedCharacter1 ? CharacterSpawner.Current.character1SpawnPoint.transform.position.x : CharacterSpawner.Current.character2SpawnPoint.transform.position.x;
        sectionGlow.transform.position  = sectionPosition;

        string characterPrefix          = currentSelectedCharacter == CharacterSpawner.Current.spawnedCharacter1 ? "character1" : "character2";

        // Unsaved choices fall back to defaults: glasses01, hat01 and mask01 for wearables, an
        // empty goat string, and the environment currently in fieldSettings.
        string currentEyewear           = SecurePlayerPrefs.GetString(characterPrefix + "-eyewear", "acc_glasses01", "PREFS_HASH_KEY_PLACEHOLDER");
        string currentHeadwear          = SecurePlayerPrefs.GetString(characterPrefix + "-headwear", "acc_hat01", "PREFS_HASH_KEY_PLACEHOLDER");
        string currentMisc              = SecurePlayerPrefs.GetString(characterPrefix + "-misc", "acc_mask01", "PREFS_HASH_KEY_PLACEHOLDER");
        string currentGoat              = SecurePlayerPrefs.GetString(characterPrefix, string.Empty, "PREFS_HASH_KEY_PLACEHOLDER");
        string currentEnvironment       = SecurePlayerPrefs.GetString("environment", GameManager.Instance.fieldSettings.tileSet.name, "SAVEDATA_PASSWORD_PLACEHOLDER");

        foreach (ItemButton button in currentItemButtons)
        {
            if (button.itemType == StoreData.ItemType.EYEWEAR)
            {
                button.SetSelected(button.Item.icon == currentEyewear);
            }
            else if (button.itemType == StoreData.ItemType.HEADWEAR)
            {
                button.SetSelected(button.Item.icon == currentHeadwear);
            }
            else if (button.itemType == StoreData.ItemType.MISC)
            {
                button.SetSelected(button.Item.icon == currentMisc);
            }
            else if (button.itemType == StoreData.ItemType.GOAT)
            {
                button.SetSelected(button.Item.icon == currentGoat);
            }
            else if (button.itemType == StoreData.ItemType.ENVIRONMENT)
            {
                // Environments match by tileset and every other type by icon, which is also what
                // SelectItem saves for each.
                button.SetSelected(button.Item.tileset == currentEnvironment);
            }
        }
    }
    public void SelectItem(StoreData.ItemInfo item, ItemButton selected, StoreData.ItemType itemType)
    {
        foreach (ItemButton button in currentItemButtons)
        {
            if (button.itemType == itemType)
            {
                // Clears every button of this type except those whose icon matches; with a null
                // item, all of them clear.
                button.SetSelected(item != null && item.icon == button.Item.icon);
            }
        }

        if (selected != null) selected.SetSelected(true);

        if (item != null)
        {
            string icon	= item.icon;

            // Branches test itemType or the pressed button's own type in this order, and the first
            // match wins.
            if (itemType == StoreData.ItemType.HEADWEAR || (selected != null && selected.itemType == StoreData.ItemType.HEADWEAR))
            {
                // If the character refuses the wearable, the saved value becomes empty and the
                // button is unmarked, with a sound cue. The empty string is still written below,
                // clearing that slot.
                if (!currentSelectedCharacter.SetHeadwearWearable(icon, false))
                {
                    icon = string.Empty;
                    if (selected != null) selected.SetSelected(false);
                    AudioClipManager.Instance.PlayEffect("nggs_selectionv6", true);
                }

                // Writes only when the selected character is one of the two spawned ones;
                // otherwise nothing is saved, but the update is still broadcast.
                if (currentSelectedCharacter == CharacterSpawner.Current.spawnedCharacter1)
                {
                    SecurePlayerPrefs.SetString("character1-headwear", icon, "PREFS_HASH_KEY_PLACEHOLDER");
                }
                else if (currentSelectedCharacter == CharacterSpawner.Current.spawnedCharacter2)
                {
                    SecurePlayerPrefs.SetString("character2-headwear", icon, "PREFS_HASH_KEY_PLACEHOLDER");
                }
                Messenger.Broadcast("onWearableUpdated", currentSelectedCharacter);
            }
            else if (itemType == StoreData.ItemType.EYEWEAR || (selected != null && selected.itemType == StoreData.ItemType.EYEWEAR))
            {
                if (!currentSelectedCharacter.SetEyewearWearable(icon, false))
                {
                    icon = string.Empty;
                    if (selected != null) selected.SetSelected(false);
                    AudioClipManager.Instance.PlayEffect("nggs_selectionv6", true);
                }

                if (currentSelectedCharacter == CharacterSpawner.Current.spawnedCharacter1)
                {
                    SecurePlayerPrefs.SetString("character1-eyewear", icon, "PREFS_HASH_KEY_PLACEHOLDER");
                }
                else if (currentSelectedCharacter == CharacterSpawner.Current.spawnedCharacter2)
                {
                    SecurePlayerPrefs.SetString("character2-eyewear", icon, "PREFS_HASH_KEY_PLACEHOLDER");
                }
                Messenger.Broadcast("onWearableUpdated", currentSelectedCharacter);
            }
            else if (itemType == StoreData.ItemType.MISC || (selected != null && selected.itemType == StoreData.ItemType.MISC))
            {
                if (!currentSelectedCharacter.SetMiscWearable(icon, false))
                {
                    icon = string.Empty;
                    if (selected != null) selected.SetSelected(false);
                    AudioClipManager.Instance.PlayEffect("nggs_selectionv6", true);
                }

                if (currentSelectedCharacter == CharacterSpawner.Current.spawnedCharacter1)
                {
                    SecurePlayerPrefs.SetString("character1-misc", icon, "PREFS_HASH_KEY_PLACEHOLDER");
                }
                else if (currentSelectedCharacter == CharacterSpawner.Current.spawnedCharacter2)
                {
                    SecurePlayerPrefs.SetString("character2-misc", icon, "PREFS_HASH_KEY_PLACEHOLDER");
                }
                Messenger.Broadcast("onWearableUpdated", currentSelectedCharacter);
            }
            else if (itemType == StoreData.ItemType.GOAT || (selected != null && selected.itemType == StoreData.ItemType.GOAT))
            {
                if (currentSelectedCharacter == CharacterSpawner.Current.spawnedCharacter1)
                {
                    GameData.currentCharacter1  = CharacterData.GetCharacterInfo(icon);
                    currentSelectedCharacter.SetCharacterInfo(GameData.currentCharacter1);
                    SecurePlayerPrefs.SetString("character1", icon, "PREFS_HASH_KEY_PLACEHOLDER");
                }
                else if (currentSelectedCharacter == CharacterSpawner.Current.spawnedCharacter2)
                {
                    GameData.currentCharacter2  = CharacterData.GetCharacterInfo(icon);
                    currentSelectedCharacter.SetCharacterInfo(GameData.currentCharacter2);
                    SecurePlayerPrefs.SetString("character2", icon, "PREFS_HASH_KEY_PLACEHOLDER");
                }

                // The goat voice index comes from the icon's last two characters minus one: an
                // icon ending in 07 picks characterVO[6]. The icon must end in two digits within
                // the array's range, or the parse or the later lookup throws.
                int goatNum = int.Parse(icon.Substring(icon.Length - 2, 2)) - 1;
                // The goat's own line plays from the prefix announcement's callback, so it follows
                // the prefix.
                Announcer.PlayAnnouncementOverride(characterPrefix.referenceName, delegate()
                {
                    Announcer.PlayAnnouncementOverride(characterVO[goatNum].referenceName, null);
                });

                Messenger.Broadcast("onWearableUpdated", currentSelectedCharacter);
            }
            else if (itemType == StoreData.ItemType.ENVIRONMENT || (selected != null && selected.itemType == StoreData.ItemType.ENVIRONMENT))
            {
                // Saved before the reload so the new store's Start can scroll back to the same
                // place.
                gridScrollPosition = itemsScrollView.transform.localPosition.y;

                GameManager.EnvironmentChanged = true;

                // The tileset is loaded with any TEMP removed, so MoonTileSetTEMP would load
                // Tilesets/MoonTileSet. The raw name is saved, so SelectCharacter's match on
                // item.tileset still holds.
                GameManager.Instance.fieldSettings.tileSet  = Resources.Load("Tilesets/" + item.tileset.Replace("TEMP", string.Empty)) as TileSetSettings;
                SecurePlayerPrefs.SetString("environment", item.tileset, "SAVEDATA_PASSWORD_PLACEHOLDER");
                GameManager.Instance.LoadLevel("store");

                // An environment routine still waiting from an earlier pick is stopped on
                // GameManager, where it was started, so only the newest pick's line follows the
                // prefix.
                if (mEnvironmentVORoutine != null)
                {
                    GameManager.Instance.StopCoroutine(mEnvironmentVORoutine);
                }

                Announcer.PlayAnnouncementOverride(environmentPrefix.referenceName, null);

                // A tileset not in this list leaves envVO empty, and that empty name is still
                // passed on after the prefix.
                string envVO = string.Empty;
                if (item.tileset.Equals("AlaskaTileSet"))
                {
                    envVO = tundraVO.referenceName;
                }
                else if (item.tileset.Equals("JurassicTileSet"))
                {
                    envVO = jurassicVO.referenceName;
                }
                else if (item.tileset.Equals("ApocalypticTileSet"))
                {
                    envVO = postApocalypticVO.referenceName;
                }
                else if (item.tileset.Equals("MoonTileSet"))
                {
                    envVO = moonVO.referenceName;
                }
                else if (item.tileset.Equals("TokyoTileSet"))
                {
                    envVO = tokyoVO.referenceName;
                }

                // Waits on the prefix's audio source so the environment line starts only after it
                // ends.
                mEnvironmentVORoutine = GameManager.Instance.StartCoroutine(WaitForClipToEnd(AudioClipManager.Instance.GetEffect(environmentPrefix.referenceName), envVO));
            }
        }
    }
    IEnumerator WaitForClipToEnd(AudioSource source, string endVO)
    {
        // yield return 0 resumes next frame. Afterward the routine clears the static handle, so
        // the next pick has nothing to stop.
        while (source.isPlaying)
        {
            yield return 0;
        }

        Announcer.PlayAnnouncementOverride(endVO, null);
        mEnvironmentVORoutine = null;
    }
    //===================================================================
    // Private Methods
    //===================================================================
    private void AddToItemList(StoreData.ItemType itemsType, Dictionary<string, StoreData.ItemInfo> items, string sortOrderPrefix)
    {
        // Reads the equipped item for the selected character and this type to preset the buttons.
        // Environment falls through to the -error suffix, and its buttons are marked again by
        // tileset when Start calls SelectCharacter.
        string characterPrefix	= currentSelectedCharacter == CharacterSpawner.Current.spawnedCharacter1 ? "character1" : "character2";
        string keySuffix		= itemsType == StoreData.ItemType.HEADWEAR ? "-headwear" :
                                  itemsType == StoreData.ItemType.EYEWEAR ? "-eyewear" :
                                  itemsType == StoreData.ItemType.MISC ? "-misc" :
                                  itemsType == StoreData.ItemType.GOAT ? string.Empty : "-error";
        string equippedWearable	= SecurePlayerPrefs.GetString(characterPrefix + keySuffix, string.Empty, "PREFS_HASH_KEY_PLACEHOLDER");

        foreach (KeyValuePair<string, StoreData.ItemInfo> itemInfo in items)
        {
            StoreData.ItemInfo item		= itemInfo.Value;
            GameObject newItem			= NGUITools.AddChild(itemsGrid.gameObject, itemPrefab);
            ItemButton itemButton		= newItem.GetComponent<ItemButton>();
            itemButton.Setup(itemsType, item, this, confirmPurchaseScreen);
            itemButton.name				= sortOrderPrefix + item.name;
            // Compares the saved value with the icon, the same match SelectCharacter uses for
            // non-environment types.
            itemButton.SetSelected(equippedWearable == itemInfo.Value.icon);

            // Kept so the selection passes can walk every button.
            currentItemButtons.Add(itemButton);
    	}
    }
}

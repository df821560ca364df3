/*
 * Drives a garage popup that lists the player's power cores, filtered by category tab, and equips
 * or removes a core in the selected slot of the selected bot. All display state goes through
 * SetProperty keys, and later checks read some of it back. CanEquipPowerCoreCategory parses the
 * per-category Amount and Max strings that SetEquippedAmounts and SetMaxAmountsForBot wrote, so
 * those two must run before UpdateItems. Equip and unequip requests are sent as
 * EquipPowerCoreEvent and UnequipPowerCoreEvent through EventDispatcher, and then the popup asks
 * to close itself. When a change would destroy an equipped core, a two-button box is shown, and
 * InternalUpdate polls the message box flags each frame until the player confirms or cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class UIPowerCorePopup : TUUIBaseScene
{
    /// <summary>
    /// Values are bit flags tested with &amp; in IsPowerCoreInCurrentFilter. All is -9, the bitwise
    /// complement of 8, so its 1, 2 and 4 bits are set and every category passes. A single category
    /// such as Defence (2) passes only its own test.
    /// </summary>
    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum PowerCoreFilter
    {
        Attack = 1,
        Defence = 2,
        Utility = 4,
        All = -9,
    }

    // Category tabs.
    [System.Serializable]
    private class TabCategory
    {
        /// <summary>
        /// Compared by reference against the GameObject of UIToggle.current in OnTabClicked to pick
        /// this entry's filter.
        /// </summary>
        public GameObject tabButton;
        public PowerCoreFilter filter = PowerCoreFilter.All;
    }

    /// <summary>
    /// Filled in the inspector with one entry per tab button, and searched on every tab click.
    /// </summary>
    [SerializeField]
    private TabCategory[] m_tabCategories;

    /// <summary>
    /// Item UID read from the clicked entry's data-store key. A value of 0 means nothing is
    /// selected, which sends OnEquipClicked to its plain-close branch.
    /// </summary>
    private int m_SelectedItemUID;
    /// <summary>
    /// True when the last single click was on the EmptySlotPowercoreItem entry. In OnEquipClicked
    /// it takes priority over m_SelectedItemUID.
    /// </summary>
    private bool m_SelectedUnEquipItem;
    /// <summary>
    /// Set while the replace-confirmation box is open. HandleConfirmation polls it each frame, and
    /// OnEquipClicked ignores equip clicks until it is cleared.
    /// </summary>
    private bool m_bAwaitingConfirmation;
    /// <summary>
    /// Set while the remove-confirmation box is open. It also switches UnEquipPowerCore from asking
    /// for confirmation to actually removing the core.
    /// </summary>
    private bool m_bAwaitingDestroyConfirmation;
    /// <summary>
    /// Core UID captured when a replace box opens, and equipped once the player confirms.
    /// </summary>
    private int m_ConfirmedPowerCoreUID;
    /// <summary>
    /// Zero-based slot stored for both confirmation handlers. The warning messages show it plus
    /// one.
    /// </summary>
    private int m_ConfirmedSlotNum;
    /// <summary>
    /// Starts at All, so every category is listed before any tab is clicked.
    /// </summary>
    public PowerCoreFilter m_currentFilter = PowerCoreFilter.All;
    /// <summary>
    /// Once OnEquipClicked's close branch sets this, each click handler in this class returns at
    /// once.
    /// </summary>
    private bool isEquipping = false;
    /// <summary>
    /// Rows currently shown, in display order after SortPowerCores. Row i uses the data-store
    /// prefix PowerCoreLoadoutItem(i + 1), which the double-click handler parses back into an
    /// index.
    /// </summary>
    private List<InventoryItemClient> mItems = new List<InventoryItemClient>();

    protected override void InternalStart()
    {
        // Registered first so that a bot change re-runs the caps, the counts and the list. The
        // matching removal is in InternalOnDestroy.
        UIDataStore.instance.AddListener<WelreLia.Bot>("Garage.SelectedBot.UID", OnBotChanged);

        // The equip button starts enabled until an item click re-evaluates it.
        SetProperty("EquipButtonDisable", false, false);

        m_SelectedItemUID = 0;
        m_SelectedUnEquipItem = false;
        m_bAwaitingConfirmation = false;
        m_ConfirmedPowerCoreUID = 0;
        m_ConfirmedSlotNum = 0;

        // With no power cores at all, only HasItems is set to false, and the caps, counts and rows
        // are never written.
        var data = PlayerInventory.PowerCores();
        if (data == null || data.Count == 0)
        {
            SetProperty("HasItems", false, false);
        }
        else
        {
            SetProperty("HasItems", true, false);

            // Order matters here: UpdateItems calls CanUsePowerCore, which reads the Amount and
            // Max properties that these two calls write.
            SetMaxAmountsForBot();
            SetEquippedAmounts();
            UpdateItems();
        }
    }

    protected override void InternalOnDestroy()
    {
        UIDataStore.instance.RemoveListener<WelreLia.Bot>("Garage.SelectedBot.UID", OnBotChanged);
    }

    protected override void InternalUpdate()
    {
        // Both run every frame, and each does nothing unless its awaiting flag is set.
        HandleConfirmation();
        HandleUnEquipPowerCoreConfirmation();
    }

    /// <summary>
    /// Maps a data category to its filter bit and tests that bit against m_currentFilter. For
    /// example, with the filter set to Utility (4), an Attack core fails because 4 &amp; 1 is 0,
    /// while a Utility core passes. Any category other than the three returns false.
    /// </summary>
    bool IsPowerCoreInCurrentFilter(PowerCoreData.PowerCoreCategory category)
    {
        if (category == PowerCoreData.PowerCoreCategory.Attack
            && (m_currentFilter & PowerCoreFilter.Attack) != 0)
        {
            return true;
        }
        if (category == PowerCoreData.PowerCoreCategory.Defence
            && (m_currentFilter & PowerCoreFilter.Defence) != 0)
        {
            return true;
        }
        if (category == PowerCoreData.PowerCoreCategory.Utility
            && (m_currentFilter & PowerCoreFilter.Utility) != 0)
        {
            return true;
        }
        return false;
    }

    // Need to update the powercore list and max amounts when changing bot
    void OnBotChanged(WelreLia.Bot prev, WelreLia.Bot bot)
    {
        // Caps and equipped amounts are refreshed first, because UpdateItems reads them.
        SetMaxAmountsForBot();
        SetEquippedAmounts();
        UpdateItems();
    }

    // User changed category tab, update item list with the new filter.
    // This is a callback from from UIToggle::EventDelegate::Execute()
    public void OnTabClicked()
    {
        // UIToggle.current is only meaningful inside the toggle callback. The value check ignores
        // the event from the tab being switched off, so only the newly selected tab changes the
        // filter.
        UIToggle toggle = UIToggle.current;
        if (toggle != null && toggle.value)
        {
            // Picks the first TabCategory whose button is the toggled object.
            var category = m_tabCategories.Where(e => e.tabButton == toggle.gameObject).FirstOrDefault();
            m_currentFilter = category.filter;
            UpdateItems();
        }
    }

    /// <summary>
    /// Rebuilds the rows from scratch. It walks every value of the PowerCores enum, keeps those
    /// that resolve to a PowerCoreData with item data and pass the tab filter, sorts them, and
    /// writes one set of data-store keys per row.
    /// </summary>
    private void UpdateItems()
    {
        mItems.Clear();

        // Get a list of item objects that are in our inventory and in the current category.
        Type enumType = System.Type.GetType("WelreLia.PowerCores");
        foreach (var item in Enum.GetValues(enumType))
        {
            GameItemDatabase.ItemData itemData = null;
            PowerCoreData powerCore = GameItemDatabase.GetItem((int)item) as PowerCoreData;
            if (powerCore != null)
            {
                itemData = GameItemDatabase.GetItemData(powerCore);
            }
            if (itemData != null && powerCore != null && IsPowerCoreInCurrentFilter(powerCore.m_Category))
            {
                InventoryItemClient inventoryItem = new InventoryItemClient();

                inventoryItem.uid = powerCore.GetItemUID();
                // Without a network user the count is 0, so such cores are listed only when not in
                // game.
                inventoryItem.quantity = netUser != null ? PlayerInventory.ItemCount(inventoryItem.uid) : 0;

                // In game, only owned cores (quantity above 0) are listed. Outside the game, every
                // core that passes the filter is listed, owned or not.
                if (inventoryItem.quantity > 0 || !isInGame)
                {
                    inventoryItem.name = itemData.name;
                    inventoryItem.description = itemData.description;
                    inventoryItem.icon = itemData.icon;
                    inventoryItem.levelRequired = GetRequiredLevel(powerCore);
                    inventoryItem.category = powerCore.m_Category;
                    inventoryItem.abilityCategory = powerCore.GetAbilityCategory();
                    inventoryItem.weaponUIDs = powerCore.m_Weapons;

                    mItems.Add(inventoryItem);
                }
            }
        }

        SetProperty("ItemsCount", mItems.Count + 1, false);
        if (mItems.Count == 0)
        {
            SetProperty("NoItemsInFilter", true, false);
        }
        else
        {
            SetProperty("NoItemsInFilter", false, false);

            // Sorting happens before the keys are written, so each key's numeric suffix equals the
            // row's index in mItems plus one.
            SortPowerCores(ref mItems);

            for (int i = 0; i < mItems.Count; ++i)
            {
                InventoryItemClient inventoryItem = mItems[i];

                // Keys are 1-based: the first sorted row becomes PowerCoreLoadoutItem1.
                string itemBaseDataStoreString = "PowerCoreLoadoutItem" + (i + 1);

                bool isNew = PlayerInventory.IsNewlyAcquired(inventoryItem.uid);

                SetProperty(itemBaseDataStoreString + ".Purchasable", false, false);
                SetProperty(itemBaseDataStoreString + ".Draggable", false, false);
                SetProperty(itemBaseDataStoreString + ".Icon", inventoryItem.icon, false);
                SetProperty(itemBaseDataStoreString + ".Name", inventoryItem.name, false);
                SetProperty(itemBaseDataStoreString + ".Description", inventoryItem.description, false);
                SetProperty(itemBaseDataStoreString + ".TooltipTitle", inventoryItem.name, false);
                SetProperty(itemBaseDataStoreString + ".TooltipDescription", inventoryItem.description, false);
                SetProperty(itemBaseDataStoreString + ".UID", inventoryItem.uid, false);
                // A zero count shows as blank text rather than as 0.
                SetProperty(itemBaseDataStoreString + ".Count", inventoryItem.quantity > 0 ? inventoryItem.quantity.ToString() : string.Empty, false);
                SetProperty(itemBaseDataStoreString + ".IsNew", isNew, false);
                SetProperty(itemBaseDataStoreString + ".RequiredLevel", "Lv. " + inventoryItem.levelRequired, false);
                SetProperty(itemBaseDataStoreString + ".ShowAbilityCategory", true, false);
                SetProperty(itemBaseDataStoreString + ".AbilityCategoryIcon", inventoryItem.abilityCategory.ToString(), false);
                SetProperty(itemBaseDataStoreString + ".AbilityCategory", GarageHelper.GetAbilityCategoryString(inventoryItem.abilityCategory), false);
                SetProperty(itemBaseDataStoreString + ".ShowWeaponIcon", true, false);
                SetProperty(itemBaseDataStoreString + ".Quantity", inventoryItem.quantity.ToString(), false);

                // A row is dimmed to 0.3 alpha, with a red reason appended to its tooltip, when
                // the commander level is too low or, failing that, when CanUsePowerCore returns a
                // reason. Only fully usable rows get alpha 1.
                bool levelRequiredEnabled = false;

                if (!HasRequiredLevel(inventoryItem.levelRequired))
                {
                    levelRequiredEnabled = true;
                }
                SetProperty(itemBaseDataStoreString + ".LevelRequiredEnabled", levelRequiredEnabled, false);
                if (levelRequiredEnabled)
                {
                    SetProperty(itemBaseDataStoreString + ".Alpha", 0.3f, false);
                    // [FF0000] is a color tag that renders the following text in red. This tooltip
                    // replaces the one set above with the description plus the reason.
                    SetProperty(itemBaseDataStoreString + ".TooltipDescription", inventoryItem.description + "\n\n[FF0000] Must be level " + inventoryItem.levelRequired + " To equip this powercore", false);
                }
                else
                {
                    string cantUseString = string.Empty;
                    if (!CanUsePowerCore(inventoryItem, out cantUseString))
                    {
                        SetProperty(itemBaseDataStoreString + ".Alpha", 0.3f, false);
                        SetProperty(itemBaseDataStoreString + ".TooltipDescription", inventoryItem.description + "\n\n [FF0000]" + cantUseString, false);
                    }
                    else
                    {
                        SetProperty(itemBaseDataStoreString + ".Alpha", 1.0f, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the selected bot among the available AUTOBOT-faction bots and publishes its three
    /// per-category core caps.
    /// </summary>
    void SetMaxAmountsForBot()
    {
        var botID = UIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        GarageHelper.TAvailableBot[] bots = GarageHelper.GetAvailableBots(Faction.AUTOBOT);
        GarageHelper.TAvailableBot bot = bots.Where(e => e.botUID == botID).FirstOrDefault();
        int maxAttackPowerCores = bot.m_botData.m_AttackCoreCap;
        int maxDefencePowerCores = bot.m_botData.m_DefenceCoreCap;
        int maxUtilityPowerCores = bot.m_botData.m_UtilityCoreCap;

        // Stored as strings; CanEquipPowerCoreCategory converts them back with Convert.ToInt32.
        SetProperty("Offensive.Max", maxAttackPowerCores.ToString(), false);
        SetProperty("Defensive.Max", maxDefencePowerCores.ToString(), false);
        SetProperty("Utility.Max", maxUtilityPowerCores.ToString(), false);
    }

    /// <summary>
    /// Counts the cores equipped on the selected bot in each category. Entries that don't resolve
    /// to PowerCoreData are skipped, and a null or empty loadout gives three zeros.
    /// </summary>
    void SetEquippedAmounts()
    {
        var botID = UIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        WelreLia.PowerCores[] powerCores = LoadoutHelper.PowerCores(botID);
        int offensiveCount = 0;
        int defensiveCount = 0;
        int utilityCount = 0;
        if (powerCores != null && powerCores.Length > 0)
        {
            for (int i = 0; i < powerCores.Length; ++i)
            {
                PowerCoreData powerCoreData = GameItemDatabase.GetItem<PowerCoreData>((int)powerCores[i]);
                if (powerCoreData != null)
                {
                    if (powerCoreData.m_Category == PowerCoreData.PowerCoreCategory.Attack)
                    {
                        offensiveCount++;
                    }
                    else if (powerCoreData.m_Category == PowerCoreData.PowerCoreCategory.Defence)
                    {
                        defensiveCount++;
                    }
                    else if (powerCoreData.m_Category == PowerCoreData.PowerCoreCategory.Utility)
                    {
                        utilityCount++;
                    }
                }
            }
        }

        // Together with the caps, these counts decide in CanEquipPowerCoreCategory whether another
        // core of a category fits.
        SetProperty("Offensive.Amount", offensiveCount.ToString(), false);
        SetProperty("Defensive.Amount", defensiveCount.ToString(), false);
        SetProperty("Utility.Amount", utilityCount.ToString(), false);
    }

    /// <summary>
    /// Puts usable rows first, because false sorts before true for the "required level above
    /// current" key. Ties are then ordered by required level, highest first, then by quantity,
    /// highest first. Example: at commander level 10, rows needing 5, 12 and 8 come out as 8, 5,
    /// 12. The caller's list is replaced with a new one through ref.
    /// </summary>
    private void SortPowerCores(ref List<InventoryItemClient> input)
    {
        int currentLevel = GetCommanderLevel();

        input = input.OrderBy(e => e.levelRequired > currentLevel)
            .ThenByDescending(b => b.levelRequired)
            .ThenByDescending(c => c.quantity)
            .ToList();
    }

    /// <summary>
    /// Returns the commander's unlocked power-core slot count, or 0 if the network user, the
    /// progression component or the levelling data is missing. AutoEquipPowerCore uses it as an
    /// upper bound.
    /// </summary>
    int GetNumPowerCoreSlots()
    {
        int numPowerCoreSlots = 0;
        ProgressionManagerClient progressionManagerClient = null;
        NetworkUserClient networkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (networkUser != null)
        {
            progressionManagerClient = networkUser.GetComponent<ProgressionManagerClient>();
            if (progressionManagerClient != null)
            {
                CommanderLevellingData cmdLevellingData;
                progressionManagerClient.GetLevellingDataCommander(out cmdLevellingData);
                if (cmdLevellingData != null)
                {
                    numPowerCoreSlots = cmdLevellingData.UnlockedPowerCoreSlots;
                }
            }
        }
        return numPowerCoreSlots;
    }

    /// <summary>
    /// Uses the same lookup chain as GetNumPowerCoreSlots but returns the commander level. When
    /// anything is missing it returns 0, so level checks then fail for any core that needs more
    /// than 0.
    /// </summary>
    int GetCommanderLevel()
    {
        int currentLevel = 0;
        ProgressionManagerClient progressionManagerClient = null;
        NetworkUserClient networkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (networkUser != null)
        {
            progressionManagerClient = networkUser.GetComponent<ProgressionManagerClient>();
            if (progressionManagerClient != null)
            {
                CommanderLevellingData cmdLevellingData;
                progressionManagerClient.GetLevellingDataCommander(out cmdLevellingData);
                if (cmdLevellingData != null)
                {
                    currentLevel = cmdLevellingData.CurrentLevel;
                }
            }
        }
        return currentLevel;
    }

    public void OnCancelClicked()
    {
        // Closes this popup by name without changing the loadout.
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPowerCorePopup", false), true);
    }

    public void OnEquipClicked()
    {
        // workaround for busy-wait over returning from items list selected /
        // dragged to avatar earlier than from tuning from item selected.
        if (isEquipping)
            return;

        // The stored slot is 1-based, so subtracting one gives the zero-based index used by
        // UITuning, the loadout and the events; the messages add one back.
        int selectedPowerCoreSlot = UIDataStore.instance.GetValue<int>("Garage.SelectedPowerCoreSlot") - 1;
        WelreLia.Bot tuBot = UIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        WelreLia.PowerCores powercore = UITuning.GetPowerCoreInSlot((int)tuBot, selectedPowerCoreSlot);
        // Unequip takes priority over an item UID that was selected as well. m_SelectedUnEquipItem
        // is set on each click in OnLoadoutItemClicked.
        if (m_SelectedUnEquipItem)
        {
            // The core's enum name is checked for EmptySlot. An empty slot has nothing to remove,
            // so the popup just closes.
            if (powercore.ToString().Contains("EmptySlot"))
            {
                EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPowerCorePopup", false), true);
            }
            else
            {
                // Stored before the call because the confirmed removal later reads
                // m_ConfirmedSlotNum, not its argument.
                m_ConfirmedSlotNum = selectedPowerCoreSlot;
                UnEquipPowerCore(selectedPowerCoreSlot);
            }
        }
        else if (m_SelectedItemUID != 0)
        {
            // A replace box is already open, so further equip clicks are ignored until
            // HandleConfirmation clears the flag.
            if (m_bAwaitingConfirmation)
            {
                return;
            }

            int uidOfPowerCoreToEquip = m_SelectedItemUID;
            if ((GameItemDatabase.GetItem(uidOfPowerCoreToEquip) as PowerCoreData) != null)
            {
                // Dont't try and equip in the same slot
                int matchingSlot = IsThisPowerCoreAlreadyEquippedInASlot((int)tuBot, uidOfPowerCoreToEquip, selectedPowerCoreSlot);
                // If the chosen core already sits in the chosen slot, nothing changes and the
                // popup closes.
                if (matchingSlot == selectedPowerCoreSlot)
                {
                    // Dont overwrite our powercore if already equipped.
                    EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPowerCorePopup", false), true);
                    return;
                }

                // Are we already equipping the same category of powercore in a different slot?
                matchingSlot = IsThisPowerCoreTypeAlreadyEquippedInASlot((int)tuBot, uidOfPowerCoreToEquip);
                // A core of the same type in any of the first five slots triggers a warning that
                // names that core and its 1-based slot. The equip then waits for confirmation and
                // targets the selected slot, not the matching one.
                if (matchingSlot >= 0)
                {
                    WelreLia.PowerCores pc = UITuning.GetPowerCoreInSlot((int)tuBot, matchingSlot);
                    // Falls back to ??? when the equipped core has no item data.
                    string itemName = "???";
                    PowerCoreData cdata = GameItemDatabase.GetItem((int)pc) as PowerCoreData;
                    if (cdata != null)
                    {
                        GameItemDatabase.ItemData cItem = GameItemDatabase.GetItemData(cdata);
                        if (cItem != null)
                        {
                            itemName = cItem.name;
                        }
                    }

                    // Captured so that HandleConfirmation can equip the same core into the same
                    // slot after the player confirms.
                    m_bAwaitingConfirmation = true;
                    m_ConfirmedPowerCoreUID = uidOfPowerCoreToEquip;
                    m_ConfirmedSlotNum = selectedPowerCoreSlot;

                    string confirmationString = string.Format("Equipping this powercore will destroy the {0} in" +
                        " powercore slot {1}\n\nAre you sure?", itemName, (matchingSlot + 1).ToString());
                    UIPopupHelper.ShowConfirmationBoxTwoButton(
                        "WARNING!",
                        confirmationString,
                        TUUILayer.Popup3
                        );
                    return;
                }
                // Dont replace the same type of equipped powercore without confirmation
                if (powercore != 0)
                {
                    // The selected slot already holds another core, so replacing it asks for
                    // confirmation. If that core does not resolve to PowerCoreData, no box is
                    // shown and control falls through to equip directly.
                    string itemName = "???";
                    PowerCoreData dataItem = GameItemDatabase.GetItem((int)powercore) as PowerCoreData;
                    if (dataItem != null)
                    {
                        GameItemDatabase.ItemData itemData = GameItemDatabase.GetItemData((int)powercore);
                        if (itemData != null)
                        {
                            itemName = itemData.name;
                        }

                        m_bAwaitingConfirmation = true;
                        m_ConfirmedPowerCoreUID = uidOfPowerCoreToEquip;
                        m_ConfirmedSlotNum = selectedPowerCoreSlot;

                        string confirmationString = string.Format("Equipping this powercore will destroy the {0} in" +
                            " powercore slot {1}\n\nAre you sure?", itemName, (selectedPowerCoreSlot + 1).ToString());

                        UIPopupHelper.ShowConfirmationBoxTwoButton(
                            "WARNING!",
                            confirmationString,
                            TUUILayer.Popup3
                            );
                        return;
                    }
                }
            }

            // Reached when no confirmation is needed or the UID is not a power core.
            // AutoEquipPowerCore may still refuse an out-of-range slot, but the popup closes
            // either way.
            AutoEquipPowerCore(selectedPowerCoreSlot, (int)tuBot, uidOfPowerCoreToEquip);
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPowerCorePopup", false), true);
        }
        // This returns to menu when clicking an empty slot with selector shown
        else
        {
            // Nothing is selected, so the popup closes and isEquipping blocks further clicks on
            // it.
            isEquipping = true;
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPowerCorePopup", false), true);
        }
    }

    /// <summary>
    /// Works in two passes. Called with the destroy flag clear, it shows a box naming the core in
    /// the slot and sets the flag. On confirm, HandleUnEquipPowerCoreConfirmation calls it again
    /// with the flag still set; that pass plays the destroy sound, sends UnequipPowerCoreEvent for
    /// m_ConfirmedSlotNum and closes the popup.
    /// </summary>
    void UnEquipPowerCore(int powerCoreSlotNum)
    {
        WelreLia.Bot tuBot = UIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        if (m_bAwaitingDestroyConfirmation)
        {
            AudioManager.PostEvent("GUI/Hangar/PowerCore_Destroy", Fabric.ActionType.PlaySound, null);
            UnequipPowerCoreEvent triggerEvent = new UnequipPowerCoreEvent();
            triggerEvent.botUID = (int)tuBot;
            triggerEvent.slotnum = m_ConfirmedSlotNum;
            EventDispatcher.instance.DispatchEvent(triggerEvent, true);
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPowerCorePopup", false), true);
        }
        else
        {
            int itemIdOfPowerCore = (int)UITuning.GetPowerCoreInSlot((int)tuBot, powerCoreSlotNum);
            // An empty slot (value 0) shows no box and leaves the flag clear.
            if (itemIdOfPowerCore != 0)
            {
                string itemName = "???";
                PowerCoreData dataItem = GameItemDatabase.GetItem(itemIdOfPowerCore) as PowerCoreData;
                if (dataItem != null)
                {
                    GameItemDatabase.ItemData itemData = GameItemDatabase.GetItemData(itemIdOfPowerCore);
                    if (itemData != null)
                    {
                        itemName = itemData.name;
                    }
                }

                m_ConfirmedSlotNum = powerCoreSlotNum;
                m_bAwaitingDestroyConfirmation = true;

                string confirmationString = string.Format("Removing this powercore will destroy the {0} in" +
                    " powercore slot {1}\n\nAre you sure?", itemName, (powerCoreSlotNum + 1).ToString());

                UIPopupHelper.ShowConfirmationBoxTwoButton(
                    "WARNING!",
                    confirmationString,
                    TUUILayer.Popup3
                    );
            }
        }
    }

    /// <summary>
    /// Polled every frame. Cancel just clears the flag. Confirm calls UnEquipPowerCore while the
    /// flag is still true, so that call takes the removal branch, and the flag is cleared only
    /// afterwards.
    /// </summary>
    void HandleUnEquipPowerCoreConfirmation()
    {
        if (m_bAwaitingDestroyConfirmation)
        {
            if (UIDataStore.instance.GetValue<bool>("MessageBox.CancelClicked"))
            {
                m_bAwaitingDestroyConfirmation = false;
            }
            else if (UIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
            {
                UnEquipPowerCore(m_ConfirmedSlotNum);
                m_bAwaitingDestroyConfirmation = false;
            }
        }
    }

    /// <summary>
    /// Looks up the unlock level for the core's type in the progression asset table. A type missing
    /// from the dictionary makes the indexer throw KeyNotFoundException.
    /// </summary>
    int GetRequiredLevel(PowerCoreData powerCore)
    {
        Dictionary<WelreLia.PowerCoreType, int> levelInfo = Game.Progression.ProgressionAssetManager.Instance.RetrievePowerCoreQualityUnlocks();
        int requiredLevel = levelInfo[powerCore.GetUidType()];
        return requiredLevel;
    }

    /// <summary>
    /// Checks commander level, then weapon relevance, then category capacity, and puts the first
    /// failing reason in output. A core with no weapon UIDs, or with a 0 among them, counts as
    /// relevant to any bot. Otherwise the selected bot's weapon data must contain one of its UIDs;
    /// for example, weapons 7 and 9 pass on a bot carrying weapon 9.
    /// </summary>
    bool CanUsePowerCore(InventoryItemClient item, out string output)
    {
        output = string.Empty;

        if (!HasRequiredLevel(item.levelRequired))
        {
            output = "Level is too low";
            return false;
        }

        bool botHasWeapon = false;
        if (item.weaponUIDs.Count == 0)
        {
            botHasWeapon = true;
        }
        else
        {
            foreach (var weaponUID in item.weaponUIDs)
            {
                if (weaponUID != 0)
                {
                    // The bot is looked up again for each non-zero UID in the list.
                    WelreLia.Bot tuBot = UIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
                    BotData bot = GameItemDatabase.GetItem<BotData>((int)tuBot);
                    if (bot.m_WeaponData.Any(e => e.m_Uid == weaponUID))
                    {
                        botHasWeapon = true;
                        break;
                    }
                }
                else
                {
                    botHasWeapon = true;
                }
            }
        }
        if (!botHasWeapon)
        {
            output = "No benefit for selected bot";
            return false;
        }

        if (!CanEquipPowerCoreCategory(item.category))
        {
            // The category's enum name is inserted into the message.
            output = "Unable to equip more " + item.category + " power cores";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same checks in the same order as the overload above, but without the reason text. It is used
    /// for the equip button and for double-clicks.
    /// </summary>
    bool CanUsePowerCore(InventoryItemClient item)
    {
        if (!HasRequiredLevel(item.levelRequired))
        {
            return false;
        }

        bool botHasWeapon = false;
        if (item.weaponUIDs.Count == 0)
        {
            botHasWeapon = true;
        }
        else
        {
            foreach (var weaponUID in item.weaponUIDs)
            {
                if (weaponUID != 0)
                {
                    WelreLia.Bot tuBot = UIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
                    BotData bot = GameItemDatabase.GetItem<BotData>((int)tuBot);
                    if (bot.m_WeaponData.Any(e => e.m_Uid == weaponUID))
                    {
                        botHasWeapon = true;
                        break;
                    }
                }
                else
                {
                    botHasWeapon = true;
                }

            }
        }
        if (!botHasWeapon)
        {
            return false;
        }

        if (!CanEquipPowerCoreCategory(item.category))
        {
            return false;
        }

        return true;
    }

    // This one is used for picking items out of our item list for the dragables
    bool CanUsePowerCore(PowerCoreData item, out string output)
    {
        // Works on raw database data instead of a list row. It takes the level from
        // GetRequiredLevel and the weapons and category from the PowerCoreData fields.
        output = string.Empty;

        if (!HasRequiredLevel(item))
        {
            output = "Level is too low";
            return false;
        }

        bool botHasWeapon = false;
        if (item.m_Weapons.Count == 0)
        {
            botHasWeapon = true;
        }
        else
        {
            foreach (var weaponUID in item.m_Weapons)
            {
                if (weaponUID != 0)
                {
                    WelreLia.Bot tuBot = UIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
                    BotData bot = GameItemDatabase.GetItem<BotData>((int)tuBot);
                    if (bot.m_WeaponData.Any(e => e.m_Uid == weaponUID))
                    {
                        botHasWeapon = true;
                        break;
                    }
                }
                else
                {
                    botHasWeapon = true;
                }

            }
        }
        if (!botHasWeapon)
        {
            output = "No benefit for selected bot";
            return false;
        }

        if (!CanEquipPowerCoreCategory(item.m_Category))
        {
            output = "Unable to equip more " + item.m_Category + " power cores";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Resolves the item's unlock level, then compares it with the commander level.
    /// </summary>
    bool HasRequiredLevel(PowerCoreData item)
    {
        // Note that numbers in the GameItemDatabase don't match the core levels, but they do match commander levels
        int requiredLevel = GetRequiredLevel(item);
        return HasRequiredLevel(requiredLevel);
    }

    /// <summary>
    /// Passes when the commander level is at least the requirement, so equal levels pass. Example:
    /// level 8 meets a requirement of 8 but not one of 9.
    /// </summary>
    bool HasRequiredLevel(int requiredLevel)
    {
        int currentLevel = GetCommanderLevel();
        if (currentLevel < requiredLevel)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Handles single-click selection. The UID comes from the data-store key named after the
    /// clicked object, so row objects must be named like their key prefixes.
    /// </summary>
    void OnLoadoutItemClicked(GameObject clickedObject)
    {
        // workaround for busy-wait over returning from items list selected /
        // dragged to avatar earlier than from tuning from item selected.
        if (isEquipping)
            return;

        m_SelectedItemUID = GetProperty<int>(clickedObject.name + ".UID");
        // The empty-slot entry marks an unequip request for the next OnEquipClicked.
        if (clickedObject.name == "EmptySlotPowercoreItem")
        {
            m_SelectedUnEquipItem = true;
        }
        else
        {
            m_SelectedUnEquipItem = false;
        }
        if (m_SelectedItemUID != 0)
        {
            // Selecting a row clears its new-item flag both in the inventory and on screen.
            PlayerInventory.MarkNewlyAcquired(m_SelectedItemUID, false);
            SetProperty(clickedObject.name + ".IsNew", false, false);
            // The equip button is re-evaluated only when the UID matches a listed row; otherwise
            // it keeps its last state.
            var item = mItems.Where(c => c.uid == m_SelectedItemUID).FirstOrDefault();
            if (item != null)
            {
                SetEquipButtonEnabled(item);
            }
        }
    }

    /// <summary>
    /// Writes the inverse of CanUsePowerCore to EquipButtonDisable, so an unusable core disables
    /// the button.
    /// </summary>
    void SetEquipButtonEnabled(InventoryItemClient item)
    {
        bool enabled = true;
        if (!CanUsePowerCore(item))
        {
            enabled = false;
        }
        SetProperty("EquipButtonDisable", !enabled, false);
    }

    void OnLoadoutItemDoubleClicked(GameObject clickedObject)
    {
        Debug.Log("Double Boshatron");

        // workaround for busy-wait over returning from items list selected /
        // dragged to avatar earlier than from tuning from item selected.
        if (isEquipping)
            return;

        // Stored before OnEquipClicked runs so that the equip uses the double-clicked row.
        m_SelectedItemUID = GetProperty<int>(clickedObject.name + ".UID");
        // On the empty-slot entry, m_SelectedUnEquipItem keeps whatever value the last single
        // click left.
        if (clickedObject.name == "EmptySlotPowercoreItem")
        {
            OnEquipClicked();
        }
        else
        {
            // Find the index of the inventory item we double clicked.
            int powerCoreItemIndex = Convert.ToInt32(Regex.Match(clickedObject.name, @"\d+").Value) - 1;
            // The index is the first run of digits in the object name minus one. Example:
            // PowerCoreLoadoutItem3 gives index 2, the third sorted row. Rows that are out of
            // range or unusable are ignored.
            if (powerCoreItemIndex >= 0 && powerCoreItemIndex < mItems.Count && CanUsePowerCore(mItems[powerCoreItemIndex]))
            {
                OnEquipClicked();
            }
        }
    }

    /// <summary>
    /// Sends the equip event only for a zero-based slot from 0 to 4 that is also below the unlocked
    /// slot count; other slots are dropped without notice. Example: with 3 unlocked slots, slot 2
    /// is sent and slot 3 is dropped.
    /// </summary>
    void AutoEquipPowerCore(int slotNum, int botUid, int powerCoreUID)
    {
        int numSlots = GetNumPowerCoreSlots();
        if (slotNum >= 0 && slotNum <= 4 && slotNum < numSlots)
        {
            EquipPowerCoreEvent triggerEvent = new EquipPowerCoreEvent();
            triggerEvent.botUID = botUid;
            triggerEvent.itemUID = powerCoreUID;
            triggerEvent.slotnum = slotNum;
            EventDispatcher.instance.DispatchEvent(triggerEvent, true);
        }
    }

    /// <summary>
    /// Returns the slot index that already holds a powercore matching the type of an item from the inventory. -1 if none found.
    /// </summary>
    int IsThisPowerCoreTypeAlreadyEquippedInASlot(int botTUUID, int powerCoreTUUI)
    {
        // Requires a bot UID and a power-core UID in their sections and at least one owned copy;
        // otherwise it returns -1. Only the first five loadout entries are checked, and because
        // the loop has no break, the last matching slot wins.
        int retval = -1;
        if (WelreLia.UidUtils.IsUidInSection<WelreLia.Bot>(botTUUID)
            && PlayerInventory.ItemCount(powerCoreTUUI) > 0
            && WelreLia.UidUtils.IsUidInSection<WelreLia.PowerCores>(powerCoreTUUI))
        {
            WelreLia.PowerCores[] pcs = LoadoutHelper.PowerCores((WelreLia.Bot)botTUUID);
            if (pcs != null)
            {
                int numPowerCores = pcs.Length;

                if (numPowerCores > 5)
                    numPowerCores = 5;

                for (int i = 0; i < numPowerCores; ++i)
                {
                    if (PowerCoreData.IsPowerCoreTheSameType(pcs[i], (WelreLia.PowerCores)powerCoreTUUI))
                    {
                        retval = i;
                    }
                }
            }
        }
        return retval;
    }

    // Returns the slot index that already holds the powercore UID of an item from the inventory. -1 if none found.
    int IsThisPowerCoreAlreadyEquippedInASlot(int botTUUID, int powerCoreTUUI, int selectedPowerCoreSlotNum)
    {
        // Uses the same guards as the type check but compares exact UIDs and returns the first
        // matching slot.
        int retval = -1;
        if (WelreLia.UidUtils.IsUidInSection<WelreLia.Bot>(botTUUID)
            && PlayerInventory.ItemCount(powerCoreTUUI) > 0
            && WelreLia.UidUtils.IsUidInSection<WelreLia.PowerCores>(powerCoreTUUI))
        {
            WelreLia.PowerCores[] pcs = LoadoutHelper.PowerCores((WelreLia.Bot)botTUUID);
            if (pcs != null)
            {
                int numPowerCores = pcs.Length;

                if (numPowerCores > 5)
                    numPowerCores = 5;

                for (int i = 0; i < numPowerCores; ++i)
                {
                    if ((int)pcs[i] == powerCoreTUUI)
                    {
                        retval = i;
                        break;
                    }
                }
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads back the string counts and caps published earlier. If the selected slot already holds
    /// a core of this category, replacing it frees one place, so one extra is allowed. Example:
    /// with a cap of 2 and 2 equipped, an empty slot fails (2 &lt; 2), but a slot holding a core of
    /// the same category passes (2 &lt; 3).
    /// </summary>
    private bool CanEquipPowerCoreCategory(PowerCoreData.PowerCoreCategory category)
    {
        int current = 0;
        int max = 0;
        if (category == PowerCoreData.PowerCoreCategory.Attack)
        {
            current = Convert.ToInt32(GetProperty<string>("Offensive.Amount"));
            max = Convert.ToInt32(GetProperty<string>("Offensive.Max"));
        }
        else if (category == PowerCoreData.PowerCoreCategory.Defence)
        {
            current = Convert.ToInt32(GetProperty<string>("Defensive.Amount"));
            max = Convert.ToInt32(GetProperty<string>("Defensive.Max"));
        }
        else if (category == PowerCoreData.PowerCoreCategory.Utility)
        {
            current = Convert.ToInt32(GetProperty<string>("Utility.Amount"));
            max = Convert.ToInt32(GetProperty<string>("Utility.Max"));
        }

        PowerCoreData oldPowercoreInSelectedSlot = GetCurrentlyEquippedPowerCoreInSlot();
        if (oldPowercoreInSelectedSlot != null && oldPowercoreInSelectedSlot.m_Category == category)
        {
            return current < max + 1;
        }
        else
        {
            return current < max;
        }
    }

    /// <summary>
    /// Polled every frame while a replace box is open. On confirm it re-reads the selected bot,
    /// equips the stored core into the stored slot and closes the popup.
    /// </summary>
    private void HandleConfirmation()
    {
        if (m_bAwaitingConfirmation)
        {
            if (UIDataStore.instance.GetValue<bool>("MessageBox.CancelClicked"))
            {
                m_bAwaitingConfirmation = false;
            }
            else if (UIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
            {
                WelreLia.Bot tuBot = UIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
                AutoEquipPowerCore(m_ConfirmedSlotNum, (int)tuBot, m_ConfirmedPowerCoreUID);
                m_bAwaitingConfirmation = false;
                EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPowerCorePopup", false), true);
            }
        }
    }

    /// <summary>
    /// Converts the 1-based selected slot to zero-based and returns the core there from the
    /// selected bot's loadout. It returns null when the loadout is null or the entry is not a power
    /// core.
    /// </summary>
    PowerCoreData GetCurrentlyEquippedPowerCoreInSlot()
    {
        PowerCoreData data = null;
        int selectedSlot = UIDataStore.instance.GetValue<int>("Garage.SelectedPowerCoreSlot") - 1;
        WelreLia.Bot botID = UIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        WelreLia.PowerCores[] pcs = LoadoutHelper.PowerCores(botID);
        if (pcs != null)
        {
            data = GameItemDatabase.GetItem((int)pcs[selectedSlot]) as PowerCoreData;
        }
        return data;
    }
}

/*
 * Lists the player's boosters for the selected tab and equips the chosen one, asking for
 * confirmation first when a booster of the same category is already running. InternalStart counts
 * owned boosters with GetAmountOfItems and, depending on that count, either sets up the
 * recommendation window or builds the first tab's list. UpdateItems fills mItems from the tab's
 * enum type, and SetDataStoresForItems publishes one "BoosterItem{i}" property group per entry.
 * Clicks select by the UID stored in those properties. OnEquipClicked either activates the booster
 * directly or raises a warning and sets m_bAwaitingConfirmation, which HandleConfirmation resolves
 * each frame from the message-box properties. Clicks and equips are ignored while isEquipping is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;
using WelreLia;
using System.Text.RegularExpressions;
using System;
using System.Linq;

public class UIBoosterPopup : TUUIBaseScene
{
    public UIAtlas inventoryItemsAtlas;
    /// <summary>
    /// True while a two-button warning is open; m_ConfirmedBoosterUID holds the booster to activate
    /// if the warning is confirmed.
    /// </summary>
    bool m_bAwaitingConfirmation = false;
    int m_ConfirmedBoosterUID = 0;

    [SerializeField]
    TabCategory[] m_tabCategories;

    [System.Serializable]
    class TabCategory
    {
        public GameObject tabButton;
        public string uidCategory;
        public BoosterFilter filter = BoosterFilter.All;
    }

    /// <summary>
    /// Bit flags tested by IsInCurrentTabCategory. All is every bit except bit 4, so it contains
    /// the three category bits: All &amp; Defensive gives 4, which is non-zero and passes.
    /// </summary>
    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    enum BoosterFilter
    {
        Offensive      = 1 << 1,
        Defensive      = 1 << 2,
        Utility   = 1 << 3,
        All            = ~(1 << 4),
    }

    TabCategory m_currentTabCategory;

    [SerializeField]
    UIRecomendationWindow recommendationWindow;

    [SerializeField]
    Recommendation[] boosterRecommendations;

    /// <summary>
    /// UID of the selected booster, with 0 meaning none. It drives the equip button state and is
    /// reset when the list is fully rebuilt.
    /// </summary>
    int m_SelectedItemUID = 0;

    bool isEquipping = false;

    /// <summary>
    /// Filter of the list currently in mItems; UpdateItems compares against it to decide whether a
    /// full rebuild is needed.
    /// </summary>
    BoosterFilter previousFilter;


    List<InventoryData> mItems = new List<InventoryData>();

    protected override void InternalStart()
    {
        m_SelectedItemUID = 0;
        SetProperty("EquipButtonDisable", true );
        m_bAwaitingConfirmation = false;
        m_ConfirmedBoosterUID = 0;
        
        // Unless a tab was already chosen, m_currentTabCategory is null here, so the count covers
        // every owned booster regardless of tab.
        int count = GetAmountOfItems();
        // With no owned boosters at all, the recommendation window is set up and no list is built.
        if (count <= 0)
        {
            SetProperty("HasItems", false);
            recommendationWindow.Init(boosterRecommendations);
        }
        else
        {
            m_currentTabCategory = m_tabCategories[0];
            UpdateItems();
            SetProperty("HasItems", true); //Used to have a different window if they don't have any boosters
        }

        previousFilter = BoosterFilter.All;

        // The CancelClicked listener clears isEquipping when a message box is cancelled;
        // InternalOnDestroy removes it.
        TUUIDataStore.instance.AddListener<bool>("MessageBox.CancelClicked", CancelClicked);
    }

    private void CancelClicked(bool oldData, bool newData)
    {
        if (newData)
        {
            isEquipping = false;
        }
    }
        
    protected override void InternalOnDestroy()
    {
        TUUIDataStore.instance.RemoveListener<bool>("MessageBox.CancelClicked", CancelClicked);
    }
    
    protected override void InternalUpdate()
    {
        bool enableButton = false;
        if (m_SelectedItemUID != 0)
        {
            enableButton = true;
        }

        // The property stores the inverse of enableButton, so it is rewritten only when it is
        // stale. For example, once an item is selected enableButton is true; if the property still
        // reads true (disabled), it is set to false.
        bool lastValue = GetProperty<bool>("EquipButtonDisable");
        if (lastValue == enableButton)
        {
            SetProperty("EquipButtonDisable", !enableButton);
        }

        // Polled every frame so an answer in the message box is acted on without any callback.
        HandleConfirmation();
        MenuDataController.Instance.EquippedAugmentData.UpdateData(category);
    }
    
    bool IsInCurrentTabCategory(BoosterData bd)
    {
        // A booster belongs to the tab when its category's bit is set in the tab filter; a
        // category not tested here never matches.
        if (bd.category == BoosterData.Category.Defensive && (m_currentTabCategory.filter & BoosterFilter.Defensive)!=0)
        {
            return true;
        }
        else if (bd.category == BoosterData.Category.Offensive && (m_currentTabCategory.filter & BoosterFilter.Offensive) != 0)
        {
            return true;
        }
        else if (bd.category == BoosterData.Category.Utility && (m_currentTabCategory.filter & BoosterFilter.Utility) != 0)
        {
            return true;
        }

        return false;
    }

    void UpdateItems()
    {
        MenuDataController.Instance.EquippedAugmentData.UpdateData(category);

        int newCount = GetAmountOfItems();

        // If the owned count and the filter are unchanged, the list is assumed unchanged. Only
        // quantities are refreshed and republished, and the selected UID is kept.
        if (newCount == mItems.Count && m_currentTabCategory.filter == previousFilter)  //Don't need to recreate all the items again, just a quantity check will suffice
        {
            foreach (InventoryData id in mItems)
            {
                id.quantity = (netUser != null) ? PlayerInventory.ItemCount(id.uid) : 0;
            }

            SetDataStoresForItems();
            return;
        }

        // A full rebuild drops the selection, because the old UID may not be in the new list.
        m_SelectedItemUID = 0;
     
        mItems.Clear();

        if (m_currentTabCategory != null)
        {
            var usedType = Type.GetType("WelreLia." + m_currentTabCategory.uidCategory);

            if (usedType != null)
            {
                foreach (var value in Enum.GetValues(usedType))
                {
                    IGameItem item = null;
                    // Enum values without BoosterData are skipped.
                    BoosterData booster = GameItemDatabase.GetItem((int)value) as BoosterData;
                    if(booster != null)
                    {
                        item = GameItemDatabase.GetItem((int)value);
                    }

                    if (item != null && booster != null)
                    {
                        InventoryData inData = new InventoryData();
                        inData.uid = booster.GetItemUID();
                        inData.quantity = (netUser != null) ? PlayerInventory.ItemCount(inData.uid) : 0;

                        if (item as BoosterData != null)
                        {
                            BoosterData boosterData = item as BoosterData;
                            // The active duration is rounded to a whole number, so 29.6 becomes
                            // 30; a zero duration hides the duration label.
                            inData.duration = Mathf.RoundToInt(boosterData.activeDuration);
                        }

                        // In game only owned boosters are listed; outside the game, unowned ones
                        // in the filter are listed too.
                        if (inData.quantity > 0 || !isInGame)
                        {
                            if (IsInCurrentTabCategory(booster))
                            {
                                inData.name = TextManager.Text(item.GetLocalisedNameTextID());
                                inData.description = TextManager.Text(item.GetLocalisedDescriptionTextID());
                                inData.icon = item.GetIconName();
                                inData.abilityCategory = booster.GetAbilityCategory();

                                mItems.Add(inData);
                            }
                        }
                    }
                }
            }
        }
        
        previousFilter = m_currentTabCategory.filter;

        SetProperty("ItemsCount", mItems.Count);

        SetDataStoresForItems();
    }


    void SetDataStoresForItems()
    {
        // An empty result only sets NoItemsInFilter and leaves earlier per-item properties as they
        // were.
        if (mItems.Count == 0)
        {
            SetProperty("NoItemsInFilter", true);
        }
        else
        {
            SetProperty("NoItemsInFilter", false);

            for (int i = 0; i < mItems.Count; ++i)
            {
                InventoryData inData = mItems[i];
                string itemNamePath = "BoosterItem" + i;


                // The "new" flag is cleared by OnLoadoutItemClicked the first time the item is
                // selected.
                bool isNewItem = PlayerInventory.IsNewlyAcquired(inData.uid);
                SetProperty(itemNamePath + ".Purchasable", false);
                SetProperty(itemNamePath + ".Draggable", false);

                SetProperty(itemNamePath + ".Icon", inData.icon);
                SetProperty(itemNamePath +".Name", inData.name);
                SetProperty(itemNamePath + ".Description", inData.description);
                SetProperty(itemNamePath + ".UID", inData.uid);
                SetProperty(itemNamePath + ".Count", inData.quantity > 0 ? inData.quantity.ToString() : string.Empty);

                // Every item is published unselected; only HighlightSelectedItem sets Selected to
                // true.
                SetProperty(itemNamePath + ".Selected", false);

                SetProperty(itemNamePath + ".IsNew", isNewItem);
                SetProperty(itemNamePath + ".ShowDuration", inData.duration > 0);
                SetProperty(itemNamePath + ".DurationText", inData.GetFormattedDuration());

                SetProperty(itemNamePath + ".TooltipBody", inData.description);

                SetProperty(itemNamePath + ".ShowAbilityCategory", true);
                SetProperty(itemNamePath + ".AbilityCategoryIcon", inData.abilityCategory.ToString());
                SetProperty(itemNamePath + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(inData.abilityCategory));

                SetProperty(itemNamePath + ".ShowWeaponIcon", true);
                SetProperty(itemNamePath + ".Quantity", inData.quantity.ToString());
            }
        }
    }

    public void OnTabClicked()
    {
        UIToggle clickedTab = UIToggle.current;
        // Toggles turning off and re-clicks on the current tab are ignored; the new tab is found
        // by matching its button object.
        if (clickedTab.value && m_currentTabCategory.tabButton != clickedTab.gameObject)
        {
            m_currentTabCategory = m_tabCategories.Where(e => e.tabButton == clickedTab.gameObject).FirstOrDefault();
            UpdateItems();
        }
    }

    /// <summary>
    /// Counts owned boosters (quantity above 0). When a tab with a category name is set, only its
    /// enum type and filter count; otherwise every Booster element counts, regardless of filter.
    /// Unlike UpdateItems, unowned items never count, even outside the game.
    /// </summary>
    int GetAmountOfItems()
    {
        int count = 0;
        if (m_currentTabCategory != null && m_currentTabCategory.uidCategory != null)
        {
            var usedType = Type.GetType("WelreLia." + m_currentTabCategory.uidCategory);
            if (usedType != null)
            {
                foreach (var value in Enum.GetValues(usedType))
                {
                    BoosterData obj = GameItemDatabase.GetItem((int)value) as BoosterData;
                    if (obj != null)
                    {
                        int quantity = PlayerInventory.ItemCount(obj.GetItemUID());
                        if (quantity > 0 && IsInCurrentTabCategory(obj))
                        {
                            count++;
                        }
                    }
                }
            }
        }
        else
        {
            // The fallback enumerates the values UidUtils returns for the Booster type.
            Array values = UidUtils.GetUidSectionElements(typeof(Booster));
            foreach (var value in values)
            {
                BoosterData obj = GameItemDatabase.GetItem((int)value) as BoosterData;   
                if (obj != null)
                {
                    int quantity = PlayerInventory.ItemCount(obj.GetItemUID());
                    if (quantity > 0)
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }


    private void OnInventoryChanged()
    {
        if (m_currentTabCategory != null)
            UpdateItems();

        isEquipping = false;
    }

    /// <summary>
    /// Rebuilds the list like OnInventoryChanged but leaves isEquipping unchanged.
    /// </summary>
    private void OnNumBoostersChanged()
    {
        if (m_currentTabCategory != null)
            UpdateItems();
    }

    public void OnCancelClicked()
    {
        // Closes this popup by dispatching a close event with its scene name.
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIBoosterPopup", false), true);
    }

    public void OnEquipClicked()
    {
        // Both guards block a second equip while a warning is open or an activation is still
        // pending.
        if (m_bAwaitingConfirmation)
            return;

        if (isEquipping)
            return;

        if (m_SelectedItemUID != 0)
        {        
            //make sure we have one available
            if (PlayerInventory.ItemCount(m_SelectedItemUID) > 0)
            {
                MenuDataController.Instance.EquippedAugmentData.UpdateData(category);
                // An already-active booster is refused with a one-button notice, and no pending
                // flag is set.
                if (BoosterManager.IsBoosterActive(m_SelectedItemUID))
                {
                    UIPopupHelper.ShowConfirmationBoxOneButton(TextManager.Text(TextID.UIHangarWarningLabel), TextManager.Text(TextID.UIHangarAugmentAlreadyActive), TUUILayer.Popup3);
                    return;
                }

                BoosterData boosterData = GameItemDatabase.GetItem(m_SelectedItemUID) as BoosterData;
                if (boosterData != null)
                {
                    // Each category has a slot in m_ActiveBoosters: 0 Offensive, 1 Defensive, 2
                    // Utility. A slot with time above 0 means that category is running, so
                    // activation waits for the warning. The UID is copied so that a later
                    // selection change cannot change what gets activated.
                    if (boosterData.category == BoosterData.Category.Offensive)
                    {
                       if (MenuDataController.Instance.EquippedAugmentData.m_ActiveBoosters[0].time > 0)
                       {
                           UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.UIHangarWarningLabel), TextManager.Text(TextID.UIHangarOffensiveAugmentWarning), TUUILayer.Popup3);
                          
                           m_bAwaitingConfirmation = true;
                           m_ConfirmedBoosterUID = m_SelectedItemUID;
                           isEquipping = true;
                           return;     //Early out of the function
                       }
                    }
                    else if (boosterData.category == BoosterData.Category.Defensive)
                    {
                       if (MenuDataController.Instance.EquippedAugmentData.m_ActiveBoosters[1].time > 0)
                       {
                           UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.UIHangarWarningLabel), TextManager.Text(TextID.UIHangarDefensiveAugmentWarning), TUUILayer.Popup3);
                          
                           m_bAwaitingConfirmation = true;
                           m_ConfirmedBoosterUID = m_SelectedItemUID;
                           isEquipping = true;
                           return;     //Early out of the function
                       }
                    }
                    else if (boosterData.category == BoosterData.Category.Utility)
                    {
                        if (MenuDataController.Instance.EquippedAugmentData.m_ActiveBoosters[2].time > 0)
                       {
                           UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.UIHangarWarningLabel), TextManager.Text(TextID.UIHangarUtilityAugmentWarning), TUUILayer.Popup3);
                          
                           m_bAwaitingConfirmation = true;
                           m_ConfirmedBoosterUID = m_SelectedItemUID;
                           isEquipping = true;
                           return;     //Early out of the function
                       }
                    }

                    // Reached only when no warning was raised, because every warning path returns
                    // early and the guard at the top returns while a confirmation is pending.
                    if    (!m_bAwaitingConfirmation)
                    { 
                        BoosterManager.ActivateBooster(m_SelectedItemUID);
                        // Blocks further equips until the inventory changes or a message box is
                        // cancelled.
                        isEquipping = true;
                    }
                }
            }
        }
    }

    void OnLoadoutItemClicked(GameObject inGO)
    {
        if (isEquipping)
            return;

        // The UID is read back from the property SetDataStoresForItems wrote under the object's
        // name, for example "BoosterItem3.UID".
        m_SelectedItemUID = GetProperty<int>(inGO.name + ".UID");

        // The digits in the name give the list index used to clear that item's IsNew property.
        string value = Regex.Match(inGO.name, @"\d+").Value;

        if (PlayerInventory.IsNewlyAcquired(m_SelectedItemUID))
        {
            PlayerInventory.MarkNewlyAcquired(m_SelectedItemUID, false);
            SetProperty("BoosterItem" + value + ".IsNew", false);
        }
        HighlightSelectedItem();
    }

    void OnLoadoutItemDoubleClicked(GameObject inGO)
    {
        if (isEquipping)
            return;

        // A double click selects and equips at once, going through the same guards as the equip
        // button.
        m_SelectedItemUID = GetProperty<int>(inGO.name + ".UID");
        OnEquipClicked();
    }

    void HighlightSelectedItem()
    {
        // Any published item whose UID equals m_SelectedItemUID is marked selected; all others are
        // cleared.
        for (int i = 0; i < mItems.Count; ++i)
        {
            string itemNamePath = "BoosterItem" + i;
            bool isSelected = false;

            int id = GetProperty<int>(itemNamePath + ".UID");

            if (m_SelectedItemUID == id)
            {
                isSelected = true;
            }

            SetProperty(itemNamePath + ".Selected", isSelected);
        }
    }

    void HandleConfirmation()
    {
        if (m_bAwaitingConfirmation)
        {
            // Cancel is checked first, so if both properties read true the booster is not
            // activated. After a confirm, isEquipping stays set until the inventory changes.
            if (TUUIDataStore.instance.GetValue<bool>("MessageBox.CancelClicked"))
            {
                m_bAwaitingConfirmation = false;
                return;
            }
            else if (TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
            {
                // The booster data is looked up again, so a UID without BoosterData only clears
                // the pending flag.
                BoosterData boosterData = GameItemDatabase.GetItem(m_ConfirmedBoosterUID) as BoosterData;
                if (boosterData != null)
                {
                    BoosterManager.ActivateBooster(m_ConfirmedBoosterUID);
                }

                m_bAwaitingConfirmation = false; //clear flag
            }
        }

    }
}

/*
 * Drives the hangar store screen. It picks a tab, builds shop entries for that tab from the game
 * item database, the player's inventory and the marketplace points of sale, and publishes each
 * entry as keyed data-store properties such as "ShopItem3.Price" for the UI to bind to. Tab and
 * filter toggles update bit-flag fields, and every such change ends in
 * UpdateItemsBasedOnCurrentTab, which reads those flags. mItems is the list behind the indexed
 * slots, and click handlers turn the number in the clicked object's name into an index into it.
 * Purchases go through static fields on UIPOSConfirmation or through a web billing lightbox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WelreLia;
using UnityEngine;
using TFUMod;
using Logging;

public class UIShop : TUUIBaseScene
{
    /// <summary>
    /// One bit per bot class. PopulateBots and UpdateWarriorClassFilters match member names against
    /// a bot's class name with a case-insensitive Enum.Parse, so a class name with no matching
    /// member makes that parse throw. Setting several bits shows several classes at once.
    /// </summary>
    [Serializable]
    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum WarriorClassFilter
    {
        None = 0,
        BurstDPS = 1 << 0,
        BurstHealer = 1 << 1,
        Controller = 1 << 2,
        DedicatedHealer = 1 << 3,
        Default = 1 << 4,
        GlassCannonDPS = 1 << 5,
        HealerTank = 1 << 6,
        Hybrid = 1 << 7,
        Support = 1 << 8,
        SustainedDPS = 1 << 9,
        SustainedHealer = 1 << 10,
        Tank = 1 << 11,
        /// <summary>
        /// ~(1 &lt;&lt; 12) sets every bit except bit 12, so bits 0 to 11, the twelve class flags
        /// above, are all included.
        /// </summary>
        All = ~(1 << 12)
    }

    /// <summary>
    /// Ownership filter. None means no filtering, Owned passes entries with a positive count,
    /// NotOwned passes entries with a count of zero, and both together pass everything.
    /// </summary>
    [Serializable]
    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum StatusFilterFlag
    {
        None = 0,
        Owned = 1 << 1,
        NotOwned = 1 << 2,
    }

    /// <summary>
    /// Consumable tab filter. IsConsumableInCurrentFilter lets Prototypes pass items of type
    /// Consumable and Probes pass items of type Probe.
    /// </summary>
    [Serializable]
    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum ConsumableFilterFlag
    {
        None = 0,
        Prototypes = 1 << 1,
        Probes = 1 << 3,
    }

    /// <summary>
    /// Upgrades tab filter. IsConsumableInCurrentFilter only tests whether any bit is set and then
    /// passes Booster items, so Augments, Storage and Tiles currently give the same result.
    /// </summary>
    [Serializable]
    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum AugmentFilterFlag
    {
        None = 0,
        Augments = 1 << 1,
        Storage = 1 << 2,
        Tiles = 1 << 3,
    }

    /// <summary>
    /// -1 means no selection. UpdateSelectedItemIndex only stores indices that fall inside mItems.
    /// </summary>
    private int m_nSelectedItemIndex = -1;
    /// <summary>
    /// Setting this moves the highlight. It writes IsSelected false under the old index's key and
    /// true under the new one, so going from 2 to 0 clears "ShopItem2.IsSelected" and sets
    /// "ShopItem0.IsSelected". Both keys use the ShopItem prefix whichever tab is showing.
    /// </summary>
    private int m_selectedItemIndex
    {
        get
        {
            return m_nSelectedItemIndex;
        }
        set
        {
            //Disable current selected button highlight
            SetProperty<bool>("ShopItem" + m_nSelectedItemIndex + ".IsSelected", false);

            //Enable new selected button highlight
            m_nSelectedItemIndex = value;
            SetProperty<bool>("ShopItem" + m_nSelectedItemIndex + ".IsSelected", true);
        }
    }

    /// <summary>
    /// Entries behind the indexed list slots (ShopItemN, BotItemN, BotTintItemN). Slot N in the
    /// data store is mItems[N], and the click handlers rely on that when they index with the number
    /// parsed from an object name.
    /// </summary>
    private List<HangarItemData> mItems = new List<HangarItemData>();
    /// <summary>
    /// Featured and top seller entries for the Specials tab. UpdateItemsSpecials rebuilds them and
    /// they are published as FeaturedItemN and TopSellerItemN.
    /// </summary>
    private List<HangarItemData> m_featuredItems = new List<HangarItemData>();
    private List<HangarItemData> m_topSellingItems = new List<HangarItemData>();
    /// <summary>
    /// Starts as an empty entry. It is replaced only when a bot-of-the-month SKU matches a bot
    /// available to the player's faction, so without a match the earlier value stays published.
    /// </summary>
    private HangarItemData m_botOfTheMonth = new HangarItemData();

    public UIAtlas inventoryItemsAtlas;
    /// <summary>
    /// The tab handlers show or hide these two panel roots, depending on which filters apply to the
    /// tab.
    /// </summary>
    public GameObject statusFilterRoot;
    public GameObject warriorClassFilterRoot;

    /// <summary>
    /// The click handlers OR one flag in or mask one flag out, and the rebuild methods read the
    /// result. These fields are not reset when the tab changes, so a flag set on one tab still
    /// applies on any other tab that reads it.
    /// </summary>
    private StatusFilterFlag currentStatusFilter = StatusFilterFlag.None;
    private ConsumableFilterFlag currentConsumableFilter = ConsumableFilterFlag.None;
    private AugmentFilterFlag currentAugmentFilter = AugmentFilterFlag.None;
    private WarriorClassFilter currentWarriorFilter = WarriorClassFilter.None;

    /// <summary>
    /// Maps a package ID (the same IDs UpdateItemsPackages lists) to the external name that is
    /// appended to the web billing lightbox request. A package ID missing from this map makes the
    /// dictionary indexer throw KeyNotFoundException in the package purchase handlers.
    /// </summary>
    public static Dictionary<string, string> websitePackNamesForPackages = new Dictionary<string, string>() {
        { "Autobot_Sniper_Bundle"  , "tfupacka1s" },
        { "Autobot_Soldier_Bundle" , "tfupacka2s" },
        { "Autobot_Generic_Bundle" , "tfupacka3s" },
        { "Decepticon_Sniper_Bundle" , "tfupackd1s" },
        { "Decepticon_Soldier_Bundle", "tfupackd2s" },
        { "Decepticon_Generic_Bundle", "tfupackd3s" }
    };

    /// <summary>
    /// Tab identities carried by the TabCategory entries. GetCurrentTab maps the active tab toggle
    /// back to one of these values.
    /// </summary>
    private enum Tab
    {
        Consumable = 0,
        SkinsAndTints = 1,
        Warriors = 2,
        Upgrades = 3,
        Relics = 4,
        Specials = 5,
        Packages = 6,
    }

    /// <summary>
    /// Pairs of a toggle and a tab or flag, assigned in the inspector. The handlers find the entry
    /// whose toggle is the one that fired, so each toggle should appear once per array.
    /// </summary>
    [SerializeField]
    private TabCategory[] m_categoryTabToggles = null;
    [SerializeField]
    private StatusFilterToggle[] m_statusFilterToggles = null;

    [SerializeField]
    private ConsumableFilterToggle[] m_consumableFilterToggles = null;
    [SerializeField]
    private AugmentFilterToggle[] m_augmentFilterToggles = null;
    [SerializeField]
    private WarriorFilterToggle[] m_warriorFilterToggles = null;

    [Serializable]
    private class TabCategory
    {
        public UIToggle tabButton;      // The tab button
        public Tab tab;                        // Which tab it is
    }

    [Serializable]
    private class StatusFilterToggle
    {
        public UIToggle toggle;     // The toggle button
        public StatusFilterFlag filter;        // Which filter it is
    }
    [Serializable]
    private class ConsumableFilterToggle
    {
        public UIToggle toggle;     // The toggle button
        public ConsumableFilterFlag filter;        // Which filter it is
    }
    [Serializable]
    private class AugmentFilterToggle
    {
        public UIToggle toggle;     // The toggle button
        public AugmentFilterFlag filter;        // Which filter it is
    }
    [Serializable]
    private class WarriorFilterToggle
    {
        public UIToggle warriorsToggle;    // The toggle button
        public WarriorClassFilter filter;       // Which filter it is
    }

    /// <summary>
    /// Runs in this order: subscribe to lightbox close so idle detection can resume, and pick the
    /// opening tab, whose handler already rebuilds once. Then clear every filter, rebuild again
    /// with the cleared filters, and finally grey out warrior class toggles that no available bot
    /// uses.
    /// </summary>
    protected override void InternalStart()
    {
        ClientApplication.instance.OnLightboxClose += OnLightboxClose;

        UITutorialInfoPopup.SetCurrentHangarTutorial(HangarTutorialType.Store);

        SetInitialTab();

        currentStatusFilter = StatusFilterFlag.None;
        currentConsumableFilter = ConsumableFilterFlag.None;
        currentAugmentFilter = AugmentFilterFlag.None;
        currentWarriorFilter = WarriorClassFilter.None;

        UpdateItemsBasedOnCurrentTab();

        UpdateWarriorClassFilters();
    }

    /// <summary>
    /// Removes the subscription made in InternalStart, so the application singleton stops calling
    /// into this scene once it is destroyed.
    /// </summary>
    protected override void InternalOnDestroy()
    {
        ClientApplication.instance.OnLightboxClose -= OnLightboxClose;
    }

    /// <summary>
    /// Other screens request a tab by setting a one-shot bool in the data store. The flags are
    /// checked in a fixed order, and only the first true one is read and cleared. For example, with
    /// both ShopSkinsTab and ShopWarriorsTab set, Skins opens and ShopWarriorsTab stays true for
    /// the next opening. With no flag set, Specials opens.
    /// </summary>
    private void SetInitialTab()
    {
        if (TUUIDataStore.instance.GetValue<bool>("Hangar.ShopRelicsTab"))
        {
            TUUIDataStore.instance.SetValue<bool>("Hangar.ShopRelicsTab", false);

            UIShop.TabCategory t = m_categoryTabToggles.Where(a => a.tab == Tab.Relics).FirstOrDefault();
            // Marks the tab toggle to start active, then runs the same handler a click would,
            // which sets filter panels and rebuilds.
            t.tabButton.startsActive = true;
            OnRelicsClicked();
        }
        else if (TUUIDataStore.instance.GetValue<bool>("Hangar.ShopSkinsTab"))
        {
            TUUIDataStore.instance.SetValue<bool>("Hangar.ShopSkinsTab", false);

            UIShop.TabCategory t = m_categoryTabToggles.Where(a => a.tab == Tab.SkinsAndTints).FirstOrDefault();
            t.tabButton.startsActive = true;
            OnSkinsClicked();
        }
        else if (TUUIDataStore.instance.GetValue<bool>("Hangar.ShopUpgradesTab"))
        {
            TUUIDataStore.instance.SetValue<bool>("Hangar.ShopUpgradesTab", false);

            UIShop.TabCategory t = m_categoryTabToggles.Where(a => a.tab == Tab.Upgrades).FirstOrDefault();
            t.tabButton.startsActive = true;
            OnUpgradesClicked();
        }
        else if (TUUIDataStore.instance.GetValue<bool>("Hangar.ShopWarriorsTab"))
        {
            TUUIDataStore.instance.SetValue<bool>("Hangar.ShopWarriorsTab", false);

            UIShop.TabCategory t = m_categoryTabToggles.Where(a => a.tab == Tab.Warriors).FirstOrDefault();
            t.tabButton.startsActive = true;
            OnWarriorsClicked();
        }
        else if (TUUIDataStore.instance.GetValue<bool>("Hangar.ShopConsumablesTab"))
        {
            TUUIDataStore.instance.SetValue<bool>("Hangar.ShopConsumablesTab", false);

            UIShop.TabCategory t = m_categoryTabToggles.Where(a => a.tab == Tab.Consumable).FirstOrDefault();
            t.tabButton.startsActive = true;
            OnConsumablesClicked();
        }
        else if(TUUIDataStore.instance.GetValue<bool>("Hangar.ShopPackagesTab"))
        {
            TUUIDataStore.instance.SetValue<bool>("Hangar.ShopPackagesTab", false);

            UIShop.TabCategory t = m_categoryTabToggles.Where(a => a.tab == Tab.Packages).FirstOrDefault();
            t.tabButton.startsActive = true;
            OnPackagesClicked();
        }
        else
        {
            // Specials has no flag check of its own above; it is the fallback, and its flag is
            // simply cleared.
            TUUIDataStore.instance.SetValue<bool>("Hangar.ShopSpecialsTab", false);

            UIShop.TabCategory t = m_categoryTabToggles.Where(a => a.tab == Tab.Specials).FirstOrDefault();
            t.tabButton.startsActive = true;
            OnSpecialsClicked();
        }
    }

    /// <summary>
    /// Refreshes the store after the inventory changes. When the filtered count from
    /// GetAmountOfItems is non-zero and differs from mItems.Count, the whole list is rebuilt.
    /// Otherwise only the quantities in the existing entries are refreshed and republished, and the
    /// current selection is kept.
    /// </summary>
    private void OnInventoryChanged()
    {
        Tab currentTab = GetCurrentTab();
        if (currentTab == Tab.Specials)
        {
            UpdateItemsSpecials();
        }

        int amountOfItems = GetAmountOfItems();
        // For example, if a purchase uses up an item while the Owned filter is on, the count drops
        // from 5 to 4 and the list is rebuilt. If only a quantity changes, the count stays 5 and
        // the lighter refresh path runs.
        if (amountOfItems != mItems.Count && amountOfItems != 0)
        {
            //rebuild entire item list
            UpdateItemsBasedOnCurrentTab();
        }
        else
        {
            //update item count in items
            foreach (HangarItemData item in mItems)
            {
                // With no network user every cached quantity becomes zero.
                item.quantity = netUser != null ? PlayerInventory.ItemCount(item.uid) : 0;
            }

            foreach (HangarItemData item in m_featuredItems)
            {
                item.quantity = netUser != null ? PlayerInventory.ItemCount(item.uid) : 0;
            }

            foreach (HangarItemData item in m_topSellingItems)
            {
                item.quantity = netUser != null ? PlayerInventory.ItemCount(item.uid) : 0;
            }

            string tabName = string.Empty;
            string currencyIcon = "Icon_Relic";

            // Chooses the slot prefix that the current tab's builder used (ShopItem from
            // UpdateItems, BotItem or BotTintItem from PopulateBots), so the republished values
            // land on the same keys.
            switch (currentTab)
            {
                case Tab.Consumable:
                case Tab.Upgrades:
                    {
                        tabName = "ShopItem";
                        break;
                    }
                case Tab.Warriors:
                    {
                        tabName = "BotItem";
                        break;
                    }
                case Tab.SkinsAndTints:
                    {
                        tabName = "BotTintItem";
                        break;
                    }
            }

            SetDataStoreValues(tabName, currencyIcon);
            // Selecting the same index again repaints the detail panel with the refreshed
            // quantity.
            UpdateSelectedItemIndex(m_selectedItemIndex);

            // The Specials slots are republished here whichever tab is active.
            SetDataStoreValuesForSpecials();
        }
    }

    /// <summary>
    /// Consumable types that are kept out of the store lists. UpdateItems and GetAmountOfItems both
    /// skip them, so their counts agree.
    /// </summary>
    private bool IsConsumableExcluded(ConsumableData a)
    {
        if (a.type == ConsumableData.ConsumableType.None ||
            a.type == ConsumableData.ConsumableType.RefinedEnergon ||
            a.type == ConsumableData.ConsumableType.Revive ||
            a.type == ConsumableData.ConsumableType.Repair_Pack)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Counts what UpdateItems would list for the current tab without building any entries: same
    /// enum source, same category filter, same exclusions and same ownership test. The two methods
    /// must stay in step, or OnInventoryChanged would rebuild on every change.
    /// </summary>
    private int GetAmountOfItems()
    {
        int count = 0;
        string categoryUID = GetCategoryUID();
        // The category name must match an enum type in the WelreLia namespace. Only "Consumable" and
        // "Booster" are produced by GetCategoryUID.
        Type enumType = Type.GetType("WelreLia." + categoryUID);

        if (enumType != null)
        {
            // Enum.GetValues yields every member of the category enum, and each value is cast to
            // an int item UID for the database lookup. Items that are not ConsumableData are not
            // counted.
            foreach (System.Object item in Enum.GetValues(enumType))
            {
                IGameItem itemData = GameItemDatabase.GetItem((int)item);
                GameItemDatabase.ItemData gameItemData = GameItemDatabase.GetItemData(itemData);
                ConsumableData consumableData = itemData as ConsumableData;

                if (itemData != null && gameItemData != null && consumableData != null && IsConsumableInCurrentFilter(consumableData.type))
                {
                    if (IsConsumableExcluded(consumableData)) continue;

                    int count2 = PlayerInventory.ItemCount(consumableData.GetItemUID());

                    // With only Owned set, an item with count 3 passes and one with count 0 fails.
                    // With both flags set, both pass, the same as None.
                    if (currentStatusFilter == StatusFilterFlag.None ||
                       (count2 > 0 && (currentStatusFilter & StatusFilterFlag.Owned) != 0) ||
                       (count2 == 0 && (currentStatusFilter & StatusFilterFlag.NotOwned) != 0))
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }

    /// <summary>
    /// The central rebuild used by every tab and filter handler. It dispatches on the active tab
    /// and then publishes NoItemsInFilter based on mItems.
    /// </summary>
    private void UpdateItemsBasedOnCurrentTab()
    {
        Tab currentTab = GetCurrentTab();

        Debug.Log("Updating items for tab: " + currentTab.ToString());

        switch (currentTab)
        {
            case Tab.Specials:
                {
                    UpdateItemsSpecials();
                    break;
                }
            case Tab.Packages:
                {
                    UpdateItemsPackages();
                    break;
                }
            case Tab.Consumable:
            case Tab.Upgrades:
            case Tab.Relics:
                {
                    UpdateItems();
                    break;
                }
            case Tab.SkinsAndTints:
                {
                    //Bots for tint for skins
                    PopulateBots(true);
                    break;
                }
            case Tab.Warriors:
                {
                    //Bots for warrior tab
                    PopulateBots(false);
                    break;
                }
        }

        // Specials and Packages do not touch mItems, so on those tabs this flag reflects whatever
        // mItems held before.
        if (mItems.Count == 0)
        {
            SetProperty<bool>("NoItemsInFilter", true);
        }
        else
        {
            SetProperty<bool>("NoItemsInFilter", false);
        }
    }

    /// <summary>
    /// Shared by all status toggles; UIToggle.current is the toggle that changed. Its flag is ORed
    /// in when switched on and masked out when switched off. For example, None | Owned gives Owned,
    /// and turning Owned off again returns to None, which shows everything.
    /// </summary>
    public void OnStatusFilterClicked()
    {
        StatusFilterToggle x = m_statusFilterToggles.Where(a => a.toggle == UIToggle.current).FirstOrDefault();

        if (UIToggle.current.value)
        {
            currentStatusFilter |= x.filter;
        }
        else
        {
            currentStatusFilter &= ~x.filter;
        }

        // Mirrors the toggle state into OwnedFilter or UnownedFilter so the UI can show which
        // ownership filters are active.
        if ((x.filter & StatusFilterFlag.Owned) != 0)
        {
            SetProperty<bool>("OwnedFilter", UIToggle.current.value);
        }
        else if ((x.filter & StatusFilterFlag.NotOwned) != 0)
        {
            SetProperty<bool>("UnownedFilter", UIToggle.current.value);
        }

        UpdateItemsBasedOnCurrentTab();
    }

    /// <summary>
    /// Uses the same add/remove pattern on the consumable flags. Only the Consumable tab path of
    /// IsConsumableInCurrentFilter reads them.
    /// </summary>
    public void OnConsumableFilterClicked()
    {
        ConsumableFilterToggle x = m_consumableFilterToggles.Where(a => a.toggle == UIToggle.current).FirstOrDefault();

        if (UIToggle.current.value)
        {
            currentConsumableFilter |= x.filter;
        }
        else
        {
            currentConsumableFilter &= ~x.filter;
        }

        UpdateItemsBasedOnCurrentTab();
    }

    /// <summary>
    /// Uses the same pattern for the augment flags. They are read only on the Upgrades tab, where
    /// any non-None value narrows the list to Booster items.
    /// </summary>
    public void OnAugmentFilterClicked()
    {
        AugmentFilterToggle x = m_augmentFilterToggles.Where(a => a.toggle == UIToggle.current).FirstOrDefault();

        if (UIToggle.current.value)
        {
            currentAugmentFilter |= x.filter;
        }
        else
        {
            currentAugmentFilter &= ~x.filter;
        }

        UpdateItemsBasedOnCurrentTab();
    }

    /// <summary>
    /// Unlike the other filter handlers, this one tolerates a missing current toggle or an
    /// unmatched entry, and it still rebuilds in that case.
    /// </summary>
    public void OnWarriorFilterClicked()
    {
        if (UIToggle.current != null)
        {
            WarriorFilterToggle x = m_warriorFilterToggles.Where(a => a.warriorsToggle == UIToggle.current).FirstOrDefault();
            if (x != null)
            {
                WarriorClassFilter filterFlag = x.filter;

                if (UIToggle.current.value)
                {
                    currentWarriorFilter |= filterFlag;
                }
                else
                {
                    currentWarriorFilter &= ~filterFlag;
                }
            }
        }

        UpdateItemsBasedOnCurrentTab();
    }

    /// <summary>
    /// The slot index is the first run of digits in the object's name, so "ShopItem12" gives 12. A
    /// name with no digits makes int.Parse throw. The slot click handlers below use the same
    /// parsing.
    /// </summary>
    private void OnInventoryItemClicked(GameObject obj)
    {
        Logger.Info(UILog.UI_SCENES, "OnInventoryItemClicked " + obj.name);
        string itemNumber = System.Text.RegularExpressions.Regex.Match(obj.name, @"\d+").Value;
        int index = int.Parse(itemNumber);

        UpdateSelectedItemIndex(index);
    }

    /// <summary>
    /// Stops away-from-keyboard detection before the billing lightbox opens; OnLightboxClose turns
    /// it back on. Slots 0 to 3 each open their own relic pack request, and other indices open
    /// nothing.
    /// </summary>
    private void OnRelicItemClicked(GameObject obj)
    {
        Logger.Info(UILog.UI_SCENES, "OnRelicItemClicked " + obj.name);

        RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard().SetStopDetecting(true);

        string itemNumber = System.Text.RegularExpressions.Regex.Match(obj.name, @"\d+").Value;
        int index = int.Parse(itemNumber);

        if (index == 0)
        {
            ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=tfurelicsb1", true);
        }
        else if (index == 1)
        {
            ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=tfurelicsb2", true);
        }
        else if (index == 2)
        {
            ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=tfurelicsb3", true);
        }
        else if (index == 3)
        {
            ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=tfurelicsb4", true);
        }
    }

    /// <summary>
    /// Subscribed in InternalStart. It resumes idle detection on any lightbox close, whichever code
    /// opened the lightbox.
    /// </summary>
    private void OnLightboxClose(object unused0, EventArgs unused1)
    {
        RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard().SetStopDetecting(false);
    }

    //do the purchasing for the currently selected item
    private void OnBuyClicked()
    {
        // Reads the UID that UpdateSelectedItem published, so it buys whatever the detail panel
        // shows. Only an Inventory SKU that holds exactly this one item qualifies; bundles
        // containing it are skipped. The first match is passed to the confirmation popup through
        // its static fields, which are set before the popup opens.
        int gameItemUID = GetProperty<int>("SelectedItem.UID");

        MarketplaceCatalog gcsPos = null;
        if (mtx != null)
        {
            gcsPos = mtx.GetPointOfSale("Inventory");
        }

        if (gameItemUID >= 0 && gcsPos != null)
        {
            string itemExternalId = UidUtils.GetFullUidName(gameItemUID);

            if (!string.IsNullOrEmpty(itemExternalId))
            {
                foreach (MTXSku sku in gcsPos.Skus)
                {
                    if (sku != null && sku.Items.Length == 1 && sku.Items[0].ItemExternalId == itemExternalId)
                    {
                        UIPOSConfirmation.gameItemUID = gameItemUID;
                        UIPOSConfirmation.gameItemSKU = sku;

                        IGameUI.OpenUIPOSConfirmation();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the position in mItems of the entry with this UID and selects that slot's toggle.
    /// </summary>
    private void SetSelectedItem(int a)
    {
        int uid = a;
        int index2 = mItems.IndexOf(mItems.Where(e => e.uid == uid).FirstOrDefault());
        SetSelectedItemByIndex(index2);
    }

    /// <summary>
    /// Collects the toggles in group 5 and switches on the one at position a. This relies on that
    /// toggle list being in the same order as mItems.
    /// </summary>
    private void SetSelectedItemByIndex(int a)
    {
        List<UIToggle> list = UIToggle.list.ToArray().ToList().Where(c => c.group == 5).ToList();
        if (list != null && list.Count > 0)
        {
            list[a].value = true;
        }
    }

    /// <summary>
    /// The active toggle of group 12 is the selected tab, and its TabCategory entry gives the Tab
    /// value.
    /// </summary>
    private Tab GetCurrentTab()
    {
        UIToggle currentCategoryToggle = UIToggle.GetActiveToggle(12);
        TabCategory tabCategory = m_categoryTabToggles.Where(tab => tab.tabButton == currentCategoryToggle).FirstOrDefault();
        return tabCategory.tab;
    }

    /// <summary>
    /// UpdateItems and GetAmountOfItems pass the returned name to Type.GetType to find the enum
    /// that lists the tab's items.
    /// </summary>
    private string GetCategoryUID()
    {
        Tab currentTab = GetCurrentTab();
        if (currentTab == Tab.Consumable)
        {
            return "Consumable";
        }
        else if (currentTab == Tab.Upgrades)
        {
            return "Booster";
        }

        return string.Empty;
    }

    /// <summary>
    /// On Upgrades, no augment flag passes everything, and any set flag passes only Booster items.
    /// On other tabs, no consumable flag passes everything. Otherwise type Consumable needs
    /// Prototypes and type Probe needs Probes, so with only Probes set a Consumable-type item is
    /// rejected.
    /// </summary>
    private bool IsConsumableInCurrentFilter(ConsumableData.ConsumableType a)
    {
        Tab currentTab = GetCurrentTab();

        if (currentTab == Tab.Upgrades)
        {
            if (currentAugmentFilter == AugmentFilterFlag.None) return true;
            if (a == ConsumableData.ConsumableType.Booster) return true;
        }
        else
        {
            if (currentConsumableFilter == ConsumableFilterFlag.None) return true;
            if (a == ConsumableData.ConsumableType.Consumable && (currentConsumableFilter & ConsumableFilterFlag.Prototypes) != 0) return true;
            if (a == ConsumableData.ConsumableType.Probe && (currentConsumableFilter & ConsumableFilterFlag.Probes) != 0) return true;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds mItems for the Consumable and Upgrades tabs from the WelreLia enum, priced against
    /// the "Inventory" point of sale.
    /// </summary>
    private void UpdateItems()
    {
        string currencyIcon = "Icon_Relic";

        // The list is cleared before the selection is set to -1, so the old highlight is removed
        // before new entries are published.
        mItems.Clear();
        m_selectedItemIndex = -1;
        MarketplaceCatalog gcsPos = null;
        if (mtx != null)
        {
            gcsPos = mtx.GetPointOfSale("Inventory");
        }

        string categoryUID = GetCategoryUID();
        // Enumerates the members of the category enum; each member value is a database UID loaded
        // as ConsumableData.
        Type enumType = Type.GetType("WelreLia." + categoryUID);
        if (enumType != null)
        {
            foreach (System.Object item in Enum.GetValues(enumType))
            {
                ConsumableData itemData = GameItemDatabase.GetItem<ConsumableData>((int)item);

                if (itemData != null && IsConsumableExcluded(itemData))
                {
                    //don't include unusued items
                }
                else if (itemData != null)
                {
                    if (itemData == null || IsConsumableInCurrentFilter(itemData.type))
                    {
                        // Entries are priced against the Inventory point of sale, and
                        // GetInventoryItem marks items with no SKU there as unavailable.
                        HangarItemData cikb = GetInventoryItem(itemData, gcsPos);

                        if (currentStatusFilter == StatusFilterFlag.None ||
                           (cikb.quantity > 0 && (currentStatusFilter & StatusFilterFlag.Owned) != 0) ||
                           (cikb.quantity == 0 && (currentStatusFilter & StatusFilterFlag.NotOwned) != 0))
                        {
                            mItems.Add(cikb);
                        }
                    }
                }
            }
        }

        // ItemsCount tells the UI how many slots are live. SetDataStoreValues writes only the
        // first mItems.Count slots, so higher slots keep their old values.
        SetProperty<int>("ItemsCount", mItems.Count);

        SetDataStoreValues("ShopItem", currencyIcon);

        // Selects the first entry by default, so the detail panel shows an item whenever the list
        // has one.
        if (mItems.Count > 0)
        {
            m_selectedItemIndex = 0;
            UpdateSelectedItemIndex(m_selectedItemIndex);
        }
        else
        {
            m_selectedItemIndex = -1;
            SetProperty<bool>("SelectedItem.Valid", false);
        }
    }

    /// <summary>
    /// For each class toggle, checks whether any bot available to the faction has that class
    /// (parsed case-insensitively from its class name). It then writes FilterAvailable and a
    /// colour: white when available, half grey when not. The keys use the name of the toggle's
    /// parent object.
    /// </summary>
    void UpdateWarriorClassFilters()
    {
        HangarLogicHandler.TAvailableBot[] availableBots = null;
        Faction faction = IGameUI.GetFactionClient(null);

        availableBots = HangarLogicHandler.GetAvailableBots(faction);

        for (int i = m_warriorFilterToggles.Length - 1; i >= 0; --i)
        {
            string togglename = m_warriorFilterToggles[i].warriorsToggle.transform.parent.name;
            bool flag = availableBots.Any(e => m_warriorFilterToggles[i].filter == (WarriorClassFilter)Enum.Parse(typeof(WarriorClassFilter), (e.m_botData.m_class).ToString(), true));
            SetProperty<bool>(togglename + ".FilterAvailable", flag);

            if (flag)
            {
                SetProperty<Color>(togglename + ".FilterColour", new Color(1f, 1f, 1f));
            }
            else
            {
                SetProperty<Color>(togglename + ".FilterColour", new Color(0.5f, 0.5f, 0.5f));
            }
        }
    }

    /// <summary>
    /// Picks the faction's banner sprites, then rebuilds the featured, top seller and
    /// bot-of-the-month entries from their three points of sale and republishes the Specials slots.
    /// With no marketplace object the lists are not rebuilt, but their earlier contents are
    /// republished.
    /// </summary>
    private void UpdateItemsSpecials()
    {
        MarketplaceCatalog featuredItemsPos = null;
        MarketplaceCatalog topSellingItemsPos = null;
        MarketplaceCatalog botOfTheMonthPos = null;


        Faction playerFaction = IGameUI.GetFactionClient(netUser);
        string topSpriteToSet = "Bundle_A001";
        string bottomSpriteToSet = "Bundle_A002";
        if (playerFaction == Faction.DECEPTICON)
        {
            topSpriteToSet = "Bundle_A004";
            bottomSpriteToSet = "Bundle_A044";
        }

        SetProperty<string>("Package.TopSprite", topSpriteToSet);
        SetProperty<string>("Package.BottomSprite", bottomSpriteToSet);

        if (mtx != null)
        {
            featuredItemsPos = mtx.GetPointOfSale("featured");
            topSellingItemsPos = mtx.GetPointOfSale("topsellers");
            botOfTheMonthPos = mtx.GetPointOfSale("botofthemonth");


            m_featuredItems.Clear();
            m_topSellingItems.Clear();

            //Populate Featured
            for (int i = 0; i < featuredItemsPos.Skus.Count; i++)
            {
                // Only the first item of each SKU is read. The section of its external ID decides
                // how the UID is decoded: Booster IDs as Booster, anything else as Consumable.
                MTXSku sku = featuredItemsPos.Skus[i];

                int itemID = -1;

                Type t = UidUtils.GetUIDSectionFromFullName(sku.Items[0].ItemExternalId);
                if (t == typeof(WelreLia.Booster))
                {
                    itemID = UidUtils.GetUIDValueFromFullName<WelreLia.Booster>(sku.Items[0].ItemExternalId);
                }
                else
                {
                    itemID = UidUtils.GetUIDValueFromFullName<WelreLia.Consumable>(sku.Items[0].ItemExternalId);
                }

                IGameItem itemData = GameItemDatabase.GetItem(itemID);
                m_featuredItems.Add(GetInventoryItem(itemData, featuredItemsPos));
            }

            //Populate top sellers
            for (int i = 0; i < topSellingItemsPos.Skus.Count; i++)
            {
                MTXSku sku = topSellingItemsPos.Skus[i];

                int itemID = -1;

                Type t = UidUtils.GetUIDSectionFromFullName(sku.Items[0].ItemExternalId);
                if (t == typeof(WelreLia.Booster))
                {
                    itemID = UidUtils.GetUIDValueFromFullName<WelreLia.Booster>(sku.Items[0].ItemExternalId);
                }
                else
                {
                    itemID = UidUtils.GetUIDValueFromFullName<WelreLia.Consumable>(sku.Items[0].ItemExternalId);
                }

                IGameItem itemData = GameItemDatabase.GetItem(itemID);
                m_topSellingItems.Add(GetInventoryItem(itemData, topSellingItemsPos));
            }

            //Populate botofthemonth
            HangarLogicHandler.TAvailableBot[] availableBotsPlayer = HangarLogicHandler.GetAvailableBots(playerFaction);
            // Walks every SKU and keeps the last one whose bot is available to the player's
            // faction. SKUs for bots outside that list are ignored.
            for (int i = 0; i < botOfTheMonthPos.Skus.Count; i++)
            {
                MTXSku sku = botOfTheMonthPos.Skus[i];
                int uid = UidUtils.GetUIDValueFromFullName<WelreLia.Bot>(sku.Items[0].ItemExternalId);
                if (availableBotsPlayer.Any(e => (int)e.botUID == uid))
                {
                    // bot of the month is available to your allegiance, so add it
                    BotData botData = GameItemDatabase.GetItem<BotData>(uid);
                    m_botOfTheMonth = GetInventoryItem(botData, botOfTheMonthPos);
                    // Replaces the catalogue icon with the bot's NumericName, the same form
                    // PopulateBots and the package slots use for bot portraits.
                    m_botOfTheMonth.icon = botData.NumericName;
                }
            }
        }

        SetDataStoreValuesForSpecials();
    }

    /// <summary>
    /// Fills three package slots (PackageItem0 to PackageItem2) for the player's faction from the
    /// character's billing packages and the packages point of sale. Only ItemsCount is written when
    /// there is no owner network user or no billing data.
    /// </summary>
    private void UpdateItemsPackages()
    {
        SetProperty<int>("ItemsCount", 3);

        NetworkUserClient nuc = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (nuc)
        {
            NetworkUserClientState nucs = nuc.GetComponent<NetworkUserClientState>();
            if (nucs != null && nucs.Character != null && nucs.Character.billingPackages != null)
            {
                List<string> packageIDPopulationList = new List<string>(3);

                Faction playerFaction = IGameUI.GetFactionClient(netUser);

                if (playerFaction == Faction.AUTOBOT)
                {
                    packageIDPopulationList.Add("Autobot_Sniper_Bundle");
                    packageIDPopulationList.Add("Autobot_Soldier_Bundle");
                    packageIDPopulationList.Add("Autobot_Generic_Bundle");
                }
                else
                {
                    packageIDPopulationList.Add("Decepticon_Sniper_Bundle");
                    packageIDPopulationList.Add("Decepticon_Soldier_Bundle");
                    packageIDPopulationList.Add("Decepticon_Generic_Bundle");
                }

                for (int i = 0; i < (packageIDPopulationList.Count); i+=1)
                {
                    string currentPackageID = packageIDPopulationList[i];

                    // The title and subtitle fields hold TextID member names, which are parsed
                    // into the enum and localised. If the package is missing from billing, the
                    // slot's titles are left unchanged.
                    Package titlepack = nucs.Character.billingPackages.packages.Where(e => e.externalID == currentPackageID).FirstOrDefault();
                    if (titlepack != null)
                    {
                        SetProperty<string>("PackageItem" + i.ToString() + ".PackTitle", TextManager.Text((TextID)Enum.Parse(typeof(TextID), titlepack.titleTextID)));    // textIDs
                        SetProperty<string>("PackageItem" + i.ToString() + ".PackSubTitle", TextManager.Text((TextID)Enum.Parse(typeof(TextID), titlepack.subTitleTextID)));
                    }

                    Package package = GetPackageByID(currentPackageID);

                    // The package's external ID selects the SKU whose items are listed, or
                    // searched for a bot.
                    MarketplaceCatalog gcsPos = mtx.GetPointOfSale("packages");
                    MTXSku packageSKU = gcsPos.GetSkuByExternalId(package.externalID);

                    SetProperty<string>("PackageItem" + i.ToString() + ".PackageID", currentPackageID);

                    SetProperty<bool>("PackageItem" + i.ToString() + ".ContainsBot", true);

                    //default to starter - no bot
                    if (currentPackageID.Contains("Generic"))
                    {
                        SetProperty<bool>("PackageItem" + i.ToString() + ".ContainsBot", false);             // Can't be assigned separately - due to too many possibilities
                        SetProperty<string>("PackageItem" + i.ToString() + ".Icon", "GenericPack0");

                        // j follows the SKU's item positions, so a skipped bot item leaves its
                        // Item{j} keys unwritten instead of shifting later items down.
                        for (int j = 0; j < (packageSKU.Items.Length); j++)
                        {
                            MarketplaceItem item = packageSKU.Items[j];

                            Type t = UidUtils.GetUIDSectionFromFullName(item.ItemExternalId);

                            // if is a bot we'll add bot properties later, so skip
                            if (t == typeof(WelreLia.Bot))
                            {
                                continue;
                            }

                            int itemID = -1;

                            if (t == typeof(WelreLia.Booster))
                            {
                                itemID = UidUtils.GetUIDValueFromFullName<WelreLia.Booster>(item.ItemExternalId);
                            }
                            else if (t == typeof(WelreLia.Tint))
                            {
                                itemID = UidUtils.GetUIDValueFromFullName<WelreLia.Tint>(item.ItemExternalId);
                            }
                            else if (t == typeof(WelreLia.Consumable))
                            {
                                itemID = UidUtils.GetUIDValueFromFullName<WelreLia.Consumable>(item.ItemExternalId);
                            }

                            IGameItem itemData = GameItemDatabase.GetItem(itemID);

                            HangarItemData cikb = GetInventoryItem(itemData, gcsPos);

                            SetProperty<string>("PackageItem" + i.ToString() + ".Item" + j.ToString() + "Sprite", itemData.GetIconName());
                            SetProperty<bool>("PackageItem" + i.ToString() + ".Item" + j.ToString() + ".ShowDuration", cikb.duration > 0);
                            SetProperty<string>("PackageItem" + i.ToString() + ".Item" + j.ToString() + ".DurationText", cikb.GetFormattedDuration());
                            SetProperty<string>("PackageItem" + i.ToString() + ".Item" + j.ToString() + ".Name", cikb.name);
                            SetProperty<string>("PackageItem" + i.ToString() + ".Item" + j.ToString() + ".TooltipBody", cikb.description);
                            SetProperty<bool>("PackageItem" + i.ToString() + ".Item" + j.ToString() + ".ShowAbilityCategory", true);
                            SetProperty<string>("PackageItem" + i.ToString() + ".Item" + j.ToString() + ".AbilityCategoryIcon", cikb.abilityCategory.ToString());
                            SetProperty<string>("PackageItem" + i.ToString() + ".Item" + j.ToString() + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(cikb.abilityCategory));
                            SetProperty<bool>("PackageItem" + i.ToString() + ".Item" + j.ToString() + ".ShowWeaponIcon", true);
                            SetProperty<string>("PackageItem" + i.ToString() + ".Item" + j.ToString() + ".Quantity", cikb.quantity.ToString());
                        }
                    }
                    else
                    {
                        // If the SKU has several bot items, the last one wins. BotUID, icon, name
                        // and class all come from that bot.
                        int botUID = -1;

                        foreach (MarketplaceItem item in packageSKU.Items)
                        {
                            Type t = UidUtils.GetUIDSectionFromFullName(item.ItemExternalId);

                            if (t == typeof(WelreLia.Bot))
                            {
                                botUID = UidUtils.GetUIDValueFromFullName<WelreLia.Bot>(item.ItemExternalId);
                            }
                        }

                        BotData botData = GameItemDatabase.GetItem<BotData>(botUID);
                        SetProperty<int>("PackageItem" + i.ToString() + ".BotUID", (int)botData.BotUID);
                        SetProperty<string>("PackageItem" + i.ToString() + ".Icon", botData.NumericName);
                        SetProperty<string>("PackageItem" + i.ToString() + ".BotName", TextManager.Text(botData.LocalisedNameTextID));
                        SetProperty<string>("PackageItem" + i.ToString() + ".BotClass", HangarLogicHandler.GetClassString(botData.m_BotClassIcon));

                    }

                    SetProperty<string>("PackageItem" + i.ToString() + ".Currency", GetPackageByID(currentPackageID).currencyCode);

                    // The price is stored in hundredths, so 1999 gives 19 and 99 and is shown as
                    // "19.99".
                    int packdollars = GetPackageByID(currentPackageID).price / 100;
                    int packcents = GetPackageByID(currentPackageID).price % 100;
                    SetProperty<string>("PackageItem" + i.ToString() + ".Price", packdollars.ToString() + "." + packcents.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the entry's quantity from the inventory and publishes the detail panel. A negative
    /// rmtc marks the entry as not for sale: the price text is blanked and Purchasable is false. A
    /// batchQuantity of 5 shows "+5", and zero shows no count.
    /// </summary>
    private void UpdateSelectedItem(HangarItemData a)
    {
        a.quantity = netUser != null ? PlayerInventory.ItemCount(a.uid) : 0;

        SetProperty<int>("SelectedItem.UID", a.uid);
        SetProperty<string>("SelectedItem.Icon", string.IsNullOrEmpty(a.icon) ? "Empty" : a.icon);
        SetProperty<string>("SelectedItem.Name", a.name);
        SetProperty<string>("SelectedItem.Description", a.description);
        SetProperty<string>("SelectedItem.Price", a.rmtc >= 0 ? a.rmtc.ToString() : string.Empty);
        SetProperty<bool>("SelectedItem.Purchasable", a.rmtc >= 0);
        SetProperty<string>("SelectedItem.HaveAmount", a.quantity.ToString());
        // Usable is published as false for every item shown here.
        bool canBeUsed = false;
        SetProperty<bool>("SelectedItem.Usable", canBeUsed);
        SetProperty<string>("SelectedItem.Count", a.batchQuantity > 0 ? "+" + a.batchQuantity.ToString() : string.Empty);
    }

    /// <summary>
    /// An index outside mItems, such as 0 on an empty list, only clears SelectedItem.Valid and
    /// leaves the stored index unchanged.
    /// </summary>
    private void UpdateSelectedItemIndex(int a)
    {
        if (mItems.Count > a && a >= 0)
        {
            m_selectedItemIndex = a;
            UpdateSelectedItem(mItems[a]);
            SetProperty<bool>("SelectedItem.Valid", true);
        }
        else
        {
            SetProperty<bool>("SelectedItem.Valid", false);
        }
    }

    /// <summary>
    /// Builds a store entry from a game item. Identity and texts come from the item, quantity from
    /// the inventory when an owner network user exists, plus the booster duration, recipe values
    /// and a price from the given point of sale. UpdateItems, UpdateItemsSpecials and
    /// UpdateItemsPackages all use this overload.
    /// </summary>
    public static HangarItemData GetInventoryItem(IGameItem a, MarketplaceCatalog b)
    {
        NetworkUserClient nuc = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        HangarItemData item = new HangarItemData
        {
            uid = a.GetItemUID(),
            quantity = nuc != null ? PlayerInventory.ItemCount(a.GetItemUID()) : 0,
            name = TextManager.Text(a.GetLocalisedNameTextID()),
            description = TextManager.Text(a.GetLocalisedDescriptionTextID()),
            icon = a.GetIconName(),
            batchQuantity = 0,
            abilityCategory = a.GetAbilityCategory()
        };

        if (a is BoosterData)
        {
            BoosterData booster = a as BoosterData;
            // activeDuration is rounded to whole units, so 29.6 becomes 30. A positive duration
            // later turns on ShowDuration.
            item.duration = Mathf.RoundToInt(booster.activeDuration);
            item.abilityCategory = booster.GetAbilityCategory();
        }

        // Recipe entries are routed by m_uid: one UID sets time, two others set recipeType and
        // energon, and another sets batchQuantity. recipeType and energon are taken only while
        // item.energon is still below zero, so once one of those entries sets a non-negative
        // count, later ones go on to the batch check instead.
        RecipeItem[] recipe = a != null ? a.GetRecipe() : null;
        foreach (RecipeItem recipeItem in recipe)
        {
            if (((recipeItem != null)))
            {
                if (recipeItem.m_uid == 808583169)
                {
                    item.time = recipeItem.m_count;
                }
                else
                {
                    if (item.energon < 0)
                    {
                        if (recipeItem.m_uid == 808583170 || recipeItem.m_uid == 808583171)
                        {
                            item.recipeType = recipeItem.m_uid;
                            item.energon = recipeItem.m_count;
                            continue;
                        }
                    }
                    if (recipeItem.m_uid == 808583173)
                    {
                        item.batchQuantity = recipeItem.m_count;
                    }
                }
            }
        }

        // The price comes from the RMTC strategy of the SKU containing this item, floored. For
        // example, an amount of 80 with an original of 100 gives rmtc 80 and discount 20, later
        // shown as an old price of 100. The SKU item's quantity replaces any batch quantity taken
        // from the recipe.
        if (b != null)
        {
            string itemExternalId = UidUtils.GetFullUidName(item.uid);
            MTXSku sku = b.GetSkuByItemExternalId(itemExternalId);
            MarketplaceItem cus = sku != null ? sku.Items.Where(e => e.ItemExternalId == itemExternalId).FirstOrDefault() : null;

            if (sku != null)
            {
                item.rmtc = Mathf.FloorToInt((float)sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
                item.discount = Mathf.FloorToInt((float)sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).OriginalAmount.Value - item.rmtc);
                item.batchQuantity = (int)cus.Quantity;
            }
            else
            {
                //assume item needs to be purchased on the website
                item.isAvailable = false;
            }
        }
        else
        {
            //assume item needs to be purchased on the website
            item.isAvailable = false;
        }

        return item;
    }

    /// <summary>
    /// Builds the same entry as the catalogue overload but prices it from one given SKU, which must
    /// list this item's external ID; otherwise the entry is marked unavailable. Recipe values are
    /// not read here.
    /// </summary>
    public static HangarItemData GetInventoryItem(IGameItem a, MTXSku b)
    {
        NetworkUserClient nuc = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        HangarItemData item = new HangarItemData
        {
            uid = a.GetItemUID(),
            quantity = nuc != null ? PlayerInventory.ItemCount(a.GetItemUID()) : 0,
            name = TextManager.Text(a.GetLocalisedNameTextID()),
            description = TextManager.Text(a.GetLocalisedDescriptionTextID()),
            icon = a.GetIconName(),
            batchQuantity = 0,
            abilityCategory = a.GetAbilityCategory()
        };

        if (a is BoosterData)
        {
            BoosterData booster = a as BoosterData;
            item.duration = Mathf.RoundToInt(booster.activeDuration);
            item.abilityCategory = booster.GetAbilityCategory();
        }

        string itemExternalId = UidUtils.GetFullUidName(item.uid);
        MarketplaceItem cus = b.Items.Where(e => e.ItemExternalId == itemExternalId).FirstOrDefault();
        if (cus != null)
        {
            item.rmtc = Mathf.FloorToInt((float)b.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
            item.discount = Mathf.FloorToInt((float)b.GetPriceStrategyByCurrency(MTXCurrency.RMTC).OriginalAmount.Value - item.rmtc);
            item.batchQuantity = (int)cus.Quantity;
        }
        else
        {
            //assume item needs to be purchased on the website
            item.isAvailable = false;
        }

        return item;
    }

    /// <summary>
    /// Builds a ShopItem for a tint and adds both colours from the TintData looked up by the same
    /// UID. Price and batch size come from the first item of the SKU that contains the tint.
    /// </summary>
    public static ShopItem GetInventoryTintItem(IGameItem a, MarketplaceCatalog b)
    {
        NetworkUserClient nuc = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        ShopItem cjkb = new ShopItem();

        TintData tintD = GameItemDatabase.GetItem<TintData>(a.GetItemUID());

        cjkb.uid = a.GetItemUID();
        cjkb.quantity = nuc != null ? PlayerInventory.ItemCount(a.GetItemUID()) : 0;
        cjkb.name = TextManager.Text(a.GetLocalisedNameTextID());
        cjkb.description = TextManager.Text(a.GetLocalisedDescriptionTextID());
        cjkb.icon = a.GetIconName();
        cjkb.batchQuantity = 0;

        cjkb.colorA = tintD.GetColourA();
        cjkb.colorB = tintD.GetColourB();

        if (b != null)
        {
            string itemExternalId = UidUtils.GetFullUidName(cjkb.uid);
            MTXSku sku = b.GetSkuByItemExternalId(itemExternalId);

            if (sku != null)
            {
                cjkb.rmtc = Mathf.FloorToInt((float)sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
                cjkb.batchQuantity = (int)sku.Items[0].Quantity;
            }
            else
            {
                //assume item needs to be purchased on the website
                cjkb.isAvailable = false;
            }
        }
        else
        {
            //assume item needs to be purchased on the website
            cjkb.isAvailable = false;
        }

        return cjkb;
    }

    /// <summary>
    /// Looks up a billing package on the owner's character by external ID. It logs an error and
    /// returns null when the package is absent, and it needs an owner network user with billing
    /// packages loaded.
    /// </summary>
    public static Package GetPackageByID(string a)
    {
        string id = a;
        NetworkUserClient nuc = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        NetworkUserClientState state = nuc.GetComponent<NetworkUserClientState>();

        Package[] packageList = state.Character.billingPackages.packages;

        Package packageForID = packageList.Where(e => e.externalID == id).FirstOrDefault();
        if (packageForID != null) { return packageForID; }

        Debug.LogError("Could not find a billing package with ID: " + id);
        return null;
    }

    public void OnTabClicked()
    {
        if (UIToggle.current.value == false)    // So we only get the tab that was just clicked and not the one that's automatically unclicked
        {
            return;
        }

        // Dispatches the newly active tab to its handler, then selects slot 0 once that handler
        // has rebuilt the list.
        UIToggle currentCategoryToggle = UIToggle.GetActiveToggle(12);
        TabCategory tabCategory = m_categoryTabToggles.Where(tab => tab.tabButton == currentCategoryToggle).FirstOrDefault();
        if (currentCategoryToggle.value)    // So we only deal with the tab that's being activated
        {
            switch (tabCategory.tab)
            {
                case Tab.Specials:
                    {
                        OnSpecialsClicked();
                        break;
                    }
                case Tab.Consumable:
                    {
                        OnConsumablesClicked();
                        break;
                    }
                case Tab.Relics:
                    {
                        OnRelicsClicked();
                        break;
                    }
                case Tab.SkinsAndTints:
                    {
                        OnSkinsClicked();
                        break;
                    }
                case Tab.Upgrades:
                    {
                        OnUpgradesClicked();
                        break;
                    }
                case Tab.Warriors:
                    {
                        OnWarriorsClicked();
                        break;
                    }
                case Tab.Packages:
                    {
                        OnPackagesClicked();
                        break;
                    }
            }
            UpdateSelectedItemIndex(0);
        }
    }

    /// <summary>
    /// Each tab handler sets which filter panels are visible and then rebuilds. Packages and
    /// Specials use no filters.
    /// </summary>
    private void OnPackagesClicked()
    {
        warriorClassFilterRoot.SetActive(false);
        statusFilterRoot.SetActive(false);
        UpdateItemsBasedOnCurrentTab();
    }

    private void OnSpecialsClicked()
    {
        warriorClassFilterRoot.SetActive(false);
        statusFilterRoot.SetActive(false);
        UpdateItemsBasedOnCurrentTab();
    }

    /// <summary>
    /// Consumables and Upgrades show only the ownership filter panel.
    /// </summary>
    private void OnConsumablesClicked()
    {
        warriorClassFilterRoot.SetActive(false);
        statusFilterRoot.SetActive(true);
        UpdateItemsBasedOnCurrentTab();
    }

    private void OnUpgradesClicked()
    {
        warriorClassFilterRoot.SetActive(false);
        statusFilterRoot.SetActive(true);
        UpdateItemsBasedOnCurrentTab();
    }

    /// <summary>
    /// Forces the Skins toggle on if it is off, so GetCurrentTab reports Skins during the rebuild
    /// that follows.
    /// </summary>
    private void OnSkinsClicked()
    {
        TabCategory tabCategory = m_categoryTabToggles.Where(a => a.tab == Tab.SkinsAndTints).FirstOrDefault();
        if (!tabCategory.tabButton.value)
        {
            tabCategory.tabButton.value = true;
        }

        statusFilterRoot.SetActive(true);
        warriorClassFilterRoot.SetActive(true);
        UpdateItemsBasedOnCurrentTab();
    }

    /// <summary>
    /// Warriors shows both panels, because PopulateBots reads both the class flags and the
    /// ownership flags.
    /// </summary>
    private void OnWarriorsClicked()
    {
        warriorClassFilterRoot.SetActive(true);
        statusFilterRoot.SetActive(true);
        UpdateItemsBasedOnCurrentTab();
    }

    /// <summary>
    /// Publishes four relic slots with preset currency and price text. When billing packages are
    /// loaded, it then overwrites slot i from package i, using the same hundredths formatting as
    /// the package slots. mItems is not touched.
    /// </summary>
    private void OnRelicsClicked()
    {
        statusFilterRoot.SetActive(false);
        warriorClassFilterRoot.SetActive(false);

        SetProperty<int>("ItemsCount", 4);

        SetProperty<bool>("RelicItem0.Icon0", true);
        SetProperty<bool>("RelicItem1.Icon1", true);
        SetProperty<bool>("RelicItem2.Icon2", true);
        SetProperty<bool>("RelicItem3.Icon3", true);

        SetProperty<string>("RelicItem0.Currency0", "$");
        SetProperty<string>("RelicItem0.Price0", "4.99");
        SetProperty<string>("RelicItem1.Currency1", "$");
        SetProperty<string>("RelicItem1.Price1", "19.99");
        SetProperty<string>("RelicItem2.Currency2", "$");
        SetProperty<string>("RelicItem2.Price2", "49.99");

        SetProperty<string>("RelicItem3.Currency3", "$");
        SetProperty<string>("RelicItem3.Price3", "99.99");

        NetworkUserClient nuc = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (nuc)
        {
            NetworkUserClientState nucs = nuc.GetComponent<NetworkUserClientState>();
            if (nucs != null && nucs.Character != null && nucs.Character.billingPackages != null)
            {
                PackageList packageList = nucs.Character.billingPackages;

                for (int i = 0; i < packageList.packages.Length; i++)
                {
                    SetProperty<string>("RelicItem" + i.ToString() + ".Currency" + i.ToString(), packageList.packages[i].currencyCode);

                    int packdollars = packageList.packages[i].price / 100;
                    int packcents = packageList.packages[i].price % 100;
                    SetProperty<string>("RelicItem" + i.ToString() + ".Price" + i.ToString(), packdollars.ToString() + "." + packcents.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Builds mItems from the bots available to the player's faction, for the Warriors tab or, with
    /// tintBot, for the Skins tab. Guest bots are left out, the class and ownership filters apply,
    /// and prices come from the catalogue point of sale. With no network user it returns before
    /// clearing, so the earlier list and slots remain.
    /// </summary>
    private void PopulateBots(bool tintBot)
    {
        if (netUser == null)
        {
            return;
        }

        string currencyIcon = "Icon_Relic";
        string tabName = "BotItem";
        if (tintBot)
        {
            tabName = "BotTintItem";
        }

        mItems.Clear();

        MarketplaceCatalog gcsPos = null;
        if (mtx != null)
        {
            gcsPos = mtx.GetPointOfSale("catalogue");
        }

        Faction playerFaction = IGameUI.GetFactionClient(null);
        HangarLogicHandler.TAvailableBot[] availableBots = HangarLogicHandler.GetAvailableBots(playerFaction);

        if (availableBots != null)
        {
            for (int i = 0; i < availableBots.Length; i++)
            {
                BotData botData = availableBots[i].m_botData;
                int botInt = (int)availableBots[i].botUID;

                if (botData != null && !botData.m_IsGuestBot)
                {
                    // The bot's class name must match a WarriorClassFilter member, ignoring case,
                    // for this parse to succeed.
                    WarriorClassFilter classFilter = (WarriorClassFilter)Enum.Parse(typeof(WarriorClassFilter), (botData.m_class).ToString(), true);
                    if (currentWarriorFilter == WarriorClassFilter.None || (currentWarriorFilter & classFilter) != 0)
                    {
                        if (currentStatusFilter == StatusFilterFlag.None ||
                           (PlayerInventory.HasItem(botInt) && (currentStatusFilter & StatusFilterFlag.Owned) != 0) ||
                           (!PlayerInventory.HasItem(botInt) && (currentStatusFilter & StatusFilterFlag.NotOwned) != 0))
                        {
                            HangarItemData cikb = new HangarItemData();
                            cikb.name = TextManager.Text(botData.GetLocalisedNameTextID());
                            cikb.description = TextManager.Text(botData.GetLocalisedDescriptionTextID());

                            cikb.icon = availableBots[i].name;      //Bot portrait in store only works if named correctly

                            cikb.batchQuantity = 1;
                            cikb.uid = botInt;
                            cikb.quantity = 0;

                            if (gcsPos != null)
                            {
                                string itemExternalId = UidUtils.GetFullUidName(botInt);
                                MTXSku sku = gcsPos.GetSkuByItemExternalId(itemExternalId);

                                if (sku != null)
                                {
                                    cikb.rmtc = Mathf.FloorToInt((float)sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
                                    cikb.discount = Mathf.FloorToInt((float)sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).OriginalAmount.Value - cikb.rmtc);
                                }
                                else
                                {
                                    // Tutorial, founder and guest bots are not marked unavailable
                                    // when they lack a SKU.
                                    if (!botData.m_IsTutorialBot && !botData.m_IsFounderBot && !botData.m_IsGuestBot)
                                    {
                                        //assume item needs to be purchased on the website
                                        cikb.isAvailable = false;
                                    }
                                }
                            }
                            else
                            {
                                if (!botData.m_IsTutorialBot && !botData.m_IsFounderBot && !botData.m_IsGuestBot)
                                {
                                    //assume item needs to be purchased on the website
                                    cikb.isAvailable = false;
                                }
                            }

                            // An owned bot gets rmtc -1, which SetDataStoreValues and
                            // UpdateSelectedItem treat as not purchasable, and quantity 1, so it
                            // shows as owned.
                            if (PlayerInventory.HasItem(botInt))
                            {
                                cikb.rmtc = -1;
                                cikb.quantity = 1;
                            }

                            if (!botData.m_IsFounderBot) //Hide Founder Chromia
                            {
                                mItems.Add(cikb);
                            }
                        }
                    }
                }
            }
        }

        SetProperty<int>("ItemsCount", mItems.Count);
        SetDataStoreValues(tabName, currencyIcon);
    }

    //Sets data store values for Consumables, Boosters, Bots and Tints
    private void SetDataStoreValues(string datastorePrefix, string currencySpritePrefix)
    {
        // Writes every field of slot i under the prefix plus i, for example "BotItem2.Price".
        // Slots past mItems.Count are not cleared.
        for (int i = 0; i < mItems.Count; ++i)
        {
            HangarItemData itemData = mItems[i];

            SetProperty<string>(datastorePrefix + i.ToString() + ".Icon", itemData.icon);
            SetProperty<string>(datastorePrefix + i.ToString() + ".Name", itemData.name);
            SetProperty<string>(datastorePrefix + i.ToString() + ".Description", itemData.description);
            SetProperty<string>(datastorePrefix + i.ToString() + ".Price", itemData.rmtc.ToString());

            // For bots, the old and original prices are also hidden once the bot is owned or not
            // for sale. Other items show the old price whenever a discount exists. Because
            // discount is an int, discount < 1 means no discount, so NotOnSale and OnSale are
            // always opposites.
            if (UidUtils.GetUidSectionType(itemData.uid) == typeof(WelreLia.Bot))
            {
                SetProperty<bool>(datastorePrefix + i.ToString() + ".HasOldPrice", itemData.discount > 0 && !PlayerInventory.HasItem(itemData.uid) && itemData.rmtc >= 0);
                SetProperty<bool>(datastorePrefix + i.ToString() + ".ShowOriginalPrice", itemData.discount <= 0 && !PlayerInventory.HasItem(itemData.uid) && itemData.rmtc >= 0);
                SetProperty<bool>(datastorePrefix + i.ToString() + ".ShowNotOnSalePrice", itemData.discount < 1);
                SetProperty<bool>(datastorePrefix + i.ToString() + ".ShowOnSalePrice", itemData.discount > 0);
            }
            else
            {
                SetProperty<bool>(datastorePrefix + i.ToString() + ".HasOldPrice", itemData.discount > 0);
                SetProperty<bool>(datastorePrefix + i.ToString() + ".ShowOriginalPrice", itemData.discount <= 0 && itemData.rmtc >= 0);
                SetProperty<bool>(datastorePrefix + i.ToString() + ".ShowNotOnSalePrice", itemData.discount < 1);
                SetProperty<bool>(datastorePrefix + i.ToString() + ".ShowOnSalePrice", itemData.discount > 0);
            }

            // The old price is rebuilt as rmtc plus discount, which is the floored original
            // amount.
            SetProperty<string>(datastorePrefix + i.ToString() + ".OldPrice", (itemData.rmtc + itemData.discount).ToString());
            
            SetProperty<bool>(datastorePrefix + i.ToString() + ".Purchasable", itemData.rmtc >= 0);
            SetProperty<string>(datastorePrefix + i.ToString() + ".Count", itemData.quantity > 0 ? itemData.quantity.ToString() : "0");
            SetProperty<string>(datastorePrefix + i.ToString() + ".CurrencyIcon", currencySpritePrefix);
            SetProperty<bool>(datastorePrefix + i.ToString() + ".Owned", itemData.quantity > 0 ? true : false);
            SetProperty<bool>(datastorePrefix + i.ToString() + ".IsNew", PlayerInventory.IsNewlyAcquired(itemData.uid));

            SetProperty<string>(datastorePrefix + i.ToString() + ".DurationText", itemData.GetFormattedDuration());
            SetProperty<bool>(datastorePrefix + i.ToString() + ".ShowDuration", itemData.duration > 0);
            SetProperty<string>(datastorePrefix + i.ToString() + ".TooltipBody", itemData.description);
            SetProperty<bool>(datastorePrefix + i.ToString() + ".ShowAbilityCategory", true);
            SetProperty<string>(datastorePrefix + i.ToString() + ".AbilityCategoryIcon", itemData.abilityCategory.ToString());
            SetProperty<string>(datastorePrefix + i.ToString() + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(itemData.abilityCategory));
            SetProperty<bool>(datastorePrefix + i.ToString() + ".ShowWeaponIcon", true);
            SetProperty<string>(datastorePrefix + i.ToString() + ".Quantity", itemData.quantity.ToString());

            // The description was written to TooltipBody above; an unavailable entry's tooltip is
            // then overwritten with the store-unavailable text, so the order of these writes
            // matters.
            if (!itemData.isAvailable)
            {
                SetProperty<bool>(datastorePrefix + i.ToString() + ".EnableTooltip", true);
                SetProperty<string>(datastorePrefix + i.ToString() + ".TooltipBody", TextManager.Text(TextID.MTXStoreUnavailable));
            }
            else
            {
                SetProperty<bool>(datastorePrefix + i.ToString() + ".EnableTooltip", false);
            }
        }
    }

    /// <summary>
    /// Publishes the featured and top seller lists with the same price rules as non-bot entries in
    /// SetDataStoreValues, then publishes the bot-of-the-month advert.
    /// </summary>
    private void SetDataStoreValuesForSpecials()
    {
        string type = string.Empty;

        for (int i = 0; i < m_featuredItems.Count; ++i)
        {
            type = "FeaturedItem" + i.ToString();

            HangarItemData itemData = m_featuredItems[i];

            SetProperty<string>(type + ".Icon", itemData.icon);
            SetProperty<string>(type + ".Name", itemData.name);
            SetProperty<string>(type + ".Description", itemData.description);
            SetProperty<string>(type + ".TooltipBody", itemData.description);

            SetProperty<bool>(type + ".HasOldPrice", itemData.discount > 0);
            SetProperty<string>(type + ".OldPrice", (itemData.rmtc + itemData.discount).ToString());
            
            SetProperty<string>(type + ".Price", itemData.rmtc.ToString());
            SetProperty<bool>(type + ".Purchasable", itemData.rmtc >= 0);
            SetProperty<bool>(type + ".ShowNotOnSalePrice", itemData.discount < 1);
            SetProperty<bool>(type + ".ShowOnSalePrice", itemData.discount > 0);
            SetProperty<bool>(type + ".ShowDuration", itemData.duration > 0);

            SetProperty<string>(type + ".DurationText", itemData.GetFormattedDuration());
            SetProperty<bool>(type + ".ShowAbilityCategory", true);
            SetProperty<string>(type + ".AbilityCategoryIcon", itemData.abilityCategory.ToString());
            SetProperty<string>(type + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(itemData.abilityCategory));
            SetProperty<bool>(type + ".ShowWeaponIcon", true);
            SetProperty<string>(type + ".Quantity", itemData.quantity.ToString());

            if (!itemData.isAvailable)
            {
                SetProperty<bool>(type + i.ToString() + ".EnableTooltip", true);
                SetProperty<string>(type + i.ToString() + ".TooltipBody", TextManager.Text(TextID.MTXStoreUnavailable));
            }
            else
            {
                SetProperty<bool>(type + i.ToString() + ".EnableTooltip", false);
            }
        }

        for (int i = 0; i < m_topSellingItems.Count; ++i)
        {
            type = "TopSellerItem" + i.ToString();

            HangarItemData itemData = m_topSellingItems[i];

            SetProperty<string>(type + ".Icon", itemData.icon);
            SetProperty<string>(type + ".Name", itemData.name);
            SetProperty<string>(type + ".Description", itemData.description);
            SetProperty<string>(type + ".TooltipBody", itemData.description);

            SetProperty<bool>(type + ".HasOldPrice", itemData.discount > 0);
            SetProperty<string>(type + ".OldPrice", (itemData.rmtc + itemData.discount).ToString());

            SetProperty<string>(type + ".Price", itemData.rmtc.ToString());
            SetProperty<bool>(type + ".Purchasable", itemData.rmtc >= 0);
            SetProperty<bool>(type + ".ShowNotOnSalePrice", itemData.discount < 1);
            SetProperty<bool>(type + ".ShowOnSalePrice", itemData.discount > 0);
            
            SetProperty<bool>(type + ".ShowDuration", itemData.duration > 0);

            SetProperty<string>(type + ".DurationText", itemData.GetFormattedDuration());
            SetProperty<bool>(type + ".ShowAbilityCategory", true);
            SetProperty<string>(type + ".AbilityCategoryIcon", itemData.abilityCategory.ToString());
            SetProperty<string>(type + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(itemData.abilityCategory));
            SetProperty<bool>(type + ".ShowWeaponIcon", true);
            SetProperty<string>(type + ".Quantity", itemData.quantity.ToString());

            if (!itemData.isAvailable)
            {
                SetProperty<bool>(type + i.ToString() + ".EnableTooltip", true);
                SetProperty<string>(type + i.ToString() + ".TooltipBody", TextManager.Text(TextID.MTXStoreUnavailable));
            }
            else
            {
                SetProperty<bool>(type + i.ToString() + ".EnableTooltip", false);
            }
        }

        SetDataStoreValuesForBotOfMonth();
    }

    /// <summary>
    /// The tagline and class come from the faction's matching bot entry; without one they are not
    /// set.
    /// </summary>
    private void SetDataStoreValuesForBotOfMonth()
    {
        // All advert fields share the BotAdvert prefix.
        string datastorePrefix = "BotAdvert";

        //Populate 'guest bot' flavour text
        Faction playerFaction = IGameUI.GetFactionClient(netUser);
        HangarLogicHandler.TAvailableBot[] availableBotsPlayer = HangarLogicHandler.GetAvailableBots(playerFaction);

        //Find corresponding player bot so flavour text populates. only bots appropriate to your allegiance will show up.
        HangarLogicHandler.TAvailableBot playerBotForThisFaction = availableBotsPlayer.Where(a => (int)a.botUID == m_botOfTheMonth.uid).FirstOrDefault();
        SetProperty<string>(datastorePrefix + ".Icon", m_botOfTheMonth.icon);   //Bot portrait in store only works if named correctly
        SetProperty<string>(datastorePrefix + ".Name", m_botOfTheMonth.name);
        SetProperty<string>(datastorePrefix + ".Description", m_botOfTheMonth.description);
        SetProperty<string>(datastorePrefix + ".TooltipBody", m_botOfTheMonth.description);
        SetProperty<string>(datastorePrefix + ".Price", m_botOfTheMonth.rmtc.ToString());
        SetProperty<bool>(datastorePrefix + ".Purchasable", m_botOfTheMonth.rmtc >= 0);
        if (!m_botOfTheMonth.isAvailable)
        {
            SetProperty<bool>(datastorePrefix + ".EnableTooltip", true);
            SetProperty<string>(datastorePrefix + ".TooltipBody", TextManager.Text(TextID.MTXStoreUnavailable));
        }
        else
        {
            SetProperty<bool>(datastorePrefix + ".EnableTooltip", false);
        }

        SetProperty<bool>(datastorePrefix + ".Recruited", PlayerInventory.HasBot((WelreLia.Bot)m_botOfTheMonth.uid));  //Hides the buy button, replaces it with already recruited button
        if (playerBotForThisFaction != null && playerBotForThisFaction.m_botData != null)
        {
            SetProperty<string>(datastorePrefix + ".TagLine", TextLookup.Localize("BotStrapline" + playerBotForThisFaction.m_botData.m_NumericName));
            SetProperty<string>(datastorePrefix + ".Class", HangarLogicHandler.GetClassString(playerBotForThisFaction.m_botData.m_BotClassIcon));
        }
    }

    /// <summary>
    /// Buys the bot in the clicked slot; a bot that is already owned only logs a warning. The
    /// catalogue SKU for the bot's external ID is passed to the confirmation popup, and a listener
    /// for the popup's confirm event is added.
    /// </summary>
    private void OnBotPurchaseClicked(GameObject obj)
    {
        Logger.Info(UILog.UI_SCENES, "OnInventoryItemClicked " + obj.name);
        string itemNumber = System.Text.RegularExpressions.Regex.Match(obj.name, @"\d+").Value;
        int index = int.Parse(itemNumber);

        if (PlayerInventory.HasItem(mItems[index].uid))
        {
            Debug.LogWarning("Attempting to buy bot: " + mItems[index].name + " , but we already own it...!");
            return;
        }

        WelreLia.Bot playerBotUID = (WelreLia.Bot)mItems[index].uid;
        string itemExternalId = UidUtils.GetFullUidName((int)playerBotUID);
        MTXSku sku = mtx != null ? mtx.GetSkuByItemExternalId("catalogue", itemExternalId) : null;

        if (sku != null)
        {
            UIPOSConfirmation.gameItemUID = (int)playerBotUID;
            UIPOSConfirmation.gameItemSKU = sku;
            EventDispatcher.instance.AddEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(this, OnBotPurchaseCompleted);
            IGameUI.OpenUIPOSConfirmation();
        }
    }

    /// <summary>
    /// Only unregisters itself on the first confirm event; it takes no other action for the
    /// purchase.
    /// </summary>
    private void OnBotPurchaseCompleted(UIPOSConfirmation.TUUIEvent_ConfirmPurchase a)
    {
        EventDispatcher.instance.RemoveEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(OnBotPurchaseCompleted);
    }

    /// <summary>
    /// Opens the bot popup on its first tab for the clicked bot, unless the popup is already
    /// flagged open. Setting BotPopupOpen before the dispatch blocks repeat clicks.
    /// </summary>
    private void OnBotClicked(GameObject obj)
    {
        bool popup = GetProperty<bool>("BotPopupOpen");

        if (!popup)
        {
            string itemNumber = System.Text.RegularExpressions.Regex.Match(obj.name, @"\d+").Value;
            int index = int.Parse(itemNumber);

            SetProperty<int>("SelectedItem.BotUID", mItems[index].uid);
            SetProperty<int>("BotPopupTab", 0);
            SetProperty<bool>("BotPopupOpen", true);
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIShopBotPopup", TUUILayer.Popup2, false), true);
        }
    }

    /// <summary>
    /// Opens the same popup for the bot-of-the-month entry, using its stored UID.
    /// </summary>
    private void OnBotOfTheMonthClicked(GameObject obj)
    {
        bool popup = GetProperty<bool>("BotPopupOpen");

        if (!popup)
        {
            SetProperty<int>("SelectedItem.BotUID", m_botOfTheMonth.uid);
            SetProperty<int>("BotPopupTab", 0);
            SetProperty<bool>("BotPopupOpen", true);
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIShopBotPopup", TUUILayer.Popup2, false), true);
        }
    }

    /// <summary>
    /// Works like OnBotClicked but opens the popup on tab 1.
    /// </summary>
    private void OnBotTintClicked(GameObject obj)
    {
        bool popup = GetProperty<bool>("BotPopupOpen");

        if (!popup)
        {
            string itemNumber = System.Text.RegularExpressions.Regex.Match(obj.name, @"\d+").Value;
            int index = int.Parse(itemNumber);

            SetProperty<int>("SelectedItem.BotUID", mItems[index].uid);
            SetProperty<int>("BotPopupTab", 1);
            SetProperty<bool>("BotPopupOpen", true);
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIShopBotPopup", TUUILayer.Popup2, false), true);
        }
    }

    /// <summary>
    /// Featured and top seller purchases look the item up in the Inventory point of sale through
    /// ProcessPurchaseClicked, not in the point of sale they were priced from.
    /// </summary>
    private void FeaturedItemPurchaseClicked(GameObject obj)
    {
        string itemNumber = System.Text.RegularExpressions.Regex.Match(obj.name, @"\d+").Value;
        int index = int.Parse(itemNumber);

        int itemUID = m_featuredItems[index].uid;
        ProcessPurchaseClicked(itemUID);
    }

    private void TopSellerPurchaseClicked(GameObject obj)
    {
        string itemNumber = System.Text.RegularExpressions.Regex.Match(obj.name, @"\d+").Value;
        int index = int.Parse(itemNumber);

        int itemUID = m_topSellingItems[index].uid;
        ProcessPurchaseClicked(itemUID);
    }

    /// <summary>
    /// Switches to the Relics tab and fills its slots.
    /// </summary>
    public void FrontPageRelicsClicked()
    {
        UIShop.TabCategory t = m_categoryTabToggles.Where(a => a.tab == Tab.Relics).FirstOrDefault();
        t.tabButton.value = true;

        OnRelicsClicked();
    }

    /// <summary>
    /// Follows the same purchase path as OnBotPurchaseClicked, for the bot of the month.
    /// </summary>
    public void FrontPageBotOfMonthPurchaseClicked()
    {
        if (PlayerInventory.HasItem(m_botOfTheMonth.uid))
        {
            Debug.LogWarning("Attempting to buy bot: " + m_botOfTheMonth.name + " , but we already own it...!");
            return;
        }

        WelreLia.Bot playerBotUID = (WelreLia.Bot)m_botOfTheMonth.uid;
        string itemExternalId = UidUtils.GetFullUidName((int)playerBotUID);
        MTXSku sku = mtx != null ? mtx.GetSkuByItemExternalId("catalogue", itemExternalId) : null;

        if (sku != null)
        {
            UIPOSConfirmation.gameItemUID = (int)playerBotUID;
            UIPOSConfirmation.gameItemSKU = sku;
            EventDispatcher.instance.AddEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(this, OnBotPurchaseCompleted);
            IGameUI.OpenUIPOSConfirmation();
        }
    }

    /// <summary>
    /// Selects the slot's toggle and the detail panel first, so the UI shows the item being bought,
    /// then starts the purchase.
    /// </summary>
    private void OnConsumablePurchaseClicked(GameObject obj)
    {
        string itemNumber = System.Text.RegularExpressions.Regex.Match(obj.name, @"\d+").Value;
        int index = int.Parse(itemNumber);

        int itemUID = mItems[index].uid;

        SetSelectedItemByIndex(index);
        UpdateSelectedItemIndex(index);

        ProcessPurchaseClicked(itemUID);
    }

    /// <summary>
    /// Uses the same SKU search as OnBuyClicked but for a given UID. A negative UID, no marketplace
    /// object, or no single-item Inventory SKU for the UID opens nothing.
    /// </summary>
    private void ProcessPurchaseClicked(int uid)
    {
        int gameItemUID = uid;

        MarketplaceCatalog gcsPos = null;
        if (mtx != null)
        {
            gcsPos = mtx.GetPointOfSale("Inventory");
        }

        if (gameItemUID >= 0 && gcsPos != null)
        {
            string itemExternalId = UidUtils.GetFullUidName(gameItemUID);
            if (!string.IsNullOrEmpty(itemExternalId))
            {
                foreach (MTXSku sku in gcsPos.Skus)
                {
                    if (sku != null && sku.Items.Length == 1 && sku.Items[0].ItemExternalId == itemExternalId)
                    {
                        UIPOSConfirmation.gameItemUID = gameItemUID;
                        UIPOSConfirmation.gameItemSKU = sku;

                        IGameUI.OpenUIPOSConfirmation();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The clicked object's name is the slot prefix written by UpdateItemsPackages, such as
    /// "PackageItem1", so ContainsBot and PackageID are read under it. Packages with a bot open the
    /// bundle popup with the first bot item found in the package SKU; the others open the starter
    /// pack popup.
    /// </summary>
    private void OnPackageItemClicked(GameObject obj)
    {
        bool containsBot = GetProperty<bool>(obj.name + ".ContainsBot");
        if (containsBot)
        {
            string packageID = GetProperty<string>(obj.name + ".PackageID");
            Package package = GetPackageByID(packageID);

            MarketplaceCatalog gcsPos = mtx.GetPointOfSale("packages");
            MTXSku packageSKU = gcsPos.GetSkuByExternalId(package.externalID);

            MarketplaceItem sku = packageSKU.Items.Where(j =>
            {
                Type t = UidUtils.GetUIDSectionFromFullName(j.ItemExternalId);

                //only care about the bots for display
                if (t == typeof(WelreLia.Bot))
                {
                    return true;
                }
                return false;
            }).FirstOrDefault();

            int botUID = UidUtils.GetUIDValueFromFullName<WelreLia.Bot>(sku.ItemExternalId);

            SetProperty<int>("ShopBundlePopup.BotUID", botUID);
            SetProperty<string>("ShopBundlePopup.SelectedPackageID", packageID);
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIShopBundles", TUUILayer.Popup2, false), true);
        }
        else
        {
            string packageID = GetProperty<string>(obj.name + ".PackageID"); //package info based on name not set by data store
            SetProperty<string>("StartPackPopup.SelectedPackage", obj.name);
            SetProperty<string>("ShopBundlePopup.SelectedPackageID", packageID);

            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIStarterPackPopup", TUUILayer.Popup2, false), true);
        }

    }

    /// <summary>
    /// If the package's bot is already owned, a confirmation is shown first and the web purchase
    /// opens only on confirm. Otherwise the billing lightbox opens right away with the package's
    /// mapped external name.
    /// </summary>
    private void OnPackageItemPurchaseClicked(GameObject obj)
    {
        string packageID = GetProperty<string>(obj.name + ".PackageID"); //package info based on name not set by data store
        SetProperty<string>("BundleName", packageID);

        int botUID = GetProperty<int>(obj.name + ".BotUID");
        if (botUID != 0)
        {
            BotData botData = GameItemDatabase.GetItem<BotData>(botUID);
            if (PlayerInventory.HasBot((WelreLia.Bot)botUID))
            {
                EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIBundleConfirmation", TUUILayer.Popup2, false), true);
                TUUIDataStore.instance.SetValue<string>("BundleConfirmation.Title", string.Format(TextManager.Text(TextID.UIStoreStarterPackBotWarningHeading), TextManager.Text(botData.LocalisedNameTextID)));
                // These are static events, so both the confirm and the cancel handler remove both
                // subscriptions, which stops a later confirmation from reaching this scene again.
                UIBundleConfirmation.OnCancelClicked += OnConfirmationPopupCancel;
                UIBundleConfirmation.OnConfirmClicked += OnConfirmationPopupConfirm;
            }
            else
            {
                ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=" + UIShop.websitePackNamesForPackages[packageID], true);
            }
        }
        else
        {
            ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=" + UIShop.websitePackNamesForPackages[packageID], true);
        }
    }

    public void OnConfirmationPopupConfirm()
    {
        UIBundleConfirmation.OnCancelClicked -= OnConfirmationPopupCancel;
        UIBundleConfirmation.OnConfirmClicked -= OnConfirmationPopupConfirm;

        // BundleName was stored by OnPackageItemPurchaseClicked before the popup opened.
        string packageID = GetProperty<string>("BundleName");
        ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=" + UIShop.websitePackNamesForPackages[packageID], true);
    }

    public void OnConfirmationPopupCancel()
    {
        UIBundleConfirmation.OnCancelClicked -= OnConfirmationPopupCancel;
        UIBundleConfirmation.OnConfirmClicked -= OnConfirmationPopupConfirm;
    }

    /// <summary>
    /// Switches to the Packages tab and fills its slots.
    /// </summary>
    public void PackagesBannerClicked()
    {
        TabCategory tabCategory = m_categoryTabToggles.Where(a => a.tab == Tab.Packages).FirstOrDefault();
        tabCategory.tabButton.value = true;
        OnPackagesClicked();
    }

    /// <summary>
    /// Opens a fixed external web page through Hooks.OpenURL.
    /// </summary>
    public void BannerClicked()
    {
        Hooks.OpenURL("https://www.game-site.example/founders-pack");
    }
}

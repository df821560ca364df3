/*
 * Shows the player's owned consumables, boosters and power cores as an indexed list in the UI data
 * store, filtered by one item-type tab and any mix of category toggles, with a detail panel for
 * the selected entry. InternalStart caches the inventory once. TabClicked and FilterClicked change
 * the filter state and call UpdateItems, which rebuilds m_items from that cache and republishes
 * the InventoryItemN properties. Clicking an entry selects it by index, clears its new flag and
 * fills the SelectedItem properties, including a price from the "Inventory" point of sale.
 * OnInventoryChanged either rebuilds the list or, after a new-flag change, only refreshes counts
 * so the selection is kept.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityEngine;

using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using POS = MarketplaceCatalog;

public class UIInventory : TUUIBaseScene
{
	/// <summary>
	/// The type filter holds exactly one of these values at a time. IsItemInSelectedType compares
	/// it by equality, so All only has to differ from the other members and never takes part in bit
	/// tests.
	/// </summary>
	[Serializable][EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	public enum ItemTypeFilterFlag
	{
		Augments = 0x2,
		Prototypes = 0x4,
		PowerCores = 0x8,
		All = ~0x10,
	}

	/// <summary>
	/// Inspector pairing of a tab button with the type filter it selects; TabClicked matches on the
	/// button's GameObject.
	/// </summary>
	[Serializable]
    public class ItemTypeFilterButton
    {
        public GameObject button;
        public ItemTypeFilterFlag filterFlag;
    }
    public ItemTypeFilterButton[] itemTypeFilterButtons;

    /// <summary>
    /// Starts at All, so every type passes until a tab is clicked.
    /// </summary>
    private ItemTypeFilterFlag itemTypeFilter = ItemTypeFilterFlag.All;

    /// <summary>
    /// Unlike the type filter, these are combined as bits, one per toggle; None means no toggle is
    /// on.
    /// </summary>
    [Serializable][EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum CategoryFilterFlag
    {
        None         = 0,
        Offensive    = 1 << 1,
        Defensive    = 1 << 2,
        Utility      = 1 << 3
    }
    
    [Serializable]
    public class CategoryFilterButton
    {
        public UIToggle toggle;
        public CategoryFilterFlag filterFlag;
    }
    public CategoryFilterButton[] categoryFilterButtons;
    /// <summary>
    /// Bitwise OR of the flags whose toggles are on. The default is None, which lets every category
    /// through.
    /// </summary>
    private CategoryFilterFlag categoryFilter;

	/// <summary>
	/// Built once in CacheInventory. UpdateItems filters it again on each refresh and reads live
	/// counts per item.
	/// </summary>
	private List<InventoryItem> m_allInventoryItems;

	/// <summary>
	/// Set when a click clears an item's new flag, so the next OnInventoryChanged refreshes counts
	/// instead of rebuilding the list and resetting the selection; that handler always clears it.
	/// </summary>
	private bool changeCausedByNewStatus = false;

	public UIWidget abilityCategorySprite;
	public UIWidget plusLabel;
	
	/// <summary>
	/// The filtered entries in display order; an entry's position is the N in its InventoryItemN
	/// property names.
	/// </summary>
	private List<LoadoutItemData> m_items = new List<LoadoutItemData>();
	
    private int m_nSelectedItemIndex = -1;
	/// <summary>
	/// Each assignment writes two data-store flags, false for the old index and then true for the
	/// new one, even when the value does not change.
	/// </summary>
	private int m_selectedItemIndex
	{
		set
		{
			this.SetProperty("InventoryItem" + m_nSelectedItemIndex + ".IsSelected", false);
			m_nSelectedItemIndex = value;
			this.SetProperty("InventoryItem" + m_nSelectedItemIndex + ".IsSelected", true);
		}
		get { return m_nSelectedItemIndex; }
	}

	protected override void InternalStart()
	{
		this.CacheInventory();
		this.UpdateItems ();
	}
	
   	public void TabClicked()
	{
        // Only a toggle that has just turned on changes the tab; the matching toggle-off event is
        // ignored, so switching tabs rebuilds the list once.
        UIToggle buttonClicked = UIToggle.current;
        if (buttonClicked != null && buttonClicked.value)
        {
            // A toggle that is not in itemTypeFilterButtons leaves the type filter as it was but
            // still rebuilds the list.
            var itemTypeButton = itemTypeFilterButtons.Where(e => e.button == buttonClicked.gameObject).FirstOrDefault();
            if (itemTypeButton != null)
            {
                itemTypeFilter = itemTypeButton.filterFlag;
            }

		    UpdateItems();
        }
	}

    public void FilterClicked()
    {
        // find the matching filter flag for the passed-in button
        var categoryButton = categoryFilterButtons.Where(a => a.toggle == UIToggle.current).FirstOrDefault();
        
        // Example: with Offensive already on, enabling Utility gives Offensive|Utility (0x2|0x8 =
        // 0xA); disabling Offensive then clears 0x2 and leaves 0x8.
        if(UIToggle.current.value)
        {
            // filter enabled
            categoryFilter |= categoryButton.filterFlag;
        } else
        {
            // filter disabled
            categoryFilter &= ~categoryButton.filterFlag;
        }

		UpdateItems();
    }
	
	private void OnInventoryItemClicked(GameObject inventoryItem)
	{
		// The index is the first run of digits in the object's name, e.g. "InventoryItem12" gives
		// 12; a name with no digits makes int.Parse throw.
		string itemIndexString = Regex.Match(inventoryItem.name, @"\d+").Value;
        int itemIndex = int.Parse(itemIndexString);
        UpdateSelectedItemIndex(itemIndex);

		// A UID of 0 means no item is bound to that entry, so there is no new flag to clear.
		int uid = this.GetProperty<int>(inventoryItem.name + ".UID");

		if (uid != 0) 
		{
			PlayerInventory.MarkNewlyAcquired (uid, false);
			changeCausedByNewStatus = true;
			this.SetProperty(inventoryItem.name + ".IsNew", false);
		}
        
        // need to reapply our anchors to compensate for the animation messing them up
        this.abilityCategorySprite.UpdateAnchors();
        this.plusLabel.UpdateAnchors();
	}
		
	private void OnInventoryChanged()
	{
		if (!changeCausedByNewStatus) 
		{
			this.UpdateItems ();
		} 
		else 
		{
			// Keeps the current list and order and only re-reads counts, then republishes and
			// reselects the same index so the detail panel shows the new amount.
			foreach (LoadoutItemData loadoutItem in m_items)
			{
				loadoutItem.quantity = (netUser != null) ? (PlayerInventory.ItemCount(loadoutItem.uid)) : 0;
			}
			SetDataStoreValues("InventoryItem");
            UpdateSelectedItemIndex(m_selectedItemIndex);
		}
		
		changeCausedByNewStatus = false;
	}
	
	
	/// <summary>
	/// Concatenates consumables, boosters and power cores in that order, which becomes the display
	/// order before filtering.
	/// </summary>
	private void CacheInventory()
	{
		m_allInventoryItems = new List<InventoryItem>();
		m_allInventoryItems.AddRange(PlayerInventory.Consumables());
        m_allInventoryItems.AddRange(PlayerInventory.Boosters());
        m_allInventoryItems.AddRange(PlayerInventory.PowerCores());
	}
	
	private void UpdateItems()
	{
		m_items.Clear();
        // Cleared first so no entry stays marked while the list is rebuilt.
        m_selectedItemIndex = -1;
        
        foreach(InventoryItem inventoryItem in m_allInventoryItems)
        {
			// A null lookup result passes the consumable exclusion, because the is-test is false,
			// and is then dropped by the null check below.
			IGameItem itemData = GameItemDatabase.GetItem(inventoryItem.uid); 
			
			//Need to handle these differently now, as Revive, Refined Energons, and PrototypePacks are not really Consumables anymore
			if(itemData is ConsumableData && IsConsumableExcluded(itemData as ConsumableData))
				continue;
			
			//Filter items by type
			if(itemData != null && IsItemInSelectedType(itemData) && IsItemInCurrentFilter(itemData))
			{	
				LoadoutItemData itemInfo = GetItemInfo(itemData);
                // Zero counts are dropped, and GetItemInfo reports 0 when netUser is null, so
                // without a network user the list is empty.
                if (itemInfo.quantity > 0)
                {
                    this.m_items.Add(itemInfo);
                }
			}
        }

        // ItemsCount gives the number of current InventoryItemN entries. SetDataStoreValues only
        // overwrites indices below it and leaves higher ones with older values.
        this.SetProperty("ItemsCount", this.m_items.Count);
        this.SetDataStoreValues("InventoryItem");

        // The first entry is selected after every rebuild, so a tab or filter change always resets
        // the selection.
        if (this.m_items.Count > 0)
        {
            this.m_selectedItemIndex = 0;
            UpdateSelectedItemIndex(this.m_selectedItemIndex);
            this.SetProperty("NoItemsInFilter", false);
        }
        else
        {
            this.m_selectedItemIndex = -1;
            this.SetProperty("SelectedItem.Valid", false);
            this.SetProperty("NoItemsInFilter", true);
        }
	}

	/// <summary>
	/// Consumables of these four types are left out of the list; HasNew does not apply this
	/// exclusion.
	/// </summary>
	private bool IsConsumableExcluded(ConsumableData consumable)
	{
		if((consumable.type == ConsumableData.ConsumableType.None) || (consumable.type == ConsumableData.ConsumableType.RefinedEnergon) || (consumable.type == ConsumableData.ConsumableType.Revive) || (consumable.type == ConsumableData.ConsumableType.Repair_Pack))
			return true;
		return false;
    }
    
    /// <summary>
    /// Maps tabs to UID sections: PowerCores to the power core section, Prototypes to the
    /// consumable section, Augments to the booster section. Any other section matches no tab except
    /// All.
    /// </summary>
    private bool IsItemInSelectedType(IGameItem itemData)
    {
        // if its the all category, display them all
        if (itemTypeFilter == ItemTypeFilterFlag.All)
        {
            return true;
        }

        string fullItemUid = WelreLia.UidUtils.GetFullUidName(itemData.GetItemUID());
        Type sectionType = WelreLia.UidUtils.GetUIDSectionFromFullName(fullItemUid);

        if (sectionType == typeof(WelreLia.PowerCores) && itemTypeFilter == ItemTypeFilterFlag.PowerCores)
        {
            return true;
        }
        else if (sectionType == typeof(WelreLia.Consumable) && itemTypeFilter == ItemTypeFilterFlag.Prototypes)
        {
            return true;
        }
        else if (sectionType == typeof(WelreLia.Booster) && itemTypeFilter == ItemTypeFilterFlag.Augments)
        {
            return true;
        }

        return false;
    }

    
    /// <summary>
    /// With no toggles on, every item passes. With any toggle on, an item passes only if its
    /// category's flag is set, and items with category None never pass. Example: the filter
    /// Defensive|Utility shows Defensive and Utility items and hides Offensive ones.
    /// </summary>
    private bool IsItemInCurrentFilter(IGameItem itemData)
    {
        AbilityCategory category = itemData.GetAbilityCategory();
        if (itemData is BoosterData)
        {
            var boosterData = itemData as BoosterData;
            category = boosterData.GetAbilityCategory();
        }

        // if this category has no filters on it, then it will show on all filters
        if (categoryFilter == CategoryFilterFlag.None)
        {
            return true;
        }

        // if the category is null then those will only show in the all tab
        if(category == AbilityCategory.None)
        {
            return false;
        }

        // we have filters enabled, so see if this one matches any of the filters         
        if (category == AbilityCategory.Defensive && (categoryFilter & CategoryFilterFlag.Defensive) != 0)
        {
            return true;
        }

        if (category == AbilityCategory.Offensive && (categoryFilter & CategoryFilterFlag.Offensive) != 0)
        {
            return true;
        }

        if (category == AbilityCategory.Utility && (categoryFilter & CategoryFilterFlag.Utility) != 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// batchQuantity starts at 0, and duration is set only for boosters, rounded from
    /// activeDuration (29.6 becomes 30). Price fields are filled later by UpdateSelectedItem.
    /// </summary>
    private LoadoutItemData GetItemInfo(IGameItem itemData)
    {
        LoadoutItemData itemInfo = new LoadoutItemData();
        itemInfo.uid = itemData.GetItemUID();
        itemInfo.quantity = (netUser != null) ? (PlayerInventory.ItemCount(itemInfo.uid)) : 0;
        itemInfo.name = TextManager.Text(itemData.GetLocalisedNameTextID());
        itemInfo.description = TextManager.Text(itemData.GetLocalisedDescriptionTextID());
        itemInfo.icon = itemData.GetIconName();
        itemInfo.batchQuantity = 0;
        itemInfo.abilityCategory = itemData.GetAbilityCategory();

        if (itemData is BoosterData)
        {
            var boosterData = itemData as BoosterData;
            itemInfo.duration = Mathf.RoundToInt(boosterData.activeDuration);
            itemInfo.abilityCategory = boosterData.GetAbilityCategory();
        }

        return itemInfo;
    }

    /// <summary>
    /// Power core UIDs are not purchasable. For every item the count is re-read so the panel shows
    /// the current amount.
    /// </summary>
    private void UpdateSelectedItem(LoadoutItemData itemInfo)
    {
		var isPurchasable = WelreLia.UidUtils.GetUidSectionType(itemInfo.uid) != typeof(WelreLia.PowerCores);
        // lets get the latest quantity
        itemInfo.quantity = (netUser != null) ? (PlayerInventory.ItemCount(itemInfo.uid)) : 0;

        this.SetProperty("SelectedItem.UID", itemInfo.uid);
        this.SetProperty("SelectedItem.Icon", string.IsNullOrEmpty(itemInfo.icon) ? "Empty" : itemInfo.icon);
        this.SetProperty("SelectedItem.Name", itemInfo.name);
        this.SetProperty("SelectedItem.Description", itemInfo.description);
        this.SetProperty("SelectedItem.HaveAmount", itemInfo.quantity.ToString());
        this.SetProperty("SelectedItem.AbilityCategoryIcon", itemInfo.abilityCategory.ToString());
        this.SetProperty("SelectedItem.AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(itemInfo.abilityCategory));
        this.SetProperty("SelectedItem.ItemType", itemInfo.GetItemType());
        this.SetProperty("SelectedItem.Purchasable", isPurchasable);
		
		// Cost and BatchQuantity are written only for purchasable items when a store is available.
		// With no point of sale or SKU, the values already in itemInfo are published.
		if(isPurchasable && mtx != null) 
		{
			var pos = mtx.GetPointOfSale("Inventory");
			if (pos != null) 
			{
				var itemExternalId = WelreLia.UidUtils.GetFullUidName(itemInfo.uid);
				Sku sku = pos.GetSkuByItemExternalId(itemExternalId);
				if(sku != null)
				{ 
					var item = sku.Items.Where(e => e.ItemExternalId == itemExternalId).FirstOrDefault();
					// The RMTC amount is rounded down, e.g. 4.99 becomes 4, and the batch size
					// comes from the SKU item with the same external id.
					itemInfo.rmtc = Mathf.FloorToInt((float) sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
					itemInfo.batchQuantity = (int)item.Quantity;
				}
			}
			this.SetProperty("SelectedItem.Cost", itemInfo.rmtc.ToString());
			this.SetProperty("SelectedItem.BatchQuantity", itemInfo.batchQuantity.ToString());
		}
       
    }
	
	private void UpdateSelectedItemIndex(int itemIndex)
	{
        // An out-of-range index, such as -1 or a stale index after the list shrank, only marks the
        // selection invalid and leaves m_selectedItemIndex unchanged.
        if (m_items.Count > itemIndex && itemIndex >= 0)
        {
            this.m_selectedItemIndex = itemIndex;
            UpdateSelectedItem(m_items[itemIndex]);
            this.SetProperty("SelectedItem.Valid", true);
        }
        else
        {
            this.SetProperty("SelectedItem.Valid", false);
        }
	}

    /// <summary>
    /// Writes one group of properties per m_items entry, named basePropertyName plus the index,
    /// e.g. InventoryItem0.Name; counts below 1 are shown as "0".
    /// </summary>
    private void SetDataStoreValues(string basePropertyName)
    {
        for (int i = 0; i < m_items.Count; i++)
        {
            LoadoutItemData item = m_items[i];
            this.SetProperty(basePropertyName + i.ToString() + ".Icon", item.icon);
            this.SetProperty(basePropertyName + i.ToString() + ".Name", item.name);
            this.SetProperty(basePropertyName + i.ToString() + ".Description", item.description);
            this.SetProperty(basePropertyName + i.ToString() + ".UID", item.uid);
            this.SetProperty(basePropertyName + i.ToString() + ".Count", item.quantity > 0 ? item.quantity.ToString() : "0");
            this.SetProperty(basePropertyName + i.ToString() + ".IsNew", PlayerInventory.IsNewlyAcquired(item.uid));
            this.SetProperty(basePropertyName + i.ToString() + ".DurationText", item.GetFormattedDuration());
            this.SetProperty(basePropertyName + i.ToString() + ".ShowDuration", item.duration > 0);
            this.SetProperty(basePropertyName + i.ToString() + ".TooltipBody", item.description);
            this.SetProperty(basePropertyName + i.ToString() + ".ShowAbilityCategory", item.abilityCategory != AbilityCategory.None);
            this.SetProperty(basePropertyName + i.ToString() + ".ShowWeaponIcon", true);
            this.SetProperty(basePropertyName + i.ToString() + ".AbilityCategoryIcon", item.abilityCategory.ToString());
            this.SetProperty(basePropertyName + i.ToString() + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(item.abilityCategory));
            this.SetProperty(basePropertyName + i.ToString() + ".Quantity", item.quantity.ToString());
        }
    }

	/// <summary>
	/// Reads m_items at the current selection, so it expects a selected entry. The purchase SKU is
	/// the first one in the point of sale holding exactly one item whose external id equals the
	/// item's full UID name. UIPOSConfirmation receives the UID and SKU through static fields
	/// before it is opened.
	/// </summary>
	public void OnBuyClicked()
	{
		int itemUID = m_items[m_selectedItemIndex].uid;
		
		POS pos = null;
		if (mtx != null)
		{
			pos = mtx.GetPointOfSale("Inventory");
		}
		
		if (itemUID >= 0 && pos != null)
		{
			string UID = WelreLia.UidUtils.GetFullUidName(itemUID);
			
			if (!string.IsNullOrEmpty(UID))
			{
				//Get SKU from item
				foreach (Sku sku in pos.Skus)
				{
					if (sku != null && sku.Items.Length == 1 && sku.Items[0].ItemExternalId == UID) 
					{
						UIPOSConfirmation.gameItemUID = itemUID;
						UIPOSConfirmation.gameItemSKU = sku;
						IGameUI.OpenUIPOSConfirmation();
						break;
					}
				}
			}
		}
	}



    /// <summary>
    /// Static check, usable without an instance, for whether any item with a positive count in the
    /// three inventory groups is still flagged as newly acquired; empty or null groups are skipped.
    /// </summary>
    public static bool HasNew()
	{
        ReadOnlyCollection<InventoryItem> inventoryList = PlayerInventory.Consumables();
        if (inventoryList != null && inventoryList.Count > 0)
        {
            if (inventoryList.Any(a => a.count > 0 && a.isNewlyAcquired))
            {
			    return true;
            }
        }

        inventoryList = PlayerInventory.Boosters();
        if (inventoryList != null && inventoryList.Count > 0)
        {
            if (inventoryList.Any(a => a.count > 0 && a.isNewlyAcquired))
            {
                return true;
            }
        }

        inventoryList = PlayerInventory.PowerCores();
        if (inventoryList != null && inventoryList.Count > 0)
        {
            if (inventoryList.Any(a => a.count > 0 && a.isNewlyAcquired))
            {
                return true;
            }
        }

        return false;
	}
}

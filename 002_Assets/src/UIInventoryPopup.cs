/*
 * Popup for picking the item to put into one slot of the bot selected in the garage. InternalStart
 * picks the tab from LoadoutButtons' selected consumable type. UpdateItems lists the matching UIDs
 * of the tab's enum as LoadoutItem1..N, while a fixed EmptySlotItem entry stands for clearing the
 * slot. Clicks store the chosen UID or the empty-slot choice, and OnEquipClicked turns that into
 * unequip and equip events and closes the popup. InternalUpdate runs every frame to keep the equip
 * button in step and to poll a message box while a power core confirmation is pending.
 */
using Game.Progression.LevellingData;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;
using System;
using System.Collections.Generic;
using WelreLia;
using Game.Progression;

public class UIInventoryPopup : TUUIBaseScene
{
	[SerializeField]
	private UIRecomendationWindow recommendationWindow;

    /// <summary>
    /// Inspector row describing a tab: its button, the name of a UID enum, and the consumable type
    /// an item must have to be listed.
    /// </summary>
    [Serializable]
	private class TabCategory
	{
		public GameObject tabButton;
		public string uidCategory;
		public ConsumableData.ConsumableType type;
	}
    [SerializeField]
    private TabCategory[] m_tabCategories;
    /// <summary>
    /// Resolved from the clicked button in UpdateItems; it is null when the button matches no row.
    /// </summary>
    private TabCategory m_currentTabCategory = null;

	private int m_SelectedItemUID = 0;
	private bool m_SelectedUnEquipItem = false;

	/// <summary>
	/// While this is true, the equip button is disabled, OnEquipClicked does nothing, and
	/// HandleConfirmation polls the message box each frame.
	/// </summary>
	private bool m_bAwaitingConfirmation = false;
	private int m_ConfirmedPowerCoreUID = 0;
	private int m_ConfirmedSlotNum = 0;
	
	/// <summary>
	/// Set when a click clears an item's new flag, so the following OnInventoryChanged skips the
	/// rebuild; that handler always clears it.
	/// </summary>
	private bool changeCausedByNewStatus = false;
	/// <summary>
	/// Set once an equip or unequip has been dispatched; after that, clicks and equips are ignored
	/// for the rest of this instance.
	/// </summary>
	private bool isEquipping = false;
		
	private GameObject m_currentTab = null;
	private List<LoadoutItemData> mItems = new List<LoadoutItemData>();
	
    protected override void InternalStart()
    {
		this.SetProperty("HasNullItem",true);
		
		// Removed again in InternalOnDestroy; switching bots rebuilds the current tab.
		TUUIDataStore.instance.AddListener<WelreLia.Bot> ("Garage.SelectedBot.UID", OnBotChanged);
		m_SelectedItemUID = 0;
		m_SelectedUnEquipItem = false;
		m_bAwaitingConfirmation = false;
		m_ConfirmedPowerCoreUID = 0;
		m_ConfirmedSlotNum = 0;

		var consumableType = LoadoutButtons.GetSelectedConsumbleType();
		// The tab is chosen by position in m_tabCategories: 0 for Consumable, 1 for Probe, 2 for
		// PowerCore. The inspector array must keep that order.
		if (consumableType == ConsumableData.ConsumableType.PowerCore)
		{
            this.SetProperty("WindowTitle", TextManager.Text(TextID.UIHangarInventorySortPowerCoresLabel));
            UpdateItems(m_tabCategories[2].tabButton);
		}
		if (consumableType == ConsumableData.ConsumableType.Probe)
		{
            this.SetProperty("WindowTitle", TextManager.Text(TextID.UIHangarInventorySortProbeLabel));
            UpdateItems(m_tabCategories[1].tabButton);
            // The recommendation list is shown only for probe and consumable tabs that have
            // nothing to list.
            if (mItems.Count == 0)
            {
				this.SetProperty("HasItems", false);
				recommendationWindow.Init(probeRecommendations);
            }
        }
		if (consumableType == ConsumableData.ConsumableType.Consumable)
		{
            this.SetProperty("WindowTitle", TextManager.Text(TextID.UIHangarInventorySortPrototypeLabel));
            UpdateItems(m_tabCategories[0].tabButton);
            if (mItems.Count == 0)
            {
				this.SetProperty("HasItems", false);
				recommendationWindow.Init(consumableRecommendations);
            }
        }
		if (mItems.Count > 0)
		{
			this.SetProperty("HasItems", true);
		}

        // Probe tabs use a different empty-slot icon and set IsProbe; every other empty-slot field
        // is the same for all tabs.
        if (m_currentTabCategory.type == ConsumableData.ConsumableType.Probe)
        {
            this.SetProperty("EmptySlotItem.EmpySlotIcon", "0018");
            this.SetProperty("EmptySlotItem.IsProbe", true);
        }
        else
        {
            this.SetProperty("EmptySlotItem.EmpySlotIcon", "Empty_Icon");
            this.SetProperty("EmptySlotItem.IsProbe", false);
        }
        this.SetProperty("EmptySlotItem.Name", TextManager.Text(TextID.MK1ProbeName));
        this.SetProperty("EmptySlotItem.ToolTipBody", TextManager.Text(TextID.MK1ProbeStats));
        this.SetProperty("EmptySlotItem.Description", TextManager.Text(TextID.MK1ProbeStats));
        this.SetProperty("EmptySlotItem.Icon", "0018");
        this.SetProperty("EmptySlotItem.ShowAbilityCategory", true);
        this.SetProperty("EmptySlotItem.AbilityCategoryIcon", AbilityCategory.Utility.ToString());
        this.SetProperty("EmptySlotItem.AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(AbilityCategory.Utility));
        this.SetProperty("EmptySlotItem.ShowWeaponIcon", true);
        this.SetProperty("EmptySlotItem.Quantity", "∞");
    }

	protected override void InternalOnDestroy()
	{
		TUUIDataStore.instance.RemoveListener<WelreLia.Bot> ("Garage.SelectedBot.UID", OnBotChanged);
	}
	
	protected override void InternalUpdate ()
	{
		//Logic disabling equip button
		
		bool equipValid = true;
		
		if (m_bAwaitingConfirmation)
		{
			equipValid = false;
		}
		
		// Nothing to equip: no item UID and the empty slot not chosen.
		if (m_SelectedItemUID == 0 && !m_SelectedUnEquipItem)
		{
			equipValid = false;
		}
		
		bool equipButtonDisabled = this.GetProperty<bool>("EquipButtonDisable");
		
		// Writes only when the stored state is wrong. For example, if equipValid is true while
		// EquipButtonDisable is true, the property is set to false; an unchanged state writes
		// nothing each frame.
		if(equipButtonDisabled == equipValid)
		{
			this.SetProperty("EquipButtonDisable", !equipValid);
		}
		
		HandleConfirmation();
	}

	private void OnBotChanged(WelreLia.Bot oldValue, WelreLia.Bot newValue)
	{
        this.UpdateItems(m_currentTab);
	}

	/// <summary>
	/// Rebuilds mItems for the given tab button and republishes its properties. Each enum value is
	/// looked up as an item, and only consumables whose type equals the tab's type are kept; with a
	/// network user, counts come from the player's inventory.
	/// </summary>
	private void UpdateItems(GameObject clickButton)
	{
		m_currentTab = clickButton;
		mItems.Clear();
        m_currentTabCategory = null;

		for (int i = 0; i < m_tabCategories.Length; i++) 
		{
            if (m_tabCategories[i].tabButton == clickButton)
			{
                m_currentTabCategory = m_tabCategories[i];
				break;
			}
		}
			
		//Load ALL data into loadoutItems
        if (m_currentTabCategory != null)
        {
            // The tab's uidCategory must name an enum in the WelreLia namespace; an unknown name
            // leaves the list empty.
            Type _type = System.Type.GetType("WelreLia." + m_currentTabCategory.uidCategory);
			
			if(_type != null)
			{
				foreach(object uidCategory in System.Enum.GetValues(_type))
				{
					GameItemDatabase.ItemData itemData = null;
					
					var consumableData = GameItemDatabase.GetItem((int)uidCategory) as ConsumableData;
					if (consumableData != null)
					{
						itemData = GameItemDatabase.GetItemData(consumableData);
					}
					
					// The power core lookup can replace itemData, but an entry is added only when
					// the UID is also ConsumableData of the tab's type.
					var powerCoreData = GameItemDatabase.GetItem((int)uidCategory) as PowerCoreData;
					if (powerCoreData != null)
					{
						itemData = GameItemDatabase.GetItemData(powerCoreData);
					}
                    
					if(itemData != null && consumableData != null && consumableData.type == m_currentTabCategory.type)
					{
						LoadoutItemData itemInfo = new LoadoutItemData();
						itemInfo.uid = consumableData.GetItemUID();
						itemInfo.quantity = (netUser != null) ? (PlayerInventory.ItemCount(itemInfo.uid)) : 0;
                        // Outside a game every matching item is listed, even at count 0; in a game
                        // only owned items are listed.
                        if(itemInfo.quantity > 0 || !isInGame)
						{
							itemInfo.name = itemData.name;
							itemInfo.description = itemData.description;
							itemInfo.icon = itemData.icon;
							itemInfo.abilityCategory = consumableData.GetAbilityCategory();
							mItems.Add(itemInfo);
						}
					}
				}
			}
        }

        // Numbering starts at 1 and ItemsCount is one more than the list, so 3 items give 4 and
        // fill LoadoutItem1 to LoadoutItem3. Properties for higher indices keep older values.
        this.SetProperty("ItemsCount", mItems.Count + 1);
		for (int j = 0 ; j < mItems.Count ; j++)
		{
			LoadoutItemData item = mItems[j];

			String itemPropertyTag = "LoadoutItem" + (j + 1);
					
			bool isNewItem = PlayerInventory.IsNewlyAcquired(item.uid);

			this.SetProperty(itemPropertyTag + ".Purchasable", false);
			this.SetProperty(itemPropertyTag + ".Draggable", false);
			this.SetProperty(itemPropertyTag + ".Icon", item.icon);
			this.SetProperty(itemPropertyTag + ".Name", item.name);
			this.SetProperty(itemPropertyTag + ".Description", item.description);
			this.SetProperty(itemPropertyTag + ".UID", item.uid);
			// A zero count is shown as an empty string rather than "0".
			this.SetProperty(itemPropertyTag + ".Count", ((item.quantity > 0 ? item.quantity.ToString() : string.Empty)));
			this.SetProperty(itemPropertyTag + ".IsNew", isNewItem);
			this.SetProperty(itemPropertyTag + ".TooltipBody", item.description);
			this.SetProperty(itemPropertyTag + ".ShowAbilityCategory", true);
			this.SetProperty(itemPropertyTag + ".AbilityCategoryIcon", item.abilityCategory.ToString());
			this.SetProperty(itemPropertyTag + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(item.abilityCategory));
			this.SetProperty(itemPropertyTag + ".ShowWeaponIcon", true);
			this.SetProperty(itemPropertyTag + ".Quantity", item.quantity.ToString());

		}

	}

	/// <summary>
	/// Clicking the tab already shown does nothing.
	/// </summary>
	private void OnTabClicked(GameObject clickedButton)
	{
		if (m_currentTab != clickedButton)
			UpdateItems(clickedButton);
	}
	
	private void Awake()
	{
	}

	/// <summary>
	/// Unlike UIInventory, a change caused by clearing a new flag refreshes nothing here; the
	/// published counts stay as they were.
	/// </summary>
	private void OnInventoryChanged()
	{
		if (m_currentTab != null)
		{
			if (!changeCausedByNewStatus)
			{
				UpdateItems(m_currentTab);
			}
		}
		changeCausedByNewStatus = false;
	}

	/// <summary>
	/// Returns 0 when the network user, its progression component or the commander levelling data
	/// is missing.
	/// </summary>
	private int GetCommanderLevel()
	{
		int retVal = 0;
		ProgressionManagerClient levelManager = null;
		
		NetworkUserClient networkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if(networkUser != null)
		{
			levelManager = networkUser.GetComponent<ProgressionManagerClient>();
			if(levelManager != null)
			{
				LevellingCommanderProgressionInfo levelData = null;
				levelManager.GetLevellingDataCommander(out levelData);
				if(levelData != null)
				{
					retVal = levelData.CurrentLevel;
				}
			}
		}
		
		return retVal;
	}
	
	public void OnCancelClicked ()
	{
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIInventoryPopup", false), true);
	}

	/// <summary>
	/// Only one equip runs per popup: the first call past the guard sets isEquipping and closes the
	/// scene, even when nothing was selected. While a confirmation is pending, it returns without
	/// closing.
	/// </summary>
	private void OnEquipClicked()
	{
		if (!isEquipping)
		{
			if (m_SelectedUnEquipItem) 
			{
				// Clears the probe slot when the current tab is the probe tab; otherwise it clears
				// the first equipped non-probe consumable.
				UnEquipItem (m_currentTabCategory.type == ConsumableData.ConsumableType.Probe);
				isEquipping = true;
				EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIInventoryPopup", false), true);
				return;
			}
			else if (m_SelectedItemUID != 0) 
			{
				if (m_bAwaitingConfirmation)  
				{
					//we should be waiting for a confirmation, nothing to do here
					return;
				} 

				WelreLia.Bot selectedBotUID = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
				int selectedItemUID = m_SelectedItemUID;
				
				if (m_currentTabCategory != null) 
				{
					// For these two types, every equipped consumable of the same type is
					// unequipped first so that the new item replaces it; other tab types dispatch
					// the equip event alone.
					if (m_currentTabCategory.type == ConsumableData.ConsumableType.Consumable || m_currentTabCategory.type == ConsumableData.ConsumableType.Probe) 
					{
						LoadOut loadout = LoadoutHelper.GetLoadOut (selectedBotUID);
						if (loadout != null && loadout.consumables != null) 
						{
							for (int i = 0; i < loadout.consumables.Length; i++) 
							{
								var _consumable = GameItemDatabase.GetItem((int) loadout.consumables[i]) as ConsumableData;
								if (_consumable != null && _consumable.type == m_currentTabCategory.type) 
								{							
									//unequip the equipped item of the same type
									UnequipItemEvent un_ev = new UnequipItemEvent();
									un_ev.botUID = (int)selectedBotUID;
									un_ev.itemUID = (int) loadout.consumables[i];
									EventDispatcher.instance.DispatchEvent(un_ev, true);
								}
							}
						}
					}
					
					EquipItemEvent ev = new EquipItemEvent();
					ev.botUID = (int)selectedBotUID;
					ev.itemUID = selectedItemUID;
					EventDispatcher.instance.DispatchEvent(ev, true);
				}
			}

			isEquipping = true;
			EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIInventoryPopup", false), true);
		}
	}

	private void OnLoadoutItemClicked(GameObject cardClicked)
	{
		if (!isEquipping)
		{
			// The UID is read from the published UID property keyed by the card's object name.
			m_SelectedItemUID = this.GetProperty<int>(cardClicked.name + ".UID");

			// The empty slot is chosen by object name; clicking any other card clears the unequip
			// choice.
			if (cardClicked.name == "EmptySlotItem") 
			{
				m_SelectedUnEquipItem = true;
			}
			else
			{
				m_SelectedUnEquipItem = false;
			}

			if (m_SelectedItemUID != 0)
			{
				PlayerInventory.MarkNewlyAcquired (m_SelectedItemUID, false);
				changeCausedByNewStatus = true;
				this.SetProperty(cardClicked.name + ".IsNew", false);
			}
		}
	}

    /// <summary>
    /// Selects the card's UID and equips at once. m_SelectedUnEquipItem keeps its value from the
    /// last single click, and OnEquipClicked checks it before the UID.
    /// </summary>
    private void OnLoadoutItemDoubleClicked(GameObject cardClicked)
    {
        if (!isEquipping)
        {
            m_SelectedItemUID = this.GetProperty<int>(cardClicked.name + ".UID");
            OnEquipClicked();
        }
    }

	/// <summary>
	/// Dispatches an equip event only for slots 0 to 4 that are also below the slot count from
	/// HangarManagerClient; e.g. slot 3 does nothing when only 2 slots are available.
	/// </summary>
	private void AutoEquipPowerCore(int slotnum, int selectedBotUID, int selectedItemUID)
	{
		//Check to see if we can use that particular power core slot.  This just means that the attribute of this bot has a more than 0 of that slot and that the ITEM is a powercore
		int maxCoreSlots = HangarManagerClient.GetNumPowerCoreSlots();

		if(slotnum >= 0 && slotnum <= 4)
		{		
			if(slotnum < maxCoreSlots)
			{
				EquipPowerCoreEvent ev = new EquipPowerCoreEvent();
				ev.botUID = selectedBotUID;
				ev.itemUID = selectedItemUID;
				ev.slotnum = slotnum;
				
                EventDispatcher.instance.DispatchEvent(ev, true);
			}
		}
	}
			
    /// <summary>
    /// Reads the selected bot from the data store and dispatches at most one unequip: the first
    /// equipped probe when aIsProbeSlot is true, otherwise the first equipped consumable of any
    /// other type. UIDs that are not found as ConsumableData are skipped.
    /// </summary>
    public static void UnEquipItem(bool aIsProbeSlot)
    {
        WelreLia.Bot botUID = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");

        LoadOut loadout = LoadoutHelper.GetLoadOut(botUID);
        if (loadout != null && loadout.consumables != null)
        {
            for (int i = 0; i < loadout.consumables.Length; i++) 
            {
                bool matchingItem = false;

                var consumable = GameItemDatabase.GetItem<ConsumableData>((int)loadout.consumables[i]);
                if (consumable == null)
                    continue;
                if (aIsProbeSlot && consumable.type == ConsumableData.ConsumableType.Probe)
                {
                    matchingItem = true;
                }
                else if(!aIsProbeSlot && consumable.type != ConsumableData.ConsumableType.Probe)
                {
                    matchingItem = true;
                }

                if (matchingItem)
                {
                    UnequipItemEvent ev = new UnequipItemEvent();
                    ev.botUID = (int)botUID;
                    ev.itemUID = (int)loadout.consumables[i];
                    EventDispatcher.instance.DispatchEvent(ev, true);
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Returns the index of the last of the first five slots whose power core has the same type as
    /// the item, or -1. It checks nothing unless the bot UID is in the bot section, the item is a
    /// power core and the player owns at least one.
    /// </summary>
    private int IsThisPowerCoreTypeAlreadyEquippedInASlot(int selectedBotUID, int selectedItemUID)
    {
		int alreadyPowerCoreIndex = -1;
		
		if(UidUtils.IsUidInSection<WelreLia.Bot>(selectedBotUID) && PlayerInventory.ItemCount(selectedItemUID) > 0 && UidUtils.IsUidInSection<WelreLia.PowerCores>(selectedItemUID))
		{			
			//Now we need to check to make sure it's not equipped somewhere, that is a different integrator type
			WelreLia.PowerCores[] integrators = LoadoutHelper.PowerCores((WelreLia.Bot)selectedBotUID);
			if(integrators != null)
			{
				int maxCoreSlots = integrators.Length;
				
				if(maxCoreSlots > 5)
					maxCoreSlots = 5;
				
				for(int i = 0; i < maxCoreSlots; i++)
				{
					if(PowerCoreData.IsPowerCoreTheSameType(integrators[i], (WelreLia.PowerCores) selectedItemUID))
					{
						alreadyPowerCoreIndex = i;
					}
						
				}
			}
		}
		
		return alreadyPowerCoreIndex;
	}

	/// <summary>
	/// Applies the same checks as the type variant, but returns the first slot, among at most five,
	/// that holds exactly this UID.
	/// </summary>
	private int IsThisPowerCoreAlreadyEquippedInASlot(int selectedBotUID, int selectedItemUID, int slotNum)
	{
		int alreadyPowerCoreIndex = -1;
		
		if(UidUtils.IsUidInSection<WelreLia.Bot>(selectedBotUID) && PlayerInventory.ItemCount(selectedItemUID) > 0 && UidUtils.IsUidInSection<WelreLia.PowerCores>(selectedItemUID))
		{			
			//Now we need to check to make sure it's not equipped somewhere, that is a different integrator type
			WelreLia.PowerCores[] integrators = LoadoutHelper.PowerCores((WelreLia.Bot)selectedBotUID);
			if(integrators != null)
			{
				int maxCoreSlots = integrators.Length;
				
				if(maxCoreSlots > 5)
					maxCoreSlots = 5;
				
				for(int i = 0; i < maxCoreSlots; i++)
				{
					if((int)integrators[i] == selectedItemUID)
					{
						alreadyPowerCoreIndex = i;
						break;
					}
				}
			}
		}
		
		return alreadyPowerCoreIndex;
	}
	
	/// <summary>
	/// Called every frame from InternalUpdate. Cancel is read first and wins if both flags are set.
	/// Confirm equips the stored power core into m_ConfirmedSlotNum on the currently selected bot
	/// and closes the popup; with neither flag set, it keeps waiting.
	/// </summary>
	private void HandleConfirmation()
	{
		if (m_bAwaitingConfirmation) 
		{
			bool cancelClicked = TUUIDataStore.instance.GetValue<bool>("MessageBox.CancelClicked");
			if (cancelClicked)
			{
				m_bAwaitingConfirmation = false;
			}
			else 
			{
				bool confirmClicked = TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked");
				if (confirmClicked)
				{
					WelreLia.Bot selectedBotUID = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
					AutoEquipPowerCore(m_ConfirmedSlotNum, (int)selectedBotUID, m_ConfirmedPowerCoreUID);
					m_bAwaitingConfirmation = false;
					EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIInventoryPopup", false), true);
				}
			}
		}
	}

	//Recommendations of Item based off of rank
	[SerializeField]
	private Recommendation[] consumableRecommendations;
	
	/// <summary>
	/// Passed to recommendationWindow.Init when the probe tab lists nothing;
	/// consumableRecommendations plays the same role for the consumable tab.
	/// </summary>
	[SerializeField]
	private Recommendation[] probeRecommendations;
}

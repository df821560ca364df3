/*
 * Shows the loadout items for the garage's selected bot, one tab at a time, and turns
 * drag-and-drop onto slots into equip events. Selecting a tab or changing the bot runs
 * UpdateItems, which matches the tab to a serialized TabCategory, enumerates that category's UID
 * enum through reflection, keeps items of the category's type, and publishes them as numbered
 * "LoadoutItemN.*" properties. In game it also calls UpdateSlots, which fills the equipped-slot
 * properties through ActivateEquipingSlots. OnDropItem reads the dropped item's UID back from
 * those properties and dispatches unequip and equip events rather than changing the loadout
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using WelreLia;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;
using LoadoutItem = HangarItemData;

public class UILoadout : TUUIBaseScene
{
	public UIAtlas inventoryItemsAtlas;

	private GameObject m_currentTab;

	/// <summary>
	/// Keyed by tab GameObject name. UpdateItems calls the entry for the clicked tab, and tabs not
	/// listed here are skipped.
	/// </summary>
	private Dictionary<string, UILoadout.UpdateItemsDelegate> m_UpdateItemsDelegates = new Dictionary<string, UILoadout.UpdateItemsDelegate>
	{
		{ "ConsumablesTab", UpdateItems_Consumables },
		{ "PowerCoreTab", UpdateItems_PowerCore },
		{ "ProbesTab", UpdateItems_Probes }
	};

	[SerializeField]
	private UILoadout.EquippedItemType[] m_equippedItemTypes;

	/// <summary>
	/// The group activated last, kept so UpdateSlots can switch it off before activating the next
	/// one. It is null until the first activation.
	/// </summary>
	private UILoadout.EquippedItemType m_currentEquippedItemType;

	/// <summary>
	/// Rebuilt on each UpdateItems. Entry i is published under the "LoadoutItem" + i prefix.
	/// </summary>
	private List<LoadoutItem> mItems = new List<LoadoutItem>();

	[SerializeField]
	private UILoadout.TabCategory[] m_tabCategories;

	/// <summary>
	/// Null when the current tab matches no category, which makes OnDropItem ignore drops.
	/// </summary>
	private UILoadout.TabCategory m_currentTabCategory;

	private void OnDropItem(TUUIDragDropSurface.TUUIEvent_Drop eventData)
	{
		Bot bot = TUUIDataStore.instance.GetValue<Bot>("Garage.SelectedBot.UID");
		// Drop objects are expected to be named after the property prefix. For example, an object
		// named LoadoutItem2 resolves its UID from LoadoutItem2.UID, as written by UpdateItems.
		int itemUID = this.GetProperty<int>(eventData.dropObject.name + ".UID");
		if (m_currentTabCategory == null)
		{
			return;
		}
		if (m_currentTabCategory.type == ConsumableData.ConsumableType.PowerCore)
		{
			string surfaceName = eventData.dropSurface.gameObject.name;
			// The slot comes from the surface name's last character: "Slot3" gives '3' - '0' = 3.
			// A letter such as 'A' gives 17, which fails the range check, so the drop is ignored.
			char slotChar = surfaceName[surfaceName.Length - 1];
			int slot = slotChar - '0';
			// The slot must also be below the number of unlocked power core slots.
			int slotCount = HangarManagerClient.GetNumPowerCoreSlots();
			if (slot >= 0 && slot <= 4 && slot < slotCount)
			{
				EquipPowerCoreEvent equipPowerCore = new EquipPowerCoreEvent();
				equipPowerCore.botUID = (int)bot;
				equipPowerCore.itemUID = itemUID;
				equipPowerCore.slotnum = slot;
				EventDispatcher.instance.DispatchEvent(equipPowerCore, true);
			}
			// Power cores return here whether or not the slot was valid, so they never reach the
			// generic equip below.
			return;
		}
		if (m_currentTabCategory.type == ConsumableData.ConsumableType.Consumable || m_currentTabCategory.type == ConsumableData.ConsumableType.Probe)
		{
			LoadOut loadOut = LoadoutHelper.GetLoadOut(bot);
			if (loadOut != null && loadOut.consumables != null)
			{
				// Every equipped consumable of the tab's type gets an unequip event before the new
				// item's equip event is dispatched.
				for (int i = 0; i < loadOut.consumables.Length; i++)
				{
					ConsumableData consumable = GameItemDatabase.GetItem((int)loadOut.consumables[i]) as ConsumableData;
					if (consumable != null && consumable.type == m_currentTabCategory.type)
					{
						UnequipItemEvent unequip = new UnequipItemEvent();
						unequip.botUID = (int)bot;
						unequip.itemUID = (int)loadOut.consumables[i];
						EventDispatcher.instance.DispatchEvent(unequip, true);
					}
				}
			}
		}
		// Reached by consumables and probes after the unequip pass, and directly by any other tab
		// type.
		EquipItemEvent equip = new EquipItemEvent();
		equip.botUID = (int)bot;
		equip.itemUID = itemUID;
		EventDispatcher.instance.DispatchEvent(equip, true);
	}

	private static void UpdateItems_Consumables(UILoadout ld) { }

	private static void UpdateItems_PowerCore(UILoadout ld) { }

	private static void UpdateItems_Probes(UILoadout ld) { }

	private void Awake()
	{
		// Registered in Awake and removed in InternalOnDestroy, so drops are handled for the
		// object's whole lifetime.
		EventDispatcher.instance.AddEventListener<TUUIDragDropSurface.TUUIEvent_Drop>(this, OnDropItem);
	}

	protected override void InternalStart()
	{
		TUUIDataStore.instance.AddListener<Bot>("Garage.SelectedBot.UID", OnBotChanged);
	}

	protected override void InternalOnDestroy()
	{
		EventDispatcher.instance.RemoveEventListener<TUUIDragDropSurface.TUUIEvent_Drop>(OnDropItem);
		TUUIDataStore.instance.RemoveListener<Bot>("Garage.SelectedBot.UID", OnBotChanged);
	}

	private void OnBotChanged(Bot newBotUID, Bot oldBotUID)
	{
		// Rebuilds the tab already shown, so the new bot's items and slots replace the old bot's.
		UpdateItems(m_currentTab);
	}

	private void UpdateItems(GameObject tab)
	{
		// These highlight flags are set on every refresh, before the tab is resolved.
		this.SetProperty<bool>("Loadout.Highlight0", true, false);
		this.SetProperty<bool>("Loadout.SlotItem_Core0.Highlight", true, false);
		m_currentTab = tab;
		if (m_currentTab != null)
		{
			UILoadout.UpdateItemsDelegate updateDelegate = null;
			if (m_UpdateItemsDelegates.TryGetValue(tab.name, out updateDelegate))
			{
				updateDelegate(this);
			}
		}
		// The list and category are reset before the lookup, so a tab with no matching category
		// publishes an empty list.
		mItems.Clear();
		m_currentTabCategory = null;
		for (int i = 0; i < m_tabCategories.Length; i++)
		{
			if (m_tabCategories[i].tabButton == tab)
			{
				m_currentTabCategory = m_tabCategories[i];
				break;
			}
		}
		if (m_currentTabCategory != null)
		{
			// uidCategory must name an enum in the WelreLia namespace; each enum value is treated as
			// an item UID.
			Type uidType = Type.GetType("WelreLia." + m_currentTabCategory.uidCategory);
			// An unresolved type name leaves this tab's list empty. Slots are still updated in
			// game.
			if (uidType != null)
			{
				foreach (object value in Enum.GetValues(uidType))
				{
					GameItemDatabase.ItemData itemData = null;
					// Each enum value is looked up both as a consumable and as a power core. If
					// both casts succeed, the power core's item data wins.
					ConsumableData consumable = GameItemDatabase.GetItem((int)value) as ConsumableData;
					if (consumable != null)
					{
						itemData = GameItemDatabase.GetItemData((IGameItem)consumable);
					}
					PowerCoreData powerCore = GameItemDatabase.GetItem((int)value) as PowerCoreData;
					if (powerCore != null)
					{
						itemData = GameItemDatabase.GetItemData((IGameItem)powerCore);
					}
					// Values with no database entry are skipped.
					if (itemData == null)
					{
						continue;
					}
					// Consumables must match the tab's type. Power cores are listed in any tab
					// whose enum contains them.
					if (consumable != null && consumable.type == m_currentTabCategory.type)
					{
						LoadoutItem item = new LoadoutItem();
						item.uid = consumable.GetItemUID();
						// Quantity is 0 without a network user. Outside the game every item is
						// listed even at zero; in game only owned items are listed.
						item.quantity = netUser != null ? PlayerInventory.ItemCount(item.uid) : 0;
						if (item.quantity > 0 || !TUUIBaseScene.isInGame)
						{
							item.name = itemData.name;
							item.description = itemData.description;
							item.icon = itemData.icon;
							mItems.Add(item);
						}
					}
					else if (powerCore != null)
					{
						LoadoutItem item = new LoadoutItem();
						item.uid = powerCore.GetItemUID();
						item.quantity = netUser != null ? PlayerInventory.ItemCount(item.uid) : 0;
						if (item.quantity > 0 || !TUUIBaseScene.isInGame)
						{
							item.name = itemData.name;
							item.description = itemData.description;
							item.icon = itemData.icon;
							mItems.Add(item);
						}
					}
				}
			}
			// Slot properties are refreshed only in game.
			if (TUUIBaseScene.isInGame)
			{
				UpdateSlots(m_currentTabCategory.uidCategory, m_currentTabCategory.type);
			}
		}
		// ItemsCount tells the UI how many LoadoutItemN entries, counting from index 0, belong to
		// this tab.
		this.SetProperty<int>("ItemsCount", mItems.Count, false);
		for (int i = 0; i < mItems.Count; i++)
		{
			LoadoutItem item = mItems[i];
			string prefix = "LoadoutItem" + i.ToString();
			this.SetProperty<bool>(prefix + ".Purchasable", false, false);
			this.SetProperty<bool>(prefix + ".Draggable", true, false);
			this.SetProperty<string>(prefix + ".Icon", item.icon, false);
			this.SetProperty<string>(prefix + ".Name", item.name, false);
			this.SetProperty<string>(prefix + ".Description", item.description, false);
			this.SetProperty<int>(prefix + ".UID", item.uid, false);
			// A zero quantity shows an empty count label.
			this.SetProperty<string>(prefix + ".Count", item.quantity > 0 ? item.quantity.ToString() : string.Empty, false);
		}
	}

	private void OnTabClicked(GameObject tabButton)
	{
		// Clicking the tab that is already shown does not rebuild the list.
		if (m_currentTab != tabButton)
		{
			UpdateItems(tabButton);
		}
	}

	private void OnInventoryChanged()
	{
		if (m_currentTab != null)
		{
			UpdateItems(m_currentTab);
		}
	}

	/// <summary>
	/// Writes the properties for one slot group. Every slot gets its Active flag, power core slots
	/// are reset, and then equipped items fill slots from index 0. Calling it with a null list and
	/// false switches a group off.
	/// </summary>
	private void ActivateEquipingSlots(UILoadout.EquippedItemType item, List<int> loadoutItem, bool activate)
	{
		// Number of unlocked power core slots. With slotsCount 5 and 2 unlocked, slots 0 and 1
		// read Empty and are highlighted, while slots 2 to 4 read Locked.
		int powerCoreSlots = HangarManagerClient.GetNumPowerCoreSlots();
		if (item == null)
		{
			return;
		}
		for (int i = 0; i < item.slotsCount; i++)
		{
			this.SetProperty<bool>(item.slotName + i + ".Active", activate, false);
			if (item.type == ConsumableData.ConsumableType.PowerCore)
			{
				this.SetProperty<string>(item.slotName + i + ".Name", i < powerCoreSlots ? "Empty" : "Locked", false);
				this.SetProperty<string>(item.slotName + i + ".Description", " ", false);
				this.SetProperty<bool>(item.slotName + i + ".Equipped", false, false);
				this.SetProperty<bool>(item.slotName + i + ".Highlight", i < powerCoreSlots, false);
			}
		}
		bool anyEquipped = false;
		if (loadoutItem != null && loadoutItem.Count > 0)
		{
			int slot = 0;
			// The slot index advances only as entries are processed here. A power core entry that
			// fails lookup still uses up a slot, marked not equipped.
			for (int i = 0; i < loadoutItem.Count; i++)
			{
				Logging.Logger.Info<UILog>(UILog.UI_SCENES, "UpdateSlots loadoutItem[" + i + "]=" + loadoutItem[i].ToString());
				if (item.type == ConsumableData.ConsumableType.PowerCore)
				{
					PowerCoreData powerCore = GameItemDatabase.GetItem(loadoutItem[i]) as PowerCoreData;
					if (powerCore != null)
					{
						this.SetProperty<string>(item.slotName + slot + ".Name", TextManager.Text(powerCore.GetLocalisedNameTextID()), false);
						this.SetProperty<string>(item.slotName + slot + ".Description", TextManager.Text(powerCore.GetLocalisedDescriptionTextID()), false);
						this.SetProperty<string>(item.slotName + slot + ".Icon", powerCore.GetIconName(), false);
						this.SetProperty<bool>(item.slotName + slot + ".Equipped", true, false);
						slot++;
						anyEquipped = true;
					}
					else
					{
						this.SetProperty<bool>(item.slotName + slot + ".Equipped", false, false);
						slot++;
					}
				}
				else
				{
					// Consumables of another type are skipped without using a slot, so matching
					// ones pack into consecutive slots.
					ConsumableData consumable = GameItemDatabase.GetItem(loadoutItem[i]) as ConsumableData;
					if (consumable != null && consumable.type == item.type)
					{
						this.SetProperty<string>(item.slotName + slot + ".Name", TextManager.Text(consumable.GetLocalisedNameTextID()), false);
						this.SetProperty<string>(item.slotName + slot + ".Description", TextManager.Text(consumable.GetLocalisedDescriptionTextID()), false);
						this.SetProperty<string>(item.slotName + slot + ".Icon", consumable.GetIconName(), false);
						this.SetProperty<bool>(item.slotName + slot + ".Equipped", true, false);
						slot++;
						anyEquipped = true;
					}
				}
			}
		}
		// When activating with nothing placed, every slot in the group is shown unequipped.
		if (activate && !anyEquipped)
		{
			for (int i = 0; i < item.slotsCount; i++)
			{
				this.SetProperty<bool>(item.slotName + i + ".Equipped", false, false);
			}
		}
	}

	/// <summary>
	/// Finds the slot group for the given category and type and collects the selected bot's
	/// equipped UIDs. It then swaps the active group and finally dispatches unequips for
	/// consumables the player no longer holds.
	/// </summary>
	private void UpdateSlots(string uidCategory, ConsumableData.ConsumableType type = ConsumableData.ConsumableType.None)
	{
		Bot bot = TUUIDataStore.instance.GetValue<Bot>("Garage.SelectedBot.UID");
		List<int> missingConsumables = null;
		for (int i = 0; i < m_equippedItemTypes.Length; i++)
		{
			if (m_equippedItemTypes[i].uidCategory != uidCategory || m_equippedItemTypes[i].type != type)
			{
				continue;
			}
			// Power cores are copied in order. Consumables and probes both come from
			// loadOut.consumables, and ActivateEquipingSlots filters them by type.
			LoadOut loadOut = LoadoutHelper.GetLoadOut(bot);
			List<int> equippedItems = null;
			if (loadOut != null)
			{
				if (m_equippedItemTypes[i].type == ConsumableData.ConsumableType.PowerCore && loadOut.powerCores != null)
				{
					equippedItems = new List<int>();
					foreach (PowerCores powerCore in loadOut.powerCores)
					{
						equippedItems.Add((int)powerCore);
					}
				}
				if (m_equippedItemTypes[i].type == ConsumableData.ConsumableType.Consumable || m_equippedItemTypes[i].type == ConsumableData.ConsumableType.Probe)
				{
					if (loadOut.consumables != null)
					{
						equippedItems = new List<int>();
						foreach (Consumable consumable in loadOut.consumables)
						{
							// Consumables missing from the inventory are kept out of the slots and
							// collected for unequipping after the loop.
							if (PlayerInventory.HasConsumable(consumable))
							{
								equippedItems.Add((int)consumable);
							}
							else
							{
								if (missingConsumables == null)
								{
									missingConsumables = new List<int>();
								}
								missingConsumables.Add((int)consumable);
							}
						}
					}
				}
			}
			// The old group is switched off before the new one is switched on, so properties
			// shared by both groups end with the new group's values.
			ActivateEquipingSlots(m_currentEquippedItemType, null, false);
			ActivateEquipingSlots(m_equippedItemTypes[i], equippedItems, true);
			m_currentEquippedItemType = m_equippedItemTypes[i];
			// Only the first matching group is used.
			break;
		}
		if (missingConsumables != null && missingConsumables.Count > 0)
		{
			// Each missing consumable gets its own unequip event for the selected bot.
			for (int i = 0; i < missingConsumables.Count; i++)
			{
				UnequipItemEvent unequip = new UnequipItemEvent();
				unequip.botUID = (int)bot;
				unequip.itemUID = missingConsumables[i];
				EventDispatcher.instance.DispatchEvent(unequip, true);
			}
		}
	}

    /// <summary>
    /// Inspector-configured slot group. Its properties are named slotName plus slot index, such as
    /// "ItemSlot0.Active" with the default prefix, for slots 0 to slotsCount - 1.
    /// </summary>
    [Serializable]
    private class EquippedItemType
    {
        public ConsumableData.ConsumableType type;

        public string uidCategory;

        public string slotName = "ItemSlot";

        public int slotsCount;
    }

    /// <summary>
    /// Inspector-configured tab: the button that selects it, the item type it shows, and the name
    /// of the WelreLia enum listing its item UIDs.
    /// </summary>
    [Serializable]
    private class TabCategory
    {
        public ConsumableData.ConsumableType type;

        public string uidCategory;

        public GameObject tabButton;
    }

    /// <summary>
    /// Signature for the per-tab handlers stored in m_UpdateItemsDelegates.
    /// </summary>
    private delegate void UpdateItemsDelegate(UILoadout ld);
}

/*
 * Drives the garage loadout slot display for the selected bot by writing values into the client
 * data store under keys prefixed with m_category. Start caches the bot's installed consumables,
 * probes and power cores from GameItemDatabase, then subscribes to the selected-bot key. Each bot
 * change re-caches the items and then rewrites, in order, the new-item flags, the consumable slot,
 * the five power core slots and the probe slot. Click handlers record the chosen item kind in a
 * static field and dispatch scene-open events. The buy handlers match loadout items to single-item
 * SKUs of the "Inventory" point of sale, then open a purchase confirmation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelreLia;
using PointOfSale = MarketplaceCatalog;
using ClientSideDataStore = TUUIDataStore;

public class LoadoutButtons : MonoBehaviour {
	
	/// <summary>
	/// Fixed number of power core slots drawn, however many are unlocked; it sizes the uid buffer
	/// and bounds the slot loop in SetupPowerCoresInfo.
	/// </summary>
	const int maxSlotsOfPowercores = 5;
	static int m_selectedpowercoreslot;
	/// <summary>
	/// One-based number of the power core slot last clicked. The setter writes
	/// "Garage.SelectedPowerCoreSlot" to the data store before updating the static field, and the
	/// getter reads only the field.
	/// </summary>
	public static int m_SelectedPowerCoreSlot {
		get {
			return m_selectedpowercoreslot;
		}
		set {
			ClientSideDataStore.instance.SetValue<int>("Garage.SelectedPowerCoreSlot", value);
			m_selectedpowercoreslot = value;
		}
	}
	int m_ConfirmedSlotNum;
	bool m_bAwaitingConfirmation;
	/// <summary>
	/// Rebuilt by CacheItemData on each refresh; SetNewStatus and the Setup methods read only these
	/// lists, so they show the bot as of the last cache.
	/// </summary>
	List<ConsumableData> cachedConsumableData;
	List<PowerCoreData> cachedPowerCoreData;
	List<ProbeData> cachedProbeData;
	
	/// <summary>
	/// Prefix for every key written through SetProperty; when it is empty, writes are dropped with
	/// a warning.
	/// </summary>
	public string m_category;
	MTXProviderClient mtx;
	NetworkUserClient netUser;
	/// <summary>
	/// Static, so all instances share it and it outlives any one instance; it starts as PowerCore
	/// until a click handler changes it.
	/// </summary>
	static ConsumableData.ConsumableType m_selectedconsumabletype = ConsumableData.ConsumableType.PowerCore;
	
	// Use this for initialization
	void Start()
	{
		// The cache is filled before the selected-bot listener is added, so the lists exist before
		// any refresh can run.
		CacheItemData();
		
		// mtx is taken from the owner network user's game object; the buy handlers treat a null
		// mtx as having no point of sale.
		netUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		mtx = netUser.gameObject.GetComponent<MTXProviderClient>();
		
		// check whether current bot is changed
		ClientSideDataStore.instance.AddListener<Bot>("Garage.SelectedBot.UID", OnBotSelected);
	}
	
	/// <summary>
	/// Allocating new lists each call means repeated refreshes never keep entries from a previously
	/// selected bot; uids missing from the database (null) are skipped.
	/// </summary>
	void CacheItemData()
	{
		// cache consumable data
		cachedConsumableData = new List<ConsumableData>();
		cachedPowerCoreData = new List<PowerCoreData>();
		cachedProbeData = new List<ProbeData>();
		
		Bot bot = ClientSideDataStore.instance.GetValue<Bot>("Garage.SelectedBot.UID");
		Consumable[] installedConsumables = LoadoutHelper.Consumables(bot);
		if ( installedConsumables != null && installedConsumables.Length > 0 )
		{
			foreach( Consumable consumableUID in installedConsumables )
			{
				ConsumableData consumable = GameItemDatabase.GetItem<ConsumableData>((int)consumableUID);
				
				if( consumable != null ){
					// Only Consumable and Probe types are kept from the consumable list; any other
					// type is dropped, and power cores come from their own list below.
					if(consumable.type == ConsumableData.ConsumableType.Consumable){
						cachedConsumableData.Add(consumable);
					} else if(consumable.type == ConsumableData.ConsumableType.Probe){
						// The cast requires a Probe-typed entry to really be a ProbeData, or it
						// throws InvalidCastException.
						cachedProbeData.Add((ProbeData)consumable);
					}
				}
			}
		}

		// cache powercore data
		PowerCores[] installedPowerCores = LoadoutHelper.PowerCores(bot);
		if (installedPowerCores != null && installedPowerCores.Length > 0) {
			foreach (PowerCores powerCoreUID in installedPowerCores) {
				PowerCoreData powerCore = GameItemDatabase.GetItem<PowerCoreData>((int)powerCoreUID);
				if (powerCore != null) {
					cachedPowerCoreData.Add(powerCore);
				}
			}
		}

	}
	
	/// <summary>
	/// Both bot arguments are ignored; any change of the key triggers a full rebuild.
	/// </summary>
	void OnBotSelected(Bot old_bot, Bot new_bot)
	{
		//  if the bot is different then we need to refresh everything again
		UpdateEverything();
	}
	
	void OnInventoryChanged(){

		UpdateEverything ();	
	}
	
	void UpdateEverything(){
		
		// Caching must come first because all four following steps read only the cached lists.
		CacheItemData();
		
		SetNewStatus();
		SetupConsumableInfo ();
		SetupPowerCoresInfo();
		SetupProbeInfo();
	}
	
	void SetNewStatus()
	{
		//  power cores
		bool bHasNewPowerCores = UITuning.HasNewPowerCore();
		SetProperty("HasNewPowerCores", bHasNewPowerCores);
		
		// The loop stops with true at the first newly acquired consumable; otherwise the last item
		// leaves false. With an empty list the flag is not written and keeps its earlier value.
		foreach(ConsumableData consumable in cachedConsumableData)
		{
			if (consumable.type == ConsumableData.ConsumableType.Repair_Pack ) 
			{
				SetProperty("HasNewConsumable", false);
				continue;
			}
			if( PlayerInventory.IsNewlyAcquired(consumable.m_uid) )
			{
				SetProperty("HasNewConsumable", true);
				break;
			}
			SetProperty("HasNewConsumable", false);
		}
		
		// Same pattern as consumables: true at the first new probe, false otherwise, and no write
		// at all when no probe is cached.
		foreach(ProbeData prove in cachedProbeData)
		{
			if( PlayerInventory.IsNewlyAcquired(prove.m_uid) )
			{
				SetProperty("HasNewProbes", true);
				break;
			}
			SetProperty("HasNewProbes", false);
		}
	}
	
	void SetupPowerCoresInfo(){
		
		// Count of unlocked slots; any slot numbered above it is shown as locked.
		int maxPowerCoreSlots = HangarManagerClient.GetNumPowerCoreSlots();

		Bot currentBot = ClientSideDataStore.instance.GetValue<Bot>("Garage.SelectedBot.UID");
		LoadOut selectedBotLoadOut = LoadoutHelper.GetLoadOut(currentBot);
		
		// Zero entries mark empty slots; cores in the loadout beyond the fifth are ignored.
		int [] powercoreuids = new int[maxSlotsOfPowercores];
		if (selectedBotLoadOut != null && selectedBotLoadOut.powerCores != null) {
			int num = 0;
			foreach (PowerCores thisPowerCore in selectedBotLoadOut.powerCores) {
				powercoreuids[num++] = (int)thisPowerCore;
				if (num >= maxSlotsOfPowercores)
					break;
			}
		}
		
		for (int psi = 0; psi < maxSlotsOfPowercores; ++psi) {
			bool Locked = true;
			// Example: with maxPowerCoreSlots 3, psi 0 to 2 (slots 1 to 3) are unlocked and psi 3
			// and 4 are locked.
			if (psi + 1 <= maxPowerCoreSlots) {
				Locked = false;
			}
			PowerCoreData powercore = null;
			// The result passes through "as", so a uid that resolves to something other than
			// PowerCoreData also leaves the slot empty.
			if( powercoreuids[psi] != 0  ) 
				powercore = GameItemDatabase.GetItem(powercoreuids[psi]) as PowerCoreData;
			// Keys use one-based numbers, GaragePowerCoreIcon1 to GaragePowerCoreIcon5;
			// PowerCoreClicked parses the same suffix back out of the button name.
			int psiaddtitle=psi + 1;
			SetProperty("GaragePowerCoreIcon"+psiaddtitle+".PowercoreIconLocked", Locked);
			// Three cases: unlocked with a core shows its details, locked shows an unlock hint,
			// and unlocked but empty shows a glowing click-to-equip hint.
			if( !Locked && powercore != null )
			{
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".PowercoreIconEnable", true);
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".PowercoreIconName", powercore.GetIconName());
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".TooltipType", (int)GarageTooltip.TooltipType.type_extra_items);
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ToolTipHeader", TextManager.Text(powercore.GetLocalisedNameTextID()));
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ToolTipBody", TextManager.Text(powercore.GetLocalisedDescriptionTextID()));
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".Icon", powercore.icon);
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ShowSTech", true);
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".AbilityCategoryIcon", PowerCoreData.GetAbilityCategoryFromPowerCoreCategory(powercore.m_Category).ToString());
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(PowerCoreData.GetAbilityCategoryFromPowerCoreCategory(powercore.m_Category)));
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ShowWeaponIcon", true);
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".Quantity", PlayerInventory.ItemCount(powercore.GetItemUID()).ToString());
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".Name", TextManager.Text(powercore.GetLocalisedNameTextID()));
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ShowGlow", false);
				
			}else if( Locked )
			{
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".PowercoreIconEnable", false);
				
				// Indexed by psi, so slot 3 (psi 2) formats 25 into the unlock text; the array has
				// exactly five entries to match maxSlotsOfPowercores.
				int[] partsum = {5,15,25,35,50};
				
				String unlockTxt = string.Format(TextManager.Text(TextID.UIHangarPowerCoreUnlock), partsum[psi].ToString());
				
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ToolTipHeader", string.Format(TextManager.Text(TextID.UIHangarPowerCoreSlotNumberLabel), psi+1));
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ToolTipBody", unlockTxt);
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ShowSTech", false);
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ShowWeaponIcon", false);
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ShowGlow", false);
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".TooltipType", (int)GarageTooltip.TooltipType.type_hint);
				
			}else
			{
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".PowercoreIconEnable", false);
				
				String str = TextManager.Text(TextID.UIHangarPowerCoreSlotNumberLabel);
				String s2 = TextManager.Text(TextID.UIHangarSlotEmptyClickToEquip);
						
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ToolTipHeader",string.Format(str, psi+1));
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ToolTipBody", s2);	
				
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ShowSTech", false);
				
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ShowWeaponIcon", false);
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".ShowGlow", true);
				SetProperty("GaragePowerCoreIcon"+psiaddtitle+".TooltipType", (int)GarageTooltip.TooltipType.type_hint);
			}
		}
	}
	
	void SetupConsumableInfo(){

		bool bHasConsumableContent = false;
		
		// Every consumable with a positive count writes to the same ConsumableSlot1 keys, so the
		// last qualifying one in cache order stays displayed; zero-count items are skipped.
		for(int i=0; i<cachedConsumableData.Count; i++)
		{
			ConsumableData consumable = cachedConsumableData[i];
			int quant = PlayerInventory.ItemCount(consumable.GetItemUID());
		
			if(consumable != null && quant > 0)
			{
				SetProperty("ConsumableSlot1.TooltipType", (int)GarageTooltip.TooltipType.type_extra_items);
				SetProperty("ConsumableSlot1.Name", TextManager.Text(consumable.GetLocalisedNameTextID()));
				SetProperty("ConsumableSlot1.Category", " ");
				SetProperty("ConsumableSlot1.ToolTipHeader", TextManager.Text(consumable.GetLocalisedNameTextID()));
				SetProperty("ConsumableSlot1.ToolTipBody", TextManager.Text(consumable.GetLocalisedDescriptionTextID()));
				SetProperty("ConsumableSlot1.Icon", consumable.icon);
				SetProperty("ConsumableSlot1.ShowSTech", true);
				SetProperty("ConsumableSlot1.AbilityCategoryIcon", consumable.m_AbilityCategory.ToString());
				SetProperty("ConsumableSlot1.AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(consumable.m_AbilityCategory));
				SetProperty("ConsumableSlot1.ShowWeaponIcon", true);
				SetProperty("ConsumableSlot1.Quantity", quant.ToString());
				SetProperty("ConsumableSlot1.HasItem", true);
				SetProperty("ConsumableSlot1.ItemName", consumable.GetIconName());
				SetProperty("ConsumableSlot1.Quantity", quant.ToString());
				// Glow turns on below ten: a count of 7 glows, a count of 10 does not.
				SetProperty ("ConsumableSlot1.EnableGlow", (quant < 10));
				bHasConsumableContent = true;
			}
		}
		
		// Reached when the cache is empty or every count is zero; the slot is reset to the empty
		// prototype hint and its icon is cleared.
		if(bHasConsumableContent == false)
		{
			SetProperty("ConsumableSlot1.TooltipType", (int)GarageTooltip.TooltipType.type_hint);
			SetProperty("ConsumableSlot1.Name", TextManager.Text(TextID.UIHangerPrototypeSlotLabel));
			SetProperty("ConsumableSlot1.Category", TextManager.Text(TextID.UIHangarSlotEmptyClickToEquip));
			SetProperty("ConsumableSlot1.ToolTipHeader", TextManager.Text(TextID.UIHangerPrototypeSlotLabel));
			SetProperty("ConsumableSlot1.ToolTipBody", TextManager.Text(TextID.UIHangarSlotEmptyClickToEquip));
			SetProperty("ConsumableSlot1.ShowSTech", false);
			SetProperty("ConsumableSlot1.ShowWeaponIcon", false);
			SetProperty("ConsumableSlot1.HasItem", false);
			SetProperty("ConsumableSlot1.Icon", string.Empty);
		}
	}
	
	void SetupProbeInfo(){
		
		bool bHasConsumableContent = false;
	
		// Unlike consumables, probes are written whatever their count, so a probe at zero still
		// fills the slot; the last cached probe wins.
		for(int i=0; i<cachedProbeData.Count; i++)
		{
			ProbeData prove = cachedProbeData[i];
			int quant = PlayerInventory.ItemCount(prove.GetItemUID());
					
			SetProperty("ProbeSlot1.TooltipType", (int)GarageTooltip.TooltipType.type_extra_items);
			SetProperty("ProbeSlot1.Name",TextManager.Text(prove.GetLocalisedNameTextID()));
			SetProperty("ProbeSlot1.Category", " ");
			SetProperty("ProbeSlot1.ToolTipHeader", TextManager.Text(prove.GetLocalisedNameTextID()));
			SetProperty("ProbeSlot1.ToolTipBody", TextManager.Text(prove.GetLocalisedDescriptionTextID()));
			SetProperty("ProbeSlot1.Icon", prove.icon);
			SetProperty("ProbeSlot1.ShowSTech", true);
			SetProperty("ProbeSlot1.AbilityCategoryIcon", prove.m_AbilityCategory.ToString());
			SetProperty("ProbeSlot1.AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(prove.m_AbilityCategory));
			SetProperty("ProbeSlot1.ShowWeaponIcon", true);
			SetProperty("ProbeSlot1.HasItem", true);
			SetProperty("ProbeSlot1.ItemName", prove.GetIconName());
			SetProperty("ProbeSlot1.Quantity", quant.ToString());
			SetProperty("ProbeSlot1.QuantityFontSize", 14);
			// The probe glow threshold is 30, so a count of 29 glows.
			SetProperty ("ProbeSlot1.EnableGlow", (quant < 30));
			bHasConsumableContent = true;
		}
		
		// With no probe cached, the slot shows a default probe with an infinite quantity at font
		// size 25 (instead of 14), and HasItem is false.
		if(bHasConsumableContent == false)
		{
			SetProperty("ProbeSlot1.TooltipType", (int)GarageTooltip.TooltipType.type_extra_items);
			SetProperty("ProbeSlot1.Name", TextManager.Text(TextID.MK1ProbeName));
			SetProperty("ProbeSlot1.Category", TextManager.Text(TextID.UIHangarClickToEquipMiningProbeDesc));
			SetProperty("ProbeSlot1.ToolTipHeader", TextManager.Text(TextID.MK1ProbeName));
			SetProperty("ProbeSlot1.ToolTipBody", TextManager.Text(TextID.MK1ProbeStats));
			SetProperty("ProbeSlot1.AbilityCategoryIcon", AbilityCategory.Utility.ToString());
			SetProperty("ProbeSlot1.AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(AbilityCategory.Utility));
			SetProperty("EmptySlotItem.ShowAbilityCategory", true);
			SetProperty("ProbeSlot1.ShowSTech", true);
			SetProperty("ProbeSlot1.ShowWeaponIcon", true);
			SetProperty("ProbeSlot1.HasItem", false);
			SetProperty("ProbeSlot1.Quantity", "∞");
			SetProperty("ProbeSlot1.ItemName", "0018");
			SetProperty("ProbeSlot1.Icon", "0018");
			SetProperty("ProbeSlot1.QuantityFontSize",25);
		}
	}
	
	
	public void PowerCoreClicked(){
		
		UIButton button = UIButton.current;
		// Returns while the power core popup is already open, so repeated clicks neither reopen it
		// nor change the selected slot.
		if (TUUIRoot.instance.IsSceneOpened("UIPowerCorePopup", true)) {
			return;
		}
		m_selectedconsumabletype = ConsumableData.ConsumableType.PowerCore;
		// Splitting "GaragePowerCoreIcon3" on the prefix yields "" and "3", so strs[1] is the
		// one-based slot; the button name must be that prefix followed by a number.
		String[] strs = button.name.Split(new string[] {"GaragePowerCoreIcon"}, StringSplitOptions.None);
		// Goes through the property setter, so the data store is updated before the open event is
		// dispatched.
		m_SelectedPowerCoreSlot = Convert.ToInt32(strs[1]);
		TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIPowerCorePopup", TUUILayer.Popup2, false), true);
	}
	
	public void OnProbeClicked() {
		// Probes and consumables open the same inventory scene; the recorded kind, read through
		// GetSelectedConsumbleType, is what tells them apart.
		m_selectedconsumabletype = ConsumableData.ConsumableType.Probe;
		TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIInventoryPopup", TUUILayer.Popup2, false), true);
	}
	
	public void OnConsumableClicked() {
		
		m_selectedconsumabletype = ConsumableData.ConsumableType.Consumable;
		
		TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIInventoryPopup", TUUILayer.Popup2, false), true);
	}
	
	
	public void OnBuyConsumableClicked()
	{
		Bot bot = ClientSideDataStore.instance.GetValue<Bot>("Garage.SelectedBot.UID");
		LoadOut selectedBotLoadOut = LoadoutHelper.GetLoadOut(bot);
		if(selectedBotLoadOut != null && selectedBotLoadOut.consumables != null && selectedBotLoadOut.consumables.Length > 0)
		{
			for(int i=0; i<selectedBotLoadOut.consumables.Length; ++i)
			{
				ConsumableData data = GameItemDatabase.GetItem((int)selectedBotLoadOut.consumables[i]) as ConsumableData;
				// Probes are skipped here; OnBuyProbeClicked handles them.
				if(data != null && data.type != ConsumableData.ConsumableType.Probe)
				{
					PointOfSale mainPOS = null;
					if(mtx != null)
					{
						// Only the point of sale named "Inventory" is searched.
						mainPOS = mtx.GetPointOfSale("Inventory");
					}
					if(mainPOS != null)
					{
						string gameItemUidName = UidUtils.GetFullUidName(data.GetItemUID());
						if (!string.IsNullOrEmpty(gameItemUidName))
						{
							foreach (Sku sku in mainPOS.Skus)
							{
								// A SKU matches only if it bundles exactly one item whose external
								// id equals this item's full uid name.
								if (sku != null && sku.Items.Length == 1 && sku.Items[0].ItemExternalId == gameItemUidName)
								{
									// The item and SKU are handed to the confirmation UI through
									// its static fields, and these are set before it opens.
									UIPOSConfirmation.gameItemUID = data.GetItemUID();
									UIPOSConfirmation.gameItemSKU = sku;
									IGameUI.OpenUIPOSConfirmation();
									// The break leaves only the SKU search; the outer loop goes on
									// to the next consumable in the loadout.
									break;
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Looks up the selected bot's probe uid once.
	/// </summary>
	public void OnBuyProbeClicked()
	{
		Bot bot = ClientSideDataStore.instance.GetValue<Bot>("Garage.SelectedBot.UID");
		LoadOut selectedBotLoadOut = LoadoutHelper.GetLoadOut(bot);
		if(selectedBotLoadOut != null)
		{
			for(int i=0; i<1; ++i)
			{
				ConsumableData data = GameItemDatabase.GetItem(selectedBotLoadOut.probe.uid) as ConsumableData;
				// The type check rejects a probe uid that resolves to an item of any other
				// consumable type.
				if(data != null && data.type == ConsumableData.ConsumableType.Probe)
				{
					PointOfSale mainPOS = null;
					if(mtx != null)
					{
						mainPOS = mtx.GetPointOfSale("Inventory");
					}
					if(mainPOS != null)
					{
						string gameItemUidName = UidUtils.GetFullUidName(data.GetItemUID());
						if (!string.IsNullOrEmpty(gameItemUidName))
						{
							foreach (Sku sku in mainPOS.Skus)
							{
								if (sku != null && sku.Items.Length == 1 && sku.Items[0].ItemExternalId == gameItemUidName)
								{
									UIPOSConfirmation.gameItemUID = data.GetItemUID();
									UIPOSConfirmation.gameItemSKU = sku;
									IGameUI.OpenUIPOSConfirmation();
									break;
								}
							}
						}
					}
				}
			}
		}
	}

	public static ConsumableData.ConsumableType GetSelectedConsumbleType()
	{
		return m_selectedconsumabletype;
	}
	
	/// <summary>
	/// Forwards to the category overload with m_category, so the key becomes m_category + "." +
	/// propertyName.
	/// </summary>
	private void SetProperty<T>(string propertyName, T value, bool performFlush = false)
	{
		SetProperty<T>(m_category, propertyName, value);
	}
	
	/// <summary>
	///     e.g. SetProperty("garage", "LoadoutButton1.Visible", false)
    /// </summary>
    private void SetProperty<T>(string category, string propertyName, T value)
    {
        // A null or empty category writes nothing; only a warning naming the path is logged.
        if (!string.IsNullOrEmpty(category))
        {
            ClientSideDataStore.instance.SetValue(category + "." + propertyName, value);
        }
        else
        {
            Logging.Logger.Warning(UILog.INTERNAL, "SetProperty: Scene category is invalid! path=" + propertyName);
        }
    }
}

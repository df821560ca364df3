/*
 * Drives a hangar repair-bay and garage panel. Each frame it polls HangarManagerClient and
 * DataStoreManager for the selected bot's repair state and loadout, and pushes display values into
 * the UI through named SetProperty keys. An acceleration slider picks a percentage. The repair-job
 * query is re-run with that percentage, and the job it returns supplies the cost and adjusted time
 * that the accelerate and use-pack buttons later rely on. The buy handlers look up a matching SKU
 * in the "Inventory" point of sale and hand it to the POS confirmation popup through static
 * fields. Static fields hold the selected power-core slot, the selected consumable type and a
 * deploy flag, which other code reads through the static getters.
 */
using UnityEngine;
using System.Collections.Generic;
using PointOfSale = MarketplaceCatalog;
using RepairPack = HangarItemData;
using Assets.Scripts.Game.Events.Systems;
using Fabric;

/// <summary>
/// Scene component for the repair bay. Its static fields outlive any one instance, so values set
/// here remain readable after the scene closes.
/// </summary>
public class UIStatus : TUUIBaseScene
{
	/// <summary>
	/// Set by OnPowerCoreClicked from the numeric suffix of the clicked icon's name, and read
	/// through GetSelectedPowerCoreSlot.
	/// </summary>
	private static int m_selectedpowercoreslot = 0;
	/// <summary>
	/// Scratch formatter shared by three property setters. Each setter writes seconds and formats
	/// at once, so the value never carries over between them.
	/// </summary>
	private ClockTime m_time = new ClockTime();
	/// <summary>
	/// Deploy gate. Awake and ResetDeployStatus reset it, and InternalUpdate sets it once the timer
	/// reaches 0.5 seconds.
	/// </summary>
	private static bool m_bCanDeploy = false;
	private static float m_DeployTimer = 0.0F;
	/// <summary>
	/// Last repair-job info fetched. OnSliderChange and each InternalUpdate refresh it. UpdateCost,
	/// UpdateTime, UpdateRepairPacks and the accelerate and use-pack handlers all read whatever was
	/// fetched most recently.
	/// </summary>
	private HCurrentRepairJobInfo m_currentRepairJob;
	/// <summary>
	/// Starts at -1 so the first InternalUpdate always sees a change and resets the slider for the
	/// selected bot.
	/// </summary>
	private int m_nBotIndex = -1;
	/// <summary>
	/// Cleared and rebuilt on every UpdateRepairPacks call, so entries never accumulate across
	/// frames.
	/// </summary>
	private List<RepairPack> mItems = new List<RepairPack>(); 
	
	/// <summary>
	/// Set by the power-core, probe and consumable click handlers just before the inventory popup
	/// opens, so the popup can read which kind was chosen.
	/// </summary>
	private static ConsumableData.ConsumableType m_selectedconsumabletype = ConsumableData.ConsumableType.PowerCore;
	
	
	/// <summary>
	/// Every assignment republishes the formatted time, even when the value is unchanged.
	/// </summary>
	private int totalRepairTime
	{
		get
		{
			return m_totalRepairTime;
		}
		set
		{
			m_totalRepairTime = value;
			m_time.seconds = m_totalRepairTime;
			SetProperty("TotalRepairTime", m_time.ToString());
		}
	}
	
	/// <summary>
	/// Integer percent, published twice: as text and as a 0–1 float. For example, 88 gives "88%"
	/// and 0.88.
	/// </summary>
	private int totalRepairProgress
	{
		get
		{
			return m_totalRepairProgress;
		}
		set
		{
			m_totalRepairProgress = value;
			SetProperty("TotalRepairProgress", m_totalRepairProgress.ToString() + "%");
			SetProperty("TotalProgressFloat", m_totalRepairProgress * 0.01f);	
		}
	}

	/// <summary>
	/// Adjusted repair time after acceleration, formatted through the shared ClockTime.
	/// </summary>
	private int newRepairTime
	{
		get
		{
			return m_newRepairTime;
		}
		set
		{
			m_newRepairTime = value;
			m_time.seconds = m_newRepairTime;
			SetProperty("NewRepairTime", m_time.ToString());
		}
	}
	
	/// <summary>
	/// Remaining time of the current job. The fallback branch of UpdateTime scales it, and the
	/// acceleration slider is enabled only while it is above zero.
	/// </summary>
	private int currentRepairTime
	{
		get
		{
			return m_currentRepairTime;
		}
		set
		{
			m_currentRepairTime = value;
			m_time.seconds = m_currentRepairTime;
			SetProperty("CurrentRepairTime", m_time.ToString());
		}
	}

	/// <summary>
	/// The text turns red when the cost exceeds the player's total raw energon. For example, a cost
	/// of 120 against 100 energon publishes "[ff0000]120".
	/// </summary>
	private int accelerationCost
	{
		get
		{
			return m_accelerationCost;
		}
		set
		{
			m_accelerationCost = value;
			if (accelerationCost > HangarManagerClient.GetTotalRawEnergon(netUser))
			{
				SetProperty("AccelerationCost", "[ff0000]" + m_accelerationCost.ToString());
			}
			else
			{
				SetProperty("AccelerationCost", m_accelerationCost.ToString());
			}
		}
	}
	
	/// <summary>
	/// Publishes only on change, so per-frame reads of the slider do not re-push an identical
	/// value.
	/// </summary>
	private float accelerationValue
	{
		get
		{
			return m_accelerationValue;
		}
		set
		{
			if (m_accelerationValue != value)
			{
				m_accelerationValue = value;
				SetProperty("AccelerationValue", m_accelerationValue);
			}
		}
	}
	/// <summary>
	/// The slider value is the acceleration fraction, and the job is queried with the remaining
	/// percentage. For example, value 0.25 gives floor(0.75*100) = 75. The job must be fetched
	/// before UpdateCost and UpdateTime, because both read it.
	/// </summary>
	private void OnSliderChange(float value)
	{
		accelerationValue = value;
		m_currentRepairJob = HangarManagerClient.GetCurrentRepairJobInfo(netUser, m_nBotIndex, Mathf.FloorToInt((1.0F - accelerationValue) * 100.0F));
		UpdateCost(1.0f - value);
		UpdateTime(1.0f - value);
	}
	
	/// <summary>
	/// With no TUUIRoot instance, the cost is a simple scale. For example, value 0.75 gives a cost
	/// of 75. Otherwise the cost is taken from the job fetched last.
	/// </summary>
	private void UpdateCost(float value)
	{
		if(TUUIRoot.instance == null)
			accelerationCost = (int)(100.0F * value);
		else
		{
			accelerationCost = m_currentRepairJob.EnergonCost;
		}
	}
	
	/// <summary>
	/// The fallback scales currentRepairTime by 1 - value. For example, 789 seconds with value 0.75
	/// gives floor(789*0.25) = 197. Otherwise the job's AdjustedTime is used.
	/// </summary>
	private void UpdateTime(float value)
	{
		if(TUUIRoot.instance == null)
			newRepairTime = Mathf.FloorToInt((float) currentRepairTime * (1.0F - value));
		else
		{
			newRepairTime = m_currentRepairJob.AdjustedTime;
		}
	}



	/// <summary>
	/// Resets the static deploy state so each new instance waits again. The open listener is added
	/// here and the close listener in InternalStart. InternalOnDestroy removes both.
	/// </summary>
	void   Awake()
	{
		m_bCanDeploy = false;
		m_DeployTimer = 0.0f;
		EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnOpen>(this, TUUIEventHandler_TUUIEvent_OnOpen);
	}
	
	/// <summary>
	/// OnSliderChange(0) fetches a job before UpdateRepairPacks runs, because UpdateRepairPacks
	/// reads that job's CurrentTime and pack count.
	/// </summary>
	protected override void InternalStart()
	{		
		UITutorialInfoPopup.SetCurrentHangarTutorial(HangarTutorialType.Status);
		accelerationValue = 0.0F;
		OnSliderChange(0.0F);
		UpdateRepairPacks();
		EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnClose>(this, TUUIEventHandler_TUUIEvent_OnClose);
	}
	
	protected override void InternalOnDestroy()
	{
		EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnClose>(TUUIEventHandler_TUUIEvent_OnClose);
		EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnOpen>(TUUIEventHandler_TUUIEvent_OnOpen);
	}
	
	/// <summary>
	/// Open and close events arrive for any scene. The gameObject check limits the sound to this
	/// panel.
	/// </summary>
	private void TUUIEventHandler_TUUIEvent_OnOpen(TUUIScene.TUUIEvent_OnOpen evt)
	{
		if (evt.gameObject == gameObject)
		{
			AudioManager.PostEvent("GUI/Hangar/SidePanel_Open", ActionType.PlaySound, null);
		}
	}

	private void TUUIEventHandler_TUUIEvent_OnClose(TUUIScene.TUUIEvent_OnClose evt)
	{
		if (evt.gameObject == gameObject)
		{
			AudioManager.PostEvent("GUI/Hangar/SidePanel_Close", ActionType.PlaySound, null);
		}
	}


	/// <summary>
	/// Uses the same percentage formula as the query, plus the TimeIndex of the job fetched last,
	/// so the request matches the cost that was displayed.
	/// </summary>
	private void OnAccelerateClicked()
	{
		
		HangarManagerClient.RepairBotWithEnergon(netUser, m_nBotIndex, Mathf.FloorToInt((1.0F - accelerationValue) * 100.0F), m_currentRepairJob.TimeIndex);
	}
	
//	Status repairbay information (for each bot)
//	- Repairbay Time
//	- Repairbay Percentage
//	- Repair Level
//	- Number of Repair pack (*as inventory)
	
	private int m_totalRepairTime;
	private int m_totalRepairProgress;
	private int m_newRepairTime;
	private int m_currentRepairTime;
	
	/// <summary>
	/// Backing fields for the properties above. Write through the properties so that the UI stays
	/// in step.
	/// </summary>
	private int m_accelerationCost;
	private float m_accelerationValue;

	private void OnInventoryChanged()
	{
		UpdateRepairPacks();
	}
	
	/// <summary>
	/// Builds the repair-pack list from the item database, the player's inventory and the
	/// point-of-sale prices. It then publishes each entry and decides whether the use button is
	/// enabled.
	/// </summary>
	void UpdateRepairPacks()
	{
		mItems.Clear();

        // Repair Pack is special, need to gather them however we like
        PointOfSale pos = null;

        // With no mtx the point of sale stays null, and the price lookup below is skipped.
        if (mtx != null)
        {
            pos = mtx.GetPointOfSale("Inventory");
        }
        
        // The repair pack is looked up by this fixed item uid rather than by scanning the item
        // database.
        int uid = 807272470;
        IGameItem item = GameItemDatabase.GetItem(uid);
        GameItemDatabase.ItemData data = GameItemDatabase.GetItemData(item);
        ConsumableData cd = item as ConsumableData;

        // An entry is added only when the item and its data resolve and the consumable type is
        // Repair_Pack. Otherwise mItems stays empty and the loop below publishes nothing.
        if (item != null && data != null && cd.type == ConsumableData.ConsumableType.Repair_Pack)
        {
            RepairPack rp = new RepairPack();
            rp.uid = item.GetItemUID();
            // The quantity is 0 when there is no network user.
            rp.quantity = netUser != null ? PlayerInventory.ItemCount(rp.uid) : 0;
            rp.name = data.name;
            rp.description = data.description;
            rp.icon = data.icon;
            
            // retrieve the price
            if (pos != null)
            {
                // The price comes from the first SKU whose first item's external id equals the
                // full uid name. The amount is floored to an int.
                var itemUidFullName = WelreLia.UidUtils.GetFullUidName(uid);
				foreach (Sku thisSku in pos.Skus)
				{
					if (thisSku != null && thisSku.Items.Length > 0 && thisSku.Items[0].ItemExternalId == itemUidFullName)
					{
						rp.rmtc = Mathf.FloorToInt((float)thisSku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
						break;
					}
				}
			}
            
			mItems.Add(rp);
        }

        // Packs are required only while the job still has time left. At 0, the count can never be
        // shown in red.
        int requiredPacks = 0;

        if (m_currentRepairJob.CurrentTime > 0)
        {
            requiredPacks = m_currentRepairJob.NumRepairPacksRequired;
        }

        // loot out all the repair packs
        bool iHaveEnough = false;

        // Each entry is published under "RepairPack" + index keys, for example "RepairPack0.UID".
        // The buy and use handlers read back "<button name>.UID", so the button objects must carry
        // these names.
        for (int i = 0; i < mItems.Count; ++i)
        {
            RepairPack rp = mItems[i];
            string gameObjectName = "RepairPack" + i.ToString();
            SetProperty(gameObjectName + ".UID", rp.uid);
            SetProperty(gameObjectName + ".Name", rp.name);
            SetProperty(gameObjectName + ".Description", rp.description);
            SetProperty(gameObjectName + ".Icon", string.IsNullOrEmpty(rp.icon)? "Empty" : rp.icon);
            // A negative price hides the price text and marks the pack as not purchasable.
            SetProperty(gameObjectName + ".Price", rp.rmtc >= 0 ? rp.rmtc.ToString() : string.Empty); // always buy with rmtc
            SetProperty(gameObjectName + ".Purchasable", rp.rmtc >= 0);
            SetProperty(gameObjectName + ".RequiredCount", requiredPacks.ToString());

            string quantityText = string.Empty;
            // The count turns red when short. For example, holding 1 with 2 required gives
            // "[ff0000]1".
            if (rp.quantity < requiredPacks) // notice the red text
            {
                quantityText = "[ff0000]";
                iHaveEnough = false;
            }
            
            quantityText += rp.quantity >= 0 ? rp.quantity.ToString() : string.Empty;  // don't display negative numbers 
            SetProperty(gameObjectName + ".Count", quantityText);

            // With the single entry this method can add, the flag ends equal to quantity > 0.
            if (!iHaveEnough)
            {
                iHaveEnough = rp.quantity > 0;
            }
        }

		// Enabled only below 100% progress. InternalUpdate forces this false afterwards when the
		// bot is not in the repair bay.
		SetProperty("EnableUseRepairPack", totalRepairProgress < 100 && iHaveEnough);
	}


    /// <summary>
    /// Called when a 'buy' button on a repair pack has been clicked 
    /// </summary>
    void OnBuyRepairPackClicked(GameObject go)
    {
        // Only SKUs holding exactly one item qualify, and the first match wins. The static
        // UIPOSConfirmation fields are set before the popup opens so that the popup can read them.
        int uid = GetProperty<int>(go.name + ".UID");

        PointOfSale pos = null;

        if (mtx != null)
        {
            pos = mtx.GetPointOfSale("Inventory");
        }

        if (uid >= 0 && pos != null)
        {
            var itemUidFullName = WelreLia.UidUtils.GetFullUidName(uid);
            
            if (!string.IsNullOrEmpty(itemUidFullName))
            {
                foreach (var sku in pos.Skus)
                {
                    if (sku != null && sku.Items.Length == 1 &&	sku.Items[0].ItemExternalId == itemUidFullName)
                    {
                        UIPOSConfirmation.gameItemUID = uid;
                        UIPOSConfirmation.gameItemSKU = sku;
                        IGameUI.OpenUIPOSConfirmation();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the selected bot's loadout consumables, and offers a purchase for entries of the
    /// Consumable type. The break leaves only the SKU loop, so the outer loop goes on to later
    /// consumables.
    /// </summary>
    public void OnBuyConsumableClicked()
    {
        // get the uid of the currently selected consumable
        WelreLia.Bot Uid = DataStoreManager.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        LoadOut CurrentLoadOut    = LoadoutHelper.GetLoadOut(Uid);

        if (CurrentLoadOut != null)
        {
            if (CurrentLoadOut.consumables != null)
            {
                for (int i = 0; i < CurrentLoadOut.consumables.Length; ++i)
                {
                    ConsumableData cd = GameItemDatabase.GetItem((int)CurrentLoadOut.consumables[i]) as ConsumableData;
                    if (cd != null && cd.type == ConsumableData.ConsumableType.Consumable)
                    {
                        PointOfSale pos = null;

                        if (mtx != null)
                        {
                            pos = mtx.GetPointOfSale("Inventory");
                        }

                        if (pos != null)
                        {
                            var itemUidFullName = WelreLia.UidUtils.GetFullUidName(cd.GetItemUID());

                            if (!string.IsNullOrEmpty(itemUidFullName))
                            {
                                foreach (var sku in pos.Skus)
                                {
                                    if (sku != null && sku.Items.Length == 1 && sku.Items[0].ItemExternalId == itemUidFullName)
                                    {
                                        UIPOSConfirmation.gameItemUID = cd.GetItemUID();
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
    }


    /// <summary>
    /// Same lookup as the consumable purchase, but for the loadout's single probe uid. Any
    /// ConsumableData result is accepted, without checking its type.
    /// </summary>
    public void OnBuyProbeClicked()
    {
        // get the uid of the currently selected consumable
        WelreLia.Bot Uid = DataStoreManager.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        LoadOut CurrentLoadOut = LoadoutHelper.GetLoadOut(Uid);

        if (CurrentLoadOut != null)
        {
            if (CurrentLoadOut.probe != null)
            {
                ConsumableData cd = GameItemDatabase.GetItem(CurrentLoadOut.probe.uid) as ConsumableData;

                if (cd != null)
                {
                    PointOfSale pos = null;

                    if (mtx != null)
                    {
                        pos = mtx.GetPointOfSale("Inventory");
                    }

                    if (pos != null)
                    {
                        var itemUidFullName = WelreLia.UidUtils.GetFullUidName(cd.GetItemUID());

                        if (!string.IsNullOrEmpty(itemUidFullName))
                        {
                            foreach (var sku in pos.Skus)
                            {
                                if (sku != null && sku.Items.Length == 1 && sku.Items[0].ItemExternalId == itemUidFullName)
                                {
                                    UIPOSConfirmation.gameItemUID = cd.GetItemUID();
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


    /// <summary>
    /// Called when a 'use' button on a repair pack has been clicked 
    /// </summary>
    void OnUseRepairPackClicked(GameObject go)
    {
        // Acts only when the inventory holds the item. It dispatches a UseItemEvent whose count is
        // the number of packs the last fetched job requires, aimed at the selected bot's uid cast
        // to int.
        int uid = GetProperty<int>(go.name + ".UID");
        WelreLia.Bot Uid = DataStoreManager.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        if (uid >= 0 && PlayerInventory.HasItem(uid))
        {   
            UseItemEvent evt = new UseItemEvent();
            evt.botUID = (int)Uid;
            evt.itemUID = uid;
            evt.count = m_currentRepairJob.NumRepairPacksRequired;
            
			TUUIRoot.instance.DispatchEvent(evt);
        }
        
    }
	
    void OnCloseButtonClicked()
    {
        // Closes the scene by the name "UIRepairBay" rather than by reference to this object.
        TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIRepairBay"));        
    }
    
	/// <summary>
	/// Without a TUUIRoot instance, fixed values fill the panel. Otherwise it tracks the selected
	/// bot, refreshes the job and the costs, then republishes the overview, the power-core slots
	/// and the consumable and probe icons every frame.
	/// </summary>
	protected override void InternalUpdate() 
	{
		if (TUUIRoot.instance == null) 
		{
			totalRepairTime = 10;
			totalRepairProgress = 88;
			currentRepairTime = 789;
		}
		else
		{
			if((bool) TUUIRoot.instance)
			{
				// A change of bot calls OnSliderChange(1.0F). This sets accelerationValue to 1 and
				// queries the job at floor((1-1)*100) = 0 percent.
				int newBotIndex = DataStoreManager.instance.GetValue<int>("Garage.SelectedBot.Index");
				if (m_nBotIndex != newBotIndex) 
				{
					m_nBotIndex = newBotIndex;
					OnSliderChange(1.0F);
				}
			}

			if (m_nBotIndex >= 0) 
			{
				bool bInRepairBay = HangarManagerClient.IsBotInRepairbay(m_nBotIndex);
				// Bots outside the repair bay report zero total time and 100% progress. For
				// example, CurrentRepairPercentage 0.456 gives floor(45.6) = 45.
				totalRepairTime = bInRepairBay ? HangarManagerClient.GetBotRepairTime(netUser, m_nBotIndex) : 0;
				
				// Re-fetched every frame with the current slider percentage, before the repair
				// time, repair packs, cost and time that depend on it.
				m_currentRepairJob = HangarManagerClient.GetCurrentRepairJobInfo(netUser, m_nBotIndex, Mathf.FloorToInt((1.0F - accelerationValue) * 100.0F));
				totalRepairProgress = (bInRepairBay) ? Mathf.FloorToInt(m_currentRepairJob.CurrentRepairPercentage * 100.0F) : 100;
				currentRepairTime = m_currentRepairJob.CurrentTime;
				UpdateRepairPacks();
				UpdateCost(1.0F - accelerationValue);
				UpdateTime(1.0F - accelerationValue);
				// Runs after UpdateRepairPacks so this override is the value that stays in effect.
				if (!bInRepairBay) 
				{
					SetProperty("EnableUseRepairPack", false);
				}
			}
		}
	
        // Sort out the Repair bay overview
        List<HBotRepairInfo> RepairInfo = HangarManagerClient.GetBotRepairInfo(netUser, m_nBotIndex);

        // Accumulates frame time. At 0.5 seconds it clamps the timer and opens the deploy gate. At
        // 60 fps that is about 30 frames after Awake or ResetDeployStatus.
        m_DeployTimer += Time.deltaTime;
        if (m_DeployTimer >= 0.50f)
        {
            m_DeployTimer = 0.50f;
            m_bCanDeploy = true;
        }
        
        // Zero cost disables acceleration, as does a cost above the available raw energon.
        bool bEnableAcceleration = (accelerationCost > 0 && accelerationCost <= HangarManagerClient.GetTotalRawEnergon(netUser)) ? true : false;
        
        SetProperty("EnableAcceleration", bEnableAcceleration);
        SetProperty("EnableAccelerationSlider", currentRepairTime > 0);
        string OnlineStatus = TextManager.Text(TextID.UIHangarRepairBayOnlineLabel);
        string OfflineStatus = "[ff0000]" + TextManager.Text(TextID.UIHangarRepairBayOfflineLabel) + "[-]";

        // Entry 0 of the repair info drives the overall status and description, while entries 1 to
        // 5 pair with the power-core slots below. Any repair time left shows the red offline
        // label.
        SetProperty("Status", RepairInfo[0].repairtime > 0 ? OfflineStatus : OnlineStatus);
        if (totalRepairTime > 0)
        {
	        string RepairingRobot = TextManager.Text(TextID.UIHangarRepairBayRepairingRobotLabel);
            SetProperty("StatusDescription",
                    RepairInfo[0].repairtime > 0
                    ? "[ff0000]" + RepairingRobot + "[-]"
                    : "[ff0000]Repairing powercore[-]");
        }
        else
        {
            SetProperty("StatusDescription", string.Empty);            
        }


        SetProperty("Repairing", totalRepairTime > 0);
        ClockTime RepairTime = new ClockTime();
        
	        // Six tabs, one for each entry from 0 to 5. The tab progress is the inverse of
	        // repairpercentage. When several entries are repairing, the last one sets the
	        // current-job bar and time.
	        for (int i = 0; i < 6 ; i++)
	        {
			    // Set before both uses below: the current-job time and the tab status.
			    RepairTime.seconds = RepairInfo[i].repairtime;
                
				SetProperty("RepairTab" + i + ".TotalProgressFloat", (1.0F - RepairInfo[i].repairpercentage));
	            SetProperty("RepairTab" + i + ".Progress", string.Empty );
	            SetProperty("RepairTab" + i + ".Repairing", RepairInfo[i].bCurrentlyRepairing );
	            
	            if( RepairInfo[i].bCurrentlyRepairing == true)
                { 
					SetProperty("CurrentJobRepairBar.Percentage", RepairInfo[i].repairpercentage );
					SetProperty("CurrentJobRepairTime.Time", RepairTime.ToString() );
                }
				
	            // Status priority: locked, then the remaining time while repairing, then offline
	            // or online.
	            if( RepairInfo[i].bLocked == true)
                {
	                SetProperty("RepairTab" + i + ".Status", "[808080]LOCKED[-]" );
				}
				else if( RepairInfo[i].bCurrentlyRepairing == true)
                {
					SetProperty("RepairTab" + i + ".Status", RepairTime.ToString() );
				}
				else
                {
					SetProperty("RepairTab" + i + ".Status", RepairInfo[i].repairtime > 0 ? OfflineStatus : OnlineStatus);
				}
                
                SetProperty("RepairBar" + i + ".Percentage", RepairInfo[i].repairpercentage );
		        
	        }
	        	        
        // Get the currently selected bot
        
        
        WelreLia.Bot Uid = DataStoreManager.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        
        // The loadout is looked up from the selected bot uid in the data store. A null result
        // leaves every slot empty below.
        LoadOut CurrentLoadOut    = LoadoutHelper.GetLoadOut(Uid);
        
        // Populate each bot power core slot

		int[] PowerCoreArray = new int[5];

        // Copies at most five power-core ids. Unused array entries stay 0, which the garage loop
        // treats as an empty slot.
        if (CurrentLoadOut != null)
        {
			if (CurrentLoadOut.powerCores != null)
			{

		        int j = 0;
		        foreach (var pc in CurrentLoadOut.powerCores)
		        {
					PowerCoreArray[j++] = (int)pc;
		            if (j >= 5)
		            {
		                break;
		            }
		        }
		    }
		}
		
		// Slot i counts as unlocked when i + 1 <= this count. For example, a count of 2 unlocks
		// slots 1 and 2.
		int NumUnlockedSlots = HangarManagerClient.GetNumPowerCoreSlots();
		
		// Repair bay
        for (int i = 0; i < 5; i++)
        {
			// Slots are numbered 1 to 5 so they line up with RepairInfo entries 1 to 5 and with
			// the names GaragePowerCoreIcon1 to 5, which OnPowerCoreClicked parses back.
			int GarageIndex = i + 1;
            bool LockedSlot = true;
            if( (i + 1) <= NumUnlockedSlots)
            {
	            LockedSlot = false;
            }

	        SetProperty("RepairTab" + GarageIndex + ".PowercoreIconLocked",	LockedSlot );

            // Colour the repair status depending whether the ships repair bay is busy or not
            if (RepairInfo[GarageIndex].repairtime > 0)
            {	
				 // The button is disabled while the slot has repair time left, even when it is
				 // unlocked.
				 SetProperty("GaragePowerCoreIcon" + GarageIndex + ".PowercoreButtonEnable", false);
			}
			else
			{
				 SetProperty("GaragePowerCoreIcon" + GarageIndex + ".PowercoreButtonEnable", !LockedSlot );
			}	
			
			SetProperty("GaragePowerCoreIcon" + GarageIndex + ".PowercoreIconLocked", LockedSlot );
			
			// No spanner when there is no repair time. Spanner2 shows while that slot is
			// repairing, and Spanner1 while it waits with time left.
			bool Spanner1 = false;
			bool Spanner2 = false;
			
			if (RepairInfo[GarageIndex].repairtime > 0)
			{
	       		if(RepairInfo[GarageIndex].bCurrentlyRepairing == true)
        		{
					Spanner2 = true;
        		}
        		else
        		{
					Spanner1 = true;
        		}
			}
			
        	SetProperty("GaragePowerCoreIcon" + GarageIndex + ".Spanner1Enable", Spanner1 );
			SetProperty("GaragePowerCoreIcon" + GarageIndex + ".Spanner2Enable", Spanner2 );
			
        }
		
		// Garage
        // ---------------------------------------------------------------------------------------------------------------

        // Give the UI accesss for this particular lockout situation
        string LockedSlotName = "[808080]" + "LOCKED";
        
        // Second pass over the five slots, filling names, categories, icons and tooltips.
        for (int i = 0; i < 5; i++)
        {
            bool LockedSlot = true;
			if( (i + 1) <= NumUnlockedSlots)
	        {
	            LockedSlot = false;
	        }

			PowerCoreData PowerCoreData = null;
			
			if (PowerCoreArray[i] != 0)
			{
				PowerCoreData = GameItemDatabase.GetItem(PowerCoreArray[i]) as PowerCoreData;
			}
			
			int GarageIndex = i + 1;
			
			// Show the locked slots
	        if (LockedSlot)
	        {
	        	// The value for slot i is formatted into the localised unlock text.
	        	int[] UnlockArray = {5, 15, 25, 35, 50};
				SetProperty("GaragePowerCoreIcon" + GarageIndex + ".Name",		LockedSlotName );
				string unlockText = string.Format(TextManager.Text(TextID.UIHangarPowerCoreUnlock), UnlockArray[i].ToString());
				SetProperty("GaragePowerCoreIcon" + GarageIndex + ".Category",	unlockText );
			}

			// An empty unlocked slot hides its prompt while in repair, because the core cannot be
			// changed then.
			if (PowerCoreData == null && LockedSlot == false)
			{
				SetProperty("GaragePowerCoreIcon" + GarageIndex + ".Name",		"Empty Slot.");
				
				if (RepairInfo[GarageIndex].repairtime > 0)	// hide the tooltip, can't repair so can't change
				{
					SetProperty("GaragePowerCoreIcon" + GarageIndex + ".Category",	" ");
				}
				else
				{
					SetProperty("GaragePowerCoreIcon" + GarageIndex + ".Category",	"Click to equip a PowerCore.");
					
					SetProperty("GaragePowerCoreIcon" + GarageIndex + ".ToolTipHeader",		"Empty Slot" );
					SetProperty("GaragePowerCoreIcon" + GarageIndex + ".ToolTipBody",		"Click to equip a PowerCore." );
				}
			}	

			// An equipped, unlocked core shows its icon on both the tab and the garage slot. The
			// category text is coloured by type, and an unknown category leaves a single space.
			if (!LockedSlot && PowerCoreData != null)
			{
				SetProperty("RepairTab" + GarageIndex + ".PowercoreIconName",			PowerCoreData.GetIconName());
				SetProperty("RepairTab" + GarageIndex + ".PowercoreIconEnable",	true );
				
				SetProperty("GaragePowerCoreIcon" + GarageIndex + ".PowercoreIconEnable",	true );
				SetProperty("GaragePowerCoreIcon" + GarageIndex + ".PowercoreIconName",			PowerCoreData.GetIconName());
			
				SetProperty("GaragePowerCoreIcon" + GarageIndex + ".ToolTipHeader",		TextManager.Text(PowerCoreData.GetLocalisedNameTextID()) );
				SetProperty("GaragePowerCoreIcon" + GarageIndex + ".ToolTipBody",		TextManager.Text(PowerCoreData.GetLocalisedDescriptionTextID()) );
					
	            SetProperty("GaragePowerCoreIcon" + GarageIndex + ".Name",				TextManager.Text(PowerCoreData.GetLocalisedNameTextID()));
				string powerCoreCategoryText = " "; 
		        if (PowerCoreData.m_Category == PowerCoreData.PowerCoreCategory.Attack)
		        {
					powerCoreCategoryText = "[fa23a6]" + TextManager.Text(TextID.UIHangarOffensiveLabel);
		        }
		        if (PowerCoreData.m_Category == PowerCoreData.PowerCoreCategory.Defence)
		        {
					powerCoreCategoryText = "[00ff54]" + TextManager.Text(TextID.UIHangarDefensiveLabel);
		        }
		        if (PowerCoreData.m_Category == PowerCoreData.PowerCoreCategory.Utility)
		        {
					powerCoreCategoryText = "[ffa200]" + TextManager.Text(TextID.UIHangarUtilityLabel);
		        }
				SetProperty("GaragePowerCoreIcon" + GarageIndex + ".Category",			powerCoreCategoryText );
			
				
			}
			else
			{
	        	// Locked or empty slots hide both icons.
	        	SetProperty("RepairTab" + GarageIndex + ".PowercoreIconEnable",	false );
				SetProperty("GaragePowerCoreIcon" + GarageIndex + ".PowercoreIconEnable",	false );
			}
        }
		

		// Each matching loadout entry overwrites the same keys, so the last consumable and the
		// last probe of each type are the ones shown.
		bool bBindProbe = false;
		bool bBindConsumables = false;
		
		
        if (CurrentLoadOut != null)
        {
			if (CurrentLoadOut.consumables != null)
			{
				for( int i=0; i < CurrentLoadOut.consumables.Length; ++i )
				{
					ConsumableData ConsumableData = GameItemDatabase.GetItem((int)CurrentLoadOut.consumables[i]) as ConsumableData;

					if ( ConsumableData != null)
			        {
			        	if ( ConsumableData.type == ConsumableData.ConsumableType.Consumable)
			        	{
				            SetProperty("GarageConsumablesIcon.Name",				TextManager.Text(ConsumableData.GetLocalisedNameTextID()));
							SetProperty("GarageConsumablesIcon.Category",			" ");							
							
				            SetProperty("GarageConsumablesIcon.ToolTipHeader",			TextManager.Text(ConsumableData.GetLocalisedNameTextID()) );
							SetProperty("GarageConsumablesIcon.ToolTipBody",			TextManager.Text(ConsumableData.GetLocalisedDescriptionTextID()) );
							
							SetProperty("GarageConsumablesIcon.PowercoreIconEnable",	true );
							SetProperty("GarageConsumablesIcon.PowercoreIconName",		ConsumableData.GetIconName());
							
							bBindConsumables = true;
			        	}
						
			        	if ( ConsumableData.type == ConsumableData.ConsumableType.Probe)
			        	{
			        		
				            SetProperty("GarageProbesIcon.Name",				TextManager.Text(ConsumableData.GetLocalisedNameTextID()));
							SetProperty("GarageProbesIcon.Category",			" ");    
							
				            SetProperty("GarageProbesIcon.ToolTipHeader",			TextManager.Text(ConsumableData.GetLocalisedNameTextID()) );
							SetProperty("GarageProbesIcon.ToolTipBody",			TextManager.Text(ConsumableData.GetLocalisedDescriptionTextID()) );
							
							SetProperty("GarageProbesIcon.PowercoreIconEnable",	true );
							SetProperty("GarageProbesIcon.PowercoreIconName",		ConsumableData.GetIconName());
			        		            
							bBindProbe = true;
			        	}
			        }
				}
			}
		}
		
		// With no consumable bound, placeholder text replaces whatever a previous frame or bot
		// left behind.
		if(!bBindConsumables)
		{
            SetProperty("GarageConsumablesIcon.Name",					"Empty");
			SetProperty("GarageConsumablesIcon.Category",				"Click to equip a Consumable.");
            
            SetProperty("GarageConsumablesIcon.ToolTipHeader",			"Empty" );
			SetProperty("GarageConsumablesIcon.ToolTipBody",			"Click to equip a Consumable." );
			
			SetProperty("GarageConsumablesIcon.PowercoreIconEnable",	false );
		}
		
		// The same placeholder reset applies to the probe icon.
		if(!bBindProbe)
		{
            SetProperty("GarageProbesIcon.Name",					"Empty");
			SetProperty("GarageProbesIcon.Category",				"Click to equip a Probe.");
			
            SetProperty("GarageProbesIcon.ToolTipHeader",			"Empty" );
			SetProperty("GarageProbesIcon.ToolTipBody",				"Click to equip a Probe." );
			
			SetProperty("GarageProbesIcon.PowercoreIconEnable",		false );
		}
	}
	
	/// <summary>
	/// Ignored while the inventory popup is open. A name such as "GaragePowerCoreIcon3" splits into
	/// "" and "3", giving slot 3. The type is set before the popup opens so that the popup reads
	/// the new values.
	/// </summary>
	private void OnPowerCoreClicked(GameObject sender)
	{
		if (TUUIRoot.instance.IsSceneOpened("UIInventoryPopup",true))
			return;

		string[] eventID = sender.gameObject.name.Split(new string[] {"GaragePowerCoreIcon"}, System.StringSplitOptions.None);
		m_selectedpowercoreslot = System.Convert.ToInt32(eventID[1]);
		
		m_selectedconsumabletype = ConsumableData.ConsumableType.PowerCore;
        
        TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIInventoryPopup", TUUILayer.Popup2));
	}
	
	/// <summary>
	/// No popup-open check here, and the selected power-core slot is left unchanged.
	/// </summary>
	private void OnProbeClicked(GameObject sender)
	{
		
		m_selectedconsumabletype = ConsumableData.ConsumableType.Probe;
        TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIInventoryPopup", TUUILayer.Popup2));
	}
	private void OnConsumableClicked(GameObject sender)
	{
		m_selectedconsumabletype = ConsumableData.ConsumableType.Consumable;
        TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIInventoryPopup", TUUILayer.Popup2));
	}
		
	/// <summary>
	/// Returns the last slot clicked, or 0 if none has been clicked since load.
	/// </summary>
	public static int GetSelectedPowerCoreSlot()
	{
		return m_selectedpowercoreslot;
	}

	/// <summary>
	/// Returns PowerCore until a probe or consumable is clicked.
	/// </summary>
	public static ConsumableData.ConsumableType GetSelectedConsumbleType()
	{
		return m_selectedconsumabletype;
	}

    /// <summary>
    /// Returns true only after 0.5 seconds of updates since the last reset.
    /// </summary>
    public static bool CanDeploy()
    {
        return m_bCanDeploy;
    }

    /// <summary>
    /// Closes the gate and restarts the 0.5-second wait on the next updates.
    /// </summary>
    public static void ResetDeployStatus()
    {
        m_bCanDeploy = false;
        m_DeployTimer = 0.0f;
    }

}

using Assets.Scripts.Game.Events.Systems;
using System;
using System.Collections.Generic;
using UnityEngine;
using WelreLia;
using PointOfSale = MarketplaceCatalog;
using RepairJob = HCurrentRepairJobInfo;
using RepairInfo = HBotRepairInfo;

public class UIRepairBay : TUUIBaseScene
{
	private RepairJob m_currentRepairJob;
	
	private int m_totalRepairTime = 0;
	
	/// <summary>
	/// Each of these setters also pushes a formatted value to the UI, so assigning a field directly
	/// would leave the display stale.
	/// </summary>
	private int totalRepairTime
	{
		get { return m_totalRepairTime; }
		set 
		{
			m_totalRepairTime = value;
			// m_time is shared by several setters, so each one sets seconds just before
			// formatting.
			m_time.seconds = m_totalRepairTime;
			SetProperty<string>("TotalRepairTime", m_time.ToString());
		}
	}

	private int m_totalRepairProgress = 0;
	
	private int totalRepairProgress
	{
		get { return m_totalRepairProgress; }
		set 
		{
			m_totalRepairProgress = value;
			// Progress is kept as a whole percentage; 88 shows "88%" and fills the bar to 0.88.
			SetProperty<string>("TotalRepairProgress", m_totalRepairProgress.ToString() + "%");
			SetProperty<float>("TotalProgressFloat",m_totalRepairProgress * 0.01f);
		}
	}

	
	private int m_newRepairTime = 0;
	
	private int newRepairTime
	{
		get { return m_newRepairTime; }
		set 
		{
			m_newRepairTime = value;
			m_time.seconds = m_newRepairTime;
			SetProperty<string>("NewRepairTime", m_time.ToString());
		}
	}

	private int m_currentRepairTime = 0;
	private int currentRepairTime
	{
		get { return m_currentRepairTime; }
		set 
		{
			m_currentRepairTime = value;
			m_time.seconds = m_currentRepairTime;
			SetProperty<string>("CurrentRepairTime", m_time.ToString());
		}
	}

	private int m_accelerationCost = 0;
	
	private int accelerationCost
	{
		get { return m_accelerationCost; }
		set 
		{
			m_accelerationCost = value;
			// The cost is shown in red, [ff0000], when it is more than the player's raw energon.
			if (accelerationCost > HangarManagerClient.GetTotalRawEnergon(netUser))
			{
				SetProperty<string>("AccelerationCost", "[ff0000]" + m_accelerationCost.ToString());

			}
			else
			{
				SetProperty<string>("AccelerationCost", m_accelerationCost.ToString());				
			}
		}
	}

	private float m_accelerationValue = 0;
	
	private float accelerationValue
	{
		get
		{
			return m_accelerationValue;
		}
		set
		{
			// Only pushed when the value changes, so the per-frame update does not resend it.
			if (m_accelerationValue != value)
			{
				m_accelerationValue = value;
				SetProperty<float>("AccelerationValue", m_accelerationValue);
			}
		}
	}

	/// <summary>
	/// The current bot index
	/// </summary>
	private int m_nBotIndex = -1;
	
	/// <summary>
	/// The timestamp of the clock to reuse this structure because it is cheaper
	/// to handle on the gc than to create new instances all the time
	/// </summary>
	private ClockTimeStamp m_time = new ClockTimeStamp();

	void OnSliderChange(float newValue)
	{
		accelerationValue = newValue;
		// Slider 1 means no acceleration: the job is asked for 0 percent, and slider 0.25 asks for
		// 75 percent.
		m_currentRepairJob = HangarManagerClient.GetCurrentRepairJobInfo(netUser, m_nBotIndex, Mathf.FloorToInt((1f - accelerationValue) * 100));
		UpdateCost(1f - newValue);
		UpdateTime(1f - newValue);
	}
	
	void UpdateCost(float predictionValue)
	{
		if (TUUIRoot.instance == null)
		{
			// Only happens when the Repair Bay scene runs on its own
			// If this happens sets the values to what ever you want
			accelerationCost = (Int32)(100 * predictionValue);
		}
		else
		{
			accelerationCost = m_currentRepairJob.EnergonCost;
		}
	}
	
	void UpdateTime(float predictionValue)
	{
		if (TUUIRoot.instance == null)
		{
			// Only happens when the Repair Bay scene runs on its own
			// If this happens sets the values to what ever you want
			newRepairTime = Mathf.FloorToInt(this.currentRepairTime * (1f - predictionValue));
		}
		else
		{
			newRepairTime = m_currentRepairJob.AdjustedTime;
		}
	}
	
	// Use this for initialization
	protected override void InternalStart ()
	{
		// Set before OnSliderChange so the first job query uses no acceleration.
		accelerationValue = 1f;
		
		OnSliderChange(1);
		
		UpdateRepairPacks();
	}
	
	void OnAccelerateClicked()
	{
		// The same percentage and the job's TimeIndex are sent so the server repairs at the price
		// that was shown.
		HangarManagerClient.RepairBotWithEnergon(netUser, m_nBotIndex, Mathf.FloorToInt((1f - accelerationValue) * 100), m_currentRepairJob.TimeIndex);
	}
	
	void OnInventoryChanged()
	{
		UpdateRepairPacks();
    }

	/// <summary>
	/// Our items! We only want one reparpak for the repairbay. While the behaviour
	/// can be fitted into UIShop as the repack button etc as well, this is a lot cleaner and uses less CPU time.
	/// </summary>
	private List<HangarItemData> mItems = new List<HangarItemData>();
	
	/// <summary>
	/// Copy of old updateShop function from UIShop - only DoRefresh etc removed where possible, adapted where necessary
	/// </summary>
	private void UpdateRepairPacks()
	{
		mItems.Clear();
		PointOfSale inventorySku = null;
		
		if (mtx != null)
		{
			inventorySku = mtx.GetPointOfSale("Inventory");
		}
		
		//repairpack: Our only item, hardcoded to 807272470 - Consumable, Repair_Pack, 807272470
		int itemUid = 807272470;
		
		IGameItem gItem = GameItemDatabase.GetItem(itemUid);
		GameItemDatabase.ItemData itemData = GameItemDatabase.GetItemData(gItem);
		ConsumableData consData = (gItem as ConsumableData);
		
		//don't require more than one consumable-type here, loop not required
		if (gItem != null && itemData != null && consData.type == ConsumableData.ConsumableType.Repair_Pack)
		{
			HangarItemData item = 
				new HangarItemData();
			
			item.uid        = gItem.GetItemUID();
			item.quantity	= netUser != null ? PlayerInventory.ItemCount(item.uid):0;

			//Fill up the localised values
			item.name 		= itemData.name;
			item.description= itemData.description;
			item.icon 		= itemData.icon;

			if (inventorySku != null)
			{
				// Lets check if we gots the Sku for this item so that we can make it purchasable
				string uidFullName = UidUtils.GetFullUidName(itemUid);
				
				foreach (ItemSku sku in inventorySku.Skus)
				{
					if (sku != null && sku.Items.Length > 0 && sku.Items[0].ItemExternalId == uidFullName)
					{
						item.rmtc = Mathf.FloorToInt((float)sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
						break;
					}
				}
			}
			
			mItems.Add (item);
		}
		
		bool enableUseRepairPack = false;
		for (int i = 0; i < mItems.Count; i++)
		{
			HangarItemData item = mItems[i];
			string slotKey = "RepairPack" + i.ToString();
		
			SetProperty<Int32> (slotKey + ".UID", item.uid);
			SetProperty<string> (slotKey + ".Name", item.name);
			SetProperty<string> (slotKey + ".Description", item.description);
			SetProperty<string> (slotKey + ".Icon", string.IsNullOrEmpty(item.icon) ? "Empty" : item.icon);
			// A negative price counts as not for sale and hides the price.
			SetProperty<string> (slotKey + ".Price", item.rmtc >= 0 ? item.rmtc.ToString() : string.Empty);
			SetProperty<bool> (slotKey + ".Purchasable", item.rmtc >= 0);
			SetProperty<string> (slotKey + ".Count", item.quantity > 0 ? item.quantity.ToString() : string.Empty);
			enableUseRepairPack = enableUseRepairPack || item.quantity > 0;
		}

		//Finally, apply enable/disable state at the end
		SetProperty<bool>("EnableUseRepairPack", totalRepairProgress < 100 && enableUseRepairPack);
		//end set repairPack
	}
	
	void OnBuyRepairPackClicked( GameObject invoker )
	{
		// Get the uid that this slot is supposed to represent
		int item = GetProperty<int>(invoker.name + ".UID");
		
		PointOfSale inventorySku = null;
		if (mtx != null)
		{
			inventorySku = mtx.GetPointOfSale("Inventory");
		}
		
		if (item >= 0 && inventorySku != null)
		{
			// Lets check if we gots the Sku for this item so that we can make it purchasable
			// We dont have to do this for all three but mappings are just stupid
			string uidFullName = UidUtils.GetFullUidName(item);
			
			if(!string.IsNullOrEmpty(uidFullName))
			{
				foreach (ItemSku sku in inventorySku.Skus)
				{
					if (sku != null && sku.Items.Length == 1 && sku.Items[0].ItemExternalId == uidFullName)
					{
                        UIPOSConfirmation.gameItemUID = item;
                        UIPOSConfirmation.gameItemSKU = sku;
                        IGameUI.OpenUIPOSConfirmation();
                        break;
                    }
				}
			}
		}
	}
	
	void OnUseRepairPackClicked( GameObject invoker )
	{
		// Get the uid that this slot is supposed to represent
		int item = GetProperty<int>(invoker.name + ".UID");
        Bot botSelected = UIDataset.instance.GetValue<Bot>("Garage.SelectedBot.UID");
		
		if (item >= 0 && PlayerInventory.HasItem(item))
		{
			UseItemEvent installEvent =
				new UseItemEvent();
			installEvent.botUID = (int)botSelected;
			installEvent.itemUID = item;
			// One pack per click; the count shown drops after the server applies it.
			installEvent.count = 1; //only apply one per click, count reduces by one after applying successfully
			
			//Dispatch event
			EventDispatcher.instance.DispatchEvent(installEvent);	
		}
	}
	

	void OnCloseButtonClicked()
	{
		//close
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIRepairBay"));
	}
	
	// Update is called once per frame
	protected override void InternalUpdate ()
	{
		if (TUUIRoot.instance == null)
		{
			//Debug use
			totalRepairTime = 10;
			totalRepairProgress = 88;
			currentRepairTime = 789;
		}
		else
		{
			if (TUUIRoot.instance)
			{
				int botRepairIndex = UIDataset.instance.GetValue<int>("Garage.SelectedBot.Index");
				// A new selected bot resets the slider to no acceleration and queries its repair
				// job again.
				if (m_nBotIndex != botRepairIndex)
				{
					m_nBotIndex = botRepairIndex;
					OnSliderChange(1);
				}
			}

			// Index -1 skips the job refresh, so earlier values stay on screen.
			if (m_nBotIndex >= 0)
			{
				bool botIsInRepairBay = HangarManagerClient.IsBotInRepairbay(m_nBotIndex);
				
				totalRepairTime =  botIsInRepairBay 
					? HangarManagerClient.GetBotRepairTime(netUser, m_nBotIndex) : 0;

				m_currentRepairJob = HangarManagerClient.GetCurrentRepairJobInfo(netUser, m_nBotIndex, Mathf.FloorToInt((1f - accelerationValue) * 100));

				totalRepairProgress = botIsInRepairBay ? Mathf.FloorToInt(m_currentRepairJob.CurrentRepairPercentage * 100) : 100;

				currentRepairTime = m_currentRepairJob.CurrentTime;

				UpdateCost(1f - accelerationValue);

				UpdateTime(1f - accelerationValue);

				if (!botIsInRepairBay)
				{
					SetProperty<bool>("EnableUseRepairPack", false);
				}
			}
		}


		// At least six entries are expected, as the tab loop reads indexes 0 to 5.
		List<RepairInfo> repairInfo = HangarManagerClient.GetBotRepairInfo(netUser, m_nBotIndex);

		// Set this bool to Toggle OFF Deploy button
		bool deploy = true;
		if (repairInfo[0].repairtime > 0)
		{
			deploy = false;
		}
		
		// Indexes 998 and 999 never touch the deploy flag.
		if (m_nBotIndex != 998 && m_nBotIndex != 999)
		{
			UIDataset.instance.SetValue<bool>("Garage.DeployActive",deploy);
		}
		
		// Acceleration needs a positive cost that the player's energon can cover.
		bool allowedToAccelerate = accelerationCost > 0 && !(accelerationCost > HangarManagerClient.GetTotalRawEnergon(netUser));
		SetProperty<bool>("EnableAcceleration", allowedToAccelerate);
		SetProperty<bool>("EnableAccelerationSlider", currentRepairTime > 0);
		
		string onlineText = TextManager.Text(TextID.UIHangarRepairBayOnlineLabel);
		string offlineText = "[ff0000]" + TextManager.Text(TextID.UIHangarRepairBayOfflineLabel) + "[-]";

		SetProperty<string>("Status", repairInfo[0].repairtime > 0 ? offlineText : onlineText);
		if (totalRepairTime > 0)
		{
			string repairingText = TextManager.Text(TextID.UIHangarRepairBayRepairingRobotLabel);
			SetProperty<string>("StatusDescription",
			                        repairInfo[0].repairtime > 0 ? "[ff0000]" + repairingText + "[-]" : "[ff0000]Repairing powercore[-]");
			
		}
		else
		{
			SetProperty<string>("StatusDescription", string.Empty);
		}
		
		SetProperty<bool>("Repairing", totalRepairTime > 0);

		ClockTimeStamp repairTime = new ClockTimeStamp();
		for (int t = 0; t < 6; t++)
		{
			repairTime.seconds = repairInfo[t].repairtime;
			SetProperty<string>("RepairTab" + t + ".Progress", string.Empty);
			SetProperty<bool>("RepairTab" + t + ".Repairing", repairInfo[t].bCurrentlyRepairing);

			if (repairInfo[t].bLocked)
			{
				SetProperty<string>("RepairTab" + t + ".Status", "[ff0000]LOCKED[-]");
			}
			else if (repairInfo[t].bCurrentlyRepairing)
			{
				SetProperty<string>("RepairTab" + t + ".Status", repairTime.ToString());
			}
			else if (repairInfo[t].repairtime > 0)
			{
				SetProperty<string>("RepairTab" + t + ".Status", offlineText);
			}
			else
			{
				SetProperty<string>("RepairTab" + t + ".Status", onlineText);
			}

			SetProperty<float>("RepairBar" + t + ".Percentage",
			                             repairInfo[t].repairpercentage);
		}
	}
}

/*
 * Drives a crafting screen made of a tabbed list of craftable items, a panel for the selected item
 * with craft and buy actions, and a live queue of crafting jobs. All display data reaches the view
 * through SetProperty keys such as "LaboratoryItem{n}.*", "SelectedItem.*" and "QueueItem{n}.*".
 * Clicking a tab rebuilds m_PopupItems through UpdateItems, and assigning selectedItemIndex
 * refreshes the selected panel. Every frame InternalUpdate rebuilds the queue from the server's
 * job list and re-applies the selection when raw energon changes, so button states follow the
 * player's funds. Queue sliders store per-job boost positions in m_QueueItemSliderValues, which
 * feed both the queue's price and time display and the accelerate action.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class UILaboratory : TUUIBaseScene
{
	/// <summary>
	/// Per-row snapshot of one crafting job for the queue display, refilled by UpdateQueue; id
	/// holds the job id, or the slot index for placeholder rows.
	/// </summary>
	private class TLaboratoryQueueItem
	{
		public int id;
		/// <summary>
		/// Stays -1 on placeholder rows that no job has filled.
		/// </summary>
		public int itemid = -1;

		public string name;

		public int count;

		public string icon;

		public float percent;

		public float progressBar;

		public int secondsLeft;

		/// <summary>
		/// Time left if the job were boosted by the amount the row's slider currently selects.
		/// </summary>
		public int newSecondsLeft;

		public int refinedEnergon;

		public int rawEnergon;

		public int rmtc;

		/// <summary>
		/// 1 means no boost; below 1 the missing fraction times 100 is the boost amount, so 0.75
		/// gives 25.
		/// </summary>
		public float sliderValue = 1f;
	}

	/// <summary>
	/// Inspector-set group of tabs; a group whose mtxCategory is "crafting" prices its items with
	/// the refined energon icon, any other with raw energon.
	/// </summary>
	[Serializable]
	private class MTXCategory
	{
		public GameObject tabButton;

		public string mtxCategory;

		public TabCategory[] tabCategories;
	}

	/// <summary>
	/// uidCategory names an enum in the WelreLia namespace whose values are the tab's item uids;
	/// type filters consumable items only.
	/// </summary>
	[Serializable]
	private class TabCategory
	{
		public GameObject tabButton;

		public string uidCategory;

		public ConsumableData.ConsumableType type;
	}

	public UIAtlas inventoryItemsAtlas;

	public GameObject popupPanel;

	public GameObject queuePanel;

	/// <summary>
	/// OnOpenPopupClick plays only the tweeners on popupPanel and queuePanel whose tweenGroup
	/// equals this value.
	/// </summary>
	public int popupTweenGroup = 10;

	/// <summary>
	/// Flipped on each OnOpenPopupClick; true while the popup is open or opening.
	/// </summary>
	private bool m_bPopupOpened;

	/// <summary>
	/// Raw energon total from the previous frame, compared in InternalUpdate to detect a change.
	/// </summary>
	private int m_lastenergon;

	private string currencyIcon = "Gararge_Carousel_ScrollAlpha";

	private List<HangarItemData> m_PopupItems = new List<HangarItemData>();

	private List<TLaboratoryQueueItem> m_Queue = new List<TLaboratoryQueueItem>();

	/// <summary>
	/// Keyed by crafting job id; a missing key is read as 1, meaning no boost.
	/// </summary>
	private Dictionary<int, float> m_QueueItemSliderValues = new Dictionary<int, float>();

	private MTXCategory m_currentMtxCategory;

	private TabCategory m_currentTabCategory;

	private ClockTimeStamp m_time = default(ClockTimeStamp);

	[SerializeField]
	private MTXCategory[] m_mtxCategories;

	/// <summary>
	/// -1 means nothing is selected.
	/// </summary>
	private int m_nSelectedItem = -1;

	/// <summary>
	/// The setter clears the old row's IsSelected flag, sets the new row's flag and refills the
	/// selected panel; an index out of range, including -1, shows an empty HangarItemData.
	/// Assigning the current value to itself is used elsewhere purely as a refresh.
	/// </summary>
	private int selectedItemIndex
	{
		get
		{
			return m_nSelectedItem;
		}
		set
		{
			SetProperty("LaboratoryItem" + m_nSelectedItem + ".IsSelected", false);
			m_nSelectedItem = value;
			SetProperty("LaboratoryItem" + m_nSelectedItem + ".IsSelected", true);
			UpdateSelectedItem((m_nSelectedItem >= 0 && m_PopupItems.Count > m_nSelectedItem) ? m_PopupItems[m_nSelectedItem] : new HangarItemData());
		}
	}

	private string m_sPopupItemsCount = "PopupItemsCount";

	private int popupItemsCount
	{
		get
		{
			return GetProperty<int>(m_sPopupItemsCount);
		}
		set
		{
			SetProperty(m_sPopupItemsCount, value);
		}
	}

	/// <summary>
	/// Acts only when the clicked toggle has just turned on, so the toggle that switches off does
	/// not rebuild the list. EnableSelection is false when the button belongs to no configured
	/// category.
	/// </summary>
	public void OnTabClicked()
	{
		UIToggle current = UIToggle.current;
		if (current != null && current.value)
		{
			MTXCategory mTXCategory = m_mtxCategories.Where((MTXCategory e) => e.tabCategories.Any((TabCategory i) => i.tabButton == current.gameObject)).FirstOrDefault();
			SetProperty("EnableSelection", mTXCategory != null);
			if (mTXCategory != null)
			{
				// Cannot be null here, since the category was found by this same button.
				TabCategory tabCategory = mTXCategory.tabCategories.Where((TabCategory e) => e.tabButton == current.gameObject).FirstOrDefault();
				UpdateItems(mTXCategory, tabCategory);
				// Selects the first item only when the tab has craftable items.
				if (m_PopupItems.Count > 0)
				{
					UpdateSelectedItemIndex(0);
				}
			}
		}
	}

	/// <summary>
	/// Indexes with selectedItemIndex, which is -1 when the list is empty; an out-of-range index
	/// shows an empty item.
	/// </summary>
	private void OnInventoryChanged()
	{
		// Nothing is refreshed before a first tab has been chosen.
		if (m_currentMtxCategory != null && m_currentTabCategory != null)
		{
			UpdateSelectedItem((selectedItemIndex >= 0 && m_PopupItems.Count > selectedItemIndex) ? m_PopupItems[selectedItemIndex] : new HangarItemData());
		}
	}

	/// <summary>
	/// Searches the "Inventory" point of sale for the first SKU whose single item matches the
	/// selected uid's full name and opens the purchase confirmation for it; SKUs bundling several
	/// items are ignored.
	/// </summary>
	public void OnBuyClicked()
	{
		// A negative uid means no item is selected, so nothing is bought.
		int property = GetProperty<int>("SelectedItem.UID");
		MarketplaceCatalog cvs = null;
		if (mtx != null)
		{
			cvs = mtx.GetPointOfSale("Inventory");
		}
		if (property >= 0 && cvs != null)
		{
			string fullUidName = WelreLia.UidUtils.GetFullUidName(property);
			if (!string.IsNullOrEmpty(fullUidName))
			{
				ReadOnlyCollection<MTXSku> skus = cvs.Skus;
				foreach (MTXSku cys in skus)
				{
					if (cys != null && cys.Items.Length == 1 && cys.Items[0].ItemExternalId == fullUidName)
					{
						UIPOSConfirmation.gameItemUID = property;
						UIPOSConfirmation.gameItemSKU = cys;
						IGameUI.OpenUIPOSConfirmation();
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the item list from the enum named "WelreLia." + uidCategory; negative enum values are
	/// skipped, and only items with a recipe and item data are kept, with consumables also matching
	/// the tab's type.
	/// </summary>
	private void UpdateItems(MTXCategory newMtxCategory, TabCategory newTabCategory)
	{
		// The previous category and tab are kept to decide below whether the selection can survive
		// the rebuild.
		MTXCategory currentMtxCategory = m_currentMtxCategory;
		TabCategory currentTabCategory = m_currentTabCategory;
		m_currentMtxCategory = newMtxCategory;
		m_currentTabCategory = newTabCategory;
		m_PopupItems.Clear();
		currencyIcon = ((newMtxCategory.mtxCategory == "crafting") ? "Icon_RefinedEnergon" : "Icon_RawEnergon");
		MarketplaceCatalog cvs = null;
		if (mtx != null)
		{
			cvs = mtx.GetPointOfSale("Inventory");
		}
		Type type = null;
		if (newTabCategory != null)
		{
			// When no such type can be resolved, the list stays empty and only the count of 0 is
			// published.
			type = Type.GetType("WelreLia." + newTabCategory.uidCategory);
		}
		if (type != null)
		{
			Array values = Enum.GetValues(type);
			for (int i = 0; i < values.Length; i++)
			{
				int num = (int)values.GetValue(i);
				if (num < 0)
				{
					continue;
				}
				IGameItem item = GameItemDatabase.GetItem(num);
				GameItemDatabase.ItemData itemData = GameItemDatabase.GetItemData(item);
				RecipeItem[] array = (item != null) ? item.GetRecipe() : null;
				ConsumableData consumableData = item as ConsumableData;
				// An item is kept only with a non-empty recipe and database data; non-consumables
				// pass the type check automatically.
				if (array != null && array.Length != 0 && itemData != null && (consumableData == null || consumableData.type == newTabCategory.type))
				{
					m_PopupItems.Add(UIShop.GetInventoryItem(item, cvs));
				}
			}
		}
		// The count is published before the rows so the view can size its list.
		SetProperty("PopupItemsCount", m_PopupItems.Count);
		for (int j = 0; j < m_PopupItems.Count; j++)
		{
			HangarItemData cikb = m_PopupItems[j];
			string str = "LaboratoryItem" + j;
			SetProperty(str + ".Icon", cikb.icon);
			SetProperty(str + ".Name", cikb.name);
			SetProperty(str + ".Description", cikb.description);
			SetProperty(str + ".Price", cikb.rmtc.ToString());
			SetProperty(str + ".Draggable", false);
			SetProperty(str + ".Purchasable", false);
			SetProperty(str + ".Count", (cikb.quantity > 0) ? cikb.quantity.ToString() : "0");
			SetProperty(str + ".HasDuration", cikb.duration > 0);
			SetProperty(str + ".DurationText", cikb.GetFormattedDuration());
			SetProperty(str + ".IsOnSale", cikb.discount > 0);
			SetProperty(str + ".ShowAbilityCategory", true);
			SetProperty(str + ".AbilityCategoryIcon", cikb.abilityCategory.ToString());
			SetProperty(str + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(cikb.abilityCategory));
			SetProperty(str + ".ShowWeaponIcon", true);
			SetProperty(str + ".Quantity", cikb.quantity.ToString());
		}
		// The same tab with an index still in range keeps and refreshes the selection; otherwise
		// the first item is selected, or -1 for an empty list. Example: index 3 before, and a
		// different tab with 2 items, gives 0.
		if (currentMtxCategory == m_currentMtxCategory && currentTabCategory == m_currentTabCategory && m_PopupItems.Count > selectedItemIndex)
		{
			selectedItemIndex = selectedItemIndex;
		}
		else
		{
			selectedItemIndex = ((m_PopupItems.Count <= 0) ? (-1) : 0);
		}
	}

	private void OnLaboratoryItemClicked(GameObject sender)
	{
		// The row index is the first run of digits in the sender's name, so "LaboratoryItem12"
		// gives 12; int.Parse throws when the name has no digits.
		string value = System.Text.RegularExpressions.Regex.Match(sender.name, "\\d+").Value;
		int num = int.Parse(value);
		if (m_PopupItems.Count > selectedItemIndex)
		{
			UpdateSelectedItemIndex(num);
		}
	}

	/// <summary>
	/// Selects the row, then closes the popup if it is open.
	/// </summary>
	private void OnLaboratoryItemDoubleClicked(GameObject sender)
	{
		OnLaboratoryItemClicked(sender);
		if (m_bPopupOpened)
		{
			OnOpenPopupClick();
		}
	}

	/// <summary>
	/// Indexes m_PopupItems directly, so newIndex must be in range; the panel is filled once here
	/// and again through the selectedItemIndex setter.
	/// </summary>
	private void UpdateSelectedItemIndex(int newIndex)
	{
		UpdateSelectedItem(m_PopupItems[newIndex]);
		selectedItemIndex = newIndex;
	}

	private void UpdateSelectedItem(HangarItemData item)
	{
		// An empty icon is shown as the "Empty" sprite, as for the blank item used when nothing is
		// selected.
		SetProperty("SelectedItem.Icon", string.IsNullOrEmpty(item.icon) ? "Empty" : item.icon);
		SetProperty("SelectedItem.Name", item.name);
		SetProperty("SelectedItem.Description", item.description);
		SetProperty("SelectedItem.RMTC", (item.rmtc >= 0) ? item.rmtc.ToString() : string.Empty);
		// Shows the price before discount, e.g. rmtc 80 and discount 20 give "100".
		SetProperty("SelectedItem.OldPrice", (item.rmtc + item.discount).ToString());
		SetProperty("SelectedItem.Discounted", item.discount > 0);
		bool flag = true;
		if (item.rmtc <= 0)
		{
			flag = false;
		}
		// Instant purchase is enabled only for a positive rmtc price.
		SetProperty("SelectedItem.InstantButtonEnabled", flag);
		bool flag2 = true;
		bool flag3 = true;
		// Crafting needs both affordability and a free job slot, but the energon text turns red
		// only when the craft is unaffordable; a full queue alone does not recolor it.
		if (!HangarManagerClient.CanAffordToCraft(netUser, item.uid, item.quantity))
		{
			flag2 = false;
			flag3 = false;
		}
		if (HangarManagerClient.GetNumCraftingJobsInProgress(netUser) >= HangarManagerClient.GetMaxCraftingJobs(netUser))
		{
			flag2 = false;
		}
		SetProperty("SelectedItem.CraftButtonEnabled", flag2);
		if (flag3)
		{
			SetProperty("SelectedItem.Energon", (item.energon >= 0) ? item.energon.ToString() : string.Empty);
		}
		else
		{
			// The "[ff0000]" prefix is an NGUI color tag that renders the amount in red.
			SetProperty("SelectedItem.Energon", (item.energon >= 0) ? ("[ff0000]" + item.energon) : string.Empty);
		}
		SetProperty("SelectedItem.CurrencyIcon", currencyIcon);
		// Total time is per-batch time times batchQuantity, e.g. 30 and 5 give 150, except when
		// any recipe entry has uid 808583172, in which case item.time is used unchanged.
		m_time.seconds = item.time;
		RecipeItem[] itemRecipe = GameItemDatabase.GetItemRecipe(item.uid);
		bool flag4 = false;
		if (itemRecipe != null)
		{
			for (int i = 0; i < itemRecipe.Length; i++)
			{
				if (itemRecipe[i].m_uid == 808583172)
				{
					flag4 = true;
				}
			}
		}
		if (!flag4)
		{
			m_time.seconds = item.time * item.batchQuantity;
		}
		// The blank item forces a zero time.
		if (string.IsNullOrEmpty(item.name))
		{
			m_time.seconds = 0;
		}
		SetProperty("SelectedItem.Time", (m_time.seconds >= 0) ? m_time.ToString() : string.Empty);
		SetProperty("SelectedItem.UID", item.uid);
		SetProperty("SelectedItem.Count", (item.batchQuantity > 0) ? ("+" + item.batchQuantity.ToString()) : string.Empty);
		// HaveAmount comes from the player's inventory count, or 0 when there is no network user.
		item.quantity = ((netUser != null) ? PlayerInventory.ItemCount(item.uid) : 0);
		SetProperty("SelectedItem.HaveAmount", item.quantity.ToString());
	}

	/// <summary>
	/// Subscribes to the queue rows' events, starts with no selection and selection disabled until
	/// a tab is chosen, and fills the queue once.
	/// </summary>
	protected override void InternalStart()
	{
		UITutorialInfoPopup.SetCurrentHangarTutorial(HangarTutorialType.Foundry);
		EventDispatcher.instance.AddEventListener<TUUILaboratoryQueueItem.TUUIEvent_SliderChanged>(this, OnQueueItemSliderChanged);
		EventDispatcher.instance.AddEventListener<TUUILaboratoryQueueItem.TUUIEvent_AccelerateClicked>(this, OnQueueItemAccelerateClicked);
		EventDispatcher.instance.AddEventListener<TUUILaboratoryQueueItem.TUUIEvent_InstantClicked>(this, OnQueueItemInstantClicked);
		selectedItemIndex = -1;
		SetProperty("EnableSelection", false);
		UpdateQueue();
	}

	/// <summary>
	/// Also removes the confirmation listener, which is added only while an instant-finish purchase
	/// is pending.
	/// </summary>
	protected override void InternalOnDestroy()
	{
		EventDispatcher.instance.RemoveEventListener<TUUILaboratoryQueueItem.TUUIEvent_SliderChanged>(OnQueueItemSliderChanged);
		EventDispatcher.instance.RemoveEventListener<TUUILaboratoryQueueItem.TUUIEvent_AccelerateClicked>(OnQueueItemAccelerateClicked);
		EventDispatcher.instance.RemoveEventListener<TUUILaboratoryQueueItem.TUUIEvent_InstantClicked>(OnQueueItemInstantClicked);
		EventDispatcher.instance.RemoveEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(OnConfirmPurchase);
	}

	private void OnQueueItemSliderChanged(TUUILaboratoryQueueItem.TUUIEvent_SliderChanged e)
	{
		// The job id is read back from the ".JobID" key that UpdateQueue wrote for this row.
		m_QueueItemSliderValues[GetProperty<int>(e.item.name + ".JobID")] = e.stepValue;
	}

	/// <summary>
	/// Finds "laboratory" SKUs whose first item matches the job's item, pauses the job, records it
	/// in PausedJobID and listens for the result of the purchase confirmation.
	/// </summary>
	private void OnQueueItemInstantClicked(TUUILaboratoryQueueItem.TUUIEvent_InstantClicked e)
	{
		if (mtx != null)
		{
			int property = GetProperty<int>(e.item.name + ".JobID");
			int property2 = GetProperty<int>(e.item.name + ".ItemID");
			if (property >= 0 && property2 >= 0)
			{
				MarketplaceCatalog pointOfSale = mtx.GetPointOfSale("laboratory");
				if (pointOfSale != null)
				{
					string fullUidName = WelreLia.UidUtils.GetFullUidName(property2);
					ReadOnlyCollection<MTXSku> skus = pointOfSale.Skus;
					foreach (MTXSku cys in skus)
					{
						if (cys != null && cys.Items.Length > 0 && cys.Items[0].ItemExternalId == fullUidName)
						{
							UIPOSConfirmation.gameItemUID = property2;
							UIPOSConfirmation.gameItemSKU = cys;
							HangarManagerClient.PauseCraftingJob(netUser, property, true);
							SetProperty("PausedJobID", property);
							EventDispatcher.instance.AddEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(this, OnConfirmPurchase);
							IGameUI.OpenUIPOSConfirmation();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Unsubscribes first so it handles one confirmation only; confirming finishes the paused job
	/// instantly, cancelling resumes it, and PausedJobID returns to -1.
	/// </summary>
	private void OnConfirmPurchase(UIPOSConfirmation.TUUIEvent_ConfirmPurchase e)
	{
		EventDispatcher.instance.RemoveEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(OnConfirmPurchase);
		int property = GetProperty<int>("PausedJobID");
		if (property >= 0)
		{
			if (e.bConfirmed)
			{
				HangarManagerClient.InstantFinishCraftJob(netUser, property);
			}
			else
			{
				HangarManagerClient.PauseCraftingJob(netUser, property, false);
			}
		}
		SetProperty("PausedJobID", -1);
	}

	/// <summary>
	/// Converts the slider into a boost, e.g. 0.4 gives floor(0.6 × 100) = 60, then resets the
	/// slider to 1; a slider at 1 sends nothing.
	/// </summary>
	private void OnQueueItemAccelerateClicked(TUUILaboratoryQueueItem.TUUIEvent_AccelerateClicked e)
	{
		int property = GetProperty<int>(e.item.name + ".JobID");
		if (property >= 0)
		{
			float value;
			if (!m_QueueItemSliderValues.TryGetValue(property, out value))
			{
				value = 1f;
			}
			if (value < 1f)
			{
				HangarManagerClient.BoostCraftingJobWithEnergon(netUser, property, Mathf.FloorToInt((1f - value) * 100f));
				m_QueueItemSliderValues[property] = 1f;
			}
		}
	}

	/// <summary>
	/// Queues one job with the item's default batch size; a size of 0 or less adds nothing. The
	/// popup is closed whether or not a job was added.
	/// </summary>
	public void OnCraftSelectedItemClicked()
	{
		int property = GetProperty<int>("SelectedItem.UID");
		if (property >= 0 && netUser != null)
		{
			int itemBatchSizeDefault = GameItemDatabase.GetItemBatchSizeDefault(property);
			if (itemBatchSizeDefault > 0)
			{
				HangarManagerClient.AddCraftingJob(netUser, property, itemBatchSizeDefault);
			}
		}
		if (m_bPopupOpened)
		{
			OnOpenPopupClick();
		}
	}

	/// <summary>
	/// Reassigning selectedItemIndex to itself re-runs UpdateSelectedItem so craft buttons and red
	/// energon follow an energon change; the queue is rebuilt every frame.
	/// </summary>
	protected override void InternalUpdate()
	{
		int totalRawEnergon = HangarManagerClient.GetTotalRawEnergon(netUser);
		if (totalRawEnergon != m_lastenergon)
		{
			selectedItemIndex = selectedItemIndex;
		}
		m_lastenergon = totalRawEnergon;
		UpdateQueue();
	}

	private void UpdateQueue()
	{
		// Without a UI root, seven placeholder rows with ids 0 to 6 are shown; with a root but no
		// network user, the previous rows are republished unchanged.
		if (TUUIRoot.instance == null)
		{
			m_Queue.Clear();
			for (int i = 0; i < 7; i++)
			{
				TLaboratoryQueueItem tLaboratoryQueueItem = new TLaboratoryQueueItem();
				tLaboratoryQueueItem.id = i;
				m_Queue.Add(tLaboratoryQueueItem);
			}
		}
		else if (netUser != null)
		{
			MarketplaceCatalog cvs = null;
			if (mtx != null)
			{
				cvs = mtx.GetPointOfSale("laboratory");
			}
			IList<HCraftingJobInfo> craftingJobsInProgress = HangarManagerClient.GetCraftingJobsInProgress(netUser);
			ReadOnlyCollection<HCraftingJobInfo> readOnlyCollection = new ReadOnlyCollection<HCraftingJobInfo>(craftingJobsInProgress);
			int num = (readOnlyCollection != null) ? readOnlyCollection.Count : 0;
			if (num < 1)
			{
				SetProperty("HasJobs", false);
			}
			else
			{
				SetProperty("HasJobs", true);
			}
			// Extra rows are dropped so the list matches the job count; existing row objects are
			// reused in order and new ones appended at the end of the loop.
			if (m_Queue.Count > num)
			{
				m_Queue.RemoveRange(num, m_Queue.Count - num);
			}
			for (int j = 0; j < num; j++)
			{
				TLaboratoryQueueItem tLaboratoryQueueItem = (j < m_Queue.Count) ? m_Queue[j] : new TLaboratoryQueueItem();
				tLaboratoryQueueItem.id = readOnlyCollection[j].jobid;
				tLaboratoryQueueItem.itemid = readOnlyCollection[j].itemid;
				tLaboratoryQueueItem.secondsLeft = readOnlyCollection[j].time;
				// percentcomplete is on a 0–100 scale, so 45 becomes 0.45 and later shows as
				// "45%".
				tLaboratoryQueueItem.percent = readOnlyCollection[j].percentcomplete * 0.01f;
				GameItemDatabase.ItemData itemData = GameItemDatabase.GetItemData(readOnlyCollection[j].itemid);
				tLaboratoryQueueItem.name = ((itemData != null) ? itemData.name : null);
				tLaboratoryQueueItem.icon = ((itemData != null) ? itemData.icon : null);
				tLaboratoryQueueItem.count = GameItemDatabase.GetItemBatchSizeDefault(readOnlyCollection[j].itemid);
				// TryGetValue writes 0 on a miss, so the no-boost default of 1 must be restored.
				if (!m_QueueItemSliderValues.TryGetValue(tLaboratoryQueueItem.id, out tLaboratoryQueueItem.sliderValue))
				{
					tLaboratoryQueueItem.sliderValue = 1f;
				}
				// Same boost amount formula as the accelerate handler, so the shown cost and time
				// match what a boost would request.
				int num2 = Mathf.FloorToInt((1f - tLaboratoryQueueItem.sliderValue) * 100f);
				tLaboratoryQueueItem.rawEnergon = HangarManagerClient.GetEnergonCostForCraftingItem(netUser, tLaboratoryQueueItem.id, num2);
				tLaboratoryQueueItem.newSecondsLeft = HangarManagerClient.GetTimeForCraftingItem(netUser, tLaboratoryQueueItem.id, num2);
				tLaboratoryQueueItem.rmtc = 0;
				if (cvs != null)
				{
					string fullUidName = WelreLia.UidUtils.GetFullUidName(readOnlyCollection[j].itemid);
					ReadOnlyCollection<MTXSku> skus = cvs.Skus;
					foreach (MTXSku cys in skus)
					{
						if (cys != null && cys.Items.Length > 0 && cys.Items[0].ItemExternalId == fullUidName)
						{
							// A matching SKU supplies the floored RMTC price and overrides the
							// batch count with its item quantity.
							tLaboratoryQueueItem.rmtc = Mathf.FloorToInt((float)cys.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
							tLaboratoryQueueItem.count = (int)cys.Items[0].Quantity;
							break;
						}
					}
				}
				if (j >= m_Queue.Count)
				{
					m_Queue.Add(tLaboratoryQueueItem);
				}
			}
		}
		SetProperty("QueueItemsCount", m_Queue.Count, true);
		for (int k = 0; k < m_Queue.Count; k++)
		{
			string str = "QueueItem" + k.ToString();
			TLaboratoryQueueItem tLaboratoryQueueItem2 = m_Queue[k];
			// Display position counts from 1.
			SetProperty(str + ".ID", (k + 1).ToString());
			SetProperty(str + ".JobID", tLaboratoryQueueItem2.id);
			SetProperty(str + ".ItemID", tLaboratoryQueueItem2.itemid);
			// The boosted time is shown only while a boost is selected.
			m_time.seconds = ((!(tLaboratoryQueueItem2.sliderValue >= 1f)) ? tLaboratoryQueueItem2.newSecondsLeft : tLaboratoryQueueItem2.secondsLeft);
			SetProperty(str + ".Time", m_time.ToString());
			SetProperty(str + ".Percent", Mathf.FloorToInt(tLaboratoryQueueItem2.percent * 100f) + "%");
			SetProperty(str + ".PercentValue", tLaboratoryQueueItem2.percent);
			SetProperty(str + ".Name", tLaboratoryQueueItem2.name);
			SetProperty(str + ".Quantity", (tLaboratoryQueueItem2.count > 0) ? ("+" + tLaboratoryQueueItem2.count) : string.Empty);
			SetProperty(str + ".Icon", tLaboratoryQueueItem2.icon);
			SetProperty(str + ".SliderValue", tLaboratoryQueueItem2.sliderValue);
			SetProperty(str + ".Price", (!(tLaboratoryQueueItem2.sliderValue < 1f)) ? "0" : tLaboratoryQueueItem2.rawEnergon.ToString());
			SetProperty(str + ".CurrencyIcon", "Icon_RawEnergon");
			// Acceleration is enabled only when a boost is selected and the player's raw energon
			// covers its cost.
			SetProperty(str + ".EnableAcceleration", tLaboratoryQueueItem2.sliderValue < 1f && tLaboratoryQueueItem2.rawEnergon <= HangarManagerClient.GetTotalRawEnergon(netUser));
			SetProperty(str + ".EnableInstant", tLaboratoryQueueItem2.rmtc > 0);
			SetProperty(str + ".RMTC", (tLaboratoryQueueItem2.rmtc > 0) ? tLaboratoryQueueItem2.rmtc.ToString() : "---");
			SetProperty(str + ".RemoveInstant", true);
		}
	}

	private void OnSelectButtonClicked()
	{
		OnOpenPopupClick();
	}

	/// <summary>
	/// The panel is hidden only after the closing (reverse) tween ends, so the closing animation
	/// stays visible.
	/// </summary>
	private void OnPopupAnimationFinished(UITweener e)
	{
		if (popupPanel != null && e.direction == UITweener.Direction.Reverse)
		{
			popupPanel.SetActive(false);
		}
	}

	/// <summary>
	/// The panel is activated before playing so a closing tween can still run; tweeners play
	/// forward when opening and in reverse when closing, and the queue panel's tweeners in the same
	/// group move in step.
	/// </summary>
	private void OnOpenPopupClick()
	{
		m_bPopupOpened = !m_bPopupOpened;
		if ((bool)popupPanel)
		{
			popupPanel.SetActive(true);
			UITweener[] components = popupPanel.GetComponents<UITweener>();
			foreach (UITweener uITweener in components)
			{
				if (uITweener.tweenGroup == popupTweenGroup)
				{
					uITweener.Play(m_bPopupOpened);
				}
			}
		}
		if ((bool)queuePanel)
		{
			foreach (UITweener uITweener2 in queuePanel.GetComponents<UITweener>())
			{
				if (uITweener2.tweenGroup == popupTweenGroup)
				{
					uITweener2.Play(m_bPopupOpened);
				}
			}
		}
	}
}

using System;
using System.Text.RegularExpressions;
using UnityEngine;
using WelreLia;
using PointOfSale = MarketplaceCatalog;
using Assets.Scripts.Game.Events.Systems;

/**
 * This is a convenient serializable definition of the recommendation payload which
 * is presented to the user as a recommendation.
 */
[Serializable]
public class Recommendation
{
	/// <summary>
	/// We need to specifiy point of sale here since we have multiple currency recommendations
	/// </summary>
	public string m_pointOfSale;
	
	/// <summary>
	/// The item UID that should be recommended to the end user. This value is
	/// assumed to be valid, you are responsible for setting This value for
	/// a valid item in the cloud.
	/// </summary>
	[IntAsUIDAttribute]
	public int m_uid = 0;
}

/**
 * This class is responsible for all Recommendation Windows and the functionality
 * that comes with that. It basically represents a single window that shows recommendations
 * which comes with a number of UI elements and layers of convenience functionality.
 */
public class UIRecomendationWindow : MonoBehaviour
{
	private int m_amountOfRecommendations = 0;
	/// <summary>
	/// Set by Init and read again by the purchase handler, which indexes it by the digit in the
	/// clicked slot's parent name.
	/// </summary>
	private HangarItemData[] m_items = null;
	
	/// <summary>
	/// These values are custom default recommendations. Any values the game
	/// happens to send will override these values.
	/// </summary>
	[SerializeField] private Recommendation[] m_defaultRecommendations;
	
	/// <summary>
	/// This widget is used to overcome an idiosyncrasy in NGUI named FixedItemSize. It
	/// is a necessary component for our particular layout.
	/// </summary>
	[SerializeField] private UIGrid grid = null;

	/// <summary>
	/// DataStore containing the name of the target tab in the shop we want to open when the player presses the shop button.
	/// The format expected is "Component.Tab" ie: "Feature.Tab".
	/// </summary>
	public string shopTabDatastore = String.Empty;
	
	/// <summary>
	/// Execution context of this script
	/// </summary>
	private MTXProviderClient mtx = null;
	
	/// <summary>
	/// The gameobject responsible for creating this window
	/// </summary>
	private GameObject parentObject;
	
	void Awake()
	{
		// Clears values left under the Recommendation category, so the Item enabled flags start
		// from their cleared state.
		UIDataset.instance.CleanCategory("Recommendation");
		NetworkUserClient localUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		mtx = localUser.gameObject.GetComponent<MTXProviderClient>();
		// Any scene containing this window must be a TUUIBaseScene, since closing the window
		// closes that parent by name.
		parentObject = NGUITools.FindInParents<TUUIBaseScene>(gameObject).gameObject;
	}
	
	/// <summary>
	/// Always builds three entries; more than three defaults would run past the array, and with
	/// fewer the extra entries stay blank and are still shown.
	/// </summary>
	private HangarItemData[] GetDefaultItems()
	{
		HangarItemData item1 =
			new HangarItemData();
		
		HangarItemData item2 =
			new HangarItemData();
		
		HangarItemData item3 =
			new HangarItemData();
		
		HangarItemData[] items = new HangarItemData[] {item1, item2, item3};

		PointOfSale defaultRecommenededSku = null;
		if (mtx != null)
		{
			defaultRecommenededSku = mtx.GetPointOfSale("Inventory");
		}
		
		for (int index  = 0; index < m_defaultRecommendations.Length; index++)
		{
			int itemUid = m_defaultRecommendations[index].m_uid;
			
			// The UID must exist in the database, as the result is used without a null check.
			IGameItem gItem = GameItemDatabase.GetItem(itemUid);
			
			items[index].uid 		= gItem.GetItemUID();
			items[index].name 		= TextManager.Text(gItem.GetLocalisedNameTextID());
			items[index].description= TextManager.Text(gItem.GetLocalisedDescriptionTextID());
			items[index].icon 		= gItem.GetIconName();
			items[index].batchQuantity = 0;
			
			if( gItem is BoosterData )
			{
				BoosterData bData = gItem as BoosterData; 
				items[index].duration = (int)Mathf.RoundToInt(bData.activeDuration);
			}
			
			if (defaultRecommenededSku != null)
			{
				// Lets check if we gots the Sku for this item so that we can make it purchasable
				// We dont have to do this for all three but mappings are just stupid
				string uidFullName = UidUtils.GetFullUidName(itemUid);
				
				ItemSku targetSku = defaultRecommenededSku.GetSkuByItemExternalId(uidFullName);
				if (targetSku != null)
				{
					// Price is floored to a whole amount, e.g. 4.99 becomes 4.
					items[index].rmtc = Mathf.FloorToInt((float)targetSku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
					// Takes the quantity of the first item in the SKU as the batch size.
					items[index].batchQuantity = (int)targetSku.Items[0].Quantity;
				}
			}
			
		}
		return items;
	}

 	/// <summary>
	/// This method lets external code define arbitrary recommendations,
	/// they get their own widget and everything,
	/// on the screen
	///
	/// You do not have to define any values, if you pass null we will take the defaults from the inspector.
	/// Defaults meaning ItemCodex values with the TextKeys (i.e Materials and Icons).
	/// The default values are there but not visibile because we remove the material.
	///
	/// </summary>
	public void Init(Recommendation[] recommendations)
	{
		// A null array falls back to the defaults, like the overload taking display data.
		int[] itemUids =  recommendations == null ? null : Array.ConvertAll(recommendations, c => c.m_uid);
		Init(itemUids);
	}
	
	/// <summary>
	/// This method lets external code define arbitrary recommendations,
	/// they get their own widget and everything,
	/// on the screen
	///
	/// You do not have to define any values, if you pass null we will take the defaults from the inspector.
	/// Defaults meaning ItemCodex values with the TextKeys (i.e Materials and Icons).
	/// The default values are there but not visibile because we remove the material.
	///
	/// </summary>
	public void Init(int[] items)
	{
		if (items == null)
		{
			Init((HangarItemData[])null);
			return;
		}
		// Guard
		if (items.Length == 0 || items.Length > 3)
		{
			throw new ArgumentException("Asked to recommend an incorrect amount of items. The recommendation window supports 1,2 or 3 items.");
		}
		PointOfSale recommenededSku = null;
		if (mtx != null)
		{
			recommenededSku = mtx.GetPointOfSale("Inventory");
		}
		HangarItemData[] itemsToRecommend = new HangarItemData[items.Length];
		
		//In case we got specific recommendations we should enrich them with the information
		// that comes from the item codex
		for (Int32 index = 0; index < itemsToRecommend.Length; index++)
		{
			HangarItemData item =
				new HangarItemData();
			
			int itemUid = items[index];
			
			IGameItem gItem = GameItemDatabase.GetItem(itemUid);
			
			item.uid 		= gItem.GetItemUID();
			item.name 		= TextManager.Text(gItem.GetLocalisedNameTextID());
			item.description= TextManager.Text(gItem.GetLocalisedDescriptionTextID());
			item.icon 		= gItem.GetIconName();
			item.batchQuantity = 0;
			
			if( gItem is BoosterData )
			{
				BoosterData bData = gItem as BoosterData; 
				item.duration = (int)Mathf.RoundToInt(bData.activeDuration);
			}
			
			if (recommenededSku != null)
			{
				// Lets check if we gots the Sku for this item so that we can make it purchasable
				// We dont have to do this for all three but mappings are just stupid
				string uidFullName = UidUtils.GetFullUidName(itemUid);
				
				ItemSku targetSku = recommenededSku.GetSkuByItemExternalId(uidFullName);
				if (targetSku != null)
				{
					item.rmtc = Mathf.FloorToInt((float)targetSku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
					item.batchQuantity = (int)targetSku.Items[0].Quantity;
				}
			}
			
			itemsToRecommend[index] = item;
		}
		
		// The built array is never null here, so the inspector defaults are not used on this path.
		Init(itemsToRecommend);
	}


	/// <summary>
	/// This method lets external code define arbitrary recommendations,
	/// they get their own widget and everything,
	/// on the screen
	///
	/// You do not have to define any values, if you pass null we will take the defaults from the inspector.
	/// Defaults meaning ItemCodex values with the TextKeys (i.e Materials and Icons).
	/// The default values are there but not visibile because we remove the material.
	///
	/// </summary>
	public void Init(HangarItemData[] itemsToRecommend = null)
	{
		if (itemsToRecommend == null)
		{
			// Defaults always give three entries, so this path passes the length check below.
			itemsToRecommend = GetDefaultItems();
		}
		// Guard
		if (itemsToRecommend.Length == 0 || itemsToRecommend.Length > 3)
		{
			throw new ArgumentException("Asked to recommend an incorrect amount of items. The recommendation window supports 1,2 or 3 items.");
		}
		
		// Update numbers of expected recommendations
		m_amountOfRecommendations = itemsToRecommend.Length;
		
		//We always have enabled first item
		//Then we start to check how many items we want to show
		if (m_amountOfRecommendations == 3)
		{
			UIDataset.instance.SetValue<bool>("Recommendation.Item1Enabled", true);
			UIDataset.instance.SetValue<bool>("Recommendation.Item2Enabled", true);
		}
		else if (m_amountOfRecommendations == 2)
		{
			UIDataset.instance.SetValue<bool>("Recommendation.Item1Enabled", true);			
		}

		// Set items
		m_items = itemsToRecommend;
		
		// Call internal methods now, in order to make the UI show what it should
		InitItems();
		
		// Necessary even if the EventDispatchers are frame delayed
		grid.Reposition();
	}
	
	private void InitItems()
	{
		for (Int32 index = 0; index < m_items.Length; index++)
		{
			HangarItemData item = m_items[index];
			
			// RecommendationItem0.Icon
			String datasetPropertyName = "Recommendation.RecommendationItem" + index;

			UIDataset.instance.SetValue<string>(datasetPropertyName + ".Icon",		item.icon);
			UIDataset.instance.SetValue<string>(datasetPropertyName + ".Name",		item.name);
			UIDataset.instance.SetValue<string>(datasetPropertyName + ".Description",item.description);
			UIDataset.instance.SetValue<string>(datasetPropertyName + ".Price",		item.rmtc.ToString());
			// Count shows "0" for zero or negative quantities, unlike the repair bay, which shows
			// an empty string.
			UIDataset.instance.SetValue<string>(datasetPropertyName + ".Count",		item.quantity > 0 ? item.quantity.ToString() : "0");
			UIDataset.instance.SetValue<string>(datasetPropertyName + ".DurationText",item.GetFormattedDuration());

			// Should we show it?
			UIDataset.instance.SetValue<bool>(datasetPropertyName + ".ShowDuration", item.duration > 0);

			// Temp hardcode
			UIDataset.instance.SetValue<bool>(datasetPropertyName + ".ShowAbilityCategory", 	true);
			UIDataset.instance.SetValue<string>(datasetPropertyName + ".AbilityCategoryIcon", 	item.abilityCategory.ToString());
			UIDataset.instance.SetValue<string>(datasetPropertyName + ".AbilityCategory", 		HangarLogicHandler.GetAbilityCategoryString(item.abilityCategory));
			
			UIDataset.instance.SetValue<bool>(datasetPropertyName + ".ShowWeaponIcon", 	true);
			UIDataset.instance.SetValue<string>(datasetPropertyName + ".Quantity", item.quantity.ToString());

		}
	}
	
	public void OnGoToStoreClicked()
	{
       	//Switch to the consumable tabs
		if (!String.IsNullOrEmpty(shopTabDatastore))
		{
			// shopTabDatastore is expected as "Component.Tab", giving a key like
			// "Hangar.Feature.Tab".
			UIDataset.instance.SetValue<bool>("Hangar."+shopTabDatastore, true);
		}
		// An object named UIHangar must exist in the scene, or this call fails.
		UIHangar hangar = GameObject.Find("UIHangar").GetComponent<UIHangar>();
		hangar.storeToggle.value = true;

		//Close this window
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(parentObject.name));
	}
	

	public void OnConsumablePurchaseClicked()
	{
		UIButton button = UIButton.current;
		Transform parent = button.transform.parent;
		// The slot index is the first run of digits in the button parent's name, so slot names
		// must contain their index and no earlier digits.
		string str = Regex.Match(parent.name, @"\d+").Value;
		int index = Int32.Parse(str);
		int item = m_items[index].uid;

		PointOfSale recommenededSku = null;
		if (mtx != null)
		{
			recommenededSku = mtx.GetPointOfSale("Inventory");
		}
		
		if (item >= 0 && recommenededSku != null)
		{
			// Lets check if we gots the Sku for this item so that we can make it purchasable
			// We dont have to do this for all three but mappings are just stupid
			string uidFullName = UidUtils.GetFullUidName(item);
			
			if (!String.IsNullOrEmpty(uidFullName))
			{
				foreach (ItemSku sku in recommenededSku.Skus)
				{
					// Only SKUs that sell exactly this one item open the purchase, which excludes
					// bundles.
					if (sku != null && sku.Items.Length == 1 && sku.Items[0].ItemExternalId == uidFullName)
					{
						UIPOSConfirmation.gameItemUID = item;
						UIPOSConfirmation.gameItemSKU = sku;
						// The listener is added once per purchase click and removed when the
						// confirmation arrives.
						EventDispatcher.instance.AddEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(this, OnConfirmPurchase);
						IGameUI.OpenUIPOSConfirmation();
                        break;
                    }
				}
			}
		}
	}

	void OnConfirmPurchase(UIPOSConfirmation.TUUIEvent_ConfirmPurchase evt)
	{
		// Removed before handling so a later confirmation from another window does not reach this
		// one.
		EventDispatcher.instance.RemoveEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(OnConfirmPurchase);

		if (evt.bConfirmed )
		{
			Bot botSelected = UIDataset.instance.GetValue<Bot>("Garage.SelectedBot.UID");

			//Update our inventory client-side
			PlayerInventory.MarkNewlyAcquired(evt.purchasedUID, false);
			
			//For now, only allow consumables to be installed - boosters do not require this
			if(WelreLia.UidUtils.GetUidSectionType(evt.purchasedUID) != typeof(Booster))
			{
				//Begin install on gearmod first! if not, this might screw with the loop
				EquipItemEvent installEvent =
					new EquipItemEvent();
				// The bot is cast straight to its int UID for the event.
				installEvent.botUID = (int)botSelected;
				installEvent.itemUID = evt.purchasedUID;
				
				EventDispatcher.instance.DispatchEvent(installEvent);
			}

			//Close ourselves to return to garage
			EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(parentObject.name));
		}
	}
}

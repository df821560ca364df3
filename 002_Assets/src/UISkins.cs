/*
 * Builds the respray screen for the bot selected in the garage. UpdateItems splits the bot's tints
 * into a shop list and an inventory list, then writes each entry into indexed data-store
 * properties such as ShopItem0.Name or InventoryItem0.Name. Toggle clicks are mapped back to those
 * lists by the digits in the toggle's name, so list order and property indices must stay in step.
 * Selecting an item broadcasts its two colours. The purchase and equip buttons are enabled from
 * the item's price, its quantity and the bot's current tint. A change of selected bot, or a
 * confirmed purchase, rebuilds both lists.
 */
using Fabric;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using WelreLia;
using UnityEngine;
using PointOfSale = MarketplaceCatalog;
using Assets.Scripts.Game.Events.Systems;
using SKU = MTXSku;

public class UISkins : TUUIBaseScene
{
    /// <summary>
    /// Per-tint view data taken from the item database and the store catalogue; uid -1 marks the
    /// bot's built-in colour scheme, and rmtc -1 means no price was found.
    /// </summary>
    private class SkinPresentationData
    {
        public string name;
        public string description;
        public Color colorA;
        public Color colorB;
        public int rmtc;
        /// <summary>
        /// Amount taken off the original price: with a current price of 80 and an original price of
        /// 100, discount is 20.
        /// </summary>
        public int discount;
        public int uid;
        public int quantity;
        public bool isFree;
        public bool isAvailable;
    }

    /// <summary>
    /// Set just before an entry's new-item flag is cleared, so the next OnInventoryChanged call
    /// skips a full rebuild; that call then clears the flag.
    /// </summary>
    private bool changeCausedByNewStatus;

    private SkinPresentationData m_selectedItem;

    /// <summary>
    /// Index of the InventoryItem property currently flagged IsEquipped, or -1 before any has been
    /// flagged; it is used to clear the old flag before a new one is set.
    /// </summary>
    private int currentEquippedToggleIndex = -1;

    /// <summary>
    /// Both lists are rebuilt from scratch by UpdateItems, and their positions are the N in the
    /// ShopItemN and InventoryItemN property names.
    /// </summary>
    private List<SkinPresentationData> m_ShopItems = new List<SkinPresentationData>();

    private List<SkinPresentationData> m_InventoryItems = new List<SkinPresentationData>();

    /// <summary>
    /// Every assignment, including null, dispatches a TUUISkinSelectedEvent; with null the event
    /// keeps its default colours.
    /// </summary>
    private SkinPresentationData selectedItem
    {
        get
        {
            return m_selectedItem;
        }
        set
        {
            m_selectedItem = value;
            TUUISkinSelectedEvent tUUISkinSelectedEvent = new TUUISkinSelectedEvent();
            if (m_selectedItem != null)
            {
                tUUISkinSelectedEvent.colorA = m_selectedItem.colorA;
                tUUISkinSelectedEvent.colorB = m_selectedItem.colorB;
            }
            EventDispatcher.instance.DispatchEvent(tUUISkinSelectedEvent);
        }
    }

    private void Awake()
    {
        // Only the open listener is added in Awake; the close and bot-change listeners are added
        // in InternalStart, and all three are removed in InternalOnDestroy.
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnOpen>(TUUIEventHandler_TUUIEvent_OnOpen));
    }

    protected override void InternalStart()
    {
        // The lists must be built before SetCurrentEquippedToggle runs, because it searches
        // m_InventoryItems for the loadout tint.
        UITutorialInfoPopup.SetCurrentHangarTutorial(HangarTutorialType.Resprays);
        UpdateItems();
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnClose>(TUUIEventHandler_TUUIEvent_OnClose));
        DataStoreManager.instance.AddListener<global::WelreLia.Bot>("Garage.SelectedBot.UID", OnBotChanged);
        SetCurrentEquippedToggle();
    }

    protected override void InternalOnDestroy()
    {
        DataStoreManager.instance.RemoveListener<global::WelreLia.Bot>("Garage.SelectedBot.UID", OnBotChanged);
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnOpen>(TUUIEventHandler_TUUIEvent_OnOpen);
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnClose>(TUUIEventHandler_TUUIEvent_OnClose);
    }

    private void TUUIEventHandler_TUUIEvent_OnOpen(TUUIScene.TUUIEvent_OnOpen a)
    {
        if (a.gameObject == base.gameObject)
        {
            AudioManager.PostEvent("GUI/Hangar/SidePanel_Open", ActionType.PlaySound, null);
        }
    }

    private void TUUIEventHandler_TUUIEvent_OnClose(TUUIScene.TUUIEvent_OnClose a)
    {
        // Clearing the selection here also dispatches a selection event with default colours; the
        // activeSelf check ignores closes that arrive while the panel is inactive.
        if (a.gameObject == base.gameObject && base.gameObject.activeSelf)
        {
            selectedItem = null;
            AudioManager.PostEvent("GUI/Hangar/SidePanel_Close", ActionType.PlaySound, null);
        }
    }

    /// <summary>
    /// Rebuilds both lists for the new bot, re-marks its equipped tint, deselects any active toggle
    /// in group 6 and disables Equip.
    /// </summary>
    private void OnBotChanged(global::WelreLia.Bot a, global::WelreLia.Bot b)
    {
        UpdateItems();
        SetCurrentEquippedToggle();
        UIToggle activeToggle = UIToggle.GetActiveToggle(6);
        if (activeToggle != null)
        {
            activeToggle.value = false;
        }
        SetProperty<bool>("EnableEquip", false);
        if (UIToggle.GetActiveToggle(6) != null)
        {
            UIToggle.GetActiveToggle(6).value = false;
        }
    }

    /// <summary>
    /// Adds the bot's built-in colour scheme as an inventory entry with uid -1. UpdateItems calls
    /// this right after clearing the lists, so the entry becomes InventoryItem0 whenever the bot's
    /// data is found. Text keys come from the garage index: index 7 gives A007Tint1Name and
    /// A007Tint1Desc.
    /// </summary>
    private void AddDefaultInventoryItem(global::WelreLia.Bot botUID)
    {
        BotData botData = GameItemDatabase.GetItem((int)botUID) as BotData;
        if (botData != null)
        {
            SkinPresentationData item = new SkinPresentationData();
            item.uid = -1;
            item.quantity = 1;
            string text = "A" + DataStoreManager.instance.GetValue<int>("Garage.SelectedBot.Index").ToString("D3");
            item.name = LocalizationUtils.Localize(text + "Tint1Name");
            item.description = LocalizationUtils.Localize(text + "Tint1Desc");
            item.colorA = botData.botColours.twoToneColourA;
            item.colorB = botData.botColours.twoToneColourB;
            m_InventoryItems.Add(item);
        }
    }

    private void UpdateItems()
    {
        m_ShopItems.Clear();
        m_InventoryItems.Clear();
        // flag records whether the player owns the selected bot; it decides where free tints go
        // and gates the shop Purchasable property.
        bool flag = false;
        global::WelreLia.Bot value = DataStoreManager.instance.GetValue<global::WelreLia.Bot>("Garage.SelectedBot.UID");
        if (PlayerInventory.ItemCount((int)value) > 0)
        {
            flag = true;
        }
        string numericName = GameItemDatabase.GetItem<BotData>((int)value).NumericName;
        AddDefaultInventoryItem(value);
        TintData[] itemsInSection = GameItemDatabase.GetItemsInSection<TintData>(typeof(global::WelreLia.Tint));
        // num counts only the tints that match this bot, so the second matching tint looks up
        // numericName + Tint2Name; when no TextID has that name, the entry gets an empty name.
        int num = 1;
        foreach (TintData tintData in itemsInSection)
        {
            // Skips null entries and tints that belong to other bots.
            if (!(tintData != null) || tintData.m_botuid != (int)value)
            {
                continue;
            }
            SkinPresentationData item = new SkinPresentationData();
            item.uid = tintData.GetItemUID();
            // Quantity is 0 when netUser is null.
            item.quantity = ((netUser != null) ? PlayerInventory.ItemCount(item.uid) : 0);
            TextID result = TextID.Unassigned;
            if (EnumUtils.TryParse<TextID>(result, numericName + "Tint" + num + "Name", out result))
            {
                item.name = TextManager.Text(result);
            }
            else
            {
                item.name = string.Empty;
            }
            num++;
            item.description = TextManager.Text(tintData.GetLocalisedDescriptionTextID());
            item.colorA = tintData.GetColourA();
            item.colorB = tintData.GetColourB();
            // rmtc stays -1 unless a SKU with an RMTC price is found in the skins catalogue.
            item.rmtc = -1;
            if (mtx != null)
            {
                PointOfSale pointOfSale = mtx.GetPointOfSale("skins");
                if (pointOfSale != null)
                {
                    string fullUidName = UidUtils.GetFullUidName(tintData.GetItemUID());
                    SKU skuByItemExternalId = pointOfSale.GetSkuByItemExternalId(fullUidName);
                    if (skuByItemExternalId != null)
                    {
                        // Prices are floored to whole units, and discount is the original RMTC
                        // amount minus the floored price.
                        item.rmtc = Mathf.FloorToInt((float)skuByItemExternalId.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
                        item.discount = Mathf.FloorToInt((float)skuByItemExternalId.GetPriceStrategyByCurrency(MTXCurrency.RMTC).OriginalAmount.Value - item.rmtc);
                    }
                    else
                    {
                        item.isAvailable = false;
                    }
                }
                else
                {
                    item.isAvailable = false;
                }
            }
            else
            {
                item.isAvailable = false;
            }
            // Free tints go to the inventory when the bot is owned and to the shop otherwise.
            // Owned paid tints go to the inventory. The remaining tints go to the shop when priced
            // above 1 or not marked available, and are left out otherwise.
            if (tintData.m_bFreeTint)
            {
                item.isFree = true;
                item.isAvailable = true;
                if (flag)
                {
                    m_InventoryItems.Add(item);
                }
                else
                {
                    m_ShopItems.Add(item);
                }
            }
            else if (PlayerInventory.HasItem(item.uid))
            {
                m_InventoryItems.Add(item);
            }
            else if (item.rmtc > 1 || !item.isAvailable)
            {
                m_ShopItems.Add(item);
            }
        }
        // The counts include every listed entry, even shop entries that the loop below writes no
        // properties for.
        SetProperty<int>("ShopGrid.ItemsCount", m_ShopItems.Count);
        SetProperty<int>("InventoryGrid.ItemsCount", m_InventoryItems.Count);
        for (int j = 0; j < m_ShopItems.Count; j++)
        {
            SkinPresentationData skinPresentationData = m_ShopItems[j];
            // Non-free shop entries priced 0 or 1 get no properties written in this pass.
            if ((skinPresentationData.rmtc == 0 || skinPresentationData.rmtc == 1) && !skinPresentationData.isFree )
            {
                continue;
            }
            string a = "ShopItem" + j;
            PlayerInventory.HasItem(skinPresentationData.uid);
            SetProperty<string>(a + ".Name", skinPresentationData.name);
            SetProperty<string>(a + ".Description", skinPresentationData.description);
            SetProperty<Color>(a + ".ColorA", skinPresentationData.colorA);
            SetProperty<Color>(a + ".ColorB", skinPresentationData.colorB);
            SetProperty<string>(a + ".Price", skinPresentationData.rmtc.ToString());
            // OriginalPrice adds the discount back: 80 + 20 shows 100.
            SetProperty<string>(a + ".OriginalPrice", (skinPresentationData.rmtc + skinPresentationData.discount).ToString());
            SetProperty<bool>(a + ".Draggable", false);
            // Buying from the shop grid needs a known price and ownership of the bot.
            SetProperty<bool>(a + ".Purchasable", skinPresentationData.rmtc >= 0 && flag);
            SetProperty<string>(a + ".Count", string.Empty);
            SetProperty<string>(a + ".CurrencyIcon", "Icon_Relic");
            SetProperty<bool>(a + ".IsFree", skinPresentationData.isFree);
            // For a paid entry, exactly one of the two price displays is on, chosen by whether it
            // has any discount; both are off for free entries.
            SetProperty<bool>(a + ".ShowNotOnSalePrice", skinPresentationData.discount < 1 && !skinPresentationData.isFree);
            SetProperty<bool>(a + ".ShowOnSalePrice", skinPresentationData.discount > 0 && !skinPresentationData.isFree);
            // Entries not marked available show an error tooltip with the store-unavailable text.
            if (!skinPresentationData.isAvailable)
            {
                SetProperty<bool>(a + ".EnableTooltip", true);
                SetProperty<string>(a + ".TooltipHeader", "Error");
                SetProperty<string>(a + ".TooltipBody", TextManager.Text(TextID.MTXStoreUnavailable));
            }
            else
            {
                SetProperty<bool>(a + ".EnableTooltip", false);
            }
        }
        // Inventory entries are never purchasable, and IsNew comes from the player's
        // newly-acquired flag for the uid.
        for (int k = 0; k < m_InventoryItems.Count; k++)
        {
            SkinPresentationData skinPresentationData2 = m_InventoryItems[k];
            string a2 = "InventoryItem" + k;
            SetProperty<string>(a2 + ".Name", skinPresentationData2.name);
            SetProperty<string>(a2 + ".Description", skinPresentationData2.description);
            SetProperty<Color>(a2 + ".ColorA", skinPresentationData2.colorA);
            SetProperty<Color>(a2 + ".ColorB", skinPresentationData2.colorB);
            SetProperty<bool>(a2 + ".Draggable", false);
            SetProperty<bool>(a2 + ".Purchasable", false);
            SetProperty<string>(a2 + ".Count", string.Empty);
            SetProperty<string>(a2 + ".CurrencyIcon", "Icon_Relic");
            SetProperty<bool>(a2 + ".IsNew", PlayerInventory.IsNewlyAcquired(skinPresentationData2.uid));
        }
    }

    /// <summary>
    /// Maps the clicked object back to m_ShopItems by the first run of digits in its name, so
    /// ShopItem12 gives 12. If the skins catalogue has a SKU for the tint, it passes the uid, SKU
    /// and name to the purchase confirmation popup and listens for its confirm event.
    /// </summary>
    private void OnSkinPurchaseClicked(GameObject obj)
    {
        string value = Regex.Match(obj.name, "\\d+").Value;
        int index = int.Parse(value);
        int uID = m_ShopItems[index].uid;
        if (mtx != null)
        {
            string fullUidName = UidUtils.GetFullUidName(uID);
            SKU skuByItemExternalId = mtx.GetSkuByItemExternalId("skins", fullUidName);
            if (skuByItemExternalId != null)
            {
                EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(OnPurchaseConfirm));
                UIPOSConfirmation.gameItemUID = uID;
                UIPOSConfirmation.gameItemSKU = skuByItemExternalId;
                UIPOSConfirmation.itemName = m_ShopItems[index].name;
                IGameUI.OpenUIPOSConfirmation();
            }
        }
    }

    /// <summary>
    /// Handles the active toggle in group 6. A ShopItemN toggle selects from the shop list, and any
    /// other name selects from the inventory list, using the digits in the name as the index.
    /// Selecting an inventory entry clears its new flag. Purchase is enabled for unowned entries
    /// with a known price, and Equip for owned entries on an owned bot, but never for the tint
    /// already in the loadout. An inactive or missing toggle clears the selection and disables both
    /// buttons.
    /// </summary>
    private void OnSkinClicked()
    {
        UIToggle activeToggle = UIToggle.GetActiveToggle(6);
        if ((bool)activeToggle && activeToggle.value)
        {
            bool flag = false;
            List<SkinPresentationData> list = null;
            if (activeToggle.name.Contains("ShopItem"))
            {
                list = m_ShopItems;
            }
            else
            {
                flag = true;
                list = m_InventoryItems;
            }
            string value = Regex.Match(activeToggle.name, "\\d+").Value;
            int num = int.Parse(value);
            if (num >= 0)
            {
                selectedItem = list[num];
                if (flag)
                {
                    // Set before MarkNewlyAcquired, so a following OnInventoryChanged call skips
                    // the rebuild.
                    changeCausedByNewStatus = true;
                    PlayerInventory.MarkNewlyAcquired(selectedItem.uid, false);
                    SetProperty<bool>("InventoryItem" + num + ".IsNew", false);
                }
                global::WelreLia.Bot value2 = DataStoreManager.instance.GetValue<global::WelreLia.Bot>("Garage.SelectedBot.UID");
                global::WelreLia.Tint num2 = LoadoutHelper.Tint(value2);
                SetProperty<bool>("EnablePurchase", selectedItem.quantity == 0 && !(selectedItem.rmtc < 0));
                if (PlayerInventory.HasBot(value2))
                {
                    SetProperty<bool>("EnableEquip", selectedItem.quantity > 0);
                }
                if (selectedItem.uid == (int)num2)
                {
                    SetProperty<bool>("EnableEquip", false);
                }
            }
        }
        else
        {
            selectedItem = null;
            SetProperty<bool>("EnablePurchase", false);
            SetProperty<bool>("EnableEquip", false);
        }
    }

    /// <summary>
    /// Buys the current selection through the same confirmation popup as OnSkinPurchaseClicked, but
    /// passes no item name.
    /// </summary>
    private void OnPurchaseClicked()
    {
        if (selectedItem != null)
        {
            int uID = selectedItem.uid;
            if (mtx != null)
            {
                string fullUidName = UidUtils.GetFullUidName(uID);
                SKU skuByItemExternalId = mtx.GetSkuByItemExternalId("skins", fullUidName);
                if (skuByItemExternalId != null)
                {
                    UIPOSConfirmation.gameItemUID = uID;
                    UIPOSConfirmation.gameItemSKU = skuByItemExternalId;
                    EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(OnPurchaseConfirm));
                    IGameUI.OpenUIPOSConfirmation();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the lists unless the change came from clearing a new flag in OnSkinClicked; in both
    /// cases the flag is reset, so only one call is skipped.
    /// </summary>
    private void OnInventoryChanged()
    {
        if (!changeCausedByNewStatus)
        {
            UpdateItems();
        }
        changeCausedByNewStatus = false;
    }

    private void OnPurchaseConfirm(UIPOSConfirmation.TUUIEvent_ConfirmPurchase a)
    {
        UpdateItems();
    }

    /// <summary>
    /// Clears the previous IsEquipped flag. It then sends an equip event for a real tint, or an
    /// unequip event for the loadout tint when the built-in scheme is chosen. Finally it flags the
    /// active toggle as equipped, records its index and deselects it.
    /// </summary>
    public void OnEquipClicked()
    {
        if (selectedItem != null)
        {
            if (currentEquippedToggleIndex >= 0)
            {
                SetProperty<bool>("InventoryItem" + currentEquippedToggleIndex + ".IsEquipped", false);
            }
            global::WelreLia.Bot value = DataStoreManager.instance.GetValue<global::WelreLia.Bot>("Garage.SelectedBot.UID");
            int uID = selectedItem.uid;
            if (uID != -1)
            {
                EquipItemEvent tUUINetworkEvent = new EquipItemEvent();
                tUUINetworkEvent.botUID = (int)value;
                tUUINetworkEvent.itemUID = uID;
                EventDispatcher.instance.DispatchEvent(tUUINetworkEvent);
            }
            else
            {
                // For the built-in scheme, the current loadout tint UID is sent in a tint event
                // instead, unless there is none (the zero value).
                global::WelreLia.Tint num = LoadoutHelper.Tint(value);
                if (num != default(global::WelreLia.Tint))
                {
                    UnequipItemEvent tUUINetworkTintEvent = new UnequipItemEvent();
                    tUUINetworkTintEvent.botUID = (int)value;
                    tUUINetworkTintEvent.itemUID = (int)num;
                    EventDispatcher.instance.DispatchEvent(tUUINetworkTintEvent);
                }
            }
            SetProperty<bool>("EnableEquip", false);
            UIToggle activeToggle = UIToggle.GetActiveToggle(6);
            if ((bool)activeToggle)
            {
                // The toggle's name is also the property prefix, so InventoryItem3 sets
                // InventoryItem3.IsEquipped and records index 3.
                currentEquippedToggleIndex = GetIndexFromGameobjectName(activeToggle.gameObject);
                SetProperty<bool>(activeToggle.name + ".IsEquipped", true);
                if (activeToggle.value)
                {
                    activeToggle.value = false;
                }
            }
        }
    }

    /// <summary>
    /// Moves the IsEquipped flag to the inventory entry whose uid matches the bot's loadout tint. A
    /// tint value of 0 marks entry 0, the built-in scheme that UpdateItems adds first. If no entry
    /// matches, none is flagged.
    /// </summary>
    private void SetCurrentEquippedToggle()
    {
        if (currentEquippedToggleIndex >= 0)
        {
            SetProperty<bool>("InventoryItem" + currentEquippedToggleIndex + ".IsEquipped", false);
        }
        global::WelreLia.Bot value = DataStoreManager.instance.GetValue<global::WelreLia.Bot>("Garage.SelectedBot.UID");
        global::WelreLia.Tint num = LoadoutHelper.Tint(value);
        List<SkinPresentationData> list = null;
        list = m_InventoryItems;
        if ((int)num == 0)
        {
            currentEquippedToggleIndex = 0;
            SetProperty<bool>("InventoryItem0.IsEquipped", true);
            return;
        }
        for (int i = 0; i < m_InventoryItems.Count; i++)
        {
            if (list[i].uid == (int)num)
            {
                currentEquippedToggleIndex = i;
                SetProperty<bool>("InventoryItem" + i + ".IsEquipped", true);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first run of digits in the object's name as an int; int.Parse throws when the
    /// name has no digits.
    /// </summary>
    private int GetIndexFromGameobjectName(GameObject obj)
    {
        string value = Regex.Match(obj.name, "\\d+").Value;
        return int.Parse(value);
    }
}

/*
 * Shows one bot from the player's faction for purchase, together with the skins (tints) sold for
 * it. InternalStart reads the stored bot uid. RespawnBots picks the matching available bot and
 * spawns its prefab under the bot camera once its bundle has loaded. SetBotInfo writes name, stats
 * and price flags into TUUIDataStore. UpdateTintItems rebuilds the skin list and writes it out
 * under numbered keys. Each frame, InternalUpdate advances bundle loads and re-runs RespawnBots
 * when a prefab becomes ready. m_CurrentBotUID is set by SetBotInfo and read by the tint and
 * purchase code, so SetBotInfo must run before UpdateTintItems.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIShopBotPopup : TUUIBaseScene {
    /// <summary>
    /// Holds -1 when no available bot matches the stored uid. RespawnBots resets it before each
    /// search, and SetBotInfo bounds-checks it before using it as an index.
    /// </summary>
    private int m_selectedBotIndex = -1;
    /// <summary>
    /// Rebuilt on every UpdateTintItems call. Position j here matches the "Skins.ShopItem{j}" data
    /// keys and the digits in clicked widget names, so the list order is what links a click to an
    /// item.
    /// </summary>
    private List<ShopItem> m_ShopItems = new List<ShopItem>();
    private ShopItem selectedItem {
        get {
            return this.m_selectedItem;
        }
        // Assigning an item also tints the rendered bot with that item's two colours at once.
        set {
            this.m_selectedItem = value;
            this.ApplyTint(this.m_selectedItem.colorA, this.m_selectedItem.colorB);
        }
    }

    /// <summary>
    /// Spawned bots are parented under this camera. If it is null, AssignBotToCamera leaves the new
    /// instance unplaced.
    /// </summary>
    public Camera botCamera;
    public GameObject m_ASyncLoadingSpinner;
    public Vector3 botSpawnPosition;
    public GameObject m_statsobj;
    public UIToggle skinsToggle;

    /// <summary>
    /// Tracks the spinner state, so Show and Hide only touch the spinner when the state actually
    /// changes.
    /// </summary>
    private bool loadingMessageIsShown;
    /// <summary>
    /// The uid of the bot whose details SetBotInfo last wrote. It keeps its previous value (0 at
    /// first) when SetBotInfo finds no bot data.
    /// </summary>
    private int m_CurrentBotUID;
    private GameObject spawnedBot;
    /// <summary>
    /// Records what is meant to be on screen. RespawnBots compares prefabName to decide whether the
    /// current instance must be replaced, and InternalUpdate uses it to pick which bundle loads
    /// first.
    /// </summary>
    private TVisibleBot visibleBot;
    protected struct TVisibleBot {
        public string prefabName;
        public int botUID;
        /// <summary>
        /// When both colours have values, SetTints uses them in place of the loadout or default
        /// colours. Creating a new TVisibleBot clears them.
        /// </summary>
        public Nullable<Color> locallySelectedColourA;
        public Nullable<Color> locallySelectedColourB;
    }

    public UITexture texture;
    private ShopItem m_selectedItem;

    protected override void InternalStart() {
        // Removed again in InternalOnDestroy.
        EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnClose>(this, this.OnClose);

        // Tab value 1 restores the skins tab. This happens before the onChange handler is added,
        // so the restore does not reach SkinsClicked, and the tint list is built explicitly below
        // instead.
        if (TUUIDataStore.instance.GetValue<int>("Shop.BotPopupTab") == 1) {
            this.skinsToggle.startsActive = true;
            this.skinsToggle.value = true;
        }
        EventDelegate.Add(this.skinsToggle.onChange, this.SkinsClicked);
        // Order matters: RespawnBots chooses the bot index, SetBotInfo turns it into
        // m_CurrentBotUID, and UpdateTintItems reads that uid.
        this.RespawnBots();
        this.SetBotInfo();
        this.UpdateTintItems();
    }

    private void OnClose(TUUIScene.TUUIEvent_SceneEvent sceneEvent) {
        // Close events arrive for every scene, so only this popup's own close clears its state.
        if (sceneEvent.gameObject == this.gameObject) {
            EventDelegate.Remove(this.skinsToggle.onChange, this.SkinsClicked);      
            TUUIDataStore.instance.SetValue<bool>("Shop.BotPopupOpen", false);
            return;
        }
    }

    private void SkinsClicked() {
        UIToggle toggle = UIToggle.current;
        // onChange fires both when the toggle turns on and when it turns off. Only turning the
        // skins tab on rebuilds the tint list.
        if (!toggle || !toggle.value) {
            return;
        }
        this.UpdateTintItems();
    }

    protected override void InternalOnDestroy() {
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnClose>(new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnClose>(this.OnClose));
    }

    protected override void InternalUpdate() {
        // Does nothing while no UI root exists.
        if (!(TUUIRoot.instance != null)) {
            return;
        }
        Faction factionClient = IGameUI.GetFactionClient(null);
        HangarLogicHandler.TAvailableBot[] availableBots = HangarLogicHandler.GetAvailableBots(factionClient);
        for (int i = 0; i < availableBots.Length; i++) {
            HangarLogicHandler.TAvailableBot tAvailableBot = availableBots[i];
            // Only bots whose bundle has already been started are advanced here. New bundles are
            // begun by RespawnBots.
            if (!(tAvailableBot.bundle != null)) {
                continue;
            }
            // The visible bot's bundle gets 60001 against 60000 for the rest, so it loads ahead of
            // them. Passing true makes a newly ready prefab trigger RespawnBots, which then
            // instantiates it.
            int priority = (availableBots[i].prefabName == this.visibleBot.prefabName ? 60001 : 60000);
            this.AdvanceBundleLoad(tAvailableBot, priority, true);
        }
    }

    /// <summary>
    /// Refreshes price, ownership and skin flags, for example after a purchase changes the
    /// inventory.
    /// </summary>
    private void OnInventoryChanged() {
        this.SetBotInfo();
        this.UpdateTintItems();
    }

    public void OnCancelClicked() {
        // Closes by scene name. The resulting close event reaches OnClose.
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIShopBotPopup", false), true);
    }

    private void ShowLoadingMessage() {
        if (!this.loadingMessageIsShown) {
            this.loadingMessageIsShown = true;
            if (this.m_ASyncLoadingSpinner != null) {
                this.m_ASyncLoadingSpinner.SetActive(true);
            }
        }
    }

    private void HideLoadingMessage() {
        if (this.loadingMessageIsShown) {
            this.loadingMessageIsShown = false;
            if (this.m_ASyncLoadingSpinner != null) {
                this.m_ASyncLoadingSpinner.SetActive(false);
            }
        }
    }

    private void RespawnBots() {
        // Reset first, so a stored uid with no match leaves -1 and the method returns early. An
        // UNKNOWN faction skips straight to SetTints.
        this.m_selectedBotIndex = -1;
        Faction factionClient = IGameUI.GetFactionClient(null);
        if (factionClient != Faction.UNKNOWN) {
            HangarLogicHandler.TAvailableBot[] availableBots = HangarLogicHandler.GetAvailableBots(factionClient);
            // The first available bot whose uid equals the stored value wins.
            WelreLia.Bot selectedBotUID = (WelreLia.Bot)TUUIDataStore.instance.GetValue<int>("Shop.SelectedItem.BotUID");
            for (int i = 0; i < availableBots.Length; i++) {
                if (availableBots[i].botUID == selectedBotUID) {
                    this.m_selectedBotIndex = i;
                    break;
                }
            }
            if (this.m_selectedBotIndex == -1) {
                return;
            }
            this.SetBotInfo();
            HangarLogicHandler.TAvailableBot tAvailableBot = null;
            GameObject botPrefab = null;
            // Here the array is non-empty, since a matching index was found above.
            if (availableBots != null && availableBots.Length > 0) {
                tAvailableBot = availableBots[this.m_selectedBotIndex];
            }
            // Switching to a different prefab destroys the old instance and clears visibleBot,
            // including any local colours. The same prefab keeps its existing instance.
            if (tAvailableBot == null || this.visibleBot.prefabName != tAvailableBot.prefabName) {
                if (this.spawnedBot != null) {
                    UnityEngine.Object.Destroy(this.spawnedBot.gameObject);
                    this.spawnedBot = null;
                }
                this.visibleBot = new TVisibleBot();
            }
            if (tAvailableBot != null) {
                this.visibleBot.prefabName = tAvailableBot.prefabName;
                this.visibleBot.botUID = (int)tAvailableBot.botUID;
                // No respawn is requested here because this method goes on to use whatever prefab
                // is ready now. If none is ready yet, the spinner shows, and InternalUpdate's
                // later load calls back with respawn set to true.
                this.AdvanceBundleLoad(tAvailableBot, 60001, false);
                botPrefab = tAvailableBot.m_botPrefab;
            } else {
                this.visibleBot.prefabName = string.Empty;
                this.visibleBot.botUID = -1;
            }
            // Instantiates only when nothing is spawned, so re-running with the same prefab never
            // creates a second copy.
            if (this.spawnedBot == null) {
                if (!string.IsNullOrEmpty(this.visibleBot.prefabName)) {
                    if (botPrefab != null) {
                        this.HideLoadingMessage();
                        this.spawnedBot = UnityEngine.Object.Instantiate(botPrefab) as GameObject;
                    } else {
                        this.ShowLoadingMessage();
                    }
                }
                if (this.spawnedBot != null) {
                    this.spawnedBot.name = this.visibleBot.prefabName;
                    UIBotNew component = this.spawnedBot.GetComponent<UIBotNew>();
                    if (component != null) {
                        component.botUID = (WelreLia.Bot)this.visibleBot.botUID;
                        component.Initialise(this.m_selectedBotIndex, false, true);
                    }
                    this.AssignBotToCamera(this.spawnedBot.transform, this.botCamera);
                }
            }
            // Points the texture's SpinWithMouse at the bot, so dragging on the texture turns it.
            if (this.spawnedBot != null) {
                UITexture uITexture = this.texture;
                if (uITexture != null) {
                    SpinWithMouse component1 = uITexture.GetComponent<SpinWithMouse>();
                    if (component1 != null) {
                        component1.enabled = true;
                        component1.target = this.spawnedBot.transform;
                    }
                }
            }
        }
        // Runs even when nothing was spawned; SetTints does nothing without a rendered bot.
        this.SetTints();
        if (this.spawnedBot != null) {
            UIBotNew uIBotNew = this.GetRenderedUIBot();
            if (uIBotNew != null) {
                // The fanfare plays on every call that ends with a bot present, including the
                // re-runs triggered by finished bundle loads.
                uIBotNew.PlayFanfare();
            }
        }
    }

    private void AssignBotToCamera(Transform botTransform, Camera camera) {
        if (camera != null) {
            GameObjectExtensions.SetLayerRecursive(botTransform.gameObject, camera.gameObject.layer);
            botTransform.parent = camera.transform;
            botTransform.localPosition = this.botSpawnPosition;
            // Rotate adds 180 degrees about Y to the instance's current rotation. This method is
            // called once per new instance.
            botTransform.localScale = Vector3.one * 100f;
            botTransform.Rotate(0f, 180f, 0f);
        }
    }

    private void AdvanceBundleLoad(HangarLogicHandler.TAvailableBot availableBot, int priority, bool respawnWhenLoaded) {
        if (availableBot.bundle == null) {
            // The bundle path is "HangarPrefabs/" followed by the string form of botUID. The
            // bundle is stored on the entry passed in.
            availableBot.bundle = BundleLoader.LoadAsync(this, string.Concat("HangarPrefabs/", availableBot.botUID), priority);
        } else {
            // An existing bundle only has its priority updated, so InternalUpdate can re-rank
            // loads every frame.
            availableBot.bundle.Priority = priority;
        }
        GameObject gameObject;
        // Once the bundle reports the prefab ready, it is cached on the entry and later calls skip
        // loading. The RespawnBots call from here calls back with respawnWhenLoaded false, so it
        // does not recurse further.
        if (availableBot.m_botPrefab == null && availableBot.bundle.LoadPrefabAsync(availableBot.prefabName, out gameObject)) {
            availableBot.m_botPrefab = gameObject;
            if (respawnWhenLoaded) {
                this.RespawnBots();
            }
        }
    }

    private void SetBotInfo() {
        int botIndex = this.m_selectedBotIndex;
        Faction factionClient = IGameUI.GetFactionClient(null);
        if (factionClient == Faction.UNKNOWN) {
            return;
        }
        BotData botData = null;
        HangarLogicHandler.TAvailableBot[] availableBots = HangarLogicHandler.GetAvailableBots(factionClient);
        // An index of -1 or one out of range leaves botData null, and then nothing is written.
        if (availableBots != null && botIndex >= 0 && botIndex < availableBots.Length) {
            botData = availableBots[botIndex].m_botData;
        }
        if (botData != null) {
            int discount = 0;
            this.m_CurrentBotUID = (int)botData.m_uid;
            TUUIDataStore.instance.SetValue<string>("ShopBotPopup.BotName", LocalizedString.New(botData._localisedNameTextID, new object[0]).ToString());
            HangarLogicHandler.SetupBotWeaponInfo(botData);
            HangarLogicHandler.SetupBotClassInfo(botData);
            HangarLogicHandler.SetupBotDifficultyInfo(botData);
            HangarLogicHandler.SetupBotPassiveInfo(botData);
            HangarLogicHandler.SetupBotBioInfo(botData);
            HangarLogicHandler.SetupBotEquipmentInfo(botData);
            HangarLogicHandler.SetStatWidgetTooltipData();
            this.SetStatsInfo(botData);
            MarketplaceCatalog pointOfSale = null;
            // -1 marks "no catalogue price" and stays in place when there is no point of sale or
            // no SKU.
            int price = -1;
            int originalPrice = -1;
            if (this.mtx != null) {
                pointOfSale = this.mtx.GetPointOfSale("catalogue");
            }
            if (pointOfSale != null) {
                string fullUidName = WelreLia.UidUtils.GetFullUidName(this.m_CurrentBotUID);
                MTXSku skuByItemExternalId = pointOfSale.GetSkuByItemExternalId(fullUidName);
                if (skuByItemExternalId != null) {
                    // Prices are floored: an amount of 9.5 becomes 9. Discount is original minus
                    // price, so an original of 12 and a price of 9 give 3.
                    price = Mathf.FloorToInt((float)skuByItemExternalId.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
                    originalPrice = Mathf.FloorToInt((float)skuByItemExternalId.GetPriceStrategyByCurrency(MTXCurrency.RMTC).OriginalAmount.Value);
                    discount = originalPrice - price;
                }
            }
            bool ownsBot = PlayerInventory.HasItem(this.m_CurrentBotUID);
            bool purchasable = !ownsBot;
            // A missing price blocks purchase even when the bot is not owned. Both price flags are
            // then false, and "Shop.Price" shows "-1".
            if (price == -1) {
                purchasable = false;
            }
            TUUIDataStore.instance.SetValue<bool>("Shop.Purchasable", purchasable);
            // When purchasable, exactly one price flag is true. A discount of 0 or less shows the
            // plain price, and 3 shows the sale price.
            TUUIDataStore.instance.SetValue<bool>("Shop.ShowNotOnSalePrice", (purchasable ? discount < 1 : false));
            TUUIDataStore.instance.SetValue<bool>("Shop.ShowOnSalePrice", (!purchasable ? false : discount > 0));
            TUUIDataStore.instance.SetValue<bool>("Shop.Owned", ownsBot);
            TUUIDataStore.instance.SetValue<string>("Shop.BotName", TextManager.Text(botData.LocalisedNameTextID));
            TUUIDataStore.instance.SetValue<string>("Shop.BotClass", HangarLogicHandler.GetClassString(botData.m_BotClassIcon));
            TUUIDataStore.instance.SetValue<string>("Shop.Price", price.ToString());
            TUUIDataStore.instance.SetValue<string>("Shop.OriginalPrice", originalPrice.ToString());
        }
    }

    private void SetStatsInfo(BotData botData) {
        if (!(botData != null) || this.m_statsobj == null) {
            return;
        }
        StatsMeshGenerator component = this.m_statsobj.GetComponent<StatsMeshGenerator>();
        if (component != null) {
            float mOAScore = botData.m_OA_Score;
            float mOSScore = botData.m_OS_Score;
            float mUAScore = botData.m_UA_Score;
            float mUSScore = botData.m_US_Score;
            float mDAScore = botData.m_DA_Score;
            float mDSScore = botData.m_DS_Score;
            component.SetStats(mOAScore, mOSScore, mUAScore, mUSScore, mDAScore, mDSScore);
            // Each category is the sum of its two scores times 5, rounded. For example 0.8 + 0.6
            // gives 7, and a pair summing to 2 gives 10.
            int offensive = Mathf.RoundToInt((mOAScore + mOSScore) * 5f);
            int defensive = Mathf.RoundToInt((mDAScore + mDSScore) * 5f);
            int utility = Mathf.RoundToInt((mUAScore + mUSScore) * 5f);
            this.SetProperty<string>("OutOf10.Offensive", offensive.ToString(), false);
            this.SetProperty<string>("OutOf10.Defensive", defensive.ToString(), false);
            this.SetProperty<string>("OutOf10.Utility", utility.ToString(), false);
        }
    }

    private void SetTints() {
        TintData item;
        UIBotNew rendererdUIBot = this.GetRenderedUIBot();
        if (rendererdUIBot != null) {
            // Order of choice: local colours if both are set, then the loadout's tint when its id
            // is above 0 and resolves to TintData, then the bot's default two-tone colours, and
            // otherwise no tint.
            if (!this.visibleBot.locallySelectedColourA.HasValue || !this.visibleBot.locallySelectedColourB.HasValue) {
                LoadOut loadOut = LoadoutHelper.GetLoadOut(rendererdUIBot.botUID);
                if (loadOut != null && (int)loadOut.tint > 0) {
                    item = GameItemDatabase.GetItem((int)loadOut.tint) as TintData;
                    if (item != null) {
                        rendererdUIBot.SetTint(item.GetColourA(), item.GetColourB());
                        return;
                    }
                }
                BotData botDatum = GameItemDatabase.GetItem((int)rendererdUIBot.botUID) as BotData;
                if (botDatum != null) {
                    rendererdUIBot.SetTint(botDatum.botColours.twoToneColourA, botDatum.botColours.twoToneColourB);
                    return;
                }
                rendererdUIBot.RemoveTint();
                return;
            }
            // Both values were checked by the condition above, so GetValueOrDefault returns the
            // chosen colours.
            rendererdUIBot.SetTint(this.visibleBot.locallySelectedColourA.GetValueOrDefault(), this.visibleBot.locallySelectedColourB.GetValueOrDefault());
        }
    }

    /// <summary>
    /// Used by the selectedItem setter. Does nothing when no bot with UIBotNew is spawned.
    /// </summary>
    private void ApplyTint(Color colourA, Color colourB) {
        UIBotNew rendererdUIBot = this.GetRenderedUIBot();
        if (rendererdUIBot != null) {
            rendererdUIBot.SetTint(colourA, colourB);
        }
    }

    /// <summary>
    /// Returns null when nothing is spawned or the instance lacks UIBotNew.
    /// </summary>
    private UIBotNew GetRenderedUIBot() {
        UIBotNew component = null;
        GameObject gameObject = this.spawnedBot;
        if (gameObject != null) {
            component = gameObject.GetComponent<UIBotNew>();
        }
        return component;
    }

    private void OnPurchaseClicked(GameObject sender) {
        if (PlayerInventory.HasItem(this.m_CurrentBotUID)) {
            Debug.LogWarning("Attempting to buy bot: " + this.m_CurrentBotUID.ToString() + " , but we already own it...!");
            return;
        }
        WelreLia.Bot mCurrentBotUID = (WelreLia.Bot)this.m_CurrentBotUID;

        string fullUidName = WelreLia.UidUtils.GetFullUidName((int)mCurrentBotUID);
        // Bots are looked up in the "catalogue" point of sale, using the full uid name as the
        // external id.
        MTXSku skuByItemExternalId = this.mtx != null ? this.mtx.GetSkuByItemExternalId("catalogue", fullUidName) : null;
        if (skuByItemExternalId != null) {
            UIPOSConfirmation.gameItemUID = (int)mCurrentBotUID;
            UIPOSConfirmation.gameItemSKU = skuByItemExternalId;
            // The item and SKU are passed to the confirmation popup through static fields. The
            // listener added here is removed by the handler when the first confirmation event
            // arrives.
            EventDispatcher.instance.AddEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(this, new EventDispatcher.EventDelegate<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(this.OnBotPurchaseConfirmed));
            IGameUI.OpenUIPOSConfirmation();
        }
    }

    private void OnBotPurchaseConfirmed(UIPOSConfirmation.TUUIEvent_ConfirmPurchase purchaseEvent) {
        // Unregisters before checking bConfirmed, so each registration handles exactly one event,
        // whether confirmed or declined.
        EventDispatcher.instance.RemoveEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(new EventDispatcher.EventDelegate<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(this.OnBotPurchaseConfirmed));
        if (purchaseEvent.bConfirmed) {
            TUUIDataStore.instance.SetValue<bool>("Garage.SelectedBot.Owned", true);
            if (this.spawnedBot != null) {
                UIBotNew rendererdUIBot = this.GetRenderedUIBot();
                if (rendererdUIBot != null) {
                    rendererdUIBot.PlayPurchaseConfirmed();
                }
            }
        }
    }

    private void AddDefaultShopItem(WelreLia.Bot botUID) {
        BotData item = GameItemDatabase.GetItem((int)botUID) as BotData;
        if (item != null) {
            // Builds the free default skin that opens every tint list, at index 0.
            ShopItem shopItem = new ShopItem();
            // The default skin has uid -1 and is marked free. Its price fields are left as ShopItem's
            // own defaults.
            shopItem.uid = -1;
            shopItem.quantity = 1;
            shopItem.isFree = true;
            int valueOrDefault = TUUIDataStore.instance.GetValue<int>("Garage.SelectedBot.Index");
            // Forms the text key prefix from the garage index. For example, index 7 gives "A007",
            // so the keys become "A007Tint1Name" and "A007Tint1Desc".
            string str = "A" + valueOrDefault.ToString("D3");
            shopItem.name = TextLookup.Localize(string.Concat(str, "Tint1Name"));
            shopItem.description = TextLookup.Localize(string.Concat(str, "Tint1Desc"));
            shopItem.colorA = item.botColours.twoToneColourA;
            shopItem.colorB = item.botColours.twoToneColourB;
            this.m_ShopItems.Add(shopItem);
        }
    }

    private void UpdateTintItems() {
        bool owned;
        bool showPrice;
        this.m_ShopItems.Clear();
        bool ownsBot = false;
        WelreLia.Bot currentBotUID = (WelreLia.Bot)this.m_CurrentBotUID;
        // Skins are shown as purchasable or owned only when the bot itself is in the inventory.
        if (PlayerInventory.ItemCount((int)currentBotUID) > 0) {
            ownsBot = true;
        }
        // NumericName forms the text keys for tint names below.
        string numericName = GameItemDatabase.GetItem<BotData>((int)currentBotUID).NumericName;
        this.AddDefaultShopItem(currentBotUID);
        TintData[] tintDataArray = GameItemDatabase.GetItemsInSection<TintData>(typeof(WelreLia.Tint));
        // Counts matching tints from 1, in database order. It advances for every matching tint,
        // whether or not that tint is listed. For example, the second matching tint looks up
        // NumericName + "Tint2Name".
        int tintIndex = 1;
        for (int i = 0; i < tintDataArray.Length; i++) {
            TintData tintDatum = tintDataArray[i];
            if (tintDatum != null && tintDatum.m_botuid == (int)currentBotUID) {
                ShopItem shopItem = new ShopItem();
                shopItem.uid = tintDatum.GetItemUID();
                // Quantity is 0 when netUser is null, so such tints are never owned.
                shopItem.quantity = (this.netUser != null ? PlayerInventory.ItemCount(shopItem.uid) : 0);
                TextID unassigned = TextID.Unassigned;
                // A text key that cannot be parsed gives an empty name.
                if (Public.TryParse<TextID>(unassigned, string.Concat(numericName, "Tint", tintIndex, "Name"), out unassigned)) {
                    shopItem.name = TextManager.Text(unassigned);
                }
                else {
                    shopItem.name = string.Empty;
                }
                tintIndex++;
                shopItem.description = TextManager.Text(tintDatum.GetLocalisedDescriptionTextID());
                shopItem.colorA = tintDatum.GetColourA();
                shopItem.colorB = tintDatum.GetColourB();
                // -1 means no price was found. It stays when the point of sale or SKU is missing.
                shopItem.rmtc = -1;
                if (this.mtx != null) {
                    MarketplaceCatalog cvss = this.mtx.GetPointOfSale("skins");
                    if (cvss != null) {
                        string fullUidName = WelreLia.UidUtils.GetFullUidName(tintDatum.GetItemUID());
                        MTXSku skuByItemExternalId = cvss.GetSkuByItemExternalId(fullUidName);
                        if (skuByItemExternalId != null) {
                            shopItem.rmtc = Mathf.FloorToInt((float)skuByItemExternalId.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
                            // The discount is floored after subtracting. An original of 15.5 with
                            // an rmtc of 10 gives floor(5.5) = 5.
                            shopItem.discount = Mathf.FloorToInt((float)skuByItemExternalId.GetPriceStrategyByCurrency(MTXCurrency.RMTC).OriginalAmount.Value - shopItem.rmtc);
                        }
                        else {
                            shopItem.isAvailable = false;
                        }
                    }
                    else {
                        shopItem.isAvailable = false;
                    }
                }
                else {
                    shopItem.isAvailable = false;
                }
                // Listed for sale only with a SKU and a price above 1.
                if (shopItem.isAvailable && shopItem.rmtc > 1) {
                    this.m_ShopItems.Add(shopItem);
                }
                // Free tints are listed with isFree set.
                if (tintDatum.m_bFreeTint) {
                    shopItem.isFree = true;
                    this.m_ShopItems.Add(shopItem);
                }
            }
        }
        // The count is written first, so the grid knows how many "Skins.ShopItem{j}" entries
        // follow.
        TUUIDataStore.instance.SetValue<int>("Skins.ShopGrid.ItemsCount", this.m_ShopItems.Count);
        for (int j = 0; j < this.m_ShopItems.Count; j++) {
            ShopItem item = this.m_ShopItems[j];
            string prefix = string.Concat("Skins.ShopItem", j.ToString());
            TUUIDataStore.instance.SetValue<string>(string.Concat(prefix, ".Name"), item.name);
            TUUIDataStore.instance.SetValue<string>(string.Concat(prefix, ".Description"), item.description);
            TUUIDataStore.instance.SetValue<Color>(string.Concat(prefix, ".ColorA"), item.colorA);
            TUUIDataStore.instance.SetValue<Color>(string.Concat(prefix, ".ColorB"), item.colorB);
            TUUIDataStore.instance.SetValue<string>(string.Concat(prefix, ".Price"), item.rmtc.ToString());
            // The original price is rebuilt as rmtc plus discount; 10 and 5 give "15".
            TUUIDataStore.instance.SetValue<string>(string.Concat(prefix, ".OriginalPrice"), (item.rmtc + item.discount).ToString());
            TUUIDataStore.instance.SetValue<bool>(string.Concat(prefix, ".Draggable"), false);

            // Purchasable needs a known price, the bot owned, and none of this tint held.
            bool purchasable = item.rmtc >= 0 && ownsBot && item.quantity <= 0;
            TUUIDataStore.instance.SetValue<bool>(string.Concat(prefix, ".Purchasable"), purchasable);
            TUUIDataStore.instance.SetValue<string>(string.Concat(prefix, ".Count"), string.Empty);
            TUUIDataStore.instance.SetValue<string>(string.Concat(prefix, ".CurrencyIcon"), "Icon_Relic");
            if (ownsBot) {
                owned = item.quantity > 0;
            }
            else {
                owned = false;
            }
            TUUIDataStore.instance.SetValue<bool>(string.Concat(prefix, ".Owned"), owned);
            // A price shows only for a non-free tint that is not held. The discount then decides
            // which of the two price flags carries it.
            if (!item.isFree) {
                showPrice = item.quantity > 0 ? false : true;
            }
            else {
                showPrice = false;
            }
            TUUIDataStore.instance.SetValue<bool>(string.Concat(prefix, ".ShowNotOnSalePrice"), (item.discount < 1 ? showPrice : false));
            TUUIDataStore.instance.SetValue<bool>(string.Concat(prefix, ".ShowOnSalePrice"), (item.discount > 0 ? showPrice : false));
            // The free badge shows only while the bot itself is not owned.
            TUUIDataStore.instance.SetValue<bool>(string.Concat(prefix, ".IsFree"), (!item.isFree ? false : !ownsBot));
            // Unavailable items, those without a point of sale or SKU, get an error tooltip.
            if (!item.isAvailable) {
                this.SetProperty<bool>(string.Concat(prefix, ".EnableTooltip"), true, false);
                this.SetProperty<string>(string.Concat(prefix, ".TooltipHeader"), "Error", false);
                this.SetProperty<string>(string.Concat(prefix, ".TooltipBody"), TextManager.Text(TextID.MTXStoreUnavailable), false);
            }
            else {
                this.SetProperty<bool>(string.Concat(prefix, ".EnableTooltip"), false, false);
            }
        }
    }

    private void OnSkinPurchaseClicked(GameObject sender) {
        // The first run of digits in the widget name is the list position, so "ShopItem3" maps to
        // m_ShopItems[3].
        int num = int.Parse(System.Text.RegularExpressions.Regex.Match(sender.name, "\\d+").Value);
        int item = this.m_ShopItems[num].uid;

        if (this.mtx != null) {
            string fullUidName = WelreLia.UidUtils.GetFullUidName(item);
            // Skins are looked up in the "skins" point of sale. Unlike a bot purchase, no
            // confirmation listener is added here.
            MTXSku skuByItemExternalId = this.mtx.GetSkuByItemExternalId("skins", fullUidName);
            if (skuByItemExternalId != null) {
                UIPOSConfirmation.gameItemUID = item;
                UIPOSConfirmation.gameItemSKU = skuByItemExternalId;
                UIPOSConfirmation.itemName = this.m_ShopItems[num].name;
                IGameUI.OpenUIPOSConfirmation();
            }
        }

    }

    private void OnSkinClicked(GameObject sender) {
        List<ShopItem> cjkbs = null;
        cjkbs = this.m_ShopItems;

        int num = int.Parse(System.Text.RegularExpressions.Regex.Match(sender.name, "\\d+").Value);
        // A parsed index outside the list is ignored.
        if (cjkbs.Count > num && num >= 0) {
            this.selectedItem = cjkbs[num];
            // Purchase is enabled for an unheld item with a price of 0 or more. Equip is enabled
            // once at least one is held.
            this.SetProperty<bool>("EnablePurchase", this.selectedItem.quantity == 0 && !(this.selectedItem.rmtc < 0), false);
            this.SetProperty<bool>("EnableEquip", this.selectedItem.quantity > 0, false);
        }
    }

    private void OnBotTextureClick(GameObject sender) {
        if (sender != null) {
            UIBotNew rendererdUIBot = this.GetRenderedUIBot();
            // A new transform starts only while none is already running.
            if (rendererdUIBot != null && !rendererdUIBot.IsTransforming()) {
                rendererdUIBot.InitiateTransform();
            }
        }
    }

    public void StartVideo() {
        // botUID is -1 after RespawnBots found no available bot entry.
        if (this.visibleBot.botUID < 0) {
            return;
        }
        WelreLia.Bot botUID = (WelreLia.Bot)this.visibleBot.botUID;
        BotData item = GameItemDatabase.GetItem<BotData>((int)botUID);
        // The bot's enum name serves as the video identifier.
        UIPopupHelper.ShowVideoPopup(botUID.ToString(), item.LocalisedNameTextID, false);
    }
}

/*
 * Shows a shop bundle popup: it fills the pack's title, price and contents from the data store and
 * the marketplace, shows the bundled bot's info and stats, and renders that bot's 3D model under a
 * dedicated camera. SetPackInfo must run before RespawnBots, because it sets m_CurrentBotUID and
 * the TintItem colours that RespawnBots and SetBotInfo read. Bot prefabs arrive through
 * asynchronous bundle loads. InternalUpdate keeps raising their priority each frame, and when a
 * prefab finishes, AdvanceBundleLoad calls RespawnBots again, swapping the loading spinner for the
 * spawned model. Buying goes either through a confirmation popup or straight to a web lightbox,
 * and closing that lightbox closes this scene.
 */
using System;
using System.Linq;
using UnityEngine;

public class UIShopBundles : TUUIBaseScene
{
    /// <summary>
    /// Records which bot the spawned model stands for; RespawnBots compares its prefabName with the
    /// requested bot's to decide whether the existing model can be kept.
    /// </summary>
    protected struct TVisibleBot
    {
        public string prefabName;
        public int botUID;
        public Color? locallySelectedColourA;
        public Color? locallySelectedColourB;
    }

    private GameObject spawnedBot;
    public Camera botCamera;
    public GameObject m_ASyncLoadingSpinner;
    public Vector3 botSpawnPosition;
    public GameObject m_statsobj;
    private TVisibleBot visibleBot;
    /// <summary>
    /// Lets Show/HideLoadingMessage act only on a change of state, so the spinner is toggled once
    /// per transition.
    /// </summary>
    private bool loadingMessageIsShown;
    /// <summary>
    /// Set by SetPackInfo from the data store; RespawnBots, SetBotInfo and the price lookup all
    /// select their bot by this value.
    /// </summary>
    private int m_CurrentBotUID;
    public UITexture texture;

    protected override void InternalStart()
    {
        // Paired with the removal in InternalOnDestroy, so the handler is not called on a
        // destroyed scene.
        ClientApplication.instance.OnLightboxClose += OnLightboxClose;

        var faction = IGameUI.GetFactionClient(this.netUser);
        if (faction == Faction.AUTOBOT)
        {
            this.SetProperty("Autobot", true);
        }
        else
        {
            // Every faction other than AUTOBOT, including UNKNOWN, sets the property to false.
            this.SetProperty("Autobot", false);
        }

        SetPackInfo();
        RespawnBots();
    }

    protected override void InternalOnDestroy()
    {
        ClientApplication.instance.OnLightboxClose -= OnLightboxClose;
    }

    /// <summary>
    /// Only bundles that have already been started (bundle not null) are advanced here, and passing
    /// true makes a newly finished prefab trigger RespawnBots.
    /// </summary>
    protected override void InternalUpdate()
    {
        if (TUUIRoot.instance != null)
        {
            var myFaction = IGameUI.GetFactionClient(null);
            var availableBots = HangarLogicHandler.GetAvailableBots(myFaction);
            foreach (var bot in availableBots)
            {
                if (bot.bundle != null)
                {
                    // The visible bot's bundle gets 60001, one above the others and the same value
                    // RespawnBots uses, so its load is favoured.
                    var priority = (bot.prefabName == visibleBot.prefabName) ? 60001 : 60000;
                    AdvanceBundleLoad(bot, priority, true);
                }
            }
        }
    }

	public void OnCancelClicked()
	{
		var myEvent = new TUUIRoot.TUUIEvent_CloseScene(this.gameObject.name);
		TUUIRoot.instance.DispatchEvent(myEvent);
	}


    /// <summary>
    /// Does nothing while the faction is UNKNOWN. When no model exists yet, it spawns only once the
    /// prefab is loaded and shows the spinner until then, then reapplies the spin target and tint
    /// on every call that has a model.
    /// </summary>
    void RespawnBots()
    {
        var myFaction = IGameUI.GetFactionClient(netUser);
        if (myFaction != Faction.UNKNOWN)
        {
            var availableBots = HangarLogicHandler.GetAvailableBots(myFaction);
            SetBotInfo();

			// Yields null when m_CurrentBotUID is not among this faction's available bots.
			var botToRespawn = availableBots.Where(a => (int)a.botUID == m_CurrentBotUID).FirstOrDefault();
			var prefabToInstantiate = (GameObject)null;

            // The model is kept when the same prefab is requested again, for example when a prefab
            // load triggers this method a second time.
            if (botToRespawn == null || visibleBot.prefabName != botToRespawn.prefabName)
            {
                if (spawnedBot != null)
                {
                    GameObject.Destroy(spawnedBot.gameObject);
                    spawnedBot = null;
                }

                // The reset also zeroes botUID, which is reassigned just below.
                visibleBot = new TVisibleBot();
            }

            if (botToRespawn != null)
            {
                visibleBot.prefabName = botToRespawn.prefabName;
                visibleBot.botUID = (int)botToRespawn.botUID;

                // Passing false stops AdvanceBundleLoad from calling back into this method;
                // m_botPrefab is read right after, so a prefab that finishes during this call is
                // used at once.
                AdvanceBundleLoad(botToRespawn, 60001, false);
                prefabToInstantiate = botToRespawn.m_botPrefab;
            }
            else
            {
                visibleBot.prefabName = String.Empty;
                // -1 means no bot, which StartVideo checks for.
                visibleBot.botUID = -1;
            }

            if (spawnedBot == null)
            {
                if (!String.IsNullOrEmpty(visibleBot.prefabName))
                {
                    // While the prefab is still loading, the spinner stays up and InternalUpdate's
                    // polling brings control back here once it arrives.
                    if(prefabToInstantiate == null)
                        ShowLoadingMessage();
                    else
                    {
                        HideLoadingMessage();
                        spawnedBot = GameObject.Instantiate(prefabToInstantiate) as GameObject;
                    }
                }

                if (spawnedBot != null)
                {
                    spawnedBot.name = visibleBot.prefabName;

                    UIBotNew botScript = spawnedBot.GetComponent<UIBotNew>();
                    if (botScript != null)
                    {
                        botScript.botUID = (WelreLia.Bot)visibleBot.botUID;
                        bool initialSlice = false;
                        // botToRespawn is non-null here, because prefabName is only non-empty when
                        // it was copied from that bot.
                        botScript.Initialise(availableBots.ToList().IndexOf(botToRespawn), initialSlice, true);
                    }

                    AssignBotToCamera(spawnedBot.transform, botCamera);
                }
            }

            // Runs whether the model was just spawned or kept, so the spin target and tint are
            // applied again each time.
            if (spawnedBot != null)
            {
                //assign bot texture to automatically spin
                UITexture texture = this.texture;
                if (texture != null)
                {
                    SpinWithMouse script = texture.GetComponent<SpinWithMouse>();
                    if (script != null)
                    {
                        script.enabled = true;
                        script.target = spawnedBot.transform;
                    }
                }

                //apply tint to bot.
                var textureColorA = GetProperty<Color>("TintItem.ColourA");
                var textureColorB = GetProperty<Color>("TintItem.ColourB");
                UIBotNew bot = GetRenderedUIBot();
                print("Spawned bot: " + spawnedBot.name);
                if (bot != null)
                {
                    bot.SetTint(textureColorA, textureColorB);
                }
            }
        }
    }

    /// <summary>
    /// Setting the camera's layer on the whole hierarchy and parenting the model to the camera
    /// places it at botSpawnPosition in camera space, scaled by 100 and turned half a turn about Y;
    /// with no camera nothing is changed.
    /// </summary>
    void AssignBotToCamera(Transform botTransform, Camera botCamera)
    {
        if (botCamera != null)
        {
            botTransform.gameObject.SetLayerRecursive(botCamera.gameObject.layer);
            botTransform.transform.parent = botCamera.transform;
            botTransform.localPosition = botSpawnPosition;
            botTransform.localScale = Vector3.one * 100;
            botTransform.Rotate(0, 180, 0);
        }
    }


    /// <summary>
    /// The first call starts the bundle load and later calls only update its priority. The prefab
    /// is fetched only while m_botPrefab is null, so each bot's prefab is stored once and triggers
    /// at most one respawn.
    /// </summary>
    void AdvanceBundleLoad(HangarLogicHandler.TAvailableBot availableBot, int loadingPriority, bool respawnOnPrefabLoad)
    {
        if (availableBot.bundle == null)
        {
            // The bundle path is built from the bot UID's string form.
            availableBot.bundle = BundleLoader.LoadAsync(this, "HangarPrefabs/" + availableBot.botUID, loadingPriority);
        }
        else
        {
            availableBot.bundle.Priority = loadingPriority;
        }

        GameObject loadedPrefab;
        if (availableBot.m_botPrefab == null && availableBot.bundle.LoadPrefabAsync(availableBot.prefabName, out loadedPrefab))
        {
            availableBot.m_botPrefab = loadedPrefab;
            if (respawnOnPrefabLoad) RespawnBots();
        }
    }

    /// <summary>
    /// Fills the hangar info widgets and the Shop.* flags for m_CurrentBotUID, and does nothing
    /// when the faction is unknown or the bot is not available.
    /// </summary>
    private void SetBotInfo()
    {
        var myFaction = IGameUI.GetFactionClient(netUser);
        if (myFaction != Faction.UNKNOWN)
        {
            BotData data = null;
            var availableBot = HangarLogicHandler.GetAvailableBots(myFaction);
            data = availableBot.Where(a => (int)a.botUID == m_CurrentBotUID).Select(a => a.m_botData).FirstOrDefault();
            if (data != null)
            {
                HangarLogicHandler.SetupBotWeaponInfo(data);
                HangarLogicHandler.SetupBotClassInfo(data);
                HangarLogicHandler.SetupBotDifficultyInfo(data);
                HangarLogicHandler.SetupBotPassiveInfo(data);
                HangarLogicHandler.SetupBotBioInfo(data);
                HangarLogicHandler.SetupBotEquipmentInfo(data);
                HangarLogicHandler.SetStatWidgetTooltipData();

                SetStatsInfo(data);

                MarketplaceCatalog pointOfSale = null;
                // -1 means no price was found; it stays -1 when mtx is null or the catalogue or
                // SKU is missing.
                int botUnitValue = -1;

                if (mtx != null)
                {
                    pointOfSale = mtx.GetPointOfSale("catalogue");
                }

                if (pointOfSale != null)
                {
                    string itemExternalId = WelreLia.UidUtils.GetFullUidName(m_CurrentBotUID);
                    MTXSku sku = pointOfSale.GetSkuByItemExternalId(itemExternalId);

                    if (sku != null)
                    {
                        // Drops the fraction of the RMTC amount, e.g. 499.9 becomes 499.
                        botUnitValue = Mathf.FloorToInt((float)sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount);
                    }
                }

                var botOwned = PlayerInventory.HasItem(m_CurrentBotUID);

                // A bot counts as purchasable only when it is unowned and priced; an unowned bot
                // with no SKU is not purchasable.
                bool botPurchasable = !botOwned;

                if (botUnitValue == -1)
                {
                    botPurchasable = false;
                }

                TUUIDataStore.instance.SetValue<bool>("Shop.Purchasable", botPurchasable);
                TUUIDataStore.instance.SetValue<bool>("Shop.Owned", botOwned);
                TUUIDataStore.instance.SetValue<string>("Shop.BotName", TextManager.Text(data.LocalisedNameTextID));
                TUUIDataStore.instance.SetValue<string>("Shop.BotClass", HangarLogicHandler.GetClassString(data.m_BotClassIcon));
            }
        }
    }

    /// <summary>
    /// Reads the selected package and bot UID from the data store. None of the package, point of
    /// sale, SKU and display-data lookups is null-checked, so each must find its entry.
    /// </summary>
    private void SetPackInfo()
    {
        var selectedPackageID = TUUIDataStore.instance.GetValue<string>("Shop.ShopBundlePopup.SelectedPackageID");
        m_CurrentBotUID = TUUIDataStore.instance.GetValue<int>("Shop.ShopBundlePopup.BotUID");
        var package = UIShop.GetPackageByID(selectedPackageID);
        var pointOfSale = mtx.GetPointOfSale("packages");
        var sku = pointOfSale.GetSkuByExternalId(package.externalID);
        var userPackageState = netUser.GetComponent<NetworkUserClientState>();
        var packageDisplayData = userPackageState.Character.billingPackages.packages.Where(a => a.id == package.id).FirstOrDefault();

		// The title IDs are stored as TextID member names and parsed by name; Enum.Parse throws
		// ArgumentException on a name that is not in TextID.
		SetProperty("PackTitle", TextManager.Text((TextID)Enum.Parse(typeof(TextID), packageDisplayData.titleTextID)));
		SetProperty("PackSubTitle", TextManager.Text((TextID)Enum.Parse(typeof(TextID), packageDisplayData.subTitleTextID)));
		SetProperty("BundleName", package.id);
		SetProperty("BundleDesc", "Description for: " + package.id);
		ShopItem tintItem = null;
		// The price is held in hundredths, e.g. 1999 gives priceInt 19, priceDec 99 and "19.99".
		var priceInt = package.price / 100;
		var priceDec = package.price % 100;

		TUUIDataStore.instance.SetValue<string>("Shop.Price", priceInt.ToString() + "." + priceDec.ToString());
		TUUIDataStore.instance.SetValue<string>("Shop.BundleCurrency", package.currencyCode);

		int itemCount = 0;
		// Bot items are skipped because the bot is shown by RespawnBots; tint items fill the
		// TintItem properties, and all other items fill numbered BundlePopupItem slots.
		for (int i = 0; i < sku.Items.Length; i++)
		{
			var item = sku.Items[i];
			Type sectionType = WelreLia.UidUtils.GetUIDSectionFromFullName(item.ItemExternalId);
			if (sectionType == typeof(WelreLia.Bot))
			{
				continue;
			}

			// Any other section type leaves itemUID at -1 for the database lookup.
			int itemUID = -1;
			if (sectionType == typeof(WelreLia.Booster))
			{
				itemUID = WelreLia.UidUtils.GetUIDValueFromFullName<WelreLia.Booster>(item.ItemExternalId);
			}
			else if (sectionType == typeof(WelreLia.Tint))
			{
				itemUID = WelreLia.UidUtils.GetUIDValueFromFullName<WelreLia.Tint>(item.ItemExternalId);
			}
			else if (sectionType == typeof(WelreLia.Consumable))
			{
				itemUID = WelreLia.UidUtils.GetUIDValueFromFullName<WelreLia.Consumable>(item.ItemExternalId);
			}

            var databaseItem = GameItemDatabase.GetItem(itemUID);

			if (sectionType == typeof(WelreLia.Tint))
			{
				tintItem = UIShop.GetInventoryTintItem(databaseItem, pointOfSale);
				SetDataStoreValuesForTintItem("TintItem", tintItem);
			}
			else
			{
				var inventoryItem = UIShop.GetInventoryItem(databaseItem, sku);
				SetDataStoreValuesForItem("BundlePopupItem" + itemCount, inventoryItem);
			}

			// Only non-tint items advance the slot number, so slots have no gaps: booster, tint,
			// consumable fills BundlePopupItem0 and BundlePopupItem1.
			if(sectionType != typeof(WelreLia.Tint))
				itemCount++;
		}
    }

    /// <summary>
    /// Returns null when no model is spawned or the model has no UIBotNew.
    /// </summary>
    private UIBotNew GetRenderedUIBot()
    {
        UIBotNew bot = null;

        GameObject botObj = spawnedBot;
        if (botObj != null)
        {
            bot = botObj.GetComponent<UIBotNew>();
        }

        return bot;
    }

	void SetDataStoreValuesForTintItem(string storeValuePrefix, ShopItem item)
	{
		this.SetProperty(storeValuePrefix + ".ColourA", item.colorA);
		this.SetProperty(storeValuePrefix + ".ColourB", item.colorB);
	}

	void SetDataStoreValuesForItem(string storeValuePrefix, HangarItemData item)
	{
		this.SetProperty(storeValuePrefix + ".Amount", item.batchQuantity.ToString());
		// The amount text is always set but only shown for quantities above 1.
		this.SetProperty(storeValuePrefix + ".ShowAmount", item.batchQuantity > 1);

		this.SetProperty(storeValuePrefix + ".Name", item.name);
		this.SetProperty(storeValuePrefix + ".Desc", item.description);
		this.SetProperty(storeValuePrefix + ".Sprite", item.icon);
		this.SetProperty(storeValuePrefix + ".ShowDuration", item.duration > 0);
		this.SetProperty(storeValuePrefix + ".DurationText", item.GetFormattedDuration());
	}

	/// <summary>
	/// When the stored Shop.Owned flag is true, it opens the confirmation popup titled with the bot
	/// name; otherwise it opens the billing lightbox directly.
	/// </summary>
	private void OnPurchaseClicked()
	{
		var selectedPackageID = TUUIDataStore.instance.GetValue<string>("Shop.ShopBundlePopup.SelectedPackageID");
		var purchasable = TUUIDataStore.instance.GetValue<bool>("Shop.Owned");
		if (purchasable)
		{
			var myEvent = new TUUIRoot.TUUIEvent_OpenScene("UIBundleConfirmation", TUUILayer.Popup3);
			TUUIRoot.instance.DispatchEvent(myEvent);


			TUUIDataStore.instance.SetValue<string>("BundleConfirmation.Title", string.Format(TextManager.Text(TextID.UIStoreStarterPackBotWarningHeading), TUUIDataStore.instance.GetValue<string>("Shop.BotName")));

			// These are static events, so both handlers unsubscribe both delegates; this keeps
			// each popup answer handled once and stops handlers piling up across clicks.
			UIBundleConfirmation.OnCancelClicked += OnConfirmationPopupCancel;
			UIBundleConfirmation.OnConfirmClicked += OnConfirmationPopupConfirm;

		}
		else
		{
			ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=" + UIShop.websitePackNamesForPackages[selectedPackageID]);
		}
	}

	/// <summary>
	/// Unsubscribes before opening the same lightbox as the direct path; closing that lightbox then
	/// closes this scene through OnLightboxClose.
	/// </summary>
	public void OnConfirmationPopupConfirm()
	{
		UIBundleConfirmation.OnCancelClicked -= OnConfirmationPopupCancel;
		UIBundleConfirmation.OnConfirmClicked -= OnConfirmationPopupConfirm;
		var selectedPackageID = TUUIDataStore.instance.GetValue<string>("Shop.ShopBundlePopup.SelectedPackageID");
		ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=" + UIShop.websitePackNamesForPackages[selectedPackageID]);
	}

	public void OnConfirmationPopupCancel()
	{
		UIBundleConfirmation.OnCancelClicked -= OnConfirmationPopupCancel;
		UIBundleConfirmation.OnConfirmClicked -= OnConfirmationPopupConfirm;
	}

	/// <summary>
	/// Passes the six scores to the stats mesh, and each out-of-ten value is its pair's sum times
	/// 5, e.g. 0.6 + 0.8 = 1.4 gives 7.
	/// </summary>
	private void SetStatsInfo(BotData botData)
    {
        if (botData != null)
        {
            if (m_statsobj != null)
            {
                StatsMeshGenerator statsMesh = m_statsobj.GetComponent<StatsMeshGenerator>();

                if (statsMesh != null)
                {
                    float offenseActive = botData.m_OA_Score;
                    float offensePassive = botData.m_OS_Score;
                    float utilityActive = botData.m_UA_Score;
                    float utilityPassive = botData.m_US_Score;
                    float defenseActive = botData.m_DA_Score;
                    float defensePassive = botData.m_DS_Score;

                    statsMesh.SetStats(offenseActive, offensePassive, utilityActive, utilityPassive, defenseActive, defensePassive);

                    var offenseOutOfTen = Mathf.RoundToInt((offenseActive + offensePassive) * 5);
                    var defenseOutOfTen = Mathf.RoundToInt((defenseActive + defensePassive) * 5);
                    var UtilityOutOfTen = Mathf.RoundToInt((utilityActive + utilityPassive) * 5);

                    this.SetProperty("OutOf10.Offensive", offenseOutOfTen.ToString());
                    this.SetProperty("OutOf10.Defensive", defenseOutOfTen.ToString());
                    this.SetProperty("OutOf10.Utility", UtilityOutOfTen.ToString());
                }
            }
        }
    }

    private void ShowLoadingMessage()
    {
        if (!loadingMessageIsShown)
        {
            loadingMessageIsShown = true;

            if (m_ASyncLoadingSpinner != null)
            {
                m_ASyncLoadingSpinner.SetActive(true);
            }
        }
    }
    private void HideLoadingMessage()
    {
        if (loadingMessageIsShown)
        {
            loadingMessageIsShown = false;

            if (m_ASyncLoadingSpinner != null)
            {
                m_ASyncLoadingSpinner.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns when no bot is shown (botUID -1), and the video is keyed by the bot enum's string
    /// form.
    /// </summary>
    public void StartVideo()
    {
        if (visibleBot.botUID < 0)
            return;

        var uid = (WelreLia.Bot)visibleBot.botUID;
        BotData item = GameItemDatabase.GetItem<BotData>((int)uid);

        UIPopupHelper.ShowVideoPopup(uid.ToString(), item.LocalisedNameTextID, false);
    }

    /// <summary>
    /// Fires for any lightbox closing while this scene is subscribed, turns away-from-keyboard
    /// detection back on and closes the scene.
    /// </summary>
    private void OnLightboxClose(object sender, EventArgs e)
    {
        RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard().SetStopDetecting(false);
        var myEvent = new TUUIRoot.TUUIEvent_CloseScene(this.gameObject.name);
        TUUIRoot.instance.DispatchEvent(myEvent);
    }

    /// <summary>
    /// Starts a transform only when a model exists and is not already transforming, so repeated
    /// clicks during a transform are ignored.
    /// </summary>
    private void OnBotTextureClick(GameObject sender)
    {
        if (sender != null)
        {
            UIBotNew bot = GetRenderedUIBot();
            if (bot != null)
            {
                if (!bot.IsTransforming())
                {
                    bot.InitiateTransform();
                }
            }
        }
    }


}

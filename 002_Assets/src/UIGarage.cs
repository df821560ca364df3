/*
 * Runs the hangar's bot-selection screen in Unity. Start builds cachedOrderedBotList, the
 * faction's available bots sorted by ownership, play time, sale state and price. Update retries
 * Init each frame until it succeeds, then runs the camera, animation and bundle-streaming work
 * every frame. Every visible value is written as a key into TUUIDataStore: per-slot
 * "Garage.GarageBot{i}.*" values and "Garage.SelectedBot.*" values that the widgets read. Setting
 * selectedBotIndex only republishes bot info, so RespawnBots must follow it to swap the 3D model.
 * That model is streamed through AdvanceBundleLoad and instantiated under SceneRoot3D.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Game.Progression.LevellingData;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class UIGarage : MonoBehaviour
{
    /// <summary>
    /// Links one tab toggle to the scene it opens. SetTabsForBot and AutoOpenTuningTab read .button
    /// straight from a FirstOrDefault lookup, so the array needs entries whose sceneName is
    /// "UITuning" and "UIOverview".
    /// </summary>
    [System.Serializable]
    public class TUISubscreenButton
    {
        public GameObject button;
        public string sceneName;
    }

    /// <summary>
    /// Store client used for SKU lookups. It stays null until Init, SetBotGridInfo or OrderBots
    /// fetches it from the owner network user. While it is null, GetPriceForBot returns -1 and
    /// IsBotOnSale returns false.
    /// </summary>
    private MTXProviderClient mtx;
    /// <summary>
    /// Fade3D sets this sprite's alpha to one minus FaderPanel's alpha every frame, so the 3D scene
    /// is covered as the panel fades out.
    /// </summary>
    [SerializeField]
    public UISprite FaderSprite;
    [SerializeField]
    public UIPanel FaderPanel;
    public Camera botCamera;
    public GameObject SceneRoot3D;
    public MeshRenderer botGrid;
    public Material autobotGridMaterial;
    public Material decepticonGridMaterial;
    /// <summary>
    /// Only ShowLoadingMessage and HideLoadingMessage toggle this spinner, and both go through
    /// loadingMessageIsShown.
    /// </summary>
    [SerializeField]
    public GameObject m_ASyncLoadingSpinner;
    public TUISubscreenButton[] subscreenButtons;
    public SpinWithMouse spinWithMouse;
    /// <summary>
    /// Local position given to the spawned bot once AssignBotToCamera parents it under SceneRoot3D.
    /// </summary>
    public Vector3 botSpawnPosition;
    /// <summary>
    /// Init casts this through Object to Texture and publishes it as "Garage.FactionIconTexture"
    /// when the client is Faction.DECEPTICON.
    /// </summary>
    [talneria.AssetField(typeof(Texture2D))]
    public ResourceObject backgroundTextureDecepticon;
    [talneria.AssetField(typeof(Texture2D))]
    public ResourceObject backgroundTextureAutobot;
    public Cubemap cubemapDecepticon;
    public Cubemap cubemapAutobot;
    /// <summary>
    /// SetBotsGreyOutStatus writes activeColor to the slots of owned bots and inactiveColor to the
    /// rest.
    /// </summary>
    public Color activeColor;
    public Color inactiveColor;
    /// <summary>
    /// SpringGridToSelectedBot scrolls this view's panel so that the chosen slot is centred.
    /// </summary>
    public UIScrollView botScrollView;

    private float m_LastSubscreenTime;
    /// <summary>
    /// Holds Init's return value. Update skips all per-frame bot work until it is true, and calls
    /// Init again every frame until then.
    /// </summary>
    private bool m_bInitialized;
    private bool loadingMessageIsShown;
    /// <summary>
    /// Set true as soon as a deploy starts. While it is true, GetDeployButtonStatus returns false
    /// and AreControlsDisabled returns true. Awake clears it, and so does the closing of the
    /// "UIVideoPopup" scene.
    /// </summary>
    public bool m_bClickedDeploy;
    /// <summary>
    /// OnBotSelected sets this after clearing a bot's "new" mark. OnBotInventoryChanged then skips
    /// exactly one grid rebuild and clears the flag.
    /// </summary>
    private bool changeCausedByNewStatus;
    /// <summary>
    /// Bot for which AutoOpenTuningTab last opened the tuning tab, so that tab is not reopened each
    /// time the same bot is viewed.
    /// </summary>
    private WelreLia.Bot TuningNotificationBotUID;
    /// <summary>
    /// Set only by OnBotSelected. RespawnBots reads it once to pick the fanfare with speech, then
    /// clears it.
    /// </summary>
    private bool playFanfareSpeechOnNextRespawn;
    private NetworkUserClientState _netUserClientState;
    /// <summary>
    /// Looked up lazily on first access and cached. A null result is not cached, so each later
    /// access looks it up again.
    /// </summary>
    private NetworkUserClientState netUserClientState
    {
        get
        {
            if (_netUserClientState == null)
            {
                _netUserClientState =
                    RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.GetComponentInChildren<
                        NetworkUserClientState>();
            }
            return _netUserClientState;
        }
    }

    /// <summary>
    /// The instantiated hangar model. RespawnBots destroys it whenever the selected prefab changes,
    /// and GetRenderedUIBot reads its UIBotNew component.
    /// </summary>
    private GameObject spawnedBot;

    /// <summary>
    /// Describes what is on screen. The nullable colours come from a skin-selected event and take
    /// precedence over the loadout tint in SetTints. They are cleared only when RespawnBots
    /// replaces the whole struct.
    /// </summary>
    protected struct TVisibleBot
    {
        public string prefabName;
        public int botUID;
        public Color? locallySelectedColourA;
        public Color? locallySelectedColourB;
    }

    private TVisibleBot visibleBot;
    /// <summary>
    /// Last broken state seen for the selected bot. UpdateBotAnimations compares it each frame and
    /// plays the wounded transition only when the state changes.
    /// </summary>
    private bool m_IsCurrentBotWounded;
    /// <summary>
    /// Targets that DoCameraAnimation eases the camera toward every frame. SetCameraTarget
    /// overwrites all five from the bot's robot or vehicle data.
    /// </summary>
    public Vector3 m_TargetCameraPos = new Vector3(0f, 766f, -1317f);
    public Vector3 m_TargetCameraRot = new Vector3(25f, 0f, 0f);
    public float m_smooth = 4f;
    public float m_fovsmooth = 4f;
    public float m_TargetFOV = 60f;

    /// <summary>
    /// -1 means no bot is selected yet. SetBotGridInfo treats -1 as the case where it must choose a
    /// selection.
    /// </summary>
    private int _selectedBotIndex = -1;
    public int selectedBotIndex
    {
        get { return _selectedBotIndex; }
        // Every assignment, including one that repeats the current value, runs SetBotInfo. That
        // republishes the selected-bot keys and, for an owned bot, sets the server's current bot.
        // It does not respawn the 3D model.
        set
        {
            _selectedBotIndex = value;
            SetBotInfo();
        }
    }

    /// <summary>
    /// Does the same as assigning selectedBotIndex. UpdateBotAnimations uses it to republish the
    /// info after the broken state changes.
    /// </summary>
    public void RefreshBotInfo(int botIndex)
    {
        _selectedBotIndex = botIndex;
        SetBotInfo();
    }

    /// <summary>
    /// Set when the honour notice is shown. Update then polls "MessageBox.ConfirmClicked" until it
    /// is true, and afterwards records the notice as viewed.
    /// </summary>
    private bool awaitingHonorConfirmation;
    /// <summary>
    /// Starts as the faction's default game mode, and ChangeMapRequest sends it on deploy.
    /// SetDestinationGameMode overrides it, but SetBotsGreyOutStatus and Init reset it to the
    /// default whenever they run.
    /// </summary>
    private string _sGameModeName;
    /// <summary>
    /// Index i of this list is slot i of every "Garage.GarageBot{i}.*" key, so any reorder must
    /// rewrite those keys, which SetBotGridInfo does.
    /// </summary>
    private List<HangarLogicHandler.TAvailableBot> cachedOrderedBotList;
    private int _botsCount;

    public int botsCount
    {
        get { return _botsCount; }
        // Mirrors the count into "Garage.BotCount". GetSafeBotIndex wraps indices by this value,
        // so it must be set before any next or previous stepping.
        set
        {
            _botsCount = value;;
            TUUIDataStore.instance.SetValue<int>("Garage.BotCount", _botsCount);
        }
    }

    private void Awake()
    {
        // Starts each screen instance with deploy unlocked.
        m_bClickedDeploy = false;

        // Each listener added here is removed in OnDestroy. A listener added here without a
        // matching removal would keep calling into a destroyed instance.
        EventDispatcher.instance.AddEventListener<TUUISkinSelectedEvent>(this, TUUIEventHandler_TUUIEvent_ShowTint);
        EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnClose>(this,
            TUUIEventHandler_TUUIEvent_OnClose);
        EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnHide>(this, TUUIEventHandler_TUUIEvent_OnHide);
        EventDispatcher.instance.AddEventListener<EquipPowerCoreEvent>(this, TUUIEventHandler_TUUIEvent_EquipPowerCore);

        // Only warns here. Start performs the same check and reopens the hangar when the faction
        // is unknown.
        Faction e = IGameUI.GetFactionClient(null);

        if (e == Faction.UNKNOWN)
        {
            UIPopupHelper.ShowMessageBox("ERROR! Unknown Faction...");
        }

        // OnTutorialChange acts only when the hangar tutorial switches from active to inactive.
        TUUIDataStore.instance.AddListener<bool>("HangarTutorial.IsActive", OnTutorialChange);
    }

    /// <summary>
    /// Static, so all instances share it. HasSpareTuningPoints writes it, and SetTabNewInfo reads
    /// it to choose a label: 0 or 1 gives the singular text, 2 or more the plural.
    /// </summary>
    private static int availableTuningPoints;

    void Start()
    {
        var faction = IGameUI.GetFactionClient(null);
        // With no faction there is no bot list, so it reports the error and reopens the hangar
        // scene. It returns before "Hangar.HangarLoaded" is set.
        if (faction == Faction.UNKNOWN)
        {
            HangarManagerClient.ReportClientError("Attempted to open the hangar with an unknown faction.");
            ReOpenHangar();
            return;
        }

        TUUIDataStore.instance.SetValue<bool>("Hangar.HangarLoaded", true);

        // Syncs the fade sprite once before the first Update, so the first rendered frame matches
        // the panel alpha.
        Fade3D();
        // Copies the available bots into a list before sorting. OrderBots leaves the order as it
        // came when the store client or the user state is missing.
        cachedOrderedBotList = HangarLogicHandler.GetAvailableBots(faction).ToList();
        OrderBots(ref cachedOrderedBotList);
        // The property access inside this call also fills _netUserClientState, which Update later
        // uses directly to confirm the honour notice.
        ShowHonorNotificationIfNeeded();
        ShowLevelUpNotificationIfNeeded();

        ShowScene3D(true);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene(TUUILayer.Loading, false));

        // Static event, so the handler must be removed in OnDestroy, as it is.
        UIBotNew.OnBotTransformed += OnBotTransformed;

        // Start runs before Update calls Init, so this UID is whatever the store already held;
        // SetBotInfo has not run yet in this instance.
        var uid = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        UnityEngine.Debug.Log("SELECTED BOT: " + uid);

        var botOwned = PlayerInventory.HasItem((int) uid);

        TUUIDataStore.instance.SetValue<bool>("Garage.BotIsVehicle", false);
        TUUIDataStore.instance.SetValue("Hangar.DisablePowerCoreWidget", !botOwned);
        // Passes "not owned". A true argument moves the user off an open tuning tab and disables
        // the tuning tab.
        SetTabsForBot(!botOwned);

        HandleRepairPackRefunds();
        InitAugments();
    }

    private void HandleRepairPackRefunds()
    {
        // Does nothing unless the character has a positive refunded pack count.
        if (netUserClientState != null && netUserClientState.Character != null && netUserClientState.Character.RepairPacksRefunded > 0)
        {
            int repairPacksAmount = netUserClientState.Character.RepairPacksRefunded;
            // Casting to int truncates. For example, 5 packs give 19.5, which shows as 19.
            float refundValue = repairPacksAmount * 3.9f;
            int roundedRefundValue = (int)refundValue;

            string message =
                "As part of our ongoing Beta improvements the WARRIOR REPAIR SYSTEM has been removed from the game.\n" +
                "Any Repair Packs stored in your inventory have been converted to their equivalent value in Relics.\n\n" +
                roundedRefundValue + " Relics have been added to your account.";

            UIPopupHelper.ShowConfirmationBoxOneButton(
                "SYSTEM NOTICE",
                message,
                TUUILayer.Popup3);

            // The event carries the pack count, not the converted value shown in the message.
            AcknowledgeRefundEvent evt = new AcknowledgeRefundEvent();
            evt.RefundAmount = repairPacksAmount;
            EventDispatcher.instance.DispatchEvent(evt);
        }
    }

    private void OnDestroy()
    {
        UIBotNew.OnBotTransformed -= OnBotTransformed;
        EventDispatcher.instance.RemoveEventListener<TUUISkinSelectedEvent>(TUUIEventHandler_TUUIEvent_ShowTint);
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnClose>(
            TUUIEventHandler_TUUIEvent_OnClose);
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnHide>(TUUIEventHandler_TUUIEvent_OnHide);
        EventDispatcher.instance.RemoveEventListener<EquipPowerCoreEvent>(TUUIEventHandler_TUUIEvent_EquipPowerCore);

        TUUIDataStore.instance.RemoveListener<bool>("HangarTutorial.IsActive", OnTutorialChange);
    }

    /// <summary>
    /// Publishes whether the model is in vehicle form, which other widgets read through
    /// "Garage.BotIsVehicle".
    /// </summary>
    private void OnBotTransformed(UIBotNew.EUIBotState botState)
    {
        bool isVehicle = botState == UIBotNew.EUIBotState.Vehicle;
        TUUIDataStore.instance.SetValue<bool>("Garage.BotIsVehicle", isVehicle);
    }

    private void OnTutorialChange(bool oldValue, bool newValue)
    {
        // Acts only on the true-to-false edge. It republishes the bot info and then forces the
        // loadout visible, overriding the false value SetBotInfo writes while the tutorial is
        // incomplete.
        if (oldValue && !newValue)
        {
            SetBotInfo();
            TUUIDataStore.instance.SetValue<bool>("Garage.ShowLoadout", true);
        }
    }

    private void TUUIEventHandler_TUUIEvent_ShowTint(TUUISkinSelectedEvent tEvent)
    {
        // Holds the chosen skin colours as a local preview. SetTints prefers them over the stored
        // loadout tint until RespawnBots resets visibleBot.
        visibleBot.locallySelectedColourA = tEvent.colorA;
        visibleBot.locallySelectedColourB = tEvent.colorB;
        SetTints();
    }

    private void TUUIEventHandler_TUUIEvent_OnClose(TUUIScene.TUUIEvent_OnClose tEvent)
    {
        // When this screen closes, its open subscreen closes too. When the video popup closes, the
        // deploy lock set by DeployTheBot is released so the user can deploy again.
        if (tEvent.gameObject == this.gameObject)
        {
            this.CloseSubscreen(false);
        }
        else if (tEvent.gameObject.name == "UIVideoPopup")
        {
            this.m_bClickedDeploy = false;
        }
    }

    private void TUUIEventHandler_TUUIEvent_OnHide(TUUIScene.TUUIEvent_OnHide tEvent)
    {
        // Hiding this screen also hides the model, though it stays spawned for when the screen is
        // shown again.
        if (tEvent.gameObject == this.gameObject)
        {
            this.CloseSubscreen(false);
            UIBotNew renderedUIBot = this.GetRenderedUIBot();
            if (renderedUIBot != null)
                renderedUIBot.HideBot();
        }
    }

    private void TUUIEventHandler_TUUIEvent_EquipPowerCore(EquipPowerCoreEvent tEvent)
    {
        // Only plays the equip animation; the equip itself is handled elsewhere.
        UIBotNew uiBot = GetRenderedUIBot();
        if (uiBot != null)
        {
            uiBot.PlayEquipPowerCore();
        }
    }

    private void ShowHonorNotificationIfNeeded()
    {
        // Shows the one-button notice only if the character has not viewed it. Update records the
        // view after the confirm button is clicked.
        if (!netUserClientState.Character.m_ViewedHonourReducedScreen)
        {
            awaitingHonorConfirmation = true;

            UIPopupHelper.ShowConfirmationBoxOneButton(TextManager.Text(TextID.UIGameAbandonInfoHeading),
                TextManager.Text(TextID.UIGameAbandonInfoDesc), TUUILayer.OptionsPopup);
            return;
        }
    }

    private void ShowLevelUpNotificationIfNeeded()
    {
        UILevelUpPopup.Show(true);
    }


    /// <summary>
    /// Update runs in this order: fade sync, then a retry of Init, then per-frame bot work once
    /// Init has succeeded, then the honour-notice poll.
    /// </summary>
    private void Update()
    {
        Fade3D();

        if (!m_bInitialized)
        {
            NetworkUserClient networkUserClient = null;
            if (TUUIRoot.instance != null)
            {
                networkUserClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
            }

            // Without a TUUIRoot, Init runs right away. With one, Init waits until the owner
            // network user exists.
            if (TUUIRoot.instance == null || networkUserClient != null)
            {
                // Init returns false while the faction is unknown, so this branch runs again on
                // the next frame.
                m_bInitialized = Init();

                // Republishes ownership on every Init attempt, including attempts that fail, so
                // the power core widget and the tabs follow the stored selection.
                WelreLia.Bot uid = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
                var botOwned = PlayerInventory.HasItem((int) uid);

                TUUIDataStore.instance.SetValue("Hangar.DisablePowerCoreWidget", !botOwned);
                SetTabsForBot(!botOwned);
            }
        }

        if (m_bInitialized)
        {
            // Order matters: the camera eases toward the current targets before the tab and
            // streaming state are refreshed.
            DoCameraAnimation();
            SetDeployButtonText();
            PlayRandomIdle();


            UpdateBotAnimations();

            SetTabNewInfo();

            UpdateBotStreaming();
        }

        if (awaitingHonorConfirmation)
        {
            if (TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
            {
                awaitingHonorConfirmation = false;
                // Uses the backing field directly. It was filled by the property access in
                // ShowHonorNotificationIfNeeded, the only place that sets
                // awaitingHonorConfirmation.
                TUUIConnectorClient tuuiConnClient = _netUserClientState.GetComponent<TUUIConnectorClient>();
                tuuiConnClient.SetViewedHonourReducedScreen();
            }

            return;
        }
    }

    /// <summary>
    /// Runs every frame. It advances only the bots whose bundle load has already started, and the
    /// visible prefab gets priority 60001 while the others get 60000. Because allowRespawn is true,
    /// any bot that finishes loading triggers RespawnBots, which is how the spinner gives way to
    /// the model.
    /// </summary>
    private void UpdateBotStreaming()
    {
        var faction = IGameUI.GetFactionClient();
        var availableBots = HangarLogicHandler.GetAvailableBots(faction);

        foreach (var botData in availableBots)
        {
            if (botData.bundle != null)
            {
                int priority = botData.prefabName == visibleBot.prefabName ? 60001 : 60000;
                AdvanceBundleLoad(botData, priority, true);
            }
        }
    }

    /// <summary>
    /// Polls the broken state of the selected bot each frame. It plays PlayWounded or
    /// PlayWoundedToIdle only on a change, then republishes the bot info.
    /// </summary>
    private void UpdateBotAnimations()
    {
        var renderedUIBot = GetRenderedUIBot();
        if (renderedUIBot == null)
        {
            return;
        }

        var oldIsWoundedState = m_IsCurrentBotWounded;

        // This key holds the number parsed from the bot's build name, not the list index, so it
        // goes through ConvertBotNumberToBotUID.
        int currentlySelectedBotIndex = TUUIDataStore.instance.GetValue<int>("Garage.SelectedBot.Index");
        m_IsCurrentBotWounded =
            HangarManagerClient.IsBotBroken(IGameUI.ConvertBotNumberToBotUID(currentlySelectedBotIndex));
        if (m_IsCurrentBotWounded != oldIsWoundedState)
        {
            if (m_IsCurrentBotWounded)
            {
                renderedUIBot.PlayWounded();
            }
            else
            {
                renderedUIBot.PlayWoundedToIdle();
            }

            RefreshBotInfo(selectedBotIndex);
        }
    }

    /// <summary>
    /// Chooses the tint in this order: the local preview colours when both are set, then the
    /// loadout tint when its id is above 0 and resolves to TintData, then the bot's default
    /// two-tone colours. When none of these applies, the tint is removed.
    /// </summary>
    private void SetTints()
    {
        UIBotNew uiBot = GetRenderedUIBot();
        if (uiBot != null)
        {
            if (visibleBot.locallySelectedColourA != null && visibleBot.locallySelectedColourB != null)
            {
                uiBot.SetTint(visibleBot.locallySelectedColourA.GetValueOrDefault(),
                    visibleBot.locallySelectedColourB.GetValueOrDefault());
            }
            else
            {
                var loadOut = LoadoutHelper.GetLoadOut(uiBot.botUID);
                TintData tintData = null;
                if (loadOut != null && loadOut.tint > 0)
                {
                    tintData = GameItemDatabase.GetItem((int)loadOut.tint) as TintData;
                }

                if (tintData != null)
                {
                    uiBot.SetTint(tintData.GetColourA(), tintData.GetColourB());
                }
                else
                {
                    //not show the last stored custom color when the currently selected bot has no stored tint.
                    BotData botData = GameItemDatabase.GetItem((int) uiBot.botUID) as BotData;
                    if (botData != null)
                    {
                        uiBot.SetTint(botData.botColours.twoToneColourA, botData.botColours.twoToneColourB);
                    }
                    else
                    {
                        uiBot.RemoveTint();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies a pair of colours directly, skipping SetTints' precedence rules. It does nothing
    /// while no model is spawned.
    /// </summary>
    void ApplyTint(Color c1, Color c2)
    {
        UIBotNew botNew = this.GetRenderedUIBot();
        if (botNew != null)
            botNew.SetTint(c1, c2);
    }

    /// <summary>
    /// Idempotent: the flag stops repeated SetActive calls when RespawnBots runs every time a load
    /// finishes.
    /// </summary>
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
    /// Sets up the faction visuals and then builds the grid and model. It returns false only when
    /// the faction is unknown, and Update keeps calling it until it returns true.
    /// </summary>
    private bool Init()
    {
        NetworkUserClient networkUserClient = null;
        if (TUUIRoot.instance != null)
        {
            networkUserClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
            if (networkUserClient)
            {
                mtx = networkUserClient.gameObject.GetComponent<MTXProviderClient>();
            }
        }

        var factionClient = IGameUI.GetFactionClient(null);

        // Any faction other than Faction.DECEPTICON falls to the second branch. So does
        // Faction.DECEPTICON when its texture is null, which then shows the other texture.
        if (factionClient == Faction.DECEPTICON && backgroundTextureDecepticon != null)
        {
            TUUIDataStore.instance.SetValue<Texture>("Garage.FactionIconTexture", (Texture) (Object) backgroundTextureDecepticon);
        }
        else if (backgroundTextureAutobot != null)
        {
            TUUIDataStore.instance.SetValue<Texture>("Garage.FactionIconTexture", (Texture) (Object) backgroundTextureAutobot);
        }

        // The true argument includes inactive children in the search.
        CubeMapController cubeMapController = GameObjectExtensions.GetComponentInChildren<CubeMapController>(this.gameObject, true);
        if (cubeMapController != null)
        {
            Cubemap cubemap = factionClient == Faction.DECEPTICON ? cubemapDecepticon : cubemapAutobot;
            cubeMapController.SetCubemap(cubemap);
        }

        TUUIDataStore.instance.SetValue<string>("Garage.FactionSprite",
            factionClient == Faction.DECEPTICON ? "Gararge_BG_Decepticon" : "Gararge_BG_Autobot");
        // The sprite name is chosen even for an unknown faction, but it is hidden in that case.
        TUUIDataStore.instance.SetValue<bool>("Garage.FactionSpriteVisible", !(factionClient == Faction.UNKNOWN));

        if (factionClient != Faction.UNKNOWN)
        {
            _sGameModeName = RegistrySingleton<GameModeProvider>.instance.GetFactionDefaultGameMode(factionClient).name;

            // SetBotGridInfo must run first. RespawnBots indexes cachedOrderedBotList with
            // selectedBotIndex, which is -1 until SetBotGridInfo picks a bot.
            SetBotGridInfo();
            RespawnBots();

            bool showMaps = false;

            TUUIDataStore.instance.SetValue<bool>("Garage.ShowMaps", showMaps);

            // Once the tutorial is complete, it calls both award calls on every successful Init.
            if (TutorialSequence.GetTutorialState(networkUserClient) == TutorialSequence.TutorialState.Complete)
            {
                HangarManagerClient.AwardTutorialBots_A();
                HangarManagerClient.AwardTutorialBots_B();
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    void InitAugments()
    {
        // Refreshes equipped augment data under the "Profile" key. Start and the inventory and
        // booster bay handlers call it.
        MenuDataController.Instance.EquippedAugmentData.UpdateData("Profile");
    }

    /// <summary>
    /// Rebuilds the per-slot values "Garage.GarageBot{i}.*" from cachedOrderedBotList, so slot i
    /// always matches list index i. It then picks the bot to select: the faction default while the
    /// hangar tutorial is not past Web, otherwise the server's current bot if the selection differs
    /// from it, and the first bot when nothing is selected yet and that bot is not in the list.
    /// </summary>
    private void SetBotGridInfo()
    {
        // Does nothing until Start has built the list.
        if (cachedOrderedBotList != null)
        {
            NetworkUserClient networkUserClient = null;
            if (TUUIRoot.instance != null)
            {
                networkUserClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
                if (networkUserClient)
                {
                    mtx = networkUserClient.gameObject.GetComponent<MTXProviderClient>();
                }
            }

            var factionClient = IGameUI.GetFactionClient();

            // Sets the count before greying the slots, so GetSafeBotIndex and the widgets see the
            // new size together.
            botsCount = cachedOrderedBotList.Count;
            SetBotsGreyOutStatus();
            for (int i = 0; i < cachedOrderedBotList.Count; i++)
            {
                var botOwned = PlayerInventory.HasBot(cachedOrderedBotList[i].botUID);

                TUUIDataStore.instance.SetValue("Garage.GarageBot" + i + ".BotOwned", botOwned);
                TUUIDataStore.instance.SetValue<string>("Garage.GarageBot" + i + ".BotName",
                    BotData.GetBotName(cachedOrderedBotList[i].name));
                TUUIDataStore.instance.SetValue<string>("Garage.GarageBot" + i + ".BuildName", cachedOrderedBotList[i].name);
                TUUIDataStore.instance.SetValue<bool>("Garage.GarageBot" + i + ".ButtonElementsActive",
                    cachedOrderedBotList[i].botActive);

                TUUIDataStore.instance.SetValue<bool>("Garage.GarageBot" + i + ".IsNew",
                    PlayerInventory.IsNewlyAcquired((int) cachedOrderedBotList[i].botUID));

                // Tooltip keys are written only for unowned bots. An unowned, inactive bot with no
                // known price (-1, meaning no store client or no SKU) gets the error tooltip. An
                // owned slot keeps whatever tooltip values it already had.
                if (!botOwned)
                {
                    var price = GetPriceForBot((int) cachedOrderedBotList[i].botUID);
                    if (price == -1 && !cachedOrderedBotList[i].botActive)
                    {
                        TUUIDataStore.instance.SetValue<bool>("Garage.GarageBot" + i + ".EnableTooltip", true);
                        TUUIDataStore.instance.SetValue<string>("Garage.GarageBot" + i + ".TooltipHeader", "Error");
                        TUUIDataStore.instance.SetValue<string>("Garage.GarageBot" + i + ".TooltipBody",
                            TextManager.Text(TextID.MTXStoreUnavailable));
                    }
                    else
                    {
                        TUUIDataStore.instance.SetValue<bool>("Garage.GarageBot" + i + ".EnableTooltip", false);
                    }
                }
            }

            WelreLia.Bot uidToSelect = default(WelreLia.Bot);
            var sendSpringCommand = false;
            // Until the hangar tutorial has passed the Web step, the selection is forced to the
            // faction's default bot.
            if (HangarManagerClient.GetHangarTutorialProgress() <= TutorialSequence.HangarProgress.Web)
            {
                uidToSelect = factionClient == Faction.AUTOBOT
                    ? GameConfiguration.DEFAULT_BOT_AUTOBOT
                    : GameConfiguration.DEFAULT_BOT_DECEPTICON;
                sendSpringCommand = true;
            }
            else if (selectedBotIndex == -1 ||
                     cachedOrderedBotList[selectedBotIndex].botUID != netUserClientState.Character.currentBotId)
            {
                // If the current bot is not in the list, the index stays unchanged; while it is
                // still -1, the first bot is selected below.
                uidToSelect = netUserClientState ? netUserClientState.Character.currentBotId : 0;
                // Each match found in the loop below assigns the property, so SetBotInfo runs once
                // per match.
                sendSpringCommand = true;
            }

            if (sendSpringCommand)
            {
                // There is no break, so if a UID appears twice the last match wins.
                for (var i = 0; i != cachedOrderedBotList.Count; i++)
                {
                    if (cachedOrderedBotList[i].botUID == uidToSelect)
                    {
                        selectedBotIndex = i;
                    }
                }

                // Falls back to slot 0 only when nothing was selected before. This assumes a
                // non-empty list, as the indexing that follows does.
                if (selectedBotIndex == -1)
                {
                    selectedBotIndex = 0;
                }
            }


            TUUIDataStore.instance.SetValue<string>("Garage.SelectedBot.Name",
                cachedOrderedBotList[selectedBotIndex].name);

            ProgressionManagerClient progressionManagerClient = null;
            if (networkUserClient != null)
            {
                progressionManagerClient = networkUserClient.GetComponent<ProgressionManagerClient>();
            }

            // Set the currently selected bot name
            for (int i = 0; i < cachedOrderedBotList.Count; i++)
            {
                // The level is formatted with at least two digits: 7 becomes "07", 0 becomes "00",
                // and 123 stays "123". A bot with no levelling data shows "00".
                int level = 0;
                if (progressionManagerClient != null)
                {
                    LevellingBotProgressionInfo batteryData = null;
                    if (progressionManagerClient.GetLevellingDataBot(cachedOrderedBotList[i].botUID,
                        out batteryData))
                    {
                        level = batteryData.CurrentLevel;
                    }
                }


                TUUIDataStore.instance.SetValue<string>("Garage.GarageBot" + i + ".Level", level.ToString("D2"));
                TUUIDataStore.instance.SetValue<bool>("Garage.GarageBot" + i + ".Selected", i == selectedBotIndex);
                // Writes the same localised name on every pass, using the selection made above.
                TUUIDataStore.instance.SetValue<string>("Garage.SelectedBot.LocalisedName",
                    BotData.GetBotName(cachedOrderedBotList[selectedBotIndex].name));
            }
        }
    }

    private void OrderBots(ref List<HangarLogicHandler.TAvailableBot> bots)
    {
        // Fetches the store client here because Start calls this before Init has run.
        if (mtx == null && netUserClientState != null)
        {
            mtx = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser
                .GetComponent<MTXProviderClient>();
        }

        if (mtx == null || netUserClientState == null)
        {
            return;
        }

        // Collects hours played for each bot, using 0 when there are no stats. Bot UIDs must be
        // unique, since Dictionary.Add throws on a duplicate key.
        var botStats = CommanderStatsExtensions.MostPlayedBot(netUserClientState.Character.commanderStats);
        Dictionary<int, double> botsWithTimePlayed = new Dictionary<int, double>(bots.Count);
        foreach (var gameBot in bots)
        {
            var bot = gameBot;
            BotStats myBotStats = null;
            if (botStats != null)
            {
                myBotStats = botStats.Where(e => e.m_Uid == bot.botUID).FirstOrDefault();
            }

            double hoursPlayed = 0;
            if (myBotStats != null)
            {
                hoursPlayed = myBotStats.m_TimePlayed;
            }

            botsWithTimePlayed.Add((int) bot.botUID, hoursPlayed);
        }

        // The sort keys are applied in order. Owned bots come first (descending on a bool puts
        // true first). Unowned founder bots go after other bots that match on ownership. More play
        // time comes first, then bots on sale, then lower price. A bot with no known price has
        // price -1, so it sorts ahead of any priced bot that ties on the earlier keys.
        bots = bots.OrderByDescending(g => PlayerInventory.HasItem((int) g.botUID))
            .ThenBy(h => h.m_botData.m_IsFounderBot && !PlayerInventory.HasItem((int) h.botUID))
            .ThenByDescending(e => botsWithTimePlayed[(int) e.botUID])
            .ThenBy(e => !IsBotOnSale((int) e.botUID))
            // Since there can be old pricing we want to pick the cheapest
            .ThenBy(e => GetPriceForBot((int) e.botUID)).ToList();
    }

    private bool IsBotOnSale(int botUid)
    {
        // A bot counts as on sale when its offer in the RMTC currency is promoted. Without a store
        // client or a SKU it never counts as on sale.
        if (mtx == null) return false;
        string externalId = WelreLia.UidUtils.GetFullUidName(botUid);
        MTXSku skuByItemExternalId = mtx.GetSkuByItemExternalId("catalogue", externalId);
        if (skuByItemExternalId == null) return false;
        MarketplaceOffer priceStrategyByCurrency = skuByItemExternalId.GetPriceStrategyByCurrency(MTXCurrency.RMTC);
        return priceStrategyByCurrency.IsPromoted;
    }

    private double GetPriceForBot(int botUid)
    {
        // -1 means no price is known. SetBotGridInfo tests for it, and it also takes part in
        // OrderBots' sort.
        if (mtx == null) return -1;
        string externalId = WelreLia.UidUtils.GetFullUidName(botUid);
        MTXSku skuByItemExternalId = mtx.GetSkuByItemExternalId("catalogue", externalId);
        if (skuByItemExternalId == null) return -1;
        MarketplaceOffer priceStrategyByCurrency = skuByItemExternalId.GetPriceStrategyByCurrency(MTXCurrency.RMTC);
        return priceStrategyByCurrency.Amount;
    }

    public void SetDestinationGameMode(string gameModeName)
    {
        // Holds until SetBotsGreyOutStatus or Init resets it to the faction default.
        _sGameModeName = gameModeName;
    }

    public string GetDestinationGameMode()
    {
        return _sGameModeName;
    }

    private void OnPurchaseClick()
    {
        // Founder bots open an external page and stop. Bots of the player's own faction open the
        // purchase confirmation. Any other faction is reported as an error and the hangar is
        // reopened.
        HangarLogicHandler.TAvailableBot selectedBot = null;
        if (cachedOrderedBotList != null && cachedOrderedBotList.Count > 0)
        {
            selectedBot = cachedOrderedBotList[selectedBotIndex];

            if (selectedBot != null && selectedBot.m_botData != null)
            {
                if (selectedBot.m_botData.m_IsFounderBot)
                {
                    TFUMod.Hooks.OpenURL("https://www.game-portal.example/founders-pack");
                    return;
                }
                else if (IGameUI.GetFactionClient() == selectedBot.m_botData.m_BotFaction)
                {
                    // The store's selected UID is used for the SKU. SetBotInfo writes it from the
                    // same list entry, so it matches selectedBot.
                    WelreLia.Bot uid = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
                    string externalId = WelreLia.UidUtils.GetFullUidName((int) uid);
                    MTXSku sku = mtx != null ? mtx.GetSkuByItemExternalId("catalogue", externalId) : null;
                    if (sku != null)
                    {
                        UIPOSConfirmation.gameItemUID = (int) uid;
                        UIPOSConfirmation.gameItemSKU = sku;
                        // The listener is added for each purchase opened. OnConfirmPurchase
                        // removes it on the first confirm event, whatever the answer.
                        EventDispatcher.instance.AddEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(this,
                            OnConfirmPurchase);
                        // If no SKU is found, nothing opens and no listener is added.
                        IGameUI.OpenUIPOSConfirmation();
                    }
                }
                else
                {
                    HangarManagerClient.ReportClientError("User attempted to purchase a bot of the incorrect faction.");
                    ReOpenHangar();
                }
            }
        }
    }

    private void OnConfirmPurchase(UIPOSConfirmation.TUUIEvent_ConfirmPurchase tEvent)
    {
        // Removes itself first, so a single registration handles exactly one confirm event.
        EventDispatcher.instance.RemoveEventListener<UIPOSConfirmation.TUUIEvent_ConfirmPurchase>(OnConfirmPurchase);
        if (tEvent.bConfirmed && selectedBotIndex >= 0)
        {
            // Marks the bot as owned in the UI store, which lets OpenSubscreen allow the tuning
            // tab. A wounded bot skips the purchase animation.
            TUUIDataStore.instance.SetValue("Garage.SelectedBot.Owned", true);

            if (spawnedBot != null)
            {
                var renderedUIBot = this.GetRenderedUIBot();
                if (renderedUIBot != null && !m_IsCurrentBotWounded)
                {
                    renderedUIBot.PlayPurchaseConfirmed();
                }
            }
        }
    }

    private bool ShouldPlayBotTutorialVideo(WelreLia.Bot uid, bool shouldUpdateViewedStatus = false)
    {
        // Returns true only for a tutorial bot that is in the list, is one of the six UIDs mapped
        // to ids 10 to 15, and whose video has not been viewed. For example, A026 maps to 11 and
        // returns true until id 11 is marked viewed. Passing true also records the view, so it
        // returns true only once.
        for (int i = 0; i < cachedOrderedBotList.Count; i++)
        {
            if (cachedOrderedBotList[i].botUID == uid && cachedOrderedBotList[i].m_botData.m_IsTutorialBot)
            {
                int tutorialId = 0;
                if (uid == WelreLia.Bot.A022)
                    tutorialId = 10;
                if (uid == WelreLia.Bot.A026)
                    tutorialId = 11;
                if (uid == WelreLia.Bot.A025)
                    tutorialId = 12;
                if (uid == WelreLia.Bot.A028)
                    tutorialId = 13;
                if (uid == WelreLia.Bot.A048)
                    tutorialId = 14;
                if (uid == WelreLia.Bot.A023)
                    tutorialId = 15;

                if (tutorialId != 0 && !HangarManagerClient.GetHangarTutorialViewed(tutorialId))
                {
                    if (shouldUpdateViewedStatus)
                    {
                        HangarManagerClient.SetHangarTutorialViewed(tutorialId);
                    }

                    return true;
                }
            }
        }

        return false;
    }

    private void OnBotDeployClicked()
    {
        WelreLia.Bot currentBotUID = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        // Refuses while a deploy is already under way, while the bot is unowned, or while
        // "Garage.DeployActive" is false.
        if (!GetDeployButtonStatus())
        {
            Debug.Log("Can't deploy bot" + currentBotUID);
            return;
        }

        m_bClickedDeploy = true;

        // Only checks the tutorial video here, without marking it viewed. The screen fades to
        // black only when no video will play. DeployTheBot performs the marking call later.
        if (!ShouldPlayBotTutorialVideo(currentBotUID))
        {
            IGameUI.FadeToBlack(true, true, 0);
        }


        // The deploy waits for the model to load, so a click during streaming still completes.
        StartCoroutine(DeployTheBotWhenLoaded());
    }

    private IEnumerator DeployTheBotWhenLoaded()
    {
        // Checks once per frame. GetBotPrefab stays null while the bundle loads, and also when the
        // faction is unknown or the UID is not in the list.
        while (GetBotPrefab(TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID")) == null)
            yield return null;
        DeployTheBot();
    }

    public void DeployTheBot()
    {
        // Leaves the chat input context and locks the cursor before handing over to the match.
        InputManager.PopContext(InputToAction.InputContext.Chat);
        InputManager.LockCursor(RegistrySingleton<InputManager>.instance);

        WelreLia.Bot botUID = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");

        GameObject botPrefab = GetBotPrefab(botUID);
        string botBuildName = TUUIDataStore.instance.GetValue<string>("Garage.SelectedBot.Name");
        BotRigType botRigType = GetBotRigType(botUID);
        var faction = IGameUI.GetFactionClient();

        TintData tintData = null;
        LoadOut loadOut = LoadoutHelper.GetLoadOut(botUID);
        if (loadOut != null && loadOut.tint > 0)
        {
            tintData = GameItemDatabase.GetItem((int)loadOut.tint) as TintData;
        }

        // Passes the build name, prefab, rig, faction, localised name and loadout tint to the
        // loading screen, so it can show this bot.
        UILoadingScreen.SetLoadingScreenBot(botBuildName, botPrefab, botRigType, faction, BotData.GetBotName(botBuildName), tintData);

        var vehicleMode = false;
        UIBotNew uiBot = GetRenderedUIBot();
        if (uiBot != null)
        {
            // Reads vehicle form before PlayDeploy, so the request reflects the form the user
            // chose.
            vehicleMode = uiBot.m_CurrentState == UIBotNew.EUIBotState.Vehicle;
            uiBot.PlayDeploy();
        }

        HangarManagerClient.SetAutoEnergonWithdrawlBotFlag();

        PlayerInventory.MarkNewlyAcquired((int) botUID, false);

        bool isAutoTraining = false;
        // A deploy from the entry-point game mode, or from a mode using the Tutorial ruleset,
        // takes the matchmaking path.
        if (GameModeManager.Get().GameMode == RegistrySingleton<GameModeProvider>.instance.GetEntryPointGameMode())
        {
            isAutoTraining = true;
        }
        else if (GameModeManager.Get().GameModeRuleset.rulesetId == WelreLia.GameModeRulesetId.Tutorial)
        {
            isAutoTraining = true;
        }

        // On this path a pending tutorial video replaces the map request, and the request is sent
        // only when no video plays. Closing "UIVideoPopup" releases the deploy lock.
        if (isAutoTraining)
        {
            m_bClickedDeploy = true;
            if (ShouldPlayBotTutorialVideo(botUID, true))
            {
                BotData botItem = GameItemDatabase.GetItem<BotData>((int) botUID);

                UIPopupHelper.ShowVideoPopup(botBuildName, botItem.LocalisedNameTextID, true);
                EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UITutorialInfoPopUp"));
            }
            else
            {
                // Inform everyone who needs to know that we want to load a map.
                ChangeMapRequest tCBDeployBot = new ChangeMapRequest();
                tCBDeployBot.BotBuildName = TUUIDataStore.instance.GetValue<string>("Garage.SelectedBot.Name");
                tCBDeployBot.VehicleMode = vehicleMode;
                tCBDeployBot.GameModeName = _sGameModeName;
                tCBDeployBot.UseMatchmaking = true;
                EventDispatcher.instance.DispatchEvent(tCBDeployBot);

                Logging.Logger.Info<UILog>(UILog.COMPONENTS, "Dispatching TUUIEvent_ChangeMapRequest()");
            }
        }
        else
        {
            // This is a normal deploy
            bool dispatchedDeploy = false;
            // dispatchedDeploy only decides whether the tutorial video check runs. It is true only
            // inside the two inner-base game modes.
            bool playingTutorial = false;
            m_bClickedDeploy = true;

            if (GameModeManager.Get().GameMode.GameModeId == WelreLia.GameModeId.Autobot_Interior_InnerBase)
            {
                dispatchedDeploy = true;
            }

            if (GameModeManager.Get().GameMode.GameModeId == WelreLia.GameModeId.Decepticon_Interior_InnerBase)
            {
                dispatchedDeploy = true;
            }

            if (dispatchedDeploy && ShouldPlayBotTutorialVideo(botUID, true))
            {
                BotData botItem = GameItemDatabase.GetItem<BotData>((int) botUID);

                UIPopupHelper.ShowVideoPopup(botBuildName, botItem.LocalisedNameTextID, true);
                EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UITutorialInfoPopUp"));
                playingTutorial = true;
            }

            // Sends the deploy message unless a video is playing. When the current mode is the
            // Hangar, it logs an error after sending.
            if (!playingTutorial)
            {
                UILocalUserBotDeployMessage tUIEventDeployBot = new UILocalUserBotDeployMessage();
                tUIEventDeployBot.BotBuildName = TUUIDataStore.instance.GetValue<string>("Garage.SelectedBot.Name");
                tUIEventDeployBot.VehicleMode = vehicleMode;
                EventDispatcher.instance.DispatchEvent(tUIEventDeployBot);

                IGameMode gameMode = GameModeManager.Get().GameMode;
                if (gameMode != null && gameMode.GameModeId == WelreLia.GameModeId.Hangar)
                {
                    Logging.Logger.Error<UILog>(UILog.COMPONENTS, "UIGarage.DeployTheBot calling DispatchEvent with TUUIEvent_DeployBot when GameModeId is Hangar, this is very bad and should not happen.  Use call stack to fix this.");
                }
            }
        }
    }

    private bool GetDeployButtonStatus()
    {
        // Checks in order: a deploy already started, then ownership of the selected UID, then the
        // UI's deploy flag.
        if (m_bClickedDeploy)
        {
            return false;
        }

        WelreLia.Bot botUID = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");

        if (!PlayerInventory.HasItem((int) botUID))
        {
            return false;
        }

        bool btnActive = TUUIDataStore.instance.GetValue<bool>("Garage.DeployActive");
        return btnActive;
    }

    private int GetSafeBotIndex(int index)
    {
        // Wraps around only once. With 5 bots, -1 becomes 4 and 5 becomes 0, but -6 becomes -1.
        // The ±1 steps from the callers never need more than one wrap. With no bots the index is
        // returned unchanged.
        if (botsCount > 0)
        {
            if (index < 0)
            {
                index += botsCount;
            }
            else if (index >= botsCount)
            {
                index -= botsCount;
            }
        }

        return index;
    }


    private void AssignBotToCamera(Transform target, Camera characterCamera)
    {
        // With a null camera the bot is neither parented nor placed.
        if (characterCamera != null)
        {
            StartCoroutine(SpinCamera());

            // Moves the camera, the scene root and the bot to the GUI 3D layer, so the bot camera
            // renders them.
            GameObjectExtensions.SetLayerRecursive(characterCamera.gameObject, Layers.GUI3DIndex);
            GameObjectExtensions.SetLayerRecursive(SceneRoot3D.gameObject, Layers.GUI3DIndex);
            GameObjectExtensions.SetLayerRecursive(target.gameObject, Layers.GUI3DIndex);

            // Parents the bot under the scene root, places it at botSpawnPosition, scales it up
            // 100 times and resets its rotation.
            target.transform.parent = SceneRoot3D.transform;

            target.localPosition = botSpawnPosition;
            target.localScale = Vector3.one * 100f;
            target.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }
    }

    private IEnumerator SpinCamera()
    {
        if (spinWithMouse != null)
        {
            // Disables mouse spinning and calls SpinToZero each frame until the target's local Y
            // angle lies strictly between 179 and 181 degrees. It then re-enables the control.
            // With no spinWithMouse it ends at once.
            while (spinWithMouse.target.localRotation.eulerAngles.y <= 179f ||
                   spinWithMouse.target.localRotation.eulerAngles.y >= 181f)
            {
                spinWithMouse.enabled = false;
                spinWithMouse.SpinToZero(0.04f);
                yield return null;
            }

            spinWithMouse.enabled = true;
        }
    }

    private UIBotNew GetRenderedUIBot()
    {
        UIBotNew uIBot = null;
        // Unity's bool conversion treats a destroyed object as false, so a destroyed model returns
        // null here.
        var go = spawnedBot ? spawnedBot.gameObject : null;
        if (go != null)
        {
            uIBot = go.GetComponent<UIBotNew>();
        }

        return uIBot;
    }

    private void OnBotTextureClick(GameObject go)
    {
        // Without a TUUIRoot the bot is treated as not broken.
        var isBroken = false;
        if (TUUIRoot.instance != null)
        {
            int currentlySelectedBotIndex = TUUIDataStore.instance.GetValue<int>("Garage.SelectedBot.Index");
            isBroken = HangarManagerClient.IsBotBroken(IGameUI.ConvertBotNumberToBotUID(currentlySelectedBotIndex));
        }

        if (!isBroken && go != null)
        {
            UIBotNew uiBot = GetRenderedUIBot();
            // Ignores clicks while a transform is in progress, so one transform runs at a time.
            if (uiBot != null && !uiBot.IsTransforming())
            {
                uiBot.InitiateTransform();
                StartCoroutine(SpinCamera());
            }
        }
    }

    private void AdvanceBundleLoad(HangarLogicHandler.TAvailableBot botData, int bundlePriority, bool allowRespawn)
    {
        // On first call it starts the prefab bundle load and adds one AudioRequire to this object.
        // Both are stored on botData, so later calls only update their priority. The paths are
        // built from botUID's string form.
        if (botData.bundle == null)
        {
            botData.bundle = BundleLoader.LoadAsync(this, "HangarPrefabs/" + botData.botUID, bundlePriority);
        }
        else
        {
            botData.bundle.Priority = bundlePriority;
        }

        if (botData.botAudioRequire == null)
        {
            botData.botAudioRequire = gameObject.AddComponent<AudioRequire>();
            botData.botAudioRequire.Priority = bundlePriority;
            botData.botAudioRequire.BundleName = "Bots/" + botData.botUID + "/Hangar";
        }
        else
        {
            botData.botAudioRequire.Priority = bundlePriority;
        }


        GameObject botPrefab;
        // Caches the prefab only once both the prefab and the hangar audio are ready. With
        // allowRespawn true it then calls RespawnBots, so the spinner can give way to the model.
        // After that, m_botPrefab is set and this branch never runs again for that bot.
        if (botData.m_botPrefab == null && botData.bundle.LoadPrefabAsync(botData.prefabName, out botPrefab) &&
            botData.botAudioRequire.HasLoaded)
        {
            botData.m_botPrefab = botPrefab;
            if (allowRespawn)
            {
                RespawnBots();
            }
        }
    }


    private void RespawnBots()
    {
        // Brings the 3D model in line with selectedBotIndex. It is called on every selection
        // change and every time a streamed bot finishes loading.
        var faction = IGameUI.GetFactionClient();
        if (faction != Faction.UNKNOWN)
        {
            HangarLogicHandler.TAvailableBot botData = null;
            GameObject bundle = null;
            if (cachedOrderedBotList != null && cachedOrderedBotList.Count > 0)
            {
                botData = cachedOrderedBotList[selectedBotIndex];
            }

            // The model is kept when the selected prefab is already shown. Otherwise it is
            // destroyed, and the reset struct also clears any local tint preview.
            if (botData == null || visibleBot.prefabName != botData.prefabName)
            {
                if (spawnedBot != null)
                {
                    Object.Destroy(spawnedBot.gameObject);
                    spawnedBot = null;
                }

                visibleBot = new TVisibleBot();
            }

            if (botData != null)
            {
                visibleBot.prefabName = botData.prefabName;
                visibleBot.botUID = (int) botData.botUID;
                // Uses the same 60001 priority that UpdateBotStreaming gives the visible bot. With
                // allowRespawn false this call cannot recurse into RespawnBots.
                AdvanceBundleLoad(botData, 60001, false);
                bundle = botData.m_botPrefab;
            }
            else
            {
                visibleBot.prefabName = string.Empty;
                visibleBot.botUID = -1;
            }

            if (spawnedBot == null)
            {
                if (!string.IsNullOrEmpty(visibleBot.prefabName))
                {
                    // If the prefab is not loaded yet, only the spinner is shown. A later load
                    // completion calls this method again, and then the prefab is instantiated.
                    if (bundle == null)
                    {
                        ShowLoadingMessage();
                    }
                    else
                    {
                        HideLoadingMessage();
                        spawnedBot = Object.Instantiate(bundle) as GameObject;
                    }
                }

                if (spawnedBot != null)
                {
                    spawnedBot.name = visibleBot.prefabName;
                    var component = spawnedBot.GetComponent<UIBotNew>();
                    if (component != null)
                    {
                        // Defaults to not wounded when there is no TUUIRoot to query.
                        m_IsCurrentBotWounded = false;
                        component.botUID = (WelreLia.Bot) visibleBot.botUID;
                        if (TUUIRoot.instance != null)
                        {
                            int currentlySelectedBotIndex =
                                TUUIDataStore.instance.GetValue<int>(
                                    "Garage.SelectedBot.Index");
                            m_IsCurrentBotWounded = HangarManagerClient.IsBotBroken(
                                IGameUI.ConvertBotNumberToBotUID(currentlySelectedBotIndex));
                        }

                        component.Initialise(selectedBotIndex, m_IsCurrentBotWounded, false);
                        SetBotCamera();

                        if (component.m_RobotData != null)
                        {
                            var robotObject = component.m_RobotData.GetGameObject();
                            if (robotObject != null)
                            {
                                // Applies the scales from bot data to the robot and vehicle child
                                // objects separately.
                                var robotScale = botData.m_botData.m_RobotScale;
                                robotObject.transform.localScale = new Vector3(robotScale, robotScale, robotScale);
                            }
                        }

                        var vehicleObject = component.m_VehicleData.GetGameObject();
                        if (vehicleObject != null)
                        {
                            var vehicleScale = botData.m_botData.m_VehicleScale;
                            vehicleObject.transform.localScale = new Vector3(vehicleScale, vehicleScale, vehicleScale);
                        }
                    }

                    AssignBotToCamera(spawnedBot.transform, botCamera);
                    if (botGrid != null && botGrid.materials.Length > 0)
                    {
                        // The grid material follows the faction and is replaced only when the
                        // renderer has materials.
                        botGrid.material = faction == Faction.DECEPTICON
                            ? decepticonGridMaterial
                            : autobotGridMaterial;
                    }
                }
            }

            // Makes sure mouse spin is on once a model exists.
            if (spawnedBot != null && spinWithMouse != null)
            {
                spinWithMouse.enabled = true;
            }
        }

        // This will set the tints stored for the bot
        SetTints();

        // This tail runs on every call, whether or not a new model was spawned. Any live model
        // gets its tint and, unless wounded, a fanfare. Speech plays only right after a direct
        // slot click.
        if (spawnedBot != null)
        {
            var renderedUIBot = this.GetRenderedUIBot();
            if (renderedUIBot != null)
            {
                if (!m_IsCurrentBotWounded)
                {
                    if (playFanfareSpeechOnNextRespawn)
                    {
                        renderedUIBot.PlayFanfare();
                    }
                    else
                    {
                        renderedUIBot.PlayFanfareNoSpeech();
                    }
                }

                playFanfareSpeechOnNextRespawn = false;
            }
        }
    }

    private void OnNextBotSelected(GameObject go)
    {
        // The existing comment covers why. AreControlsDisabled also checks for open popups.
        if (AreControlsDisabled())
        {
            // No bot switching while bot is deploying or if options dialog is visible.
            return;
        }

        do
        {
            // Each step assigns the property, so SetBotInfo also runs for every skipped slot.
            // Inactive slots are passed over. For example, with 5 slots, stepping from 4 when slot
            // 0 is inactive lands on 1. At least one slot must be active for the loop to end.
            selectedBotIndex = GetSafeBotIndex(selectedBotIndex + 1);
        } while (!TUUIDataStore.instance.GetValue<bool>("Garage.GarageBot" + selectedBotIndex + ".ButtonElementsActive"));

        RespawnBots();
    }

    private void OnPreviousBotSelected(GameObject go)
    {
        if (AreControlsDisabled())
        {
            // No bot switching while bot is deploying or if options dialog is visible.
            return;
        }

        do
        {
            // Mirrors OnNextBotSelected, stepping backward with the same wrap and skip rules.
            selectedBotIndex = GetSafeBotIndex(selectedBotIndex - 1);
        } while (!TUUIDataStore.instance.GetValue<bool>("Garage.GarageBot" + selectedBotIndex + ".ButtonElementsActive"));

        RespawnBots();
    }


    private void OnBotSelected(GameObject go)
    {
        // Takes the first run of digits in the clicked object's name, so "GarageBot3" selects slot
        // 3.
        string numericGameObjectName = Regex.Match(go.name, @"\d+").Value;

        int selectedBotNoneZeroBased = int.Parse(numericGameObjectName);
        // Returns before assigning, so clicking the current slot does not rerun SetBotInfo or
        // respawn the model.
        if (selectedBotNoneZeroBased == selectedBotIndex)
        {
            return;
        }

        selectedBotIndex = int.Parse(numericGameObjectName);
        WelreLia.Bot botUID = cachedOrderedBotList[selectedBotIndex].botUID;
        bool botOwned = PlayerInventory.HasItem((int) botUID);

        playFanfareSpeechOnNextRespawn = true;

        TUUIDataStore.instance.SetValue<bool>("Hangar.DisablePowerCoreWidget", !botOwned);

        SetTabsForBot(!botOwned);

        // Clears the new mark for an owned bot. changeCausedByNewStatus tells the next
        // OnBotInventoryChanged not to rebuild the grid for this change.
        if (botOwned)
        {
            PlayerInventory.MarkNewlyAcquired((int) botUID, false);
            changeCausedByNewStatus = true;
            TUUIDataStore.instance.SetValue("Garage.GarageBot" + selectedBotIndex + ".IsNew", false);
        }

        TUUIDataStore.instance.SetValue<bool>("Garage.BotIsVehicle", false);

        RespawnBots();

        // Combines the three "new" checks into the barracks badge.
        bool newBotsAvailable = TuningHasNew() || RespraysHasNew() || HasNewBot();
        TUUIDataStore.instance.SetValue<bool>("Hangar.BarracksHasNew", newBotsAvailable);
    }

    private void SetTabsForBot(bool botOwned)
    {
        // The argument is true when the selected bot is not owned; every caller except
        // UpdateBotGridAfterFrameWait passes the negated ownership. In that case an active tuning
        // toggle in group 1 is moved to the overview toggle. "Garage.{tuning button name}.Enabled"
        // is written as the negation of the argument.
        UIToggle uitoggle = UIToggle.GetActiveToggle(1);
        GameObject tuningButton = subscreenButtons.Where(e => e.sceneName == "UITuning").FirstOrDefault().button;
        if (uitoggle != null && botOwned)
        {
            GameObject garageOverviewButton = subscreenButtons.Where(f => f.sceneName == "UIOverview").FirstOrDefault()
                .button;
            if (uitoggle.gameObject == tuningButton)
            {
                garageOverviewButton.GetComponent<UIToggle>().value = true;
            }
        }

        TUUIDataStore.instance.SetValue("Garage." + tuningButton.name + ".Enabled", !botOwned);
    }

    private void SetBotsGreyOutStatus()
    {
        Faction factionClient = IGameUI.GetFactionClient(null);
        // Also resets _sGameModeName to the faction default, discarding any value from
        // SetDestinationGameMode.
        if (factionClient != Faction.UNKNOWN)
        {
            _sGameModeName = RegistrySingleton<GameModeProvider>.instance.GetFactionDefaultGameMode(factionClient)
                .name;
            if (cachedOrderedBotList != null)
            {
                for (int i = 0; i < cachedOrderedBotList.Count; i++)
                {
                    var botGreyedOut = false;
                    if (!(PlayerInventory.HasBot(cachedOrderedBotList[i].botUID)))
                    {
                        botGreyedOut = true;
                    }

                    if (!botGreyedOut)
                    {
                        TUUIDataStore.instance.SetValue<Color>("Garage.GarageBot" + i + ".ButtonActiveColor", activeColor);
                    }
                    else
                    {
                        // Any unowned bot also clears the global price flags. SetBotInfo then sets
                        // them again for the selected bot.
                        TUUIDataStore.instance.SetValue<Color>("Garage.GarageBot" + i + ".ButtonActiveColor", inactiveColor);

                        TUUIDataStore.instance.SetValue<bool>("Garage.ShowBotPrice", false);
                        TUUIDataStore.instance.SetValue<bool>("Garage.SelectedBotHasOldPrice", false);
                    }
                }
            }
        }
    }

    private void SetBotInfo()
    {
        string selectedBotFullName = string.Empty;
        NetworkUserClient networkUserClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;

        ProgressionManagerClient progressionManagerClient = null;
        if (networkUserClient != null)
        {
            progressionManagerClient = networkUserClient.GetComponent<ProgressionManagerClient>();
        }

        // This and the other selected-bot keys come from the list entry at selectedBotIndex. When
        // the index is out of range, the UID stays A001 and the name stays empty.
        int botIndex = selectedBotIndex;


        Faction factionClient = IGameUI.GetFactionClient();
        if (factionClient != Faction.UNKNOWN)
        {
            var selectedBotUid = WelreLia.Bot.A001;
            BotData botData = null;
            if (cachedOrderedBotList != null && botIndex >= 0 && botIndex < cachedOrderedBotList.Count)
            {
                selectedBotFullName = cachedOrderedBotList[botIndex].name;
                selectedBotUid = cachedOrderedBotList[botIndex].botUID;
                botData = cachedOrderedBotList[botIndex].m_botData;
            }

            string numericGameObjectName = Regex.Match(selectedBotFullName, @"\d+").Value;
            // The digits in the build name become "Garage.SelectedBot.Index". That is the bot
            // number, not the list position, and ConvertBotNumberToBotUID expects it.
            int currentBotIndex = int.Parse(numericGameObjectName);

            //We need to know when a bot changes to enable/disable Guestbot 
            TUUIDataStore.instance.SetValue<string>("Garage.SelectedBot.Name", selectedBotFullName);
            TUUIDataStore.instance.SetValue("Garage.SelectedBot.UID", selectedBotUid);
            TUUIDataStore.instance.SetValue<int>("Garage.SelectedBot.Index", currentBotIndex);
            TUUIDataStore.instance.SetValue<bool>("Garage.SelectedBotFlag", true);

            TUUIDataStore.instance.SetValue<string>("Garage.SelectedBot.LocalisedName",
                BotData.GetBotName(selectedBotFullName));

            if (progressionManagerClient != null)
            {
                LevellingBotProgressionInfo levellingDataBot = null;
                // When NextLevelTotalXP is 0 or less, the next level and the "/total" part are
                // left blank. For example, level 4 with 320 of 500 XP gives "04", "05" and
                // "320/500".
                if (progressionManagerClient.GetLevellingDataBot(selectedBotUid, out levellingDataBot))
                {
                    TUUIDataStore.instance.SetValue<string>("Garage.SelectedBot.CurrentLevel",
                        levellingDataBot.CurrentLevel.ToString("D2"));
                    TUUIDataStore.instance.SetValue<string>("Garage.SelectedBot.NextLevel",
                        levellingDataBot.NextLevelTotalXP > 0
                            ? (levellingDataBot.CurrentLevel + 1).ToString("D2")
                            : string.Empty);
                    TUUIDataStore.instance.SetValue<float>("Garage.SelectedBot.XPProgress",
                        levellingDataBot.XPToNextLevelPerc);
                    TUUIDataStore.instance.SetValue<string>("Garage.SelectedBot.XPProgressText",
                        levellingDataBot.CurrentXP.ToString() +
                        (levellingDataBot.NextLevelTotalXP > 0
                            ? "/" + levellingDataBot.NextLevelTotalXP.ToString()
                            : string.Empty));
                }
            }

            if (networkUserClient != null && progressionManagerClient != null)
            {
                if (netUserClientState != null)
                {
                    if (PlayerInventory.HasBot(selectedBotUid))
                        //If I actually own the bot then changing the seleted bot updates the current bot.  
                        //Stops people trying to start games with unpurchased bots.
                    {
                        progressionManagerClient.SetCurrentBotId(selectedBotUid);
                    }
                }
                else
                {
                    Logging.Logger.Error<UILog>(UILog.COMPONENTS, "Error: UIGarage.SetBotInfo - Cannot retrieve the NetworkUserClientState component, cannot set the current bot UID.");
                }
            }

            TUUIDataStore.instance.SetValue<string>("Garage.SelectedBot.XPProgressBackground",
                factionClient == Faction.AUTOBOT
                    ? "Red Bar2"
                    : "Purple Bar2");
            TUUIDataStore.instance.SetValue<string>("Garage.SelectedBot.XPProgressForeground",
                factionClient == Faction.AUTOBOT
                    ? "Red Bar Bright2"
                    : "Purple Bar Bright2");

            // The founder keys are reset on every call, then set again only for a founder bot.
            TUUIDataStore.instance.SetValue("Garage.IsFounderBot", false);
            TUUIDataStore.instance.SetValue("Garage.RecruitButtonText", TextManager.Text(TextID.UIHangarRecruitButton));

            if (botData != null)
            {
                print("Updating bot info for bot: " + TextManager.Text(botData.LocalisedNameTextID));

                HangarLogicHandler.SetupBotWeaponInfo(botData);
                HangarLogicHandler.SetupBotClassInfo(botData);
                HangarLogicHandler.SetupBotDifficultyInfo(botData);
                HangarLogicHandler.SetupBotPassiveInfo(botData);
                HangarLogicHandler.SetupBotBioInfo(botData);
                HangarLogicHandler.SetupBotEquipmentInfo(botData);

                if (botData.m_IsFounderBot)
                {
                    TUUIDataStore.instance.SetValue("Garage.IsFounderBot", true);
                    TUUIDataStore.instance.SetValue("Garage.RecruitButtonText",
                        TextManager.Text(TextID.UIHangarBecomeAFounderLabel));
                    TUUIDataStore.instance.SetValue("Garage.FounderBotIcon", botData.m_FounderBotIcon);
                }
            }

            bool botOwned = PlayerInventory.HasItem((int) selectedBotUid);
            TUUIDataStore.instance.SetValue("Garage.SelectedBot.Owned", botOwned);
            // The loadout shows only for an owned bot after the hangar tutorial is complete.
            TUUIDataStore.instance.SetValue("Garage.ShowLoadout", botOwned);

            if (HangarManagerClient.GetHangarTutorialProgress() != TutorialSequence.HangarProgress.Complete)
            {
                TUUIDataStore.instance.SetValue("Garage.ShowLoadout", false);
            }

            var externalId = WelreLia.UidUtils.GetFullUidName((int) selectedBotUid);
            MTXSku sku = mtx != null ? mtx.GetSkuByItemExternalId("catalogue", externalId) : null;
            // Prices are shown only for an unowned, non-guest bot with a SKU. The discount is the
            // floor of original minus current. For example, 1200 and 900 give 300, so the old
            // price "1200" is shown and the plain price is hidden. With 10.5 and 10 the floor is
            // 0, so only the plain price shows.
            if (mtx != null && !botOwned && sku != null &&
                !cachedOrderedBotList[selectedBotIndex].m_botData.m_IsGuestBot)
            {
                var priceStrategyByCurrency = sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC);
                var discount = Mathf.FloorToInt((float) sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).OriginalAmount.Value -
                                                (float) priceStrategyByCurrency.Amount);
                TUUIDataStore.instance.SetValue("Garage.ShowBotPrice", (discount <= 0));
                TUUIDataStore.instance.SetValue<string>("Garage.SelectedBotPrice", priceStrategyByCurrency.Amount.ToString());
                TUUIDataStore.instance.SetValue<bool>("Garage.SelectedBotHasOldPrice", (discount > 0));
                TUUIDataStore.instance.SetValue<string>("Garage.SelectedBotOldPrice",
                    (priceStrategyByCurrency.Amount + discount).ToString());
            }
            else
            {
                TUUIDataStore.instance.SetValue<bool>("Garage.ShowBotPrice", false);
                TUUIDataStore.instance.SetValue<bool>("Garage.SelectedBotHasOldPrice", false);
            }

            var isGuestBot = false;
            var unlockSucceeded = false;
            // Exactly these two UIDs are treated as guest bots.
            if (selectedBotUid == WelreLia.Bot.A998 || selectedBotUid == WelreLia.Bot.A999)
            {
                isGuestBot = true;
            }

            TUUIDataStore.instance.SetValue("Garage.Guestbot", isGuestBot);
            if (isGuestBot)
            {
                unlockSucceeded = UpdateGuestBotUI(selectedBotUid);
            }
            else
            {
                TUUIDataStore.instance.SetValue("Garage.GuestbotUIEnabled", false);
                TUUIDataStore.instance.SetValue("Garage.GuestbotTimeEnabled", false);
            }

            // Set the currently selected bot index
            for (int i = 0; i < cachedOrderedBotList.Count; i++)
            {
                TUUIDataStore.instance.SetValue<bool>("Garage.GarageBot" + i + ".Selected", botIndex == i);
            }

            // "Garage.DeployActive" is written only under a TUUIRoot with a bot number above 0,
            // and otherwise keeps its last value. A guest bot can deploy only when
            // UpdateGuestBotUI succeeds, and no bot can deploy before the hangar tutorial is
            // complete.
            if (TUUIRoot.instance != null && currentBotIndex > 0)
            {
                bool deployActive = true;
                if (isGuestBot)
                {
                    deployActive = false;
                    if (unlockSucceeded)
                    {
                        deployActive = true;
                    }
                }

                if (HangarManagerClient.GetHangarTutorialProgress() < TutorialSequence.HangarProgress.Complete)
                {
                    deployActive = false;
                }

                TUUIDataStore.instance.SetValue("Garage.DeployActive", deployActive);
            }
        }
    }

    public void OnSubscreenButtonClicked()
    {
        // Reacts only when the clicked toggle turns on. It closes whatever subscreen is open, then
        // opens the one mapped to this button.
        UIToggle currentToggle = UIToggle.current;
        TUISubscreenButton garageMenuItem =
        subscreenButtons.ToList().Where(e => e.button == currentToggle.gameObject).FirstOrDefault();

        UILabel toggleLabel = currentToggle.GetComponentInChildren<UILabel>();
        if (currentToggle.value)
        {
            CloseSubscreen();
            OpenSubscreen(garageMenuItem.button);
            toggleLabel.color = Color.white;
        }
    }

    public void CloseSubscreen(bool immediateClose = false)
    {
        Logging.Logger.Info<UILog>(UILog.UI_SCENES, "CloseSubscreen");
        // Closes the whole Menu2 layer, where subscreens open, and clears every tab's selected
        // flag.
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseLayer(TUUILayer.Menu2, immediateClose));
        foreach (TUISubscreenButton tuuiSubscreenButton in subscreenButtons)
        {
            if (tuuiSubscreenButton.button != null)
            {
                TUUIDataStore.instance.SetValue<bool>("Garage." + tuuiSubscreenButton.button.name + ".Selected",
                    false);
            }
        }
    }

    void OpenSubscreen(string sceneName)
    {
        // Opens the first button whose sceneName matches. An unknown name does nothing.
        foreach (var button in subscreenButtons)
        {
            if (button.sceneName == sceneName)
            {
                OpenSubscreen(button.button);
                break;
            }
        }
    }

    private void OnBotInventoryChanged()
    {
        // Unless the change came from clearing a new mark, it rebuilds the grid a frame later and
        // hides the price until SetBotInfo runs again.
        if (!changeCausedByNewStatus)
        {
            StartCoroutine(UpdateBotGridAfterFrameWait());
            TUUIDataStore.instance.SetValue<bool>("Garage.ShowBotPrice", false);
            TUUIDataStore.instance.SetValue<bool>("Garage.SelectedBotHasOldPrice", false);
        }

        changeCausedByNewStatus = false;
    }

    private IEnumerator UpdateBotGridAfterFrameWait()
    {
        // Waits for the end of the frame before re-reading the available bots and the ownership.
        yield return new WaitForEndOfFrame();
        var faction = IGameUI.GetFactionClient();

        List<HangarLogicHandler.TAvailableBot> orderedBots = HangarLogicHandler.GetAvailableBots(faction).ToList();
        OrderBots(ref orderedBots);
        // Remembers the selected entry before reordering. SetBotGridInfo runs while
        // selectedBotIndex still holds the old position, and the remapped index, which is -1 if
        // IndexOf finds no match, is assigned afterward.
        HangarLogicHandler.TAvailableBot oldBot = cachedOrderedBotList[selectedBotIndex];
        int newIndex = orderedBots.IndexOf(oldBot);
        cachedOrderedBotList = orderedBots;
        SetBotGridInfo();
        selectedBotIndex = newIndex;
        yield return new WaitForEndOfFrame();
        SetBotsGreyOutStatus();

        SetTabsForBot(false);
        SpringGridToSelectedBot(selectedBotIndex);
        SetTabNewInfo();
    }

    private void OnInventoryChanged()
    {
        SetTabNewInfo();
        InitAugments();
    }

    private void OnBoosterBayChanged()
    {
        InitAugments();
    }

    private IEnumerator SpringToBotAfterFrameWait(int botIndex)
    {
        // Springs three times, once at the end of each of three frames, to the same slot.
        yield return new WaitForEndOfFrame();
        SpringGridToSelectedBot(botIndex);
        yield return new WaitForEndOfFrame();
        SpringGridToSelectedBot(botIndex);
        yield return new WaitForEndOfFrame();
        SpringGridToSelectedBot(botIndex);
    }

    private void SpringGridToSelectedBot(int botIndex)
    {
        // Finds the slot by its name, "GarageBot{index}", and does nothing if it is absent.
        GameObject bot = GameObject.Find("GarageBot" + botIndex);
        if (bot == null)
        {
            return;
        }

        Debug.Log("Springing to bot: " + bot.name);
        // Negating the slot's position in panel space gives the panel offset that brings the slot
        // to the centre. Keeping the current Y limits the spring to horizontal movement. The 6 is
        // the spring strength.
        Vector3 targetPos = -botScrollView.panel.cachedTransform.InverseTransformPoint(bot.transform.position);
        targetPos.y = botScrollView.panel.cachedTransform.localPosition.y;
        SpringPanel.Begin(botScrollView.panel.cachedGameObject, targetPos, 6);
    }

    private void OpenSubscreen(GameObject button)
    {
        // Opens nothing unless the hangar's garage button is selected.
        if (!TUUIDataStore.instance.GetValue<bool>("Hangar.GarageButton.Selected"))
        {
            Debug.Log("Not opening Garage SubScreen...");
            return;
        }

        foreach (TUISubscreenButton tuiSubscreenButton in subscreenButtons)
        {
            if (tuiSubscreenButton.button == button)
            {
                Logging.Logger.Info<UILog>(UILog.UI_SCENES,
                    "Opening subscreen " + tuiSubscreenButton.sceneName);
                var allowedToOpen = true;
                // The tuning scene stays closed for an unowned bot or a guest bot.
                if (tuiSubscreenButton.sceneName == "UITuning")
                {
                    if (!TUUIDataStore.instance.GetValue<bool>("Garage.SelectedBot.Owned"))
                    {
                        allowedToOpen = false;
                    }

                    if (TUUIDataStore.instance.GetValue<bool>("Garage.Guestbot"))
                    {
                        allowedToOpen = false;
                    }
                }

                if (allowedToOpen)
                {
                    EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene(tuiSubscreenButton.sceneName,
                        TUUILayer.Menu2));
                }
            }

            // The selected flag follows the clicked button even when its scene was not allowed to
            // open.
            TUUIDataStore.instance.SetValue<bool>("Garage." + tuiSubscreenButton.button.name + ".Selected",
                tuiSubscreenButton.button == button);
        }
    }

    private bool UpdateGuestBotUI(WelreLia.Bot selectedBotUid)
    {
        // Marks a guest bot as owned for the UI, which enables tabs, before checking the real
        // unlock.
        TUUIDataStore.instance.SetValue("Garage.SelectedBot.Owned", true);

        var botOwned = false;
        if (PlayerInventory.HasItem((int) selectedBotUid))
        {
            botOwned = true;
        }

        ItemUnlockComponent itemUnlockComponent = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser
            .GetComponent<ItemUnlockComponent>();
        var itemData = itemUnlockComponent.GetItemUIData((int) selectedBotUid);


        if (itemData != null)
        {
            // Expects at least two requirement sets, each with at least one requirement, and shows
            // them as "current/target", for example "3/10".
            var requirement = itemData.m_requirementSets[0].m_requirements[0];
            var requirement2 = itemData.m_requirementSets[1].m_requirements[0];

            int currentValue = requirement.m_currentValue;
            int targetValue = requirement.m_targetValue;

            int currentValue2 = requirement2.m_currentValue;
            int targetValue2 = requirement2.m_targetValue;

            float timeRemaining = itemData.m_timeRemaining;
            // An owned guest bot counts as unlocked only while time remains. The return value is
            // what SetBotInfo uses to allow deploy.
            if (timeRemaining <= 0)
            {
                botOwned = false;
            }

            TUUIDataStore.instance.SetValue("Garage.GuestbotUIEnabled", !botOwned);
            TUUIDataStore.instance.SetValue("Garage.GuestbotTimeEnabled", botOwned);
            TUUIDataStore.instance.SetValue("Garage.GestbotString1", currentValue + "/" + targetValue);
            TUUIDataStore.instance.SetValue("Garage.GestbotString2", currentValue2 + "/" + targetValue2);

            if (botOwned)
            {
                ClockTimeStamp recoveryTimer;
                recoveryTimer = new ClockTimeStamp();
                recoveryTimer.seconds = (int) timeRemaining;
                TUUIDataStore.instance.SetValue("Garage.GestbotString3", recoveryTimer.ToString());
            }
        }

        return botOwned;
    }

    private void SetDeployButtonText()
    {
        // The select button is always off. The deploy button is on unless the "CompanionApp" flag
        // is set.
        bool selectButtonEnabled = false;
        TUUIDataStore.instance.SetValue("Garage.SelectButtonEnabled", selectButtonEnabled);
        TUUIDataStore.instance.SetValue("Garage.DeployButtonEnabled", !selectButtonEnabled && !TUUIDataStore.instance.GetValue<bool>("CompanionApp"));
    }

    private bool ReadyToDeploy()
    {
        // True only once the hangar tutorial is complete.
        if (HangarManagerClient.GetHangarTutorialProgress() ==
            TutorialSequence.HangarProgress.Complete)
        {
            return true;
        }

        return false;
    }

    private void ReOpenHangar()
    {
        // Closes the social, loading and deploying layers, fades to black, then opens the hangar
        // scene on Menu3.
        TUUIRoot.TUUIEvent_CloseAll closeOtherScenes = new TUUIRoot.TUUIEvent_CloseAll(new TUUILayer[]
        {
            TUUILayer.UISocialLeft,
            TUUILayer.UISocialRight,
            TUUILayer.Loading,
            TUUILayer.Deploying
        }, true);
        EventDispatcher.instance.DispatchEvent(closeOtherScenes);
        IGameUI.FadeToBlack(true, false, 0.1f);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIHangar", TUUILayer.Menu3));
    }

    private void PlayRandomIdle()
    {
        if (spawnedBot == null)
        {
            return;
        }

        if (GetRenderedUIBot() == null)
        {
            return;
        }
    }

    public void ShowOverview()
    {
        OpenSubscreen("UIOverview");
    }

    public void UnGreyAllBots()
    {
        // Marks every bot active in both the list and the UI, so next and previous stepping can
        // stop on every slot.
        Faction factionClient = IGameUI.GetFactionClient(null);
        if (factionClient != Faction.UNKNOWN && cachedOrderedBotList != null)
        {
            botsCount = cachedOrderedBotList.Count;
            for (int i = 0; i < cachedOrderedBotList.Count; i++)
            {
                cachedOrderedBotList[i].botActive = true;
                TUUIDataStore.instance.SetValue<bool>("Garage.GarageBot" + i + ".ButtonElementsActive", true);
            }
        }
    }

    public bool AreControlsDisabled()
    {
        if (m_bClickedDeploy)
        {
            return true;
        }

        // Also blocks switching while the inventory popup or either options scene is open.
        if (TUUIRoot.instance.IsSceneOpened("UIInventoryPopup") ||
            TUUIRoot.instance.IsSceneOpened("UIOptionsMenu") ||
            TUUIRoot.instance.IsSceneOpened("UIOptions"))
        {
            return true;
        }

        return false;
    }

    public BotRigType GetBotRigType(WelreLia.Bot uid)
    {
        // Returns RigA when the faction is unknown or the UID is not in the list.
        BotRigType botRigType = BotRigType.RigA;
        Faction factionClient = IGameUI.GetFactionClient(null);
        if (factionClient != Faction.UNKNOWN && cachedOrderedBotList != null)
        {
            for (int i = 0; i < cachedOrderedBotList.Count; i++)
            {
                if (cachedOrderedBotList[i].botUID == uid)
                {
                    botRigType = cachedOrderedBotList[i].m_botData.m_BotRig;
                    break;
                }
            }
        }

        return botRigType;
    }

    public GameObject GetBotPrefab(WelreLia.Bot uid)
    {
        // Returns null until AdvanceBundleLoad has cached the prefab. DeployTheBotWhenLoaded polls
        // this value.
        GameObject botPrefab = null;
        Faction factionClient = IGameUI.GetFactionClient(null);
        if (factionClient != Faction.UNKNOWN && cachedOrderedBotList != null)
        {
            for (int i = 0; i < cachedOrderedBotList.Count; i++)
            {
                if (cachedOrderedBotList[i].botUID == uid)
                {
                    botPrefab = cachedOrderedBotList[i].m_botPrefab;
                    break;
                }
            }
        }

        return botPrefab;
    }

    private void SetBotCamera()
    {
        // Takes the camera targets from the robot-form data.
        var uiBot = GetRenderedUIBot();
        if (uiBot != null)
        {
            SetCameraTarget(uiBot.m_RobotData.m_CameraPos,
                uiBot.m_RobotData.m_CameraRot,
                uiBot.m_RobotData.m_CameraSmoothing,
                uiBot.m_RobotData.m_CameraFOV,
                uiBot.m_RobotData.m_CameraFOVSmoothing);
        }
    }

    private void SetVehicleCamera()
    {
        // Takes the camera targets from the vehicle-form data.
        var uiBot = GetRenderedUIBot();
        if (uiBot != null)
        {
            SetCameraTarget(uiBot.m_VehicleData.m_CameraPos,
                uiBot.m_VehicleData.m_CameraRot,
                uiBot.m_VehicleData.m_CameraSmoothing,
                uiBot.m_VehicleData.m_CameraFOV,
                uiBot.m_VehicleData.m_CameraFOVSmoothing);
        }
    }

    private void SetCameraTarget(Vector3 position, Vector3 rotation, float positionRotationSmoothing, float fov,
        float fovSmoothing)
    {
        // Only stores the targets. DoCameraAnimation eases the camera toward them.
        m_TargetCameraPos = position;
        m_TargetCameraRot = rotation;
        m_smooth = positionRotationSmoothing;
        m_fovsmooth = fovSmoothing;
        m_TargetFOV = fov;
    }

    private void DoCameraAnimation()
    {
        var uiBot = GetRenderedUIBot();
        // During a transform the targets follow the current form every frame, so the camera moves
        // between the robot and vehicle framing.
        if (uiBot != null && uiBot.IsTransforming())
        {
            if (uiBot.m_CurrentState == UIBotNew.EUIBotState.Vehicle)
            {
                SetVehicleCamera();
            }
            else
            {
                SetBotCamera();
            }
        }

        var currentPos = botCamera.transform.localPosition;
        var currentRot = botCamera.transform.localRotation;
        var role = Quaternion.Euler(m_TargetCameraRot);
        // This is exponential easing. At 60 fps with smoothing 4, each frame covers about 6.7% of
        // the remaining distance. The Lerp methods clamp t to 1, so a long frame snaps to the
        // target.
        botCamera.transform.localPosition = Vector3.Lerp(currentPos, m_TargetCameraPos, Time.deltaTime * m_smooth);
        botCamera.transform.localRotation = Quaternion.Lerp(currentRot, role, Time.deltaTime * m_smooth);
        botCamera.fieldOfView = Mathf.Lerp(botCamera.fieldOfView, m_TargetFOV, Time.deltaTime * m_fovsmooth);
    }

    private void Fade3D()
    {
        if (FaderSprite != null && FaderPanel != null)
        {
            // Inverts the panel alpha. For example, a panel at 0.25 gives a sprite at 0.75.
            float alpha = 1.0f - FaderPanel.alpha;
            Color color = FaderSprite.color;
            color.a = alpha;
            FaderSprite.color = color;
        }
    }

    private void ShowScene3D(bool show)
    {
        // Calls SetActive only when the state differs. Showing the 3D scene hides the flat
        // background and fades in from black, while hiding it shows the background again.
        if (SceneRoot3D != null && SceneRoot3D.activeInHierarchy != show)
        {
            SceneRoot3D.SetActive(show);
        }

        if (show)
        {
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene("UIBackground"));
            IGameUI.FadeToBlack(false, false, 0f);
        }
        else
        {
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_ShowScene("UIBackground"));
        }
    }

    private void SetTabNewInfo()
    {
        // TuningHasNew refreshes availableTuningPoints only for an owned bot. Otherwise the label
        // uses the value from the last refresh.
        bool tuningHasNew = TuningHasNew();
        TUUIDataStore.instance.SetValue("Garage.TuningHasNew", tuningHasNew);

        if (availableTuningPoints < 2)
        {
            TUUIDataStore.instance.SetValue("Garage.UnassignedTuningPointsLabel",
                TextManager.Text(TextID.UIHangarUnassignedTuningPoint));
        }
        else
        {
            TUUIDataStore.instance.SetValue("Garage.UnassignedTuningPointsLabel",
                TextManager.Text(TextID.UIHangarUnassignedTuningPoints));
        }

        TUUIDataStore.instance.SetValue("Garage.SkinsHasNew", RespraysHasNew());
    }

    private void AutoOpenTuningTab(bool openWindow)
    {
        if (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser == null)
        {
            return;
        }

        WelreLia.Bot uid = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        // Acts only when the selected bot is the server's current bot and differs from the
        // remembered one. A true openWindow remembers the bot and turns on the tuning toggle. A
        // false one clears the memory so the tab can open again later.
        if (uid == netUserClientState.Character.currentBotId &&
            uid != TuningNotificationBotUID) // This stops the scene opening everytime the page is viewed
        {
            if (openWindow)
            {
                TuningNotificationBotUID = uid;
                GameObject tuningButton = subscreenButtons.Where(e => e.sceneName == "UITuning").FirstOrDefault()
                    .button;
                if (!tuningButton.GetComponent<UIToggle>().value)
                {
                    tuningButton.GetComponent<UIToggle>().value = true;
                    OpenSubscreen("UITuning");
                }
            }
            else
            {
                TuningNotificationBotUID = 0;
            }
        }
    }

    public static bool TuningHasNew()
    {
        var newTuning = false;

        // Always false for an unowned bot. Otherwise it depends on HasSpareTuningPoints.
        WelreLia.Bot botUID = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        if (!PlayerInventory.HasBot(botUID))
        {
            return newTuning;
        }

        if (!newTuning && HasSpareTuningPoints())
        {
            newTuning = true;
        }

        return newTuning;
    }

    public static bool RespraysHasNew()
    {
        if (RegistrySingleton<NetworkUserSingleton>.instance != null &&
            RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser != null)
        {
            int currentBotUID = -1;
            currentBotUID = (int) TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");

            // True when any tint in the inventory belongs to the selected bot, is newly acquired
            // and has a positive count.
            bool newTints = false;
            System.Collections.ObjectModel.ReadOnlyCollection<InventoryItem> tints = PlayerInventory.Tints();
            foreach (InventoryItem tint in tints)
            {
                TintData tintItem = GameItemDatabase.GetItem<TintData>(tint.uid);
                if (tintItem != null && tintItem.m_botuid == currentBotUID && tint.isNewlyAcquired && tint.count > 0)
                {
                    newTints = true;
                    break;
                }
            }

            return newTints;
        }

        return false;
    }

    public static bool HasSpareTuningPoints()
    {
        int botUID = -1;

        // Tuning points come from the commander's levelling data, not the bot's. The selected UID
        // only has to be owned. This call also updates the static availableTuningPoints.
        botUID = (int) TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");


        NetworkUserClient networkUserClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (networkUserClient != null)
        {
            NetworkUserClientState networkUserClientState =
                networkUserClient.GetComponent<NetworkUserClientState>();
            if (networkUserClientState != null)
            {
                ProgressionManagerClient componentInChildren =
                    networkUserClientState.GetComponent<ProgressionManagerClient>();


                LevellingCommanderProgressionInfo levellingDataCommander = null;
                if (componentInChildren.GetLevellingDataCommander(out levellingDataCommander) && botUID > -1 &&
                    PlayerInventory.HasBot((WelreLia.Bot) botUID))
                {
                    availableTuningPoints = levellingDataCommander.GetAvailableStatPoints();
                    if (availableTuningPoints > 0)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public static bool HasNewBot()
    {
        System.Collections.ObjectModel.ReadOnlyCollection<InventoryItem> bots = PlayerInventory.Bots();
        Faction faction = IGameUI.GetFactionClient(null);
        HangarLogicHandler.TAvailableBot[] botDatas = HangarLogicHandler.GetAvailableBots(faction);
        // Keeps only the inventory bots that are in this faction's available list. It is true when
        // any of them is newly acquired and has a positive count.
        IEnumerable<InventoryItem> filteredBots = bots.Where(e => botDatas.Any(i => (int) i.botUID == e.uid));
        if (filteredBots != null)
        {
            return filteredBots.Any(item => item.count > 0 && item.isNewlyAcquired);
        }

        return false;
    }

    public static bool HasNewConsumable()
    {
        // True when any consumable is newly acquired and has a positive count.
        System.Collections.ObjectModel.ReadOnlyCollection<InventoryItem> boosterData = PlayerInventory.Consumables();
        if (boosterData != null)
        {
            return boosterData.Any(item => item.count > 0 && item.isNewlyAcquired);
        }

        return false;
    }
}

/*
 * Opens, shows, hides and closes the game's screen scenes. Each scene is placed under a per-layer
 * UI panel or an arbitrary parent transform. Requests arrive as bus events, from client-state
 * changes or when the local network user becomes ready, and are loaded one at a time through a
 * queue. Each load comes from a preloaded bundle or a freshly loaded one, and its scene is moved
 * out of loaderRoot into its parent. mLayers is the shared table: each entry holds weak references
 * to a parent panel and its current scene, and every open, close and show decision reads or writes
 * it. Every show, hide or close is announced with per-scene events and a TUUIEvent_SceneVisible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Logging;
using UnityEngine;
using GameModeMusic = GameModeAudio;

public partial class TUUIRoot : UIRoot
{
    #region Events

    /// <summary>
    /// Broadcast after a scene in a slot is shown, hidden or closed, naming the scene and the slot
    /// index it sits in.
    /// </summary>
    public class TUUIEvent_SceneVisible : GameEvent
    {
        /// <summary>
        /// Taken from the scene root GameObject's name, which is set to the requested scene name
        /// when the scene is placed.
        /// </summary>
        public string sceneName;
        public TUUILayer layer;
        public bool bVisible;

        /// <summary>
        /// Argument order differs from field order: the layer is the second argument.
        /// </summary>
        public TUUIEvent_SceneVisible(string srcSceneName, TUUILayer srcLayer, bool bSrcVisible)
        {
            sceneName = srcSceneName;
            bVisible = bSrcVisible;
            layer = srcLayer;
        }
    }

    /// <summary>
    /// The handler matches loaded scenes by name when sceneName is non-empty and falls back to
    /// matching the slot index only when it is null or empty.
    /// </summary>
    public class TUUIEvent_ShowScene : GameEvent
    {
        /// <summary>
        /// The layer is set to Background here, but ShowScene uses it to match pending requests, so
        /// name-based requests also touch any pending Background request.
        /// </summary>
        public TUUIEvent_ShowScene(string srcSceneName)
        {
            sceneName = srcSceneName;
            layer = TUUILayer.Background;
        }

        /// <summary>
        /// With a null name, only the scene currently in this layer's slot is matched.
        /// </summary>
        public TUUIEvent_ShowScene(TUUILayer srcLayer)
        {
            sceneName = null;
            layer = srcLayer;
        }

        public string sceneName;
        public TUUILayer layer;
    }

    /// <summary>
    /// Mirror of TUUIEvent_ShowScene that hides; immediate is passed on to the scene's OnHide
    /// event.
    /// </summary>
    public class TUUIEvent_HideScene : GameEvent
    {
        /// <summary>
        /// As with showing, a name-based hide sets layer to Background.
        /// </summary>
        public TUUIEvent_HideScene(string srcSceneName, bool _immediate = false)
        {
            sceneName = srcSceneName;
            layer = TUUILayer.Background;
            immediate = _immediate;
        }

        public TUUIEvent_HideScene(TUUILayer srcLayer, bool _immediate = false)
        {
            sceneName = null;
            layer = srcLayer;
            immediate = _immediate;
        }

        public string sceneName;
        public TUUILayer layer;
        /// <summary>
        /// The handler does not read this field.
        /// </summary>
        public Transform parent;
        public bool immediate = false;
    }

    // Send this event to open a new scene.
    public class TUUIEvent_OpenScene : GameEvent
    {
        /// <summary>
        /// Targets one of the layer panels created in Awake; the panel itself becomes the parent
        /// during OpenSceneRequest.
        /// </summary>
        public TUUIEvent_OpenScene(string srcSceneName, TUUILayer srcLayer, bool bSrcHidden = false)
        {
            _sceneName = srcSceneName;
            _layer = srcLayer;
            _bHidden = bSrcHidden;
            _parent = null;
        }

        /// <summary>
        /// Parents the scene under an arbitrary transform; layer is Invalid and OpenSceneRequest
        /// resolves the real slot by looking for an entry whose parent matches this transform.
        /// </summary>
        public TUUIEvent_OpenScene(string srcSceneName, Transform srcParent, bool bSrcHidden = false)
        {
            _sceneName = srcSceneName;
            _layer = TUUILayer.Invalid;
            _bHidden = bSrcHidden;
            // A weak reference, so a queued event does not keep a destroyed transform alive.
            _parent = (srcParent != null ? new WeakReference(srcParent) : null);
        }

        public string sceneName
        {
            get { return _sceneName; }
        }

        public TUUILayer layer
        {
            get { return _layer; }
        }

        /// <summary>
        /// Returns null once the parent has been collected, which makes the handler build a request
        /// with no parent.
        /// </summary>
        public Transform parent
        {
            get { return (_parent != null && _parent.IsAlive == true) ? _parent.Target as Transform : null; }
        }

        public bool hidden
        {
            get { return _bHidden; }
        }

        private string _sceneName;
        private TUUILayer _layer;
        private bool _bHidden;
        private WeakReference _parent;
    }

    // Send this event to close a scene.
    public class TUUIEvent_CloseScene : GameEvent
    {
        /// <summary>
        /// Priority in the handler is scene object first, then name, then close-all; only the first
        /// one set is used.
        /// </summary>
        public TUUIEvent_CloseScene(GameObject srcScene, bool bSrcCloseImmediately = false)
        {
            scene = srcScene;
            bCloseImmediately = bSrcCloseImmediately;
        }

        /// <summary>
        /// An empty name with bCloseAll false makes the handler do nothing.
        /// </summary>
        public TUUIEvent_CloseScene(string srcSceneName, bool bSrcCloseImmediately = false)
        {
            sceneName = srcSceneName;
            bCloseImmediately = bSrcCloseImmediately;
        }

        /// <summary>
        /// The parameterless form therefore means close every layer, not close nothing.
        /// </summary>
        public TUUIEvent_CloseScene(bool bSrcCloseImmediately = false)
        {
            bCloseAll = true;
            bCloseImmediately = bSrcCloseImmediately;
        }

        public GameObject scene;
        public string sceneName;
        public bool bCloseAll;
        public bool bCloseImmediately;
    }

    /// <summary>
    /// Closes whole slots by index regardless of which scene they hold.
    /// </summary>
    public class TUUIEvent_CloseLayer : GameEvent
    {
        public TUUIEvent_CloseLayer(TUUILayer srcLayer, bool bSrcCloseImmediately = false)
        {
            layers = new TUUILayer[] { srcLayer };
            bCloseImmediately = bSrcCloseImmediately;
        }

        /// <summary>
        /// The array is copied so later changes to the caller's array do not affect the event; a
        /// null array leaves layers null.
        /// </summary>
        public TUUIEvent_CloseLayer(TUUILayer[] srcLayers, bool bSrcCloseImmediately = false)
        {
            if (srcLayers != null)
            {
                layers = new TUUILayer[srcLayers.Length];
                Array.Copy(srcLayers, layers, srcLayers.Length);
            }

            bCloseImmediately = bSrcCloseImmediately;
        }

        public TUUILayer[] layers;
        public bool bCloseImmediately;
    }

    /// <summary>
    /// Without exceptions the handler closes every slot; with an array, listed slots are kept.
    /// </summary>
    public class TUUIEvent_CloseAll : GameEvent
    {
        public TUUIEvent_CloseAll(bool bSrcCloseImmediately = false)
        {
            bCloseImmediately = bSrcCloseImmediately;
        }

        /// <summary>
        /// The exception array is copied for the same reason as in TUUIEvent_CloseLayer.
        /// </summary>
        public TUUIEvent_CloseAll(TUUILayer[] srcExceptions, bool bSrcCloseImmediately = false)
        {
            if (srcExceptions != null)
            {
                exceptions = new TUUILayer[srcExceptions.Length];
                Array.Copy(srcExceptions, exceptions, srcExceptions.Length);
            }

            bCloseImmediately = bSrcCloseImmediately;
        }

        public TUUILayer[] exceptions;
        public bool bCloseImmediately;
    }

    // The screens' names for bus events declared elsewhere: each is its twin, so the twin's
    // listeners receive it.
    public class TUUIEvent_DeployBot : Assets.Scripts.Game.Events.Systems.UILocalUserBotDeployMessage { }

    public class TUUIEvent_SwitchGameMode : Assets.Scripts.Game.Events.Systems.ChangeMapRequest { }

    // Sent when the end-of-game timer runs out.
    public class TUUIEvent_OnEndOfGameTimerEnded : GameEvent { }

    #endregion

    #region Classes

    /// <summary>
    /// One row of mLayers: the panel or custom parent a scene hangs under, and the scene root
    /// currently in it. Both are weak so destroyed objects can be detected and pruned in
    /// OnSceneLoaded.
    /// </summary>
    protected class Layer
    {
        public Layer(Transform srcParent, Transform srcScene)
        {
            parent = (srcParent != null) ? new WeakReference(srcParent) : null;
            scene = (srcScene != null) ? new WeakReference(srcScene) : null;
        }

        public WeakReference parent;
        public WeakReference scene;
    };


    #endregion

    #region Attributes

    /// <summary>
    /// Handlers indexed by the ClientApplication.ClientState integer value; states with no handler
    /// stay null.
    /// </summary>
    private TUUIRoot.OnStateChanged[] mStateHandlers;

    private const int layerStep = 100;

    /// <summary>
    /// Set by the first TUUIRoot to run Awake; later instances do not replace it.
    /// </summary>
    public static TUUIRoot instance
    {
        get
        {
            return _root;
        }
    }
    private static TUUIRoot _root;

    /// <summary>
    /// Loaded scenes appear under this object first; Coroutine_StartLoadingScene moves every
    /// TUUIScene found here into the request's parent.
    /// </summary>
    public GameObject loaderRoot;

    /// <summary>
    /// Bundles loaded by Coroutine_PreloadSceneFiles, keyed by bundle name; a scene request whose
    /// name is a key reuses that bundle and leaves it loaded.
    /// </summary>
    public Dictionary<string, Bundle> loadedBundles = new Dictionary<string, Bundle>();

    /// <summary>
    /// Index i for each TUUILayer value i is that layer's panel; entries past the enum are appended
    /// for scenes opened under custom parents.
    /// </summary>
    protected List<Layer> mLayers = new List<Layer>();

    /// <summary>
    /// Pending scene requests, processed strictly one after another in arrival order.
    /// </summary>
    protected Queue<TUUISceneRequest> mRequests = new Queue<TUUISceneRequest>();
    /// <summary>
    /// The request whose load coroutine is running; null means the queue is idle and the next
    /// OpenSceneRequest starts a load.
    /// </summary>
    private TUUISceneRequest mCurrentRequest;

    /// <summary>
    /// Set by HangarShown; once true, OnUserInstantiated stops auto-opening the hangar or
    /// redeploying for non-tutorial modes.
    /// </summary>
    protected bool m_bHangarShown = false;
    #endregion

    #region Methods

    /// <summary>Sends a screen event through the game's event bus.</summary>
    public void DispatchEvent(TUUIEvent e, bool includeBaseTypes = true)
    {
        EventDispatcher.instance.DispatchEvent(e, includeBaseTypes);
    }

    /// <summary>
    /// Builds the layer panels, starts preloading commonly used bundles so later loads of those
    /// scenes skip bundle loading, fills the state handler table and subscribes to the screen
    /// events. The panels must exist before any OpenSceneRequest, which reads mLayers for parents.
    /// </summary>
    protected override void Awake()
    {
        if (_root == null)
        {
            _root = this;
        }
        DontDestroyOnLoad(gameObject);

        if (Application.isPlaying == true)
        {
            // Find returns null when the path is missing, so .gameObject would throw before the if
            // below is reached.
            GameObject layerRoot = transform.Find("Camera/RootForAllLayers").gameObject;
            if (layerRoot)
            {
                layerRoot.AddComponent<TUUILayerEnabler>();

                // Create a panel for each layer
                Array a = Enum.GetValues(typeof(TUUILayer));
                // A value gets a panel only when it equals the number of panels made so far, so
                // mLayers index i lines up with TUUILayer value i. Duplicate values and values
                // that break the run from zero get no panel.
                mLayers.Clear();
                foreach (int i in a)
                {
                    if (mLayers.Count == i)
                    {
                        UIPanel layer = layerRoot.AddChild<UIPanel>();
                        GameObject layerObj = layer.gameObject;
                        layerObj.name = Enum.GetName(typeof(TUUILayer), i);
                        // Depth doubles the enum value, so layer 3 draws at depth 6 above layer 2
                        // at depth 4, leaving a gap between panels.
                        layer.depth = i * 2;
                        layerObj.hideFlags = HideFlags.DontSave;
                        layerObj.layer = gameObject.layer;
                        mLayers.Add(new Layer(layerObj.transform, null));
                    }
                }

                // preload common assets
                StartCoroutine(Coroutine_PreloadSceneFiles("UIGarage"));
                StartCoroutine(Coroutine_PreloadSceneFiles("UIHangar"));
                StartCoroutine(Coroutine_PreloadSceneFiles("UIDetails"));
                StartCoroutine(Coroutine_PreloadSceneFiles("UITuning"));
                StartCoroutine(Coroutine_PreloadSceneFiles("UILevelUpPopup"));
                StartCoroutine(Coroutine_PreloadSceneFiles("UITutorialInfoPopUp"));
                StartCoroutine(Coroutine_PreloadSceneFiles("UIHud"));
                StartCoroutine(Coroutine_PreloadSceneFiles("UIOptions"));
                StartCoroutine(Coroutine_PreloadSceneFiles("UIPlayerWaiting"));
                StartCoroutine(Coroutine_PreloadSceneFiles("UIDeploying"));
            }
        }

        // The table is sized by the number of state values and indexed by each state's integer
        // value.
        mStateHandlers = new TUUIRoot.OnStateChanged[Enum.GetValues(typeof(ClientApplication.ClientState)).Length];
        mStateHandlers[(int)ClientApplication.ClientState.LOGIN_SCREEN] = State_LOGIN_SCREEN;
        mStateHandlers[(int)ClientApplication.ClientState.COMPANION_APP_ERROR] = State_COMPANION_APP_ERROR;
        mStateHandlers[(int)ClientApplication.ClientState.CHANGE_MODE] = State_CHANGE_MODE;
        mStateHandlers[(int)ClientApplication.ClientState.LOADSCENE] = State_LOADSCENE;
        mStateHandlers[(int)ClientApplication.ClientState.FACTION_SELECT] = State_FACTION_SELECT;
        mStateHandlers[(int)ClientApplication.ClientState.SPECTATOR_GAME_LIST] = State_SPECTATOR_GAME_LIST;
        mStateHandlers[(int)ClientApplication.ClientState.IN_GAME] = State_IN_GAME;
        mStateHandlers[(int)ClientApplication.ClientState.IN_GAME_SPECTATING] = State_IN_GAME_SPECTATING;

        // Every listener added here is removed in OnDestroy.
        EventDispatcher.instance.AddEventListener<TUUIEvent_OpenScene>(this, this.TUUIEventHandler_TUUIEvent_OpenScene);
        EventDispatcher.instance.AddEventListener<TUUIEvent_CloseScene>(this, this.TUUIEventHandler_TUUIEvent_CloseScene);
        EventDispatcher.instance.AddEventListener<TUUIEvent_ShowScene>(this, this.TUUIEventHandler_TUUIEvent_ShowScene);
        EventDispatcher.instance.AddEventListener<TUUIEvent_HideScene>(this, this.TUUIEventHandler_TUUIEvent_HideScene);
        EventDispatcher.instance.AddEventListener<TUUIEvent_CloseLayer>(this, this.TUUIEventHandler_TUUIEvent_CloseLayer);
        EventDispatcher.instance.AddEventListener<TUUIEvent_CloseAll>(this, this.TUUIEventHandler_TUUIEvent_CloseAll);

        // Fires OnUserInstantiated once the local network user exists; that is where in-game and
        // hangar screens are opened.
        NetworkUserSingleton.OnNetworkUserReady += OnUserInstantiated;

        // base.Awake runs after the panels and handlers are in place.
        base.Awake();
    }

    /// <summary>
    /// State changes are only followed while the root is enabled; a disabled root ignores them.
    /// </summary>
    protected override void OnEnable()
    {
        ClientApplication.OnClientApplicationStateChanged += ClientStateChanged;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        ClientApplication.OnClientApplicationStateChanged -= ClientStateChanged;
        base.OnDisable();
    }

    void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<TUUIEvent_OpenScene>(this.TUUIEventHandler_TUUIEvent_OpenScene);
        EventDispatcher.instance.RemoveEventListener<TUUIEvent_CloseScene>(this.TUUIEventHandler_TUUIEvent_CloseScene);
        EventDispatcher.instance.RemoveEventListener<TUUIEvent_ShowScene>(this.TUUIEventHandler_TUUIEvent_ShowScene);
        EventDispatcher.instance.RemoveEventListener<TUUIEvent_HideScene>(this.TUUIEventHandler_TUUIEvent_HideScene);
        EventDispatcher.instance.RemoveEventListener<TUUIEvent_CloseLayer>(this.TUUIEventHandler_TUUIEvent_CloseLayer);
        EventDispatcher.instance.RemoveEventListener<TUUIEvent_CloseAll>(this.TUUIEventHandler_TUUIEvent_CloseAll);
    }

    /// <summary>
    /// Shows by name, or by slot when the event carries no name.
    /// </summary>
    void TUUIEventHandler_TUUIEvent_ShowScene(TUUIEvent_ShowScene a)
    {
        ShowScene(a.sceneName, a.layer, true);
    }

    /// <summary>
    /// Hides by name or slot; immediate reaches the scene's OnHide.
    /// </summary>
    void TUUIEventHandler_TUUIEvent_HideScene(TUUIEvent_HideScene a)
    {
        ShowScene(a.sceneName, a.layer, false, a.immediate);
    }

    /// <summary>
    /// Each listed slot is closed and pending requests for it are marked closed.
    /// </summary>
    void TUUIEventHandler_TUUIEvent_CloseLayer(TUUIEvent_CloseLayer a)
    {
        foreach (TUUILayer layer in a.layers)
            CloseLayer((int)layer, a.bCloseImmediately);
    }

    /// <summary>
    /// A null exceptions array means close everything.
    /// </summary>
    void TUUIEventHandler_TUUIEvent_CloseAll(TUUIEvent_CloseAll a)
    {
        if (a.exceptions != null)
            CloseAllLayersExcept(a.exceptions, a.bCloseImmediately);
        else
            CloseAllLayers(a.bCloseImmediately);
    }

    /// <summary>
    /// Changes visibility without closing: pending requests get bHidden flipped so they load in the
    /// wanted state, and loaded scenes receive OnShow or OnHide. A non-empty sceneName matches by
    /// GameObject name in any slot; otherwise only the slot whose index equals layer matches.
    /// </summary>
    void ShowScene(string sceneName, TUUILayer layer, bool bVisible, bool immediate = false)
    {
        // Check pending requests...
        if (mCurrentRequest != null && (mCurrentRequest.sceneName == sceneName || mCurrentRequest.layer == layer))
            mCurrentRequest.bHidden = !bVisible;

        // Matches on name or layer, so a queued request for the same layer but a different scene
        // is also flipped.
        foreach (TUUISceneRequest request in mRequests)
            if (request.sceneName == sceneName || request.layer == layer)
                request.bHidden = !bVisible;

        // Check loaded layers...
        for (int i = 0; i < mLayers.Count; ++i)
        {
            // Slots whose scene was closed or destroyed hold null or a dead reference and are
            // skipped.
            WeakReference scene = mLayers[i].scene;
            if (scene != null && scene.IsAlive == true)
            {
                Transform t = scene.Target as Transform;
                if (t != null)
                {
                    bool bMatch = false;
                    // A name wins over the layer: with a name set, the layer argument is not used
                    // for loaded scenes.
                    if (string.IsNullOrEmpty(sceneName) == false)
                    {
                        if (t.gameObject.name == sceneName)
                            bMatch = true;
                    }
                    else if (i == (int)layer)
                    {
                        bMatch = true;
                    }

                    if (bMatch == true)
                    {
                        if (bVisible == true)
                            EventDispatcher.instance.DispatchEvent(new TUUIScene.TUUIEvent_OnShow(t.gameObject), true);
                        else
                            EventDispatcher.instance.DispatchEvent(new TUUIScene.TUUIEvent_OnHide(t.gameObject, immediate), true);

                        // Reports the slot index as the layer, which for appended entries is past
                        // the enum's values.
                        TUUIEvent_SceneVisible e = new TUUIEvent_SceneVisible(t.gameObject.name, (TUUILayer)i, bVisible);
                        EventDispatcher.instance.DispatchEvent(e, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns the bus event into a queued TUUISceneRequest.
    /// </summary>
    void TUUIEventHandler_TUUIEvent_OpenScene(TUUIEvent_OpenScene a)
    {
        // When TFUMod.Hooks.OpenScene returns true the event is consumed and nothing is queued.
        if (TFUMod.Hooks.OpenScene(this, a))
        {
            return;
        }

        TUUISceneRequest request = new TUUISceneRequest();
        request.sceneName = a.sceneName;
        request.layer = a.layer;
        request.bHidden = a.hidden;
        // A new weak reference is made; the event's getter already returned null if the parent was
        // collected.
        request.parent = (a.parent != null ? new WeakReference(a.parent) : null);

        // With a parent set, OpenSceneRequest replaces the Invalid layer with the index of the
        // entry that owns that parent, if one exists.
        OpenSceneRequest(request);
    }

    /// <summary>
    /// Only the first populated field decides the action; an event with none set is ignored.
    /// </summary>
    void TUUIEventHandler_TUUIEvent_CloseScene(TUUIEvent_CloseScene a)
    {
        if (a.scene != null)
            CloseScene(a.scene.transform, a.bCloseImmediately);
        else if (string.IsNullOrEmpty(a.sceneName) == false)
            CloseScene(a.sceneName, a.bCloseImmediately);
        else if (a.bCloseAll == true)
            CloseAllLayers(a.bCloseImmediately);
    }

    /// <summary>
    /// Login: everything but Background closes immediately, then background, login, faction select,
    /// a hidden loading screen, deploying and tooltip scenes are queued in that order and load one
    /// by one.
    /// </summary>
    void State_LOGIN_SCREEN()
    {
        // Keeping Background lets the UIBackground request below reuse the loaded scene instead of
        // reloading it.
        TUUILayer[] exceptions = new TUUILayer[] { TUUILayer.Background };
        CloseAllLayersExcept(exceptions, true);

        // If UIBackground is already in its slot, OpenSceneRequest just re-shows it.
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Background, "UIBackground", false));
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Menu4, "UILogin", false));

        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Menu3, "UIFactionSelect", false));

        // Opened hidden so it is ready to show without a load later.
        OpenLoadingScreen(true);
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Deploying, "UIDeploying", false));

        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Tooltip, "UITooltipScene", false));

        // Hangar tutorial progress is reset to Intro each time the login screen state is entered.
        HangarManagerClient.SetHangarTutorialProgress(TutorialSequence.HangarProgress.Intro);
    }

    /// <summary>
    /// Faction select keeps Menu3, where UIFactionSelect was opened at login, and closes the others
    /// without the immediate flag.
    /// </summary>
    void State_FACTION_SELECT()
    {
        // Background, Menu3 and Deploying survive; any other slot is closed and its pending
        // requests are marked closed.
        TUUILayer[] exceptions = new TUUILayer[] { TUUILayer.Background, TUUILayer.Menu3, TUUILayer.Deploying };
        CloseAllLayersExcept(exceptions);

        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Background, "UIBackground", false));

        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Deploying, "UIDeploying", false));

        // The garage is loaded hidden behind faction select; UIGarage is one of the bundles
        // preloaded in Awake.
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Menu0, "UIGarage", true));
    }

    /// <summary>
    /// Keeps Menu0 as well as Background and Deploying, then puts the error page on Menu4.
    /// </summary>
    void State_COMPANION_APP_ERROR()
    {
        TUUILayer[] exceptions = new TUUILayer[] { TUUILayer.Background, TUUILayer.Menu0, TUUILayer.Deploying };
        CloseAllLayersExcept(exceptions, true);

        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Background, "UIBackground", false));
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Menu4, "UIAppErrorPage", false));
    }

    /// <summary>
    /// Closes nothing; only ensures the deploying scene and starts a deploy for the local user.
    /// </summary>
    void State_CHANGE_MODE()
    {
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Deploying, "UIDeploying", false));

        // Without a local user or its UserTransferClient, only the deploying scene is requested.
        GameObject localUser = IGameUI.GetLocalUser();
        if (localUser != null)
        {
            UserTransferClient transferClient = localUser.GetComponent<UserTransferClient>();
            if (transferClient != null)
            {
                transferClient.StartDeploying(false);
            }
        }
    }

    /// <summary>
    /// Scene load: the loading screen is opened visible and input locks are cleared so no screen's
    /// lock survives into the new scene.
    /// </summary>
    void State_LOADSCENE()
    {
        // AFK is kept so its overlay stays across the load.
        TUUILayer[] exceptions = new TUUILayer[] { TUUILayer.Background, TUUILayer.Loading, TUUILayer.Deploying, TUUILayer.AFK };
        CloseAllLayersExcept(exceptions, true);

        OpenLoadingScreen();

        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Deploying, "UIDeploying", false));

        // Runs after the screen requests are queued, not after they finish loading.
        InputManager.ClearAllLocks();
    }

    /// <summary>
    /// Nothing happens on this state; in-game screens are opened from OnUserInstantiated when the
    /// network user is ready.
    /// </summary>
    void State_IN_GAME()
    {
    }

    /// <summary>
    /// DECEPTICON gets A028; any other faction, including an unset one, gets A022.
    /// </summary>
    private WelreLia.Bot GetDefaultBotForFaction()
    {
        Faction localFaction = IGameUI.GetFactionClient(null);
        if (localFaction == Faction.DECEPTICON)
        {
            return WelreLia.Bot.A028;
        }
        return WelreLia.Bot.A022;
    }

    /// <summary>
    /// Falls back to the faction default unless the user's state component has a character whose
    /// lastDeployedBotId is not None.
    /// </summary>
    private WelreLia.Bot GetLastDeployedBot(NetworkUserClient localUserClient)
    {
        WelreLia.Bot valueToReturn = GetDefaultBotForFaction();

        NetworkUserClientState localUserClientState = localUserClient.GetComponent<NetworkUserClientState>();
        // Each link is null-checked, so a missing component or character also yields the default.
        if (localUserClientState != null && localUserClientState.Character != null && localUserClientState.Character.lastDeployedBotId != WelreLia.Bot.None)
        {
            valueToReturn = localUserClientState.Character.lastDeployedBotId;
        }

        return valueToReturn;
    }

    /// <summary>
    /// Closes menus, hides the background, queues the HUD, player-waiting and deploying screens,
    /// then asks for the last used bot to deploy in robot mode.
    /// </summary>
    private void DeployLastUsedBot(NetworkUserClient localUserClient)
    {
        // Background is kept open but hidden by the next line, so it is not reloaded if needed
        // again.
        TUUILayer[] exceptions = new TUUILayer[] { TUUILayer.Background, TUUILayer.AFK };
        CloseAllLayersExcept(exceptions, true);
        // Goes through the bus, so it reaches the ShowScene handler and any other listener of the
        // hide event.
        EventDispatcher.instance.DispatchEvent(new TUUIEvent_HideScene("UIBackground"), true);
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.HUD0, "UIHud", false));
        IGameUI.OpenPlayerWaiting();
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Deploying, "UIDeploying", false));

        // The event's type derives from the systems' deploy message, so that message's listeners
        // receive it.
        TUUIEvent_DeployBot e = new TUUIEvent_DeployBot();
        WelreLia.Bot valueToReturn = GetLastDeployedBot(localUserClient);
        e.BotBuildName = valueToReturn.ToString();
        e.VehicleMode = false;

        EventDispatcher.instance.DispatchEvent(e, true);

        // This only logs; the deploy event has already been sent.
        IGameMode lastGameMode = GameModeManager.Get().GameMode;
        if (lastGameMode != null && lastGameMode.GameModeId == WelreLia.GameModeId.Hangar)
        {
            Logger.Error(UILog.COMPONENTS,
                         "DeployLastUsedBot calling DispatchEvent with TUUIEvent_DeployBot when GameModeId is Hangar, this is very bad and should not happen.  Use call stack to fix this.");
        }
    }

    /// <summary>
    /// Runs when the local network user is ready and picks the screen set for the current game
    /// mode, then always adds the social, toast and AFK overlays and starts the mode's music.
    /// </summary>
    void OnUserInstantiated(NetworkUserClient localUserClient)
    {
        // The hangar or auto-deploy branch runs in the entry point mode, or in a mode without
        // tutorial before HangarShown has been called. Otherwise the tutorial or HUD branch below
        // runs.
        if (ClientApplication.instance.IsInEntryPointGameMode() || (!m_bHangarShown && GameModeManager.Get().GameMode.hasTutorial == false))
        {
            // The hangar gets the full menu set: background, hangar, hidden loading screen,
            // deploying and tooltip.
            if (GameModeManager.Get().GameMode.GameModeId == WelreLia.GameModeId.Hangar)
            {
                TUUILayer[] exceptions = new TUUILayer[] { TUUILayer.Background, TUUILayer.AFK };
                CloseAllLayersExcept(exceptions, true);

                OpenSceneRequest(new TUUISceneRequest(TUUILayer.Background, "UIBackground", false));

                OpenSceneRequest(new TUUISceneRequest(TUUILayer.Menu3, "UIHangar", false));

                IGameUI.SetHangarInstanceOpenBool(true);

                OpenLoadingScreen(true);
                OpenSceneRequest(new TUUISceneRequest(TUUILayer.Deploying, "UIDeploying", false));

                OpenSceneRequest(new TUUISceneRequest(TUUILayer.Tooltip, "UITooltipScene", false));
            }
            else
            {
                // Any non-hangar mode in this branch deploys immediately instead of showing menus.
                DeployLastUsedBot(localUserClient);
            }
        }
        else
        {
            // When the mode closes the loading screen itself, it is hidden and every slot closes
            // without the immediate flag; otherwise only the Loading slot survives.
            if (GameModeManager.Get().GameMode.AutoCloseLoadingScreen)
            {
                ShowScene("UILoadingScreen", TUUILayer.Loading, false);
                CloseAllLayers(false);
            }
            else
            {
                // Loading is kept so the current loading screen stays until something closes it.
                TUUILayer[] exceptions = new TUUILayer[] { TUUILayer.Loading };
                CloseAllLayersExcept(exceptions, true);
            }
            // These are queued after the closes above, so they are not marked closed by them.
            OpenSceneRequest(new TUUISceneRequest(TUUILayer.HUD0, "UIHud", false));
            IGameUI.OpenPlayerWaiting();
            OpenSceneRequest(new TUUISceneRequest(TUUILayer.Deploying, "UIDeploying", false));

            TutorialSequence.OpenTutorialUI();
        }

        // Read before the overlays are queued; Random is resolved below.
        WelreLia.Music music = GameModeMusic.GetMusicForCurrentGameMode();

        // Constant Scenes
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.UISocialLeft, "UISocialLeft", false));
        // The four overlays are requested on every call; a repeat finds the scene already in its
        // slot and only re-shows it.
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.UISocialRight, "UISocialRight", false));
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Popup4, "UIToastPopup", false));
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.AFK, "UIAwayFromKeyboard", false));

        // Random is replaced by a pick from the first MusicManager found; with none present, music
        // keeps the Random value for the checks below.
        if (music == WelreLia.Music.Random)
        {
            // Scans loaded objects for MusicManager components; only the first result is used.
            var managers = FindObjectsOfType(typeof(MusicManager));
            if (managers.Length > 0)
            {
                WelreLia.RandomMusicSet msc = GameModeMusic.GetRandomMusicSetForCurrentGameMode();
                music = ((MusicManager)managers[0]).GetRandomMusic(msc);
            }
        }

        // An invalid id leaves the music as it is; None stops it, and any other valid id plays the
        // clip named Music_ plus the id's name.
        if (WelreLia.UidUtils.IsUidValid<WelreLia.Music>(music))
        {
            if (music != WelreLia.Music.None)
            {
                // The clip name is built from the id's name, so a Music value maps to its clip
                // only through that naming.
                string MusicToPlay = "Music_" + WelreLia.UidUtils.GetUidName((int)music);
                Logger.Info(UILog.INTERNAL, "Playing music " + MusicToPlay + " (" + music + ")");
                AudioManager.PlayMusic(MusicToPlay, null);
            }
            else
            {
                // An explicit None stops the current track instead of leaving it playing.
                Logger.Info(UILog.INTERNAL, "Music 'None' requested for game mode, stopping music...");
                AudioManager.StopMusic();
            }
        }
    }

    /// <summary>
    /// Spectator list: keeps Background and Menu0, then puts the game list in Menu0.
    /// </summary>
    void State_SPECTATOR_GAME_LIST()
    {
        TUUILayer[] exceptions = new TUUILayer[] { TUUILayer.Background, TUUILayer.Menu0 };
        CloseAllLayersExcept(exceptions, true);

        OpenSceneRequest(new TUUISceneRequest(TUUILayer.Menu0, "UIGameList", false));
    }

    /// <summary>
    /// Spectating closes every slot, Background included, and shows only the HUD.
    /// </summary>
    void State_IN_GAME_SPECTATING()
    {
        CloseAllLayers();
        OpenSceneRequest(new TUUISceneRequest(TUUILayer.HUD0, "UIHud", false));
    }

    /// <summary>
    /// Signature shared by the State_ handlers stored in mStateHandlers.
    /// </summary>
    private delegate void OnStateChanged();

    /// <summary>
    /// Looks up the handler by the state's integer value; states without one are ignored.
    /// </summary>
    private void ClientStateChanged(ClientApplication.ClientState state)
    {
        if (mStateHandlers[(int)state] != null)
            mStateHandlers[(int)state]();
    }

    /// <summary>
    /// True if a scene with this name is loading, queued or in any slot. Queued requests count by
    /// name alone, whether or not they are already marked to close.
    /// </summary>
    public bool IsSceneOpened(string name, bool bIncludePending = true)
    {
        // Check pending requests...
        if (bIncludePending == true)
        {
            // The current request is already loading, so it is reported as opened before it
            // arrives.
            if (mCurrentRequest != null && mCurrentRequest.sceneName == name)
                return true;

            // Pass bIncludePending false to ask only about scenes already placed.
            foreach (TUUISceneRequest request in mRequests)
                if (request.sceneName == name)
                    return true;
        }

        // Check loaded layers...
        for (int i = 0; i < mLayers.Count; ++i)
        {
            // Uses the weak reference's Target directly, so a collected scene reads as not opened.
            Layer layer = mLayers[i];
            if (layer != null && layer.scene != null && layer.scene.Target != null)
            {
                Transform t = layer.scene.Target as Transform;
                if (t != null && t.gameObject.name == name)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Closes the scene in slot layer. Unless bChangeRequests is false, pending requests for that
    /// slot are first marked so they are skipped or closed on arrival. Scenes with doNotClose are
    /// only hidden and keep their slot.
    /// </summary>
    protected void CloseLayer(int layer, bool bCloseImmediately = false, bool bChangeRequests = true)
    {
        Logger.DebugFormat(GameLog.INTERFACES, "Closing layer {0}", (TUUILayer)layer);

        // Mark all requests to this layer as closed, if we want to
        if (bChangeRequests == true)
        {
            // The current request is already loading, so it is flagged for OnSceneLoaded to close
            // as soon as it arrives, and to close immediately.
            if (mCurrentRequest != null && (int)mCurrentRequest.layer == layer)
            {
                mCurrentRequest.bClose = true;
                mCurrentRequest.bCloseImmediately = true;
            }
            // Queued requests for the slot are flagged; OpenSceneRequest and OnSceneLoaded skip
            // flagged ones when dequeuing.
            foreach (TUUISceneRequest request in mRequests)
            {
                if ((int)request.layer == layer)
                    request.bClose = true;
            }
        }

        // An index out of range, such as a negative layer or one past the table, closes nothing
        // beyond the request marking above.
        WeakReference scene = mLayers.Count > layer && layer >= 0 ? mLayers[layer].scene : null;
        if (scene != null && scene.IsAlive == true)
        {
            Transform t = scene.Target as Transform;
            if (t != null)
            {
                TUUIScene ts = t.GetComponent<TUUIScene>();
                // A scene without a TUUIScene component is always closed.
                if (ts == null || !ts.doNotClose)
                {
                    // Entries past the enum exist only for custom parents and are removed
                    // outright; enum slots keep their panel and just lose the scene. Removing
                    // shifts later indices down, which is why callers walk the table from the end.
                    if (Enum.IsDefined(typeof(TUUILayer), layer) == false)
                    {
                        mLayers.RemoveAt(layer);
                    }
                    else
                    {
                        // The panel stays so later requests for this layer still find a parent.
                        mLayers[layer].scene = null;
                    }
                    EventDispatcher.instance.DispatchEvent(new TUUIScene.TUUIEvent_OnClose(t.gameObject, bCloseImmediately), true);
                    EventDispatcher.instance.DispatchEvent(new TUUIEvent_SceneVisible(t.gameObject.name, (TUUILayer)layer, false), true);
                }
                else
                {
                    // doNotClose scenes stay referenced in their slot, so they can be shown again
                    // and still count as opened.
                    EventDispatcher.instance.DispatchEvent(new TUUIScene.TUUIEvent_OnHide(t.gameObject, bCloseImmediately), true);
                    EventDispatcher.instance.DispatchEvent(new TUUIEvent_SceneVisible(t.gameObject.name, (TUUILayer)layer, false), true);
                }
            }
        }
    }

    /// <summary>
    /// Closes each listed slot in the given order, marking pending requests for each.
    /// </summary>
    protected void CloseLayers(TUUILayer[] layers, bool bCloseImmediately = false)
    {
        foreach (TUUILayer l in layers)
        {
            CloseLayer((int)l, bCloseImmediately);
        }
    }

    /// <summary>
    /// Walks from the last entry down so removals in CloseLayer do not shift entries not yet
    /// visited.
    /// </summary>
    protected void CloseAllLayers(bool bCloseImmediately = false)
    {
        Logger.Debug(GameLog.INTERFACES, "Closing all layers");

        // An empty table closes nothing.
        int layer = mLayers.Count;
        while (--layer >= 0)
            CloseLayer(layer, bCloseImmediately);
    }

    /// <summary>
    /// Closes every slot whose scene is exactly this transform; queued requests are only affected
    /// through the slots closed.
    /// </summary>
    protected void CloseScene(Transform scene, bool bCloseImmediately = false)
    {
        Logger.DebugFormat(GameLog.INTERFACES, "Closing scene {0}", scene.gameObject.ToString());

        int layer = mLayers.Count;
        while (--layer >= 0)
        {
            // The Count check guards the index after CloseLayer removed an entry.
            WeakReference s = mLayers.Count > layer ? mLayers[layer].scene : null;
            if (s != null && s.IsAlive == true && s.Target as Transform == scene)
                CloseLayer(layer, bCloseImmediately);
        }
    }

    /// <summary>
    /// Closes every slot holding a scene with this GameObject name, then marks pending requests
    /// with the same name, so a load already underway is closed as soon as it arrives.
    /// </summary>
    protected void CloseScene(string scene, bool bCloseImmediately = false)
    {
        Logger.DebugFormat(GameLog.INTERFACES, "Closing scene {0}", scene);

        int layer = mLayers.Count;
        while (--layer >= 0)
        {
            WeakReference s = mLayers.Count > layer ? mLayers[layer].scene : null;
            if (s != null && s.IsAlive == true)
            {
                Transform t = s.Target as Transform;
                if (t != null && t.gameObject.name == scene)
                    CloseLayer(layer, bCloseImmediately);
            }
        }

        // Mark any pending request...
        if (mCurrentRequest != null && mCurrentRequest.sceneName == scene)
        {
            // The immediate flag is forced so the late arriving scene closes without any
            // transition.
            mCurrentRequest.bClose = true;
            mCurrentRequest.bCloseImmediately = true;
        }
        // Queued requests with the name are flagged and skipped when dequeued.
        foreach (TUUISceneRequest request in mRequests)
            if (request.sceneName == scene)
                request.bClose = true;
    }

    /// <summary>
    /// Closes every slot holding a live scene whose index is not listed. A null exceptions array
    /// throws in the log call before anything closes.
    /// </summary>
    protected void CloseAllLayersExcept(TUUILayer[] exceptions, bool bCloseImmediately = false)
    {
        Logger.DebugFormat(GameLog.INTERFACES, "Closing all layers except {0}", string.Join(",", exceptions.Select(i => i.ToString()).ToArray()));

        int layer = mLayers.Count;
        // Walks from the end for the same removal reason as CloseAllLayers.
        while (--layer >= 0)
        {
            Layer scene = mLayers[layer];
            if (scene.scene != null)
            {
                if (scene.scene.IsAlive == true)
                {
                    bool bException = false;
                    // Exceptions are compared by integer value against the slot index, so appended
                    // custom-parent entries can never be exceptions.
                    foreach (int e in exceptions)
                    {
                        if (e == layer)
                        {
                            bException = true;
                            break;
                        }
                    }
                    if (!bException)
                    {
                        CloseLayer(layer, bCloseImmediately);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Entry point for every scene open. It resolves the parent, re-shows or hides a scene already
    /// in that parent, drops duplicates of queued requests, and otherwise queues the request and
    /// starts loading if idle. A request with no resolvable live parent is dropped without notice.
    /// </summary>
    protected void OpenSceneRequest(TUUISceneRequest request)
    {
        // This index may be replaced below when an explicit parent belongs to a known entry.
        int layer = (int)request.layer;
        // Pick the parent
        WeakReference parent = request.parent;

        // Without an explicit parent, the layer's panel is used; an out of range layer leaves
        // parent null and the request is dropped.
        if (parent == null)
        {
            // Example: a request for layer 3 uses mLayers[3].parent, the panel Awake named after
            // value 3.
            parent = mLayers.Count > layer && layer >= 0 ? mLayers[layer].parent : null;
        }
        else
        {
            // Find the TUUILayer that the parent here is messing with
            for (int i = 0; i < mLayers.Count; ++i)
            {
                // With an explicit parent, the first entry sharing it supplies the slot index; if
                // none matches, layer keeps its original value.
                Layer testLayer = mLayers[i];
                if (testLayer.parent != null && testLayer.parent.Target == parent.Target)
                {
                    layer = i;
                    break;
                }
            }
        }

        // A collected or missing parent ends here with nothing queued and no event.
        if (parent != null && parent.IsAlive == true)
        {
            // Update the request's parent as it may have been referenced from the layer
            request.parent = parent;

            // Find the last scene opened in this layer
            WeakReference scene = null;
            // The loop does not break, so the last entry with this parent wins.
            for (int i = 0; i < mLayers.Count; ++i)
            {
                Layer testLayer = mLayers[i];
                if (testLayer.parent != null && testLayer.parent.Target == parent.Target)
                {
                    scene = testLayer.scene;
                }
            }
            Transform t = scene != null && scene.IsAlive == true ? scene.Target as Transform : null;
            // Same name already in this parent: only visibility changes and nothing is reloaded,
            // so repeat requests are cheap.
            if (t != null && t.gameObject.name == request.sceneName)
            {
                // The scene's active state is left to its hide handling.
                if (request.bHidden == true)
                {
                    EventDispatcher.instance.DispatchEvent(new TUUIScene.TUUIEvent_OnHide(t.gameObject), true);
                    TUUIEvent_SceneVisible e = new TUUIEvent_SceneVisible(t.gameObject.name, (TUUILayer)layer, false);
                    EventDispatcher.instance.DispatchEvent(e, true);
                }
                else
                {
                    // Activated before OnShow so listeners see an active object.
                    t.gameObject.SetActive(true);
                    EventDispatcher.instance.DispatchEvent(new TUUIScene.TUUIEvent_OnShow(t.gameObject), true);
                    TUUIEvent_SceneVisible e = new TUUIEvent_SceneVisible(t.gameObject.name, (TUUILayer)layer, true);
                    EventDispatcher.instance.DispatchEvent(e, true);
                }
            }
            else
            {
                // Check if the same request exists, if it does, then ignore this request
                foreach (TUUISceneRequest r in mRequests)
                {
                    // Duplicate means same name, same layer and the same parent target, or both
                    // without a parent. The current request is not checked, so a repeat of the one
                    // loading is queued again.
                    if (r.sceneName == request.sceneName && r.layer == request.layer)
                    {
                        // Both parents set and equal targets, or both null, counts as a duplicate;
                        // one null and one set does not.
                        if ((r.parent != null && request.parent != null && r.parent.Target == request.parent.Target) || (r.parent == null && request.parent == null))
                            return;
                    }
                }

                // Request new scene
                mRequests.Enqueue(request);

                // track requests until we get a valid one to hang on to
                while (mCurrentRequest == null && mRequests.Count > 0)
                {
                    // Requests already marked closed are thrown away here, and the loop continues
                    // until a live one starts or the queue empties.
                    mCurrentRequest = mRequests.Dequeue();

                    // Only one load coroutine runs at a time; later requests wait in the queue
                    // until OnSceneLoaded pops them.
                    if (mCurrentRequest.bClose == false)
                    {
                        StartCoroutine(Coroutine_StartLoadingScene(mCurrentRequest));
                    }
                    else
                    {
                        mCurrentRequest = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called at the end of every load coroutine, whether or not a scene was placed. It pops the
    /// next live request, closes the arrived scene if it was marked, prunes dead table entries,
    /// then starts the next load.
    /// </summary>
    protected void OnSceneLoaded(TUUISceneRequest request)
    {
        // Cleared first so the CloseLayer call below, which does not touch requests, sees no
        // current request.
        mCurrentRequest = null;

        // Try and fetch another request.
        TUUISceneRequest nextRequest = null;
        if (mRequests.Count > 0)
        {
            // Requests marked closed are discarded until a live one or an empty queue is found.
            while (nextRequest == null && mRequests.Count > 0)
            {
                nextRequest = mRequests.Dequeue();
                if (nextRequest.bClose == true)
                {
                    nextRequest = null;
                }
            }
        }

        // Do we need to close this scene?
        if (request.bClose == true)
        {
            // The slot defaults to the request's layer; a live parent overrides it with the last
            // entry that owns that parent.
            int closeLayer = (int)request.layer;
            if (request.parent != null && request.parent.IsAlive == true)
            {
                // Searching from the end picks the newest entry for the parent, the one the load
                // coroutine just filled or appended.
                for (int i = mLayers.Count - 1; i >= 0; --i)
                {
                    if (mLayers[i].parent != null && mLayers[i].parent.Target == request.parent.Target)
                    {
                        closeLayer = i;
                        break;
                    }
                }
            }
            // bChangeRequests is false so this close does not flag other queued requests for the
            // same slot.
            CloseLayer(closeLayer, request.bCloseImmediately, false);
        }

        // Update the current request to be this new request
        mCurrentRequest = nextRequest;

        // Memory Cleanup
        // Check if we've got any deads on our hands
        int layer = mLayers.Count;
        // Entries go only when both scene and parent are gone; empty enum panels have a live
        // parent and survive, keeping index equal to enum value.
        while (--layer >= 0)
        {
            Layer scene = mLayers[layer];
            // A null or collected scene alone is not enough; the parent must be gone too.
            if (scene.scene == null || scene.scene.IsAlive == false)
            {
                // Walking from the end keeps removals from shifting entries still to be checked.
                if (scene.parent == null || scene.parent.IsAlive == false)
                {
                    mLayers.RemoveAt(layer);
                }
            }
        }

        // Go onto the next scene if we don't have a current pending request
        if (mCurrentRequest != null)
        {
            // The next load starts in a new coroutine; with an empty queue the system goes idle
            // until OpenSceneRequest.
            StartCoroutine(Coroutine_StartLoadingScene(mCurrentRequest));
        }
    }

    /// <summary>
    /// Loads the scene's bundle and scene, closes whatever the target parent held, moves every
    /// TUUIScene under loaderRoot into that parent and records it in mLayers, then hands off to
    /// OnSceneLoaded. An empty scene name skips loading but still runs the placement step.
    /// </summary>
    IEnumerator Coroutine_StartLoadingScene(TUUISceneRequest request)
    {
        if (!string.IsNullOrEmpty(request.sceneName))
        {
            Bundle bundle;
            bool loadedBundleAlready = false;
            // The scene name doubles as the bundle name for this lookup.
            if (loadedBundles.TryGetValue(request.sceneName, out bundle))
            {
                // preloaded bundle, load the scene without unloading assets
                loadedBundleAlready = true;
            }
            else
            {
                // Bundles loaded here use a different priority value from preloading.
                bundle = BundleLoader.LoadAsync(this, request.sceneName, int.MaxValue - 3);
            }
            // Polled once per frame until done.
            Bundle.SceneRequest bundleRequest = bundle.LoadSceneAsync(request.sceneName, true);
            while (!bundleRequest.IsDone)
            {
                yield return null;
            }
            // Unloaded only when this coroutine loaded the bundle, so preloaded bundles stay
            // available for the next open.
            if (!loadedBundleAlready)
            {
                // only unload the assets if we loaded a bundle for a scene
                // if we loaded a preloaded bundle, don't wipe it out just becuase
                // we requested to bring up the scene
                bundle.UnloadLazy();
            }
        }

        // With the parent gone while loading, nothing is placed and the loaded objects stay under
        // loaderRoot.
        if (request.parent != null && request.parent.IsAlive == true)
        {
            // fence off the layer marking all previous requests for this layer out
            int oldLayer = -1;
            // Every slot sharing this parent is closed without touching requests; going downward,
            // oldLayer ends as the lowest matching index.
            int nLayer = mLayers.Count;
            while (--nLayer >= 0)
            {
                Layer layer = mLayers[nLayer];
                if (layer.parent != null && layer.parent.IsAlive == true && request.parent.Target == layer.parent.Target)
                {
                    CloseLayer(nLayer, false, false);
                    // If nothing matched, oldLayer stays -1 and the scene is appended as a new
                    // entry below.
                    oldLayer = nLayer;
                }
            }

            // scene moved from #root instantiation into our panel
            if (loaderRoot != null)
            {
                // Inactive children are included, and each TUUIScene found is moved out, so the
                // next load starts with an empty loaderRoot.
                TUUIScene[] scenes = loaderRoot.GetComponentsInChildren<TUUIScene>(true);
                foreach (TUUIScene scene in scenes)
                {
                    // The parent is re-read per scene in case it was collected while handling
                    // earlier ones.
                    Transform parent = null;
                    if (request.parent != null && request.parent.IsAlive == true)
                    {
                        parent = request.parent.Target as Transform;
                    }
                    if (parent != null)
                    {
                        // The GameObject is renamed to the request name; name-based lookups such
                        // as IsSceneOpened and CloseScene depend on this.
                        scene.gameObject.name = request.sceneName;
                        scene.transform.parent = parent;
                        scene.transform.localScale = Vector3.one;
                        scene.transform.localRotation = new Quaternion();
                        scene.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                        // Hidden requests are placed inactive and get no open or show events.
                        scene.gameObject.SetActive(!request.bHidden);
                        if (request.bHidden == false)
                        {
                            EventDispatcher.instance.DispatchEvent(new TUUIScene.TUUIEvent_OnOpen(scene.gameObject), true);
                            EventDispatcher.instance.DispatchEvent(new TUUIScene.TUUIEvent_OnShow(scene.gameObject), true);
                            TUUIEvent_SceneVisible e = new TUUIEvent_SceneVisible(scene.gameObject.name, (TUUILayer)oldLayer, !request.bHidden);
                            EventDispatcher.instance.DispatchEvent(e, true);
                        }
                        // Enum slots are refilled in place; any other index, or -1, becomes a new
                        // appended entry with this parent.
                        if (oldLayer >= 0 && Enum.IsDefined(typeof(TUUILayer), oldLayer))
                        {
                            // Weak, so destroying the scene elsewhere frees the slot for pruning.
                            mLayers[oldLayer].scene = new WeakReference(scene.transform);
                        }
                        else
                            mLayers.Add(new Layer(parent, scene.transform));
                    }
                }
            }
        }
        // Always reached, so a failed or empty request still lets the queue advance.
        OnSceneLoaded(request);
    }

    /// <summary>
    /// Starts loading a bundle and polls once per frame until all its scenes are preloaded, logging
    /// the error text if one was reported. Open requests can find the bundle in loadedBundles
    /// before preloading finishes.
    /// </summary>
    public IEnumerator Coroutine_PreloadSceneFiles(string bundleName)
    {
        if (!string.IsNullOrEmpty(bundleName))
        {
            // Preloads use a different priority value from per-scene loads.
            Bundle bundle = BundleLoader.LoadAsync(this, bundleName, int.MaxValue - 1);
            // Dictionary.Add throws if the name is already present, so each name can be preloaded
            // only once until UnloadPreloadedBundle removes it.
            loadedBundles.Add(bundleName, bundle);

            string error = string.Empty;
            // The error is read only after PreloadAllScenes returns true.
            while (!bundle.PreloadAllScenes(out error))
            {
                yield return null;
            }

            // An empty error after completion means success.
            if (!string.IsNullOrEmpty(error))
            {
                Logger.Error(UILog.INTERNAL, "Error occurred when preloading a bundle: " + error);
            }
            else
            {
                Logger.Info(UILog.INTERNAL, "Finished preloading bundle: " + bundle.BundleName);
            }
        }
    }

    /// <summary>
    /// After this, a scene with this name is loaded fresh and unloaded after each open. Unknown or
    /// empty names do nothing.
    /// </summary>
    public void UnloadPreloadedBundle(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            Bundle bundle = null;
            if (loadedBundles.TryGetValue(name, out bundle))
            {
                // Unloaded before removal so the bundle is not orphaned in the table.
                bundle.UnloadLazy();
                loadedBundles.Remove(name);
            }
        }
    }

    /// <summary>
    /// Recursively descend the transform hierarchy, changing all layers of objects
    /// that currently exist on the old layer to instead be on the new layer.
    /// </summary>
    /// <param name="t">The root of the object hierarchy to descend</param>
    /// <param name="newLayer">The layer to which all of the objects should be changed</param>
    private void ChangeLayersRecursively(Transform t, int newLayer, int oldLayer)
    {
        // The root t is not changed, only its descendants, and only those on oldLayer; objects on
        // other Unity layers are left alone.
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            // This is the GameObject render layer, not a TUUILayer slot.
            if (child.gameObject.layer == oldLayer)
            {
                child.gameObject.layer = newLayer;
            }
            ChangeLayersRecursively(child, newLayer, oldLayer);
        }
    }

    /// <summary>
    /// Deactivates target one frame later. Nothing happens if this root is inactive in the
    /// hierarchy, since Unity will not start coroutines there, or if the target is null or already
    /// inactive.
    /// </summary>
    public void DisableLayerNextFrame(Transform target)
    {
        // Checked first because StartCoroutine fails on an inactive object.
        if (this.gameObject.activeInHierarchy == false)
            return;

        if (target != null && target.gameObject.activeSelf == true)
        {
            StartCoroutine(_DisableLayerNextFrame(target.gameObject));
        }
    }

    IEnumerator _DisableLayerNextFrame(GameObject layer)
    {
        // Waits one frame so work already queued on the target this frame can finish.
        yield return null;

        // Something may have deactivated it during the wait.
        if (layer.activeSelf == true)
        {
            layer.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the current game mode's custom loading scene when it names one, otherwise
    /// UILoadingScreen, always in the Loading slot.
    /// </summary>
    private void OpenLoadingScreen(bool hidden = false)
    {
        // Null when no client, game mode provider or current game mode exists, which selects the
        // default screen.
        string custom = CustomLoadingScreen();
        if (!custom.IsNullOrWhiteSpace())
        {
            OpenSceneRequest(new TUUISceneRequest(TUUILayer.Loading, custom, hidden));
        }
        else
        {
            OpenSceneRequest(new TUUISceneRequest(TUUILayer.Loading, "UILoadingScreen", hidden));
        }
    }

    /// <summary>
    /// False unless the client, game mode provider and current game mode all exist; Unity objects
    /// convert to false when destroyed.
    /// </summary>
    private bool IsTutorialMode()
    {
        if (ClientApplication.instance && RegistrySingleton<GameModeProvider>.instance && ClientApplication.instance.CurrentGameMode != null)
        {
            return ClientApplication.instance.CurrentGameMode.hasTutorial;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same guard chain as IsTutorialMode; returns the mode's custom loading scene name, or null.
    /// </summary>
    private string CustomLoadingScreen()
    {
        if (ClientApplication.instance && RegistrySingleton<GameModeProvider>.instance && ClientApplication.instance.CurrentGameMode != null)
        {
            return ClientApplication.instance.CurrentGameMode.CustomLoadingScreen;
        }
        return null;
    }

    /// <summary>
    /// After this call, OnUserInstantiated takes the hangar or auto-deploy branch only in the entry
    /// point mode.
    /// </summary>
    public void HangarShown()
    {
        m_bHangarShown = true;
    }

    #endregion
}

/*
 * Runs the client's connection lifecycle, from login through lobby, version check, authentication
 * and faction choice to a game server, then loads the map for the game mode that server names. One
 * ClientState is kept behind a private setter that logs it and raises a static event only on real
 * transitions. Lobby steps chain through callbacks: ConnectToLobby, CheckVersion, Login,
 * ShowFactionSelect, FactionSelect, ConnectToGameServer. On a game server connection the message
 * queue is paused and buffered RPCs are held while LoadLevel swaps scene bundles; OnLevelWasLoaded
 * resumes the queue, replays them and enters play or spectating. Errors go through onError, which
 * by default logs them and returns via ShowLoginScreen.
 */
using Logging;
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using UnityEngine;

public class ClientApplication : uLink.MonoBehaviour
{
  /// <summary>
  /// Static, so handlers outlive any one instance; Awake adds
  /// OnClientApplicationStateChanged_Internal to it for each instance that wakes.
  /// </summary>
  public static ClientApplicationStateChanged OnClientApplicationStateChanged;

  public event Action<IGameMode> OnLoadingNewGameMode;

  public event Action<float> OnLoadingProgress;

  public event EventHandler OnLightboxClose;

  public delegate void ClientApplicationStateChanged(ClientState state);

  public BuildData ClientBuildData { get; private set; }

  /// <summary>
  /// Holds whichever instance ran Awake last; null before any Awake.
  /// </summary>
  public static ClientApplication instance
  {
    get
    {
      return _clientApplication;
    }
  }

  private ClientState currentState
  {
    get
    {
      return _currentState;
    }
    set
    {
      // Assigning the current state again is ignored, so the log and listeners see only
      // transitions; e.g. ConnectToGameServer sets CHANGE_SERVER and a following redirect sets it
      // again, but the event fires once.
      if(_currentState != value)
      {
        Logger.InfoConcat(GameEngineLog.CLIENT, new object[]
        {
          "newState=",
          value,
          " currentState=",
          _currentState
        });
        // The field is updated before the event is raised, so handlers that read CurrentState see
        // the new value.
        _currentState = value;
        if(OnClientApplicationStateChanged != null)
        {
          OnClientApplicationStateChanged(value);
        }
      }
    }
  }

  public ClientState CurrentState
  {
    get
    {
      return _currentState;
    }
  }

  public IGameMode CurrentGameMode { get; private set; }

  public string DeviceUniqueIdentifier { get; private set; }

  /// <summary>
  /// The client scene's object, kept across level loads: it becomes the instance, takes the lobby service on its own object,
  /// handles its errors and shows its status on the development overlay.
  /// </summary>
  private void Awake()
  {
    _clientApplication = this;
    DontDestroyOnLoad(gameObject);
    lobbyService = GetComponent<LobbyService>();
    onError = HandleError;
    developmentOverlay = gameObject.AddComponent<DevelopmentOverlay>();
    ClientBuildData = ClientLoader.Instance != null ? ClientLoader.Instance.ClientBuildData : null;
    DeviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
    // Browser info is passed only when the loader and its parameters exist; otherwise null is
    // passed.
    clientSystemInfo = new ClientSystemInfo(DeviceUniqueIdentifier, ClientLoader.Instance != null && ClientLoader.Instance.clientParameters != null ? ClientLoader.Instance.clientParameters.webBrowser : null);
    OnClientApplicationStateChanged += OnClientApplicationStateChanged_Internal;
  }

  private void Start()
  {
    Logger.InfoConcat(GameEngineLog.CLIENT, new object[]
    {
      "Client ",
      ClientBuildData != null ? "Build " + ClientBuildData.GetNumDescNameDateTime() : "(no build info available)"
    });
    // The logout debug command calls Logout and replies with an empty string.
    DebugCommands.Register(DbgCmd.logout, false, null, (string s, uLink.NetworkPlayer from) =>
    {
      Logout();
      return string.Empty;
    });
    // The login flow starts at once: either an automatic SSO login or the LOGIN_SCREEN state.
    ShowLoginScreen();
  }

  public void Logout()
  {
    // Does nothing without a uLink connection. Intended is set before Disconnect so the
    // Disconnected callback returns to the login screen instead of reporting an error.
    if(uLink.Network.connections.Length > 0)
    {
      disconnectionReport = DisconnectionReason.Intended;
      uLink.Network.Disconnect();
    }
  }

  public void DisconnectAndShowGameList()
  {
  }

  public void ShowLoginScreen()
  {
    // A mod hook may take over; when it returns true the state is left unchanged.
    if(TFUMod.Hooks.ShowLoginScreen(this))
    {
      return;
    }
      // With an SSO key from the loader, login is automatic; SERVER_FULL and NOT_ACCEPTING_USERS
      // map to their own codes, any other lobby error to SsoAuthenticationFailed with the code in
      // the description.
      if(ClientLoader.Instance != null && ClientLoader.Instance.clientParameters != null && ClientLoader.Instance.clientParameters.ssoKey != null)
      {
        ConnectToLobby(new LoginDetails(ClientLoader.Instance.clientParameters.ssoKey, ssoSingleUserToken), ActionHelper.NoAction, delegate(LobbyLoginErrorType errorCode)
        {
          LobbyLoginErrorType lobbyLoginErrorType = errorCode;
          switch(lobbyLoginErrorType)
          {
            case LobbyLoginErrorType.SERVER_FULL:
              onError(AppErrorCode.ServerFull, string.Empty);
              break;
            case LobbyLoginErrorType.NOT_ACCEPTING_USERS:
              onError(AppErrorCode.ServerNotAcceptingUser, string.Empty);
              break;
            default:
              onError(AppErrorCode.SsoAuthenticationFailed, "SSO authentication error: " + errorCode);
              break;
          }
        });
      }
      else
      {
        // Without an SSO key the state change is the only effect; listeners of the state event
        // react to it.
        currentState = ClientState.LOGIN_SCREEN;
      }
  }

  public void EmailLogin(string serverIp, string email, string password, LoginMode loginMode, Action<LoginSuccessData> onSuccessAction, Action<LobbyLoginErrorType> onFailAction)
  {
    // Email login takes the same lobby path as SSO, with server IP, credentials and mode packed
    // into LoginDetails.
    ConnectToLobby(new LoginDetails(serverIp, email, password, loginMode), onSuccessAction, onFailAction);
  }

  public void ConnectToLobby(LoginDetails loginDetails, Action<LoginSuccessData> onSuccessAction, Action<LobbyLoginErrorType> onFailAction)
  {
    // The component is fetched again on each call rather than relying on the one found in Awake.
    lobbyService = GetComponent<LobbyService>();
    developmentOverlay.StatusLabel = "Trying to connect to lobby " + lobbyService.GetLobbyIP() + ":" + lobbyService.GetLobbyPort() + "...";
    currentState = ClientState.CONNECTING_TO_LOBBY;
    // A failed connection ends the chain through onError with ConnectionFailed; the caller's
    // onFailAction is not called then.
    lobbyService.ConnectToLobby(delegate(bool succeeded)
    {
      if(!succeeded)
      {
        onError(AppErrorCode.ConnectionFailed, string.Empty);
        return;
      }
      developmentOverlay.StatusLabel = "Connected to Lobby " + lobbyService.GetLobbyIP() + ":" + lobbyService.GetLobbyPort();
      CheckVersion(loginDetails, onSuccessAction, onFailAction);
    });
  }

  private void CheckVersion(LoginDetails loginDetails, Action<LoginSuccessData> onSuccessAction, Action<LobbyLoginErrorType> onFailAction)
  {
    // Sends the build revision. URLs in the reply are stored whatever the result, so ShowLightbox
    // and OpenFeedbackPage have a base URL only after a reply that carried URL data.
    lobbyService.CheckVersion(ClientBuildData.BuildRevision, delegate(LobbyService.VersionCheckResponse succeeded, LobbyService.UrlData? urlData)
    {
      if(urlData.HasValue)
      {
        websiteBaseUrl = urlData.Value.websiteBaseUrl;
        secureWebsiteBaseUrl = urlData.Value.secureWebsiteBaseUrl;
        clientFeedbackUrl = urlData.Value.clientFeedbackUrl;
      }
      // Only Ok continues to login; the three error replies are logged and reported through
      // onError, and none of them calls onFailAction.
      switch(succeeded)
      {
        case LobbyService.VersionCheckResponse.Ok:
          {
            // On success the faction step runs before the caller's success callback; on failure
            // the lobby is disconnected before onFailAction.
            Login(loginDetails, delegate(LoginSuccessData successData)
            {
              ShowFactionSelect(successData.forcedFaction);
              onSuccessAction(successData);
            }, delegate(LobbyLoginErrorType errorCode)
            {
              lobbyService.DisconnectFromLobby();
              onFailAction(errorCode);
            });
            break;
          }
        case LobbyService.VersionCheckResponse.ErrorInvalidVersion:
          Logger.ErrorConcat(GameEngineLog.CLIENT, new object[]
          {
            "Invalid client version ",
            ClientBuildData.BuildRevision
          });
          onError(AppErrorCode.InvalidVersion, string.Empty);
          break;
        case LobbyService.VersionCheckResponse.ErrorNewVersionAvailable:
          Logger.ErrorConcat(GameEngineLog.CLIENT, new object[]
          {
            "Invalid client version ",
            ClientBuildData.BuildRevision,
            " - new version available"
          });
          onError(AppErrorCode.NewVersionAvailable, string.Empty);
          break;
        case LobbyService.VersionCheckResponse.ErrorTimedOut:
          Logger.ErrorConcat(GameEngineLog.CLIENT, new object[]
          {
            "Client version check timeout"
          });
          onError(AppErrorCode.ConnectionFailed, string.Empty);
          break;
      }
    });
  }

  private void Login(LoginDetails loginDetails, Action<LoginSuccessData> onSuccessAction, Action<LobbyLoginErrorType> onFailAction)
  {
    // The state is set before the request goes out, so listeners see AUTHENTICATING while the
    // reply is pending.
    currentState = ClientState.AUTHENTICATING;
    lobbyService.Login(loginDetails, clientSystemInfo, onSuccessAction, onFailAction);
  }

  private void ShowFactionSelect(Faction forcedFactionByEmail)
  {
    // Precedence: a faction forced by the login reply, then one from the loader parameters, else
    // the player chooses. The automatic paths pass no-op callbacks.
    if(forcedFactionByEmail != Faction.UNKNOWN)
    {
      FactionSelect(forcedFactionByEmail, ActionHelper.NoAction, ActionHelper.NoAction);
    }
    else if(ClientLoader.Instance != null && ClientLoader.Instance.clientParameters != null && ClientLoader.Instance.clientParameters.selectedFaction != Faction.UNKNOWN)
    {
      FactionSelect(ClientLoader.Instance.clientParameters.selectedFaction, ActionHelper.NoAction, ActionHelper.NoAction);
    }
    else
    {
      currentState = ClientState.FACTION_SELECT;
      // While the player chooses, a lobby disconnect returns to login; the handler then assigns
      // NoAction, which removes itself and every other subscriber.
      lobbyService.OnDisconnectedFromLobby += delegate
      {
        ShowLoginScreen();
        lobbyService.OnDisconnectedFromLobby = ActionHelper.NoAction;
      };
    }
  }

  public void FactionSelect(Faction faction, Action onSuccessCallback, Action onFailCallback)
  {
    // UNKNOWN means no choice and is rejected before any lobby call.
    if(faction == Faction.UNKNOWN)
    {
      throw new ArgumentException("Invalid faction", "faction");
    }
    lobbyService.FactionSelect(faction, delegate
    {
      // The disconnect handler is cleared first, so a lobby disconnect after this point no longer
      // returns to login; then the caller's callback runs and the game server connection starts.
      lobbyService.OnDisconnectedFromLobby = ActionHelper.NoAction;
      onSuccessCallback();
      ConnectToGameServer();
    }, delegate(LobbyReplyCode replyCode)
    {
      // Failure clears the handler, disconnects, runs the caller's callback, then maps BANNED,
      // IN_DEBT and INVALID_DISPLAY_NAME to their codes and any other reply to UnknownError.
      lobbyService.OnDisconnectedFromLobby = ActionHelper.NoAction;
      lobbyService.DisconnectFromLobby();
      onFailCallback();
      AppErrorCode appErrorCode;
      switch(replyCode)
      {
        case LobbyReplyCode.BANNED:
          appErrorCode = AppErrorCode.Banned;
          break;
        case LobbyReplyCode.IN_DEBT:
          appErrorCode = AppErrorCode.InDebt;
          break;
        case LobbyReplyCode.INVALID_DISPLAY_NAME:
          appErrorCode = AppErrorCode.InvalidDisplayName;
          break;
        default:
          appErrorCode = AppErrorCode.UnknownError;
          break;
      }
      onError(appErrorCode, string.Empty);
    });
    // Cleared at once, before the lobby replies, so OnLevelWasLoaded enters normal play.
    spectating = false;
  }

  public void ConnectToGameServerAsSpectator(IPEndPoint serverAddress)
  {
    currentState = ClientState.CHANGE_SERVER;
    // The lobby's server choice is bypassed and the given endpoint is joined as spectator; the
    // flag set below is read in OnLevelWasLoaded.
    lobbyService.ConnectToSpecifiedGameServer(new LobbyService.ConnectionDetails
    {
      serverOverride = serverAddress,
      asSpectator = true
    });
    spectating = true;
  }

  private void ConnectToGameServer()
  {
    currentState = ClientState.CHANGE_SERVER;
    lobbyService.ConnectToGameServer();
  }

  private void LoadMapProgressChanged(float value)
  {
    if(OnLoadingProgress != null)
    {
      OnLoadingProgress(value);
    }
  }

  private IEnumerator LoadLevel(IGameMode newGameMode)
  {
    developmentOverlay.StatusLabel = "Loading GameMode '" + newGameMode.name
      + "' Map: '" + newGameMode.map.name + "'...";
    currentState = ClientState.LOADING_GAME_MODE;
    // Lets the current frame finish with the new status and state before loading starts.
    yield return new WaitForEndOfFrame();

    if(OnLoadingNewGameMode != null)
    {
      // Passes CurrentGameMode, which uLink_OnConnectedToServer set to the same object as
      // newGameMode before starting this coroutine.
      OnLoadingNewGameMode(CurrentGameMode);
    }

    Bundle keptAroundBundle = null;

    LoadMapProgressChanged(0);

    // Load the scene requested
    if(currentSceneBundle == null || newGameMode.map.sceneName != currentSceneBundle.name)
    {
      keptAroundBundle = currentSceneBundle;
      currentSceneBundle = BundleLoader.LoadAsync(this, newGameMode.map.sceneName, int.MaxValue);
    }

    // Switching to "Empty" first drops the old map's scene so its bundle can be unloaded;
    // OnLevelWasLoaded ignores this level.
    AsyncOperation op = Application.LoadLevelAsync("Empty").SetPriority(int.MaxValue);
    while(!op.isDone)
      yield return null;

    // Null when the bundle was reused, so nothing is unloaded.
    if(keptAroundBundle)
      keptAroundBundle.UnloadLazy();

    yield return BundleLoader.UnloadUnusedAsync();

    var sceneRequest = currentSceneBundle.LoadSceneAsync(newGameMode.map.sceneName, false);
    while(!sceneRequest.IsDone)
    {
      // Progress is reported each frame while loading and forced to 1 at the end, after onError
      // when the load failed.
      LoadMapProgressChanged(sceneRequest.CombinedProgress);
      yield return null;
    }

    if(sceneRequest.Error != null)
    {
      onError(AppErrorCode.MapLoadFailed, sceneRequest.Error);
    }

    LoadMapProgressChanged(1);
    yield break;
  }

  public void GetInstanceInfoList(Action<InstanceInfo[]> onReply)
  {
    lobbyService.GetInstanceInfoList(onReply);
  }

  public void EnterGame()
  {
    developmentOverlay.StatusLabel = "In Game - Game Mode: " + CurrentGameMode.name;
    currentState = ClientState.IN_GAME;
  }

  public void SpectateGame()
  {
    developmentOverlay.StatusLabel = "Spectating Game - Game Mode: " + CurrentGameMode.name;
    currentState = ClientState.IN_GAME_SPECTATING;
  }

  private void uLink_OnConnectedToServer(IPEndPoint serverAddress)
  {
    Logger.InfoConcat(GameEngineLog.CLIENT, new object[]
    {
      "Connected to server at: ",
      serverAddress
    });
    // The queue is paused before anything else so no network message is handled until the map has
    // loaded.
    loadingLevel = true;
    uLink.Network.isMessageQueueRunning = false;
    string text = uLink.Network.approvalData.ReadString();

    // Empty or whitespace game mode names and names missing from the provider are logged and end
    // the call; loadingLevel stays true and the queue stays paused.
    if(StringUtils.IsNullOrWhiteSpace(text))
    {
      Logger.Error(GameEngineLog.CLIENT, new object[]
      {
        "ClientApplication: uLink_OnConnectedToServer: No game mode name was provided."
      });
      return;
    }

    CurrentGameMode = GameModeProvider.instance.GetGameMode(text);
    if(CurrentGameMode == null)
    {
      Logger.ErrorFormat(GameEngineLog.CLIENT, "ClientApplication: uLink_OnConnectedToServer: No game mode for '{0}' exists, please check the game mode table.", new object[]
      {
        text
      });
      return;
    }
    StartCoroutine(LoadLevel(CurrentGameMode));
  }

  private void uLink_OnFailedToConnect(uLink.NetworkConnectionError error)
  {
    // The description names the address held by the lobby service and the uLink error.
    onError(AppErrorCode.ConnectionFailed, string.Format("Connection to game server {0} failed with error {1}", lobbyService.GameServerAddress, error));
  }

  private void uLink_OnDisconnectedFromServer(uLink.NetworkDisconnection reason)
  {
    // LostConnection is always reported. For Disconnected, Unexpected is reported, Intended resets
    // the flag and shows login, and Handover and AlreadyHandled do nothing; other reasons are
    // ignored.
    if(reason == uLink.NetworkDisconnection.LostConnection)
    {
      onError(AppErrorCode.ConnectionLost, "Lost connection to game server at " + lobbyService.GameServerAddress);
      return;
    }
    if(reason == uLink.NetworkDisconnection.Disconnected)
    {
      switch(disconnectionReport)
      {
        case DisconnectionReason.Unexpected:
          onError(AppErrorCode.DisconnectedFromServer, "Connection dropped by game server at " + lobbyService.GameServerAddress);
          break;
        case DisconnectionReason.Intended:
          disconnectionReport = DisconnectionReason.Unexpected;
          ShowLoginScreen();
          break;
      }
    }
  }

  private void uLink_OnPreBufferedRPCs(uLink.NetworkBufferedRPC[] rpcList)
  {
    // While loading, the first buffered RPCs are kept and marked not to run on connect, so they
    // wait for the map; OnLevelWasLoaded runs them.
    if(loadingLevel)
    {
      initialRpcBuffer = rpcList;
      foreach(uLink.NetworkBufferedRPC networkBufferedRPC in initialRpcBuffer)
      {
        networkBufferedRPC.DontExecuteOnConnected();
      }
    }
  }

  private void uLink_OnRedirectingToServer(IPEndPoint serverAddress)
  {
    currentState = ClientState.CHANGE_SERVER;
  }

  private void OnLevelWasLoaded()
  {
    // The levels "client", "CompanionApp" and "Empty" are skipped; any other level counts as the
    // game map being ready.
    if(Application.loadedLevelName == "client")
    {
      return;
    }
    if(Application.loadedLevelName == "CompanionApp")
    {
      return;
    }

    if(Application.loadedLevelName == "Empty")
    {
      return;
    }
    // Resumes the queue, runs the held RPCs once and drops them, then spectates or plays according
    // to the flag set when connecting.
    uLink.Network.isMessageQueueRunning = true;
    loadingLevel = false;
    if(initialRpcBuffer != null)
    {
      foreach(uLink.NetworkBufferedRPC networkBufferedRPC in initialRpcBuffer)
      {
        networkBufferedRPC.ExecuteNow();
      }
      initialRpcBuffer = null;
    }
    if(spectating)
    {
      SpectateGame();
      return;
    }
    EnterGame();
  }

  public void ShowLightbox(string moduleName, string pageName, bool useSecure = false)
  {
    if(StringUtils.IsNullOrWhiteSpace(moduleName) || StringUtils.IsNullOrWhiteSpace(pageName))
    {
      Logger.ErrorConcat(GameEngineLog.CLIENT, new object[]
      {
        "Invalid ShowLightbox parameters! Module: ",
        moduleName,
        " Page: ",
        pageName,
        Environment.NewLine,
        new StackTrace()
      });
      return;
    }

    // The secure base is used only on request; e.g. base "B", module "shop", page "items" gives
    // "B/m=shop/items".
    string url = !useSecure ? websiteBaseUrl : secureWebsiteBaseUrl;
    if(StringUtils.IsNullOrWhiteSpace(url))
    {
      Logger.ErrorConcat(GameEngineLog.CLIENT, new object[]
      {
        "Invalid website base Url: ",
        url,
        Environment.NewLine,
        new StackTrace()
      });
      return;
    }

    TFUMod.Hooks.OpenURL(string.Format("{0}/m={1}/{2}", url, moduleName, pageName));
  }

  public void LightboxHidden()
  {
    // A handler's exception is logged and not rethrown.
    try
    {
      if(OnLightboxClose != null)
      {
        OnLightboxClose(this, EventArgs.Empty);
      }
    }
    catch(Exception ex)
    {
      UnityEngine.Debug.LogException(ex);
    }
  }

  public bool IsInEntryPointGameMode()
  {
    // Compares references to the provider's entry point game mode.
    return instance.CurrentGameMode == GameModeProvider.instance.GetEntryPointGameMode();
  }

  public void ReportError(AppErrorCode errorCode, string errorDescription)
  {
    // Marked as handled before reporting, so a Disconnected callback that follows adds no second
    // error.
    disconnectionReport = DisconnectionReason.AlreadyHandled;
    onError(errorCode, errorDescription);
  }

  public void OpenFeedbackPage()
  {
    if(!StringUtils.IsNullOrWhiteSpace(clientFeedbackUrl))
    {
      TFUMod.Hooks.OpenURL(clientFeedbackUrl);
    }
  }

  /// <summary>
  /// Only IN_GAME and LOADING_GAME_MODE are pushed to the recorder.
  /// </summary>
  private void OnClientApplicationStateChanged_Internal(ClientState state)
  {
    if(state == ClientState.IN_GAME)
    {
      ClientEventRecorder.instance.PushFlag(ClientEventFlag.ClientState_IN_GAME);
    }
    else if(state == ClientState.LOADING_GAME_MODE)
    {
      ClientEventRecorder.instance.PushFlag(ClientEventFlag.ClientState_LOADING_GAME_MODE);
    }
  }

  private void OnApplicationQuit()
  {
    // On quit the feedback page opens only when the version check supplied its URL.
    OpenFeedbackPage();
  }

  private enum DisconnectionReason
  {
    Unexpected,
    Handover,
    Intended,
    AlreadyHandled
  }

  public enum ClientState
  {
    LOBBY_SELECT,
    LOGIN_SCREEN,
    CONNECTING_TO_LOBBY,
    CONNECT_ERROR,
    AUTHENTICATING,
    FACTION_SELECT,
    SPECTATOR_GAME_LIST,
    CHANGE_SERVER,
    LOADING_GAME_MODE,
    IN_GAME,
    IN_GAME_SPECTATING,
    COMPANION_APP_ERROR,
    CHANGE_MODE,
    LOADSCENE
  }

  /// <summary>
  /// Keeps the code and description in the public fields, logs them, shows the code on the overlay
  /// and calls ShowLoginScreen, which with an SSO key starts another automatic lobby login.
  /// </summary>
  private void HandleError(AppErrorCode code, string description)
  {
    errorCode = code;
    errorDescription = description;
    Logger.ErrorConcat(GameEngineLog.CLIENT, new object[]
    {
      "ClientApplication: Encountered error: ",
      errorCode,
      " ",
      errorDescription
    });
    developmentOverlay.ErrorLabel = code.ToString();
    ShowLoginScreen();
  }

  /// <summary>
  /// Maps errors the same way as the SSO callback in ShowLoginScreen.
  /// </summary>
  private void HandleSsoLoginError(LobbyLoginErrorType loginError)
  {
    switch(loginError)
    {
      case LobbyLoginErrorType.SERVER_FULL:
        onError(AppErrorCode.ServerFull, string.Empty);
        break;
      case LobbyLoginErrorType.NOT_ACCEPTING_USERS:
        onError(AppErrorCode.ServerNotAcceptingUser, string.Empty);
        break;
      default:
        onError(AppErrorCode.SsoAuthenticationFailed, "SSO authentication error: " + loginError);
        break;
    }
  }

  private static ClientApplication _clientApplication = null;
  private DevelopmentOverlay developmentOverlay;
  private LobbyService lobbyService;
  /// <summary>
  /// True from a game server connection until a map level finishes loading; decides whether
  /// buffered RPCs are held.
  /// </summary>
  private bool loadingLevel;
  private bool spectating;
  private uLink.NetworkBufferedRPC[] initialRpcBuffer;
  /// <summary>
  /// Starts as Unexpected, the enum's first value; read when uLink reports Disconnected.
  /// </summary>
  private DisconnectionReason disconnectionReport;
  private ClientState _currentState;

  private string baseClientErrorUrl;

  private string websiteBaseUrl;

  private string secureWebsiteBaseUrl;

  private string clientFeedbackUrl;
  private long ssoSingleUserToken;
  /// <summary>
  /// Set to HandleError in Awake; every error path in this class goes through it.
  /// </summary>
  private Action<AppErrorCode, string> onError;
  public AppErrorCode errorCode;
  public string errorDescription;
  /// <summary>
  /// The bundle of the loaded map scene; LoadLevel compares its name to skip reloading the same
  /// map.
  /// </summary>
  private Bundle currentSceneBundle;
  private ClientSystemInfo clientSystemInfo;
}

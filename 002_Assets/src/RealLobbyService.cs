/*
 * Client side of the lobby protocol: registers with uLobby, then runs version check, login,
 * faction selection, handover and instance list requests as lobby RPCs answered by the [RPC]
 * methods below. Each request stores its callbacks and sets an awaiting flag; the first of the
 * response RPC or a timeout coroutine invokes a callback and clears both, so a late response is
 * ignored. The expected order is ConnectToLobby, CheckVersion, Login, which stores the session
 * key, then FactionSelect and ConnectToGameServer, or ConnectToSpecifiedGameServer; the session
 * key and GameServerAddress set along the way are sent when joining the game server.
 */
using System;
using System.Collections;
using System.Net;
using Logging;
using uLink;
using uLobby;
using UnityEngine;
using Network = uLink.Network;

public class RealLobbyService : LobbyService
{
    /// <summary>
    /// The same public key is handed to both the lobby client and the game network layer in Awake.
    /// </summary>
    private const string PublicKeyXml = "<RSAKeyValue><Modulus>rCns4hlmpMXcyUufJRSsHwTyt6xXbez4ABsG1Kk6YayrWBpTudMMj8tIGvu1dA1wMuyS3OdoAEoBTc9qb3LoBvegyQPMjFQQRc0RGk3rX7zI9gqV5GMzuHwKSIEsgvv38NwlKld0cDeBt5H6/1y93K7KowPTrX/VY7F30l3nOCU=</Modulus><Exponent>EQ==</Exponent></RSAKeyValue>";

    /// <summary>
    /// Set by a successful login and sent with faction selection, handover requests and game server
    /// connections.
    /// </summary>
    private string sessionKey;
    private Action<bool> connectionCallback;
    private bool awaitingCheckVersionResponse;
    private Action<VersionCheckResponse, UrlData?> checkVersionCallback;
    private bool awaitingLoginResponse;
    private Action<LoginSuccessData> loginSuccessCallback;
    private Action<LoginResult> loginFailCallback;
    private bool awaitingFactionSelectResponse = false;
    private Action factionSelectSuccessCallback;
    private Action<CharacterLoginResult> factionSelectFailureCallback;
    /// <summary>
    /// Null while a handover reply is outstanding; the handover coroutine waits while it is null
    /// and proceeds on either true or false.
    /// </summary>
    private bool? readyToConnectToServer;
    private Action<InstanceInfo[]> instanceListCallback;

	private string lobbyIP = "127.0.0.1";
	/// <summary>
	/// Only the IP can be changed through SetLobbyIP; the port stays at the default.
	/// </summary>
	private int lobbyPort = NetworkPorts.DEFAULT_LOBBY_PORT;

	public void Awake()
	{
		// Registering as a listener lets the uLobby_ handlers and [RPC] methods here receive lobby
		// events; OnDestroy removes it.
		Lobby.AddListener(this);
		Lobby.publicKey = new uLobby.PublicKey(PublicKeyXml);
		Network.publicKey = new uLink.PublicKey(PublicKeyXml);
	}

	private static int uLobbyActionTimeout()
	{
		// One and a half times the lobby's own timeout, truncated: a timeoutDelay of 7 gives 10.
		return (int)(Lobby.config.timeoutDelay * 1.5);
	}

    public override void ConnectToLobby(Action<bool> callback)
    {
        connectionCallback = callback;
        StartCoroutine(ConnectToLobbyCoroutine());
    }

    /// <summary>
    /// An existing connection is dropped first, and the loop waits frame by frame until the status
    /// reads Disconnected, so a new connection is never opened over an old or closing one.
    /// </summary>
    private IEnumerator ConnectToLobbyCoroutine()
    {
        if (Lobby.connectionStatus == LobbyConnectionStatus.Connected)
        {
            DisconnectFromLobby();
        }
        while (Lobby.connectionStatus != LobbyConnectionStatus.Disconnected)
        {
            yield return null;
        }
        Lobby.ConnectAsClient(lobbyIP, lobbyPort);
    }

    private void uLobby_OnConnected()
    {
        connectionCallback(true);
        connectionCallback = null;
    }

    private void uLobby_OnFailedToConnect(LobbyConnectionError error)
    {
        // Any connection error is logged as a timeout; the callback fires once and is dropped.
        Logger.Warning<GameEngineLog>(GameEngineLog.CLIENT, "RealLobbyService: Timed out connecting to lobby");
        if (connectionCallback != null)
        {
            connectionCallback(false);
            connectionCallback = null;
        }
    }

    private void uLobby_OnDisconnected()
    {
        OnDisconnectedFromLobby();
    }

    public override void DisconnectFromLobby()
    {
        Lobby.Disconnect(10);
    }

    public override void CheckVersion(int version, Action<VersionCheckResponse, UrlData?> callback)
    {
        checkVersionCallback = callback;
        awaitingCheckVersionResponse = true;
        Lobby.RPC("CheckVersion", LobbyPeer.lobby, new object[]
        {
            version,
            ClientType.GAME_DEFAULT
        });
        // If no response has cleared the awaiting flag when the delay ends, the caller gets
        // ErrorTimedOut with no URL data.
        base.StartCoroutine(BetterCoroutines.Delayed(uLobbyActionTimeout(), delegate
        {
            if (awaitingCheckVersionResponse)
            {
                Logger.Warning<GameEngineLog>(GameEngineLog.CLIENT, "RealLobbyService: Timed out waiting for version check response");
                checkVersionCallback(VersionCheckResponse.ErrorTimedOut, null);
                FinishCheckVersionRequest();
            }
        }));
    }

    [RPC]
    private void CheckVersionResponse(bool hasMatchingVersion, bool hasNewerVersion, string clientErrorUrl, string websiteUrl, string secureWebsiteUrl, string feedbackUrl)
    {
        if (awaitingCheckVersionResponse)
        {
            VersionCheckResponse result;
            // A matching version wins over a newer one; when both flags are false the version is
            // reported invalid.
            if (hasMatchingVersion)
            {
                result = VersionCheckResponse.Ok;
            }
            else if (hasNewerVersion)
            {
                result = VersionCheckResponse.ErrorNewVersionAvailable;
            }
            else
            {
                result = VersionCheckResponse.ErrorInvalidVersion;
            }
            checkVersionCallback(result, new UrlData
            {
                baseClientErrorUrl = clientErrorUrl,
                websiteBaseUrl = websiteUrl,
                secureWebsiteBaseUrl = secureWebsiteUrl,
                clientFeedbackUrl = feedbackUrl
            });
            FinishCheckVersionRequest();
        }
    }

    private void FinishCheckVersionRequest()
    {
        awaitingCheckVersionResponse = false;
        checkVersionCallback = null;
    }

    public override void Login(LoginDetails loginData, ClientSystemInfo device, Action<LoginSuccessData> successCallback, Action<LoginResult> failureCallback)
    {
        loginSuccessCallback = successCallback;
        loginFailCallback = failureCallback;
        awaitingLoginResponse = true;
        // A non-null SSO key selects SSO login; otherwise email, password and login type are sent.
        if(loginData.ssoKey != null)
        {
            Lobby.RPC("SSOLogin", LobbyPeer.lobby, new object[]
            {
                loginData.ssoKey,
                loginData.ssoSingleUserToken,
                device
            });
        }
        else
        {
            Lobby.RPC("EmailLogin", LobbyPeer.lobby, new object[]
            {
                loginData.email,
                loginData.password,
                loginData.loginType,
                device
            });
        }
        base.StartCoroutine(BetterCoroutines.Delayed(uLobbyActionTimeout(), delegate
        {
            if (awaitingLoginResponse)
            {
                Logger.Warning<GameEngineLog>(GameEngineLog.CLIENT, "RealLobbyService: Timed out waiting for login response");
                // A login timeout is reported to the caller as a server error.
                loginFailCallback(LoginResult.SERVER_ERROR);
                FinishLoginRequest();
            }
        }));
    }

    [RPC]
    private void LoginResponseSuccess(string sessionKey, Faction faction, bool inBattle, int inBattleWithID)
    {
        if (awaitingLoginResponse)
        {
            // Stored before the callback runs so the callback can go straight on to FactionSelect.
            this.sessionKey = sessionKey;
            loginSuccessCallback(new LoginSuccessData(faction, inBattle, inBattleWithID));
            FinishLoginRequest();
        }
    }

    [RPC]
    private void LoginResponseFail(LoginResult reason)
    {
        if (awaitingLoginResponse)
        {
            loginFailCallback(reason);
            FinishLoginRequest();
        }
    }

    private void FinishLoginRequest()
    {
        awaitingLoginResponse = false;
        loginSuccessCallback = null;
        loginFailCallback = null;
    }

    public override void FactionSelect(Faction faction, Action successCallback, Action<CharacterLoginResult> failureCallback)
    {
        factionSelectSuccessCallback = successCallback;
        factionSelectFailureCallback = failureCallback;
        awaitingFactionSelectResponse = true;
        // Uses the session key from login; GameServerAddress is set by the success response.
        Lobby.RPC("FactionSelect", LobbyPeer.lobby, new object[]
        {
            sessionKey,
            faction
        });
        StartCoroutine(BetterCoroutines.Delayed(uLobbyActionTimeout(), delegate
        {
            if (awaitingFactionSelectResponse)
            {
                Logger.Warning<GameEngineLog>(GameEngineLog.CLIENT, "RealLobbyService: Timed out waiting for faction select response");
                factionSelectFailureCallback(CharacterLoginResult.SERVER_ERROR);
                FinishFactionSelectRequest();
            }
        }));
    }

    [RPC]
    private void FactionSelectSuccesss(IPEndPoint gameServerAddress)
    {
        // ConnectToGameServer later connects to this address.
        GameServerAddress = gameServerAddress;
        factionSelectSuccessCallback();
        FinishFactionSelectRequest();
    }

    [RPC]
    private void FactionSelectFailure(CharacterLoginResult error)
    {
        Logger.Error<GameEngineLog>(GameEngineLog.CLIENT, "RealLobbyService: Faction selection failed");
        factionSelectFailureCallback(error);
        FinishFactionSelectRequest();
    }

    private void FinishFactionSelectRequest()
    {
        awaitingFactionSelectResponse = false;
        factionSelectSuccessCallback = null;
        factionSelectFailureCallback = null;
    }

    public override void ConnectToGameServer()
    {
		DisconnectFromLobby();
        // The lobby connection is closed before joining the game server; false fills the slot that
        // ConnectToSpecifiedGameServer uses for its spectator flag.
        Network.Connect(GameServerAddress, string.Empty, new object[]
        {
            sessionKey,
            false,
            ClientApplication.instance.DeviceUniqueIdentifier
        });
    }

    public override void ConnectToSpecifiedGameServer(ConnectionDetails connectionDetails)
    {
        StartCoroutine(ConnectToSpecifiedGameServerCoroutine(connectionDetails));
    }
    
    private IEnumerator ConnectToSpecifiedGameServerCoroutine(ConnectionDetails connectionDetails)
    {
        // Uses the address from the connection details in place of one from faction selection.
        GameServerAddress = connectionDetails.serverOverride;
        // Reset before the request so a reply from an earlier handover cannot end the wait early.
        readyToConnectToServer = null;
        Lobby.RPC("RequestHandover", LobbyPeer.lobby, new object[] { sessionKey, GameServerAddress });

        while (readyToConnectToServer == null)
        {
            yield return null;
        }

        DisconnectFromLobby();
        Network.Connect(GameServerAddress, string.Empty, new object[]
                                                            {
                                                                sessionKey,
                                                                connectionDetails.asSpectator,
                                                                ClientApplication.instance.DeviceUniqueIdentifier
                                                            });
    }

    [RPC]
    private void RequestHandoverResp(bool success)
    {
        readyToConnectToServer = success;
    }

    private void OnDestroy()
    {
        Lobby.RemoveListener(this);
        // Leaving the lobby here ends the session when this object goes away.
        Lobby.Disconnect(0);
    }

    public override void SetLobbyIP(string ip)
    {
		lobbyIP = ip;
    }

	public override string GetLobbyIP()
	{
		return lobbyIP;
	}
	
	public override int GetLobbyPort() 
	{
		return lobbyPort;
	}

    public override void GetInstanceInfoList(Action<InstanceInfo[]> callback)
    {
        // Replaced on every request; only the latest caller receives the list.
        instanceListCallback = callback;
        Lobby.RPC("RequestInstanceInfoList", LobbyPeer.lobby);
    }

    [RPC]
    private void SetInstanceInfoList(InstanceInfo[] newServerList, bool setTopServerDefault)
    {
        // The setTopServerDefault flag is not passed on.
        instanceListCallback(newServerList);
    }
}

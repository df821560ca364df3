/*
 * Lobby implementation with no lobby server behind it: each request answers at once, mostly
 * through its success callback, while Login and FactionSelect remember their arguments.
 * ConnectToGameServer then hands those remembered values to uLink.Network.Connect. Hooks can take
 * over Awake and Login, and then the default behaviour is skipped. Call Login before connecting,
 * because both connect methods read lastLoginDetails.
 */
using System;
using System.Net;
using TFUMod;
using UnityEngine;

public class MockLobbyService : LobbyService
{
	private LoginDetails lastLoginDetails;
	private Faction lastFaction;

	private void Awake()
	{
		// A true return from the hook skips the key and handshake setup below.
		if (Hooks.MockLobbyAwake(this)) { return; }
		uLink.Network.publicKey = new uLink.PublicKey("<RSAKeyValue><Modulus>rCns4hlmpMXcyUufJRSsHwTyt6xXbez4ABsG1Kk6YayrWBpTudMMj8tIGvu1dA1wMuyS3OdoAEoBTc9qb3LoBvegyQPMjFQQRc0RGk3rX7zI9gqV5GMzuHwKSIEsgvv38NwlKld0cDeBt5H6/1y93K7KowPTrX/VY7F30l3nOCU=</Modulus><Exponent>EQ==</Exponent></RSAKeyValue>");
		// int.MaxValue makes handshake retries effectively unlimited.
		uLink.Network.config.handshakeRetriesMaxCount = int.MaxValue;
	}

	public override void ConnectToLobby(Action<bool> onDone)
	{
		if(onDone != null) { onDone(true); }
	}

	public override void DisconnectFromLobby()
	{
	}

	/// <summary>
	/// The version number is ignored; the answer is always Ok with no URL data.
	/// </summary>
	public override void CheckVersion(int version, Action<VersionCheckResponse, UrlData?> onResult)
	{
		onResult(VersionCheckResponse.Ok, null);
	}

	public override void Login(LoginDetails login, ClientSystemInfo faction, Action<LoginSuccessData> onLoginSuccess, Action<LoginResult> onLoginFail)
	{
		// When the hook handles the login, lastLoginDetails is not updated.
		if (Hooks.LobbyLogin(this, login, faction, onLoginSuccess, onLoginFail)) { return; }
		lastLoginDetails = login;
		// Reports success with faction UNKNOWN, admin set and a balance of 0.
		if(onLoginSuccess != null) { onLoginSuccess.Invoke(new LoginSuccessData(Faction.UNKNOWN, true, 0)); }
	}

	public override void FactionSelect(Faction faction, Action onFactionSuccess, Action<CharacterLoginResult> onFactionFail)
	{
		lastFaction = faction;
		if (onFactionSuccess != null) { onFactionSuccess.Invoke(); }
	}

	public override void ConnectToGameServer()
	{
		ConnectToSpecifiedGameServer(new ConnectionDetails { serverOverride = lastLoginDetails.serverOverrideAddress });
	}

	public override void ConnectToSpecifiedGameServer(ConnectionDetails connectDetails)
	{
		// The login data sent to the server is, in order: email, password, last selected faction,
		// spectator flag, and the device identifier, or "LaunchPad" when no ClientApplication
		// exists.
		uLink.Network.Connect(connectDetails.serverOverride, string.Empty, new object[]
		{
			lastLoginDetails.email,
			lastLoginDetails.password,
			lastFaction,
			connectDetails.asSpectator,
			ClientApplication.instance != null ? ClientApplication.instance.DeviceUniqueIdentifier : "LaunchPad"
		});
	}

	public override void SetLobbyIP(string IP)
	{
	}

	public override string GetLobbyIP()
	{
		return "(Mock) 127.0.0.1";
	}

	public override int GetLobbyPort()
	{
		return NetworkPorts.DEFAULT_GAME_PORT_RANGE_START;
	}

	public override void GetInstanceInfoList(Action<InstanceInfo[]> onInstanceInfoResult)
	{
		InstanceInfo info = new InstanceInfo();
		// A single fixed loopback entry on port 7000.
		info.gameServerEndPoint = new IPEndPoint(new IPAddress(new byte[] { 127, 0, 0, 1 }), 7000);
		info.gameMode = "Local server instance";
		onInstanceInfoResult(new InstanceInfo[] { info });
	}
}

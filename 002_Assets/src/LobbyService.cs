/*
 * Abstract lobby contract: callers connect to the lobby, check the client version, log in, select
 * a faction and then connect to a game server. Each of these results comes back through the passed
 * callbacks rather than through return values, and the nested types carry the data those calls
 * exchange.
 */
using System;
using System.Net;
using UnityEngine;

public abstract class LobbyService : uLink.MonoBehaviour
{
	public enum VersionCheckResponse
	{
		Ok,
		ErrorInvalidVersion,
		ErrorNewVersionAvailable,
		ErrorTimedOut
	}

	public struct UrlData
	{
		public string baseClientErrorUrl;
		public string websiteBaseUrl;
		public string secureWebsiteBaseUrl;
		public string clientFeedbackUrl;
	}

	public struct ConnectionDetails
	{
		/// <summary>
		/// Endpoint for a direct game server connection, paired with whether to join as a
		/// spectator.
		/// </summary>
		internal IPEndPoint serverOverride;

		internal bool asSpectator;
	}

	public Action OnDisconnectedFromLobby = ActionExtensions.NoAction;

	/// <summary>
	/// Readable by anyone, settable only by subclasses.
	/// </summary>
	public IPEndPoint GameServerAddress { get; protected set; }

	public abstract void ConnectToLobby(Action<bool> onDone);

	public abstract void DisconnectFromLobby();

	/// <summary>
	/// UrlData is nullable so a result can arrive without URL information, as in MockLobbyService's
	/// Ok answer.
	/// </summary>
	public abstract void CheckVersion(int version, Action<VersionCheckResponse, UrlData?> onResult);

	public abstract void Login(LoginDetails login, ClientSystemInfo faction, Action<LoginSuccessData> onLoginSuccess, Action<LoginResult> onLoginFail);

	public abstract void FactionSelect(Faction faction, Action onFactionSuccess, Action<CharacterLoginResult> onFactionFail);

	public abstract void ConnectToGameServer();

	public abstract void ConnectToSpecifiedGameServer(ConnectionDetails connectDetails);

	public abstract void SetLobbyIP(string IP);

	public abstract string GetLobbyIP();

	public abstract int GetLobbyPort();

	public abstract void GetInstanceInfoList(Action<InstanceInfo[]> onInstanceInfoResult);
}

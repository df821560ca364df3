/*
 * Sets up a client without the real lobby. It creates a "ClientApplication" object with a mock
 * lobby service, logs in as a local test user and selects the given faction. It also loads the
 * debug console and client component registry. On Start it sets up the named game mode and
 * broadcasts the IN_GAME state. On connecting to a server, it logs an error if the server's game
 * mode differs.
 */
using System.Net;
using Logging;
using UnityEngine;

public class LaunchPadClient : MonoBehaviour
{
	private string gameMode;

	public static GameObject Init(Faction fact, string gameMode)
	{
		var newGameObject = new GameObject("ClientApplication");
		var launchPad = newGameObject.AddComponent<LaunchPadClient>();
		launchPad.gameMode = gameMode;

		var svc = newGameObject.AddComponent<MockLobbyService>();
		// The mock service is given the loopback address and a fixed test user with an empty
		// password.
		var imdLink = new LoginDetails("127.0.0.1", "TestUser", string.Empty, LoginMode.HARD);
		svc.Login(imdLink, null, null, null);
		svc.ConnectToGameServer();
		svc.FactionSelect(fact, null, null);

		GameObject.Instantiate(Resources.Load("Debug/DebugConsole"));

		var components = (GameObject) GameObject.Instantiate(Resources.Load("ClientComponentRegistry"));
		// Parenting the registry under this object lets Start find GameModeManagerClient through
		// "/ClientApplication".
		components.transform.parent = newGameObject.transform;

		return newGameObject;
	}

	private void Start()
	{
		DebugConsole.Log("LaunchPad");

		var client = GameObject.Find("/ClientApplication").GetComponentInChildren<GameModeManagerClient>();

		var mode = RegistrySingleton<GameModeProvider>.instance.GetGameMode(this.gameMode);
		client.Setup(mode);

		this.BroadcastMessage("ClientStateChanged", ClientApplication.ClientState.IN_GAME, SendMessageOptions.DontRequireReceiver);
	}

	private void uLink_OnConnectedToServer(IPEndPoint ipEp)
	{
		Logging.Logger.Info(GameEngineLog.CLIENT, "Connected to server at: " + ipEp);

		// The first approval string is read and discarded; only the second one is compared with
		// the local game mode.
		uLink.Network.approvalData.ReadString();
		string gameModeType = uLink.Network.approvalData.ReadString();
		if (gameModeType != gameMode)
			Logging.Logger.ErrorFormat(GameEngineLog.CLIENT, "Server ({0}) and Client ({1}) game modes differ", gameModeType, gameMode);
	}
}

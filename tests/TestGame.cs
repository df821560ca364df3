using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using PropertySystem;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One game folder a test run, booted once through the start's own boot scene, with the content server's and
/// the game server's stand-ins running in-process on free ports of this machine; config.xml points at them.
/// </summary>
public static class TestGame
{
    static string folder;
    public static ContentServer Content;
    public static GameServer.Server Game;

    public static string Folder
    {
        get
        {
            if (folder == null)
            {
                folder = Path.Combine(Path.GetTempPath(), "tfu-tests-" + Guid.NewGuid().ToString("N"));
                Content = new ContentServer(FreePort(), Path.Combine(folder, "content-server"));
                Content.Start();
                Game = new GameServer.Server(FreePort(), GameServer.Server.DefaultGameMode);
                Game.Start();
                Directory.CreateDirectory(Path.Combine(folder, Program.ExecutableName + "_Data"));
                File.WriteAllText(Path.Combine(folder, Program.ExecutableName + "_Data", "config.xml"),
                    "<ClientConfig><LobbyHost>127.0.0.1:" + Game.Port + "</LobbyHost>" +
                    "<GameCdnAddress>http://127.0.0.1:" + Content.Port + "/</GameCdnAddress>" +
                    "<CrashDumpAddress>http://127.0.0.1:" + Content.Port + "/crashes/</CrashDumpAddress></ClientConfig>");
                Program.Boot(folder);
                EngineHost.RunUntil(() => false, 0.5);
                Setting("ServerAddress", "127.0.0.1:" + Game.Port);
            }
            return folder;
        }
    }

    public static string Read(string name)
    {
        string path = Path.Combine(Folder, name);
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    /// <summary>Sets a mod setting as a player would, in tfu_mod.ini (a later line wins), and reloads the settings.</summary>
    public static void Setting(string key, string value)
    {
        File.AppendAllText(Path.Combine(Folder, "tfu_mod.ini"), Environment.NewLine + key + " = " + value + Environment.NewLine);
        TFUMod.Config.Load();
    }

    /// <summary>The client scene's object as the loaded scene holds it: ClientApplication beside the mock lobby.</summary>
    public static ClientApplication LoadClientScene()
    {
        GameObject registry = RegistrySingleton<Chat>.instance.gameObject;   // the scene's registry object, a network view of its own
        if (registry.GetComponent<uLink.NetworkView>() == null) registry.AddComponent<uLink.NetworkView>()._manualViewID = 1;
        GameObject scene = new GameObject("ClientApplication");
        scene.SetActive(false);
        scene.AddComponent<MockLobbyService>();
        ClientApplication app = scene.AddComponent<ClientApplication>();
        scene.SetActive(true);
        EngineHost.Frame();
        return app;
    }

    /// <summary>Leaves the client scene: disconnects, and lets the level loads it asked for finish here, not in the next test.</summary>
    public static void UnloadClientScene(ClientApplication app)
    {
        uLink.Network.Disconnect();
        uLink.Network.isMessageQueueRunning = true;   // the client scene paused it for its map load
        UnityEngine.Object.Destroy(app.gameObject);
        EngineHost.RunUntil(() => false, 0.5);
    }

    /// <summary>Registers an account on the content server, as the sign-up panel does.</summary>
    public static void Register(string email, string password, string name)
    {
        using (HttpClient http = new HttpClient())
            http.PostAsync("http://127.0.0.1:" + Content.Port + "/tfu/account/register", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "email", email }, { "pass", TFUMod.AccountClient.Hash(email, password) }, { "name", name }
            })).Result.EnsureSuccessStatusCode();
    }

    /// <summary>Signs in on the login screen as a player would.</summary>
    public static void SignIn(string email, string password)
    {
        GameObject screen = new GameObject("UILogin");
        screen.SetActive(false);
        UILogin login = screen.AddComponent<UILogin>();
        login.ValidatedAccountObject = new GameObject("ValidatedAccount");
        login.ServerIpObject = new GameObject("ServerIP");
        screen.SetActive(true);
        EngineHost.Frame();
        TUUIDataStore.instance.SetValue<string>("Login.EmailAddress", email);
        TUUIDataStore.instance.SetValue<string>("Login.Password", password);
        login.SignIn();
    }

    // ---- the signed-in client, built once ----

    /// <summary>The network user's view id, as the server gives it (its RPCs go to this view).</summary>
    public const int UserViewID = 500;
    static ClientApplication client;
    static NetworkUserClient user;

    /// <summary>The server's record of the signed-in character and account: SyncCharacter/SyncAccount send them.</summary>
    public static CharacterData Character = new CharacterData();
    public static AccountData Account = new AccountData();

    /// <summary>The signed-in client's application (see User), as the last test left it.</summary>
    public static ClientApplication Client { get { return (object)client != null || User != null ? client : null; } }

    /// <summary>
    /// The signed-in client, built once: "Player" signs in on the login screen, picks the Autobots, enters the game
    /// mode's map, and the network user arrives as the server instantiates it (a view the local player owns, with
    /// its components), fed by the server's SyncAccount and SyncCharacter RPCs and readied by NetworkUserServerReady.
    /// </summary>
    public static NetworkUserClient User
    {
        get
        {
            if (user != null && uLink.Network.isClient && client.CurrentState == ClientApplication.ClientState.IN_GAME) return user;
            SignOut();   // a test since then left the game (logout, its own connection)
            Assert(Folder != null, "game folder");
            Setting("AccountServer", "127.0.0.1:" + Content.Port);
            Register("player@test.example", "secret-1", "Player");
            client = LoadClientScene();
            Assert(EngineHost.RunUntil(() => client.CurrentState == ClientApplication.ClientState.LOGIN_SCREEN, 5), "login screen");
            SignIn("player@test.example", "secret-1");
            Assert(EngineHost.RunUntil(() => client.CurrentState == ClientApplication.ClientState.FACTION_SELECT, 10), "faction select");
            client.FactionSelect(Faction.AUTOBOT, () => { }, () => { });
            Assert(EngineHost.RunUntil(() => client.CurrentGameMode != null && EngineHost.LoadedLevels.Contains("Empty"), 15), "game mode");
            Application.LoadLevel(client.CurrentGameMode.map.sceneName);   // as the map's bundle would
            Assert(EngineHost.RunUntil(() => client.CurrentState == ClientApplication.ClientState.IN_GAME, 10), "in game");
            client.StopAllCoroutines();   // its wait for the map's bundle, whose part the test played: the bundle is not here

            GameObject networkUser = Networked("NetworkUser", UserViewID);
            UnityEngine.Object.DontDestroyOnLoad(networkUser);
            foreach (string component in UserComponents) networkUser.AddComponent(component);
            networkUser.SetActive(true);
            EngineHost.Frame();
            Character.faction = Faction.AUTOBOT;
            SyncAccount(a => { });
            SyncCharacter(c => { });
            Game.SendRPC(UserViewID, "ReceiveDisplayName", "Player");
            Game.SendRPC(UserViewID, "NetworkUserServerReady");
            NetworkUserClient made = networkUser.GetComponent<NetworkUserClient>();
            Assert(EngineHost.RunUntil(() => NetworkUserSingleton.instance.OwnerNetworkUser == made, 10), "network user ready");
            user = made;
            return user;
        }
    }

    /// <summary>The network user's components, as its prefab holds them.</summary>
    static readonly string[] UserComponents =
    {
        "NetworkUserClient", "NetworkUserClientState", "UserFactionProviderClient", "DisplayNameProviderClient",
        "GroupingUserClient", "UserGameModeFilter", "UserMatchmakingComponentClient", "UserTransferClient",
        "PrivateMessaging", "SystemMessaging", "GroupMessaging", "FactionMessaging", "InterFactionMessaging",
        "ClientChallengeComponent", "ClientFriendListComponent", "ClientIgnoreListComponent", "ActionPermissionComponent",
        "ProgressionManagerClient", "MTXProviderClient", "TUUIConnectorClient", "CombatTooltipsData",
    };

    /// <summary>The server changes the signed-in character and sends it (SyncCharacter); returns when the client has it.</summary>
    public static void SyncCharacter(Action<CharacterData> change)
    {
        change(Character);
        Sync("SyncCharacter", Character, () => NetworkUserClientState().Character);
    }

    /// <summary>The server changes the signed-in account and sends it (SyncAccount); returns when the client has it.</summary>
    public static void SyncAccount(Action<AccountData> change)
    {
        change(Account);
        Sync("SyncAccount", Account, () => NetworkUserClientState().Account);
    }

    static NetworkUserClientState NetworkUserClientState()
    {
        return GameObject.Find("NetworkUser").GetComponent<NetworkUserClientState>();
    }

    static void Sync(string rpc, IPropertyHolder data, Func<IPropertyHolder> received)
    {
        byte[] sent = Bytes(data);
        Game.SendRPC(UserViewID, rpc, sent);
        Assert(EngineHost.RunUntil(() => Bytes(received()).SequenceEqual(sent), 10), rpc);
    }

    static byte[] Bytes(IPropertyHolder data)
    {
        uLink.BitStream stream = new uLink.BitStream(false);
        PropertySerializer.Serialize(data, stream, null, null, true);
        return stream.GetDataByteArray();
    }

    /// <summary>Waits for the server to get an RPC of that name (and matching the test, if given) and returns the newest.</summary>
    public static GameServer.ReceivedRpc ReceivedRpc(string name, Func<GameServer.ReceivedRpc, bool> match = null, double seconds = 10)
    {
        Func<GameServer.ReceivedRpc> find = () => Game.ReceivedRpcs.LastOrDefault(r => r.name == name && (match == null || match(r)));
        EngineHost.RunUntil(() => find() != null, seconds);
        return find();
    }

    /// <summary>The newest RPC of that name (and matching the test, if given) the server got since `before` was taken, waiting up to `seconds`.</summary>
    public static GameServer.ReceivedRpc SentSince(GameServer.ReceivedRpc[] before, string rpc, double seconds = 10, Func<GameServer.ReceivedRpc, bool> match = null)
    {
        return ReceivedRpc(rpc, r => !before.Contains(r) && (match == null || match(r)), seconds);
    }

    /// <summary>A group of these members, the first one its leader (as the server syncs it in groupInfo).</summary>
    public static GroupInfo Group(params string[] members)
    {
        return new GroupInfo { members = members.Select(m => new GroupMemberInfo { displayName = m }).ToArray() };
    }

    /// <summary>A named child of an object, as the scene holds it (with that widget, if given).</summary>
    public static GameObject Child(GameObject parent, string name, Type widget = null)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        if (widget != null) go.AddComponent(widget);
        return go;
    }

    /// <summary>The player presses Enter: one frame with the key event.</summary>
    public static void Enter()
    {
        UnityEngine.Event.current = new UnityEngine.Event { type = EventType.KeyDown, keyCode = KeyCode.Return };
        EngineHost.Frame();
        UnityEngine.Event.current = null;
    }

    /// <summary>An object as the server instantiates it: a network view the local player owns (inactive until filled).</summary>
    public static GameObject Networked(string name, int viewID)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<uLink.NetworkView>().viewID = new uLink.NetworkViewID(viewID, uLink.Network.player);
        return go;
    }

    /// <summary>
    /// The local player's bot as the server instantiates it, inactive until the test wakes it: a network view the local
    /// player owns and its player control, which is not run (its Start needs the whole rig: camera, vehicle, animation)
    /// but made the local player as that Start makes it; given bot data, its player interface holds a copy of it and
    /// the control is joined to the interface. The test adds its other parts and destroys it.
    /// </summary>
    public static GameObject LocalBot(string name, int viewID, BotData data = null)
    {
        GameObject bot = Networked(name, viewID);
        PlayerControlClient control = bot.AddComponent<PlayerControlClient>();
        control.enabled = false;
        if (data != null)
        {
            PlayerInterface player = bot.AddComponent<PlayerInterface>();
            player.SetBotData(data);
            typeof(PlayerControl).GetField("m_PlayerInterface", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, player);
        }
        typeof(PlayerControlClient).GetProperty("localPlayer").SetValue(null, bot);
        return bot;
    }

    /// <summary>
    /// Gives the start's game modes that have no ruleset one each, as the content would (the test shapes it, given the
    /// mode), and returns those modes; TakeRulesets takes them back.
    /// </summary>
    public static List<GameModeImpl> GiveRulesets(Action<GameModeImpl, GameModeRulesetImpl> shape)
    {
        List<GameModeImpl> ruled = GameModeProvider.instance.GetGameModes().Cast<GameModeImpl>().Where(m => m._gameModeTemplateRuleset == null).ToList();
        foreach (GameModeImpl mode in ruled)
        {
            mode._gameModeTemplateRuleset = ScriptableObject.CreateInstance<GameModeRulesetImpl>();
            shape(mode, mode._gameModeTemplateRuleset);
        }
        return ruled;
    }

    /// <summary>Takes back the rulesets GiveRulesets gave these modes.</summary>
    public static void TakeRulesets(List<GameModeImpl> ruled)
    {
        foreach (GameModeImpl mode in ruled) mode._gameModeTemplateRuleset = null;
    }

    /// <summary>Leaves the signed-in client (tests that sign in on their own call this first).</summary>
    public static void SignOut()
    {
        if ((object)client == null) return;
        UnityEngine.Object.Destroy(GameObject.Find("NetworkUser"));
        UnloadClientScene(client);
        client = null;
        user = null;
        Character = new CharacterData();
        Account = new AccountData();
    }

    static void Assert(bool holds, string what)
    {
        if (!holds) throw new InvalidOperationException("The signed-in client did not reach: " + what);
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

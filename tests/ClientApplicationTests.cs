using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using TFUMod;
using UnityEngine;
using Xunit;

// The client scene's way from the login screen to the game server: ClientApplication and the mock lobby on one
// object, as the loaded scene holds them, beside the booted loader; the login screen signs in.
public class ClientApplicationTests
{
    static void Register(string email, string password)
    {
        using (HttpClient http = new HttpClient())
            http.PostAsync("http://127.0.0.1:" + TestGame.Content.Port + "/tfu/account/register", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "email", email }, { "pass", AccountClient.Hash(email, password) }, { "name", "Pilot" }
            })).Result.EnsureSuccessStatusCode();
    }

    static void SignIn(string email, string password)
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

    [Fact]
    public void SigningInReachesTheGameServerAndAsksForTheGameModesLevel()
    {
        Assert.NotNull(TestGame.Folder);
        TestGame.Setting("AccountServer", "127.0.0.1:" + TestGame.Content.Port);
        Register("driver@test.example", "secret-1");
        ClientApplication app = TestGame.LoadClientScene();
        EngineHost.RunUntil(() => app.CurrentState == ClientApplication.ClientState.LOGIN_SCREEN, 5);
        try
        {
            SignIn("driver@test.example", "wrong-one");
            EngineHost.RunUntil(() => TUUIDataStore.instance.GetValue<string>("Login.Message") == "Wrong email address or password.", 10);
            Assert.Equal("Wrong email address or password.", TUUIDataStore.instance.GetValue<string>("Login.Message"));
            Assert.NotEqual(ClientApplication.ClientState.FACTION_SELECT, app.CurrentState);

            SignIn("driver@test.example", "secret-1");
            Assert.True(EngineHost.RunUntil(() => app.CurrentState == ClientApplication.ClientState.FACTION_SELECT, 10));
            app.FactionSelect(Faction.AUTOBOT, () => { }, () => { });
            Assert.True(EngineHost.RunUntil(() => app.CurrentGameMode != null && EngineHost.LoadedLevels.Contains("Empty"), 15));
            Assert.Equal("driver@test.example", TestGame.Game.Logins.Last()[0]);
            Assert.Equal(GameServer.Server.DefaultGameMode, app.CurrentGameMode.name);
            Assert.Same(app, ClientApplication.instance);
            Assert.Equal(ClientApplication.ClientState.LOADING_GAME_MODE, app.CurrentState);

            // The map's scene as its bundle would load it: the client enters the game through its own OnLevelWasLoaded.
            Application.LoadLevel(app.CurrentGameMode.map.sceneName);
            Assert.True(EngineHost.RunUntil(() => app.CurrentState == ClientApplication.ClientState.IN_GAME, 10));
            Assert.True(uLink.Network.isMessageQueueRunning);
        }
        finally
        {
            TestGame.UnloadClientScene(app);
        }
    }
}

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
    [Fact]
    public void SigningInReachesTheGameServerAndAsksForTheGameModesLevel()
    {
        Assert.NotNull(TestGame.Folder);
        TestGame.Setting("AccountServer", "127.0.0.1:" + TestGame.Content.Port);
        TestGame.SignOut();
        TestGame.Register("driver@test.example", "secret-1", "Pilot");
        ClientApplication app = TestGame.LoadClientScene();
        EngineHost.RunUntil(() => app.CurrentState == ClientApplication.ClientState.LOGIN_SCREEN, 5);
        try
        {
            TestGame.SignIn("driver@test.example", "wrong-one");
            EngineHost.RunUntil(() => TUUIDataStore.instance.GetValue<string>("Login.Message") == "Wrong email address or password.", 10);
            Assert.Equal("Wrong email address or password.", TUUIDataStore.instance.GetValue<string>("Login.Message"));
            Assert.NotEqual(ClientApplication.ClientState.FACTION_SELECT, app.CurrentState);

            TestGame.SignIn("driver@test.example", "secret-1");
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

using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

// The client's uLink stand-in against the game server's stand-in (stubs/GameServer), in-process.
public class ULinkTests
{
    private static GameServer.Server StartServer(string gameMode)
    {
        string folder = Path.Combine(Path.GetTempPath(), "ulink-tests-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Assert.NotNull(TestGame.Folder);
        string ini = Path.Combine(folder, "tfu_mod.ini");
        File.WriteAllText(ini, "[client]\nServerAddress = 127.0.0.1:7001\n[server]\nServerPort = 0\nGameMode = " + gameMode + "\n");
        GameServer.Server server = GameServer.Server.FromIni(ini);
        server.Start();
        return server;
    }

    /// <summary>Reads the game mode from the approval data when the connection is made, as the client scene does.</summary>
    private class GameModeReader : MonoBehaviour
    {
        public string gameMode;
        public IPEndPoint server;

        private void uLink_OnConnectedToServer(IPEndPoint serverAddress)
        {
            server = serverAddress;
            gameMode = uLink.Network.approvalData.ReadString();
        }
    }

    [Fact]
    public void DebugNetClientConnectsAndTheServerAnswersWithTheIniGameMode()
    {
        GameServer.Server server = StartServer("Arena_Pullen_PowerPlant_TDM");
        try
        {
            GameObject go = new GameObject("net");
            GameModeReader reader = go.AddComponent<GameModeReader>();
            go.AddComponent<DebugNetClient>().Connect("127.0.0.1", server.Port, "player-one");

            Assert.True(EngineHost.RunUntil(() => reader.gameMode != null, 10));
            Assert.Equal("Arena_Pullen_PowerPlant_TDM", reader.gameMode);
            Assert.Equal(server.Port, reader.server.Port);
            Assert.True(uLink.Network.isClient);
            Assert.Equal("player-one", server.Logins.Single()[0]);
        }
        finally
        {
            Object.Destroy(GameObject.Find("net"));
            uLink.Network.Disconnect();
            server.Stop();
        }
    }

    [Fact]
    public void AnRpcFromTheServerRunsOnTheViewAndItsRpcToTheOwnerReachesTheServer()
    {
        GameServer.Server server = StartServer("Autobot_Interior_InnerBase");
        try
        {
            GameObject leader = new GameObject("leader");
            leader.AddComponent<uLink.NetworkView>()._manualViewID = 10;
            GroupingTargetMarker marker = leader.AddComponent<GroupingTargetMarker>();
            GameObject member = new GameObject("member");
            member.AddComponent<uLink.NetworkView>()._manualViewID = 11;
            uLink.Network.Connect("127.0.0.1", server.Port, "", "player-one");
            Assert.True(EngineHost.RunUntil(() => uLink.Network.isClient, 10));

            uLink.NetworkViewID target = new uLink.NetworkViewID(42);
            server.SendRPC(10, "SentGroupingLeaderTargetMark", "skull", new[] { new uLink.NetworkViewID(11) }, target);

            Assert.True(EngineHost.RunUntil(() => server.ReceivedRpcs.Length > 0, 10));
            Assert.Equal("skull", marker.AllTargetedPlayers.Single().iconName);
            GameServer.ReceivedRpc rpc = server.ReceivedRpcs.Single();
            Assert.Equal("SetGroupTargetMarking", rpc.name);
            Assert.Equal(11, rpc.viewID);
            Assert.Equal(new object[] { "skull", target }, rpc.args);
        }
        finally
        {
            Object.Destroy(GameObject.Find("leader"));
            Object.Destroy(GameObject.Find("member"));
            uLink.Network.Disconnect();
            server.Stop();
        }
    }
}

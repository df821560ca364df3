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
        // A fresh folder per run keeps each server's ini apart from other tests and earlier runs.
        string folder = Path.Combine(Path.GetTempPath(), "ulink-tests-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Assert.NotNull(TestGame.Folder);
        string ini = Path.Combine(folder, "tfu_mod.ini");
        // ServerPort is 0, so the client connects to server.Port instead of a fixed port.
        File.WriteAllText(ini, "[client]\nServerAddress = 127.0.0.1:7001\n[server]\nServerPort = 0\nGameMode = " + gameMode + "\n");
        GameServer.Server server = GameServer.Server.FromIni(ini);
        server.Start();
        return server;
    }

    [Fact]
    public void AnRpcFromTheServerRunsOnTheViewAndItsRpcToTheOwnerReachesTheServer()
    {
        TestGame.SignOut();   // this test takes uLink's one connection
        GameServer.Server server = StartServer("Autobot_Interior_InnerBase");
        try
        {
            GameObject leader = new GameObject("leader");
            leader.AddComponent<uLink.NetworkView>()._manualViewID = 10;
            GroupingTargetMarker marker = leader.AddComponent<GroupingTargetMarker>();
            GameObject member = new GameObject("member");
            member.AddComponent<uLink.NetworkView>()._manualViewID = 11;
            uLink.Network.Connect("127.0.0.1", server.Port, "", "player-one");
            // Wait until both sides see the login; an RPC sent earlier has no client to reach.
            Assert.True(EngineHost.RunUntil(() => uLink.Network.isClient && server.Logins.Length > 0, 10));

            uLink.NetworkViewID target = new uLink.NetworkViewID(42);
            server.SendRPC(10, "SentGroupingLeaderTargetMark", "skull", new[] { new uLink.NetworkViewID(11) }, target);

            Assert.True(EngineHost.RunUntil(() => server.ReceivedRpcs.Length > 0, 10));
            Assert.Equal("skull", marker.AllTargetedPlayers.Single().iconName);
            GameServer.ReceivedRpc rpc = server.ReceivedRpcs.Single();
            Assert.Equal("SetGroupTargetMarking", rpc.name);
            // The reply comes from the member's view 11, not the leader's view 10 that received
            // the mark.
            Assert.Equal(11, rpc.viewID);
            Assert.Equal(new object[] { "skull", target }, rpc.args);
        }
        finally
        {
            // The objects are found by name because they are declared inside the try block.
            Object.Destroy(GameObject.Find("leader"));
            Object.Destroy(GameObject.Find("member"));
            uLink.Network.Disconnect();
            server.Stop();
        }
    }
}

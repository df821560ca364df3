/*
 * Both tests start an in-process game server from a fresh ini file and connect the client's uLink
 * to it. They then place a leader view (ID 10, with a GroupingTargetMarker) and a member view (ID
 * 11), and have the server send SentGroupingLeaderTargetMark to the leader. They check the
 * SetGroupTargetMarking RPCs the client sends back. Each test signs the shared test user out first
 * and, in finally, destroys its objects, disconnects and stops the server.
 */
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

// The client's uLink stand-in against the game server's stand-in (stubs/GameServer), in-process.
public class ULinkTests
{
    /// <summary>
    /// Each call uses a new temporary folder named by a hyphen-free GUID, so servers never share an
    /// ini file. The file sets the game mode and asks for server port 0. The client then connects
    /// to whatever server.Port reports.
    /// </summary>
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
            // Both sides must agree before the test goes on: uLink reports a client connection,
            // and the server has recorded a login.
            Assert.True(EngineHost.RunUntil(() => uLink.Network.isClient && server.Logins.Length > 0, 10));

            uLink.NetworkViewID target = new uLink.NetworkViewID(42);
            // The server tells leader view 10 to mark target view 42 with the icon "skull" for
            // member view 11.
            server.SendRPC(10, "SentGroupingLeaderTargetMark", "skull", new[] { new uLink.NetworkViewID(11) }, target);

            Assert.True(EngineHost.RunUntil(() => server.ReceivedRpcs.Length > 0, 10));
            // Single also checks that the marker holds exactly one marked player and that the
            // server received exactly one RPC.
            Assert.Equal("skull", marker.AllTargetedPlayers.Single().iconName);
            GameServer.ReceivedRpc rpc = server.ReceivedRpcs.Single();
            Assert.Equal("SetGroupTargetMarking", rpc.name);
            // The client's answer goes out on the member's view (11), carrying the icon and the
            // target.
            Assert.Equal(11, rpc.viewID);
            Assert.Equal(new object[] { "skull", target }, rpc.args);
        }
        finally
        {
            // The objects were created inside the try block, so they are found by name for
            // cleanup.
            Object.Destroy(GameObject.Find("leader"));
            Object.Destroy(GameObject.Find("member"));
            uLink.Network.Disconnect();
            server.Stop();
        }
    }

    // The leader moves the skull from target 42 to 43, then to 44: the mark on 43 is cleared.
    [Fact]
    public void AMarkMovedOnFromANewTargetIsClearedThere()
    {
        TestGame.SignOut();
        GameServer.Server server = StartServer("Autobot_Interior_InnerBase");
        try
        {
            GameObject leader = new GameObject("leader");
            leader.AddComponent<uLink.NetworkView>()._manualViewID = 10;
            leader.AddComponent<GroupingTargetMarker>();
            GameObject member = new GameObject("member");
            member.AddComponent<uLink.NetworkView>()._manualViewID = 11;
            uLink.Network.Connect("127.0.0.1", server.Port, "", "player-one");
            Assert.True(EngineHost.RunUntil(() => uLink.Network.isClient && server.Logins.Length > 0, 10));

            foreach (int target in new[] { 42, 43, 44 })
                server.SendRPC(10, "SentGroupingLeaderTargetMark", "skull", new[] { new uLink.NetworkViewID(11) }, new uLink.NetworkViewID(target));

            // This waits for the reply to the last mark, on target 44, before looking for the
            // clearing on 43.
            Assert.True(EngineHost.RunUntil(() => server.ReceivedRpcs.Any(r => Equals(r.args[1], new uLink.NetworkViewID(44))), 10));
            // A clearing is a SetGroupTargetMarking reply with an empty icon name for the old
            // target, 43.
            Assert.Contains(server.ReceivedRpcs, r => Equals(r.args[0], "") && Equals(r.args[1], new uLink.NetworkViewID(43)));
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

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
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

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

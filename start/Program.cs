// The player's part of the engine, and no more: lays out the game folder, creates the boot scene's object
// (a GameObject with ClientLoader) and runs frames until the client quits or the frame limit is reached.
// Usage: dotnet run --project start -- <game folder> [frame limit]
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public const string ExecutableName = "tuclient";

    public static int Main(string[] args)
    {
        string gameFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "game");
        int frameLimit = args.Length > 1 ? int.Parse(args[1]) : int.MaxValue;
        Boot(gameFolder);
        int levelsShown = 0;
        for (int frame = 0; frame < frameLimit && !EngineHost.QuitRequested; frame++)
        {
            EngineHost.Frame();
            for (; levelsShown < EngineHost.LoadedLevels.Count; levelsShown++)
                Console.WriteLine("[start] level asked for: " + EngineHost.LoadedLevels[levelsShown]);
            Thread.Sleep(16);
        }
        return 0;
    }

    /// <summary>The boot scene: one object with the loader, its inspector fields set to plain scene names.</summary>
    public static ClientLoader Boot(string gameFolder)
    {
        string config = Path.Combine(gameFolder, ExecutableName + "_Data", "config.xml");
        if (!File.Exists(config))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "config.xml"), config);
        }
        EngineHost.Boot(gameFolder, ExecutableName);
        ClientLoader loader = new GameObject("ClientLoader").AddComponent<ClientLoader>();
        loader.patcherSceneName = "Patcher";
        loader.clientSceneName = "Client";
        loader.failSceneName = "Fail";
        return loader;
    }
}

// The player's part of the engine, and no more: lays out the game folder, creates the boot scene's object
// (a GameObject with ClientLoader) and runs frames until the client quits or the frame limit is reached.
// Usage: dotnet run --project start -- <game folder> [frame limit]
using System;
using System.Collections.Generic;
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
        HandInResources();
        ClientLoader loader = new GameObject("ClientLoader").AddComponent<ClientLoader>();
        loader.patcherSceneName = "Patcher";
        loader.clientSceneName = "Client";
        loader.failSceneName = "Fail";
        return loader;
    }

    /// <summary>
    /// The build's resources that the client loads by name. The assets are not in the repo, so the player hands in
    /// their plainest working form: the build data (revision 1, 64-bit), a game mode table holding the game modes
    /// the mod's settings name, each on a map whose scene has the game mode's name, and the input schema with every
    /// input context and no key bound (the player's own bindings come from the options).
    /// </summary>
    public static void HandInResources()
    {
        BuildData build = ScriptableObject.CreateInstance<BuildData>();
        build.BuildRevision = 1;
        build.BuildArchitecture = EBuildArchitecture.x86_64;
        EngineHost.Assets["BuildData"] = build;

        GameObject prefab = new GameObject("GameModeTable");
        prefab.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(prefab);
        GameModeTable table = prefab.AddComponent<GameModeTable>();
        table.gameModesItems = new List<GameModeTable.GameModeItem>();
        foreach (string name in new[] { "Autobot_Interior_InnerBase", "Decepticon_Interior_InnerBase", "Arena_Pullen_PowerPlant_TDM",
            "EQ_Prototype_03_EnergonQuest_AutobotPlayers", "EQ_Prototype_03_EnergonQuest_DecepticonPlayers" })
        {
            GameModeImpl mode = ScriptableObject.CreateInstance<GameModeImpl>();
            mode.name = name;
            mode.map = ScriptableObject.CreateInstance<Map>();
            mode.map.name = mode.map.sceneName = name;
            table.gameModesItems.Add(new GameModeTable.GameModeItem(mode));
        }
        table.entryPointGameMode = table.autobotDefaultGameMode = table.gameModesItems[0].gameMode;
        table.decepticonDefaultGameMode = table.gameModesItems[1].gameMode;
        EngineHost.Assets["GameModeTable"] = prefab;

        string schema = "";
        for (InputToAction.InputContext context = 0; context < InputToAction.InputContext.NUM_CONTEXTS; context++)
            schema += "context " + context + "\ncontextEnd\n";
        EngineHost.Assets["InputSchema"] = new TextAsset(schema);
    }
}

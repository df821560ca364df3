using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MatchResultTests
{
}

/// <summary>
/// The signed-in client in a match of one of the game mode table's modes, as the map would hold it: the game modes
/// carry their rulesets, the client's game mode is the match's, the game mode manager (a networked object) is set up
/// for it, and the screens a test opens are shown as TUUIRoot shows them. Dispose puts everything back.
/// </summary>
sealed class MatchScene : IDisposable
{
    public const int ManagerViewID = 600;
    public readonly GameModeImpl Mode;
    public readonly GameModeManagerClient Manager;
    readonly GameModeImpl formerMode;
    readonly List<GameModeImpl> ruled = new List<GameModeImpl>();
    readonly List<KeyValuePair<GameObject, TUUILayer>> screens = new List<KeyValuePair<GameObject, TUUILayer>>();
    readonly List<GameObject> made = new List<GameObject>();
    GameServer.ReceivedRpc[] before;

    public MatchScene(string gameMode, MatchmakingType matchmaking, Action<GameModeRulesetImpl> rules = null)
    {
        formerMode = (GameModeImpl)TestGame.Client.CurrentGameMode;   // the signed-in client, in its base
        foreach (GameModeImpl mode in GameModeProvider.instance.GetGameModes().Cast<GameModeImpl>().Where(m => m._gameModeTemplateRuleset == null))
        {
            mode._gameModeTemplateRuleset = ScriptableObject.CreateInstance<GameModeRulesetImpl>();
            mode._gameModeTemplateRuleset._matchmakingType = mode.name == gameMode ? matchmaking : MatchmakingType.SOCIAL;
            mode._gameModeTemplateRuleset._ShowPauseMenuExitMapButton = true;
            ruled.Add(mode);
        }
        Mode = (GameModeImpl)GameModeProvider.instance.GetGameMode(gameMode);
        if (rules != null) rules(Mode._gameModeTemplateRuleset);
        typeof(ClientApplication).GetProperty("CurrentGameMode").SetValue(TestGame.Client, Mode);

        GameObject manager = Networked("GameModeManager", ManagerViewID);
        Manager = manager.AddComponent<GameModeManagerClient>();
        manager.SetActive(true);
        EngineHost.Frame();
        Manager.Setup(Mode);
        before = TestGame.Game.ReceivedRpcs;
    }

    /// <summary>The newest RPC of that name the server got since the scene was built (or the last Forget), else null.</summary>
    public GameServer.ReceivedRpc Sent(string name, Func<GameServer.ReceivedRpc, bool> match = null, double seconds = 10)
    {
        return TestGame.ReceivedRpc(name, r => !before.Contains(r) && (match == null || match(r)), seconds);
    }

    public void Forget()
    {
        before = TestGame.Game.ReceivedRpcs;
    }

    /// <summary>An object as the server instantiates it: a network view the local player owns (inactive until filled).</summary>
    public GameObject Networked(string name, int viewID)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<uLink.NetworkView>().viewID = new uLink.NetworkViewID(viewID, uLink.Network.player);
        made.Add(go);
        return go;
    }

    /// <summary>A screen as its scene holds it, opened and shown on its layer.</summary>
    public T Screen<T>(string name, TUUILayer layer, Action<GameObject> widgets = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T screen = go.AddComponent<T>();
        if (screen is TUUIBaseScene) ((TUUIBaseScene)(object)screen).category = name;
        if (widgets != null) widgets(go);
        go.SetActive(true);
        screens.Add(new KeyValuePair<GameObject, TUUILayer>(go, layer));
        EngineHost.Frame();
        Creb.instance.DispatchEvent(new TUUIRoot.TUUIEvent_SceneVisible(name, layer, true), true);
        return screen;
    }

    public void Dispose()
    {
        foreach (KeyValuePair<GameObject, TUUILayer> screen in screens)
        {
            Creb.instance.DispatchEvent(new TUUIRoot.TUUIEvent_SceneVisible(screen.Key.name, screen.Value, false), true);
            UnityEngine.Object.Destroy(screen.Key);
        }
        Manager.Shutdown();
        foreach (GameObject go in made) UnityEngine.Object.Destroy(go);
        // The managers keep their first instance statically; the next match's manager is the new one.
        typeof(GameModeManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(GameModeManagerClient).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(ClientApplication).GetProperty("CurrentGameMode").SetValue(TestGame.Client, formerMode);
        foreach (GameModeImpl mode in ruled) mode._gameModeTemplateRuleset = null;
        // A map change starts deploying until the next map arrives; none arrives here.
        typeof(UserTransferClient).GetField("deploying", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(TestGame.User.GetComponent<UserTransferClient>(), false);
        InputManager.SetContext(InputToAction.InputContext.None);
        EngineHost.Frame();
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MatchResultTests
{
    // Death screen (UIDeathScreen -> TUUIConnectorClient.DeployBot): after the server's death report for the local
    // bot, Respawn asks the server to deploy that bot again.
    [Fact]
    public void RespawnOnTheDeathScreenAsksToDeployTheDeadBot()
    {
        using (MatchScene match = new MatchScene("Arena_Pullen_PowerPlant_TDM", MatchmakingType.COMPETITIVE_PvP))
        {
            GameObject bot = match.Bot("1042");
            bot.AddComponent<HealthComponent>().m_regenEffects = new GameObject[0];
            bot.SetActive(true);
            GameObject killer = match.Networked("Killer", 701);
            killer.SetActive(true);
            UIDeathScreen screen = DeathScreenAfterKill(match, bot);
            MatchScene.Button(screen, "OnRespawnClick").SendMessage("OnClick");

            GameServer.ReceivedRpc deploy = match.Sent("DeployBotRequest", r => r.viewID == TestGame.UserViewID);
            Assert.Equal("1042", deploy.args[0]);
            Assert.Equal(false, deploy.args[1]);
        }
    }

    // Surrender vote (GameModeVoteSystem.StartVote -> TUUIToastPopUp -> TUUIToastPopUpSurrenderVote): the other
    // side's vote shows nothing; the own side's shows its toast (starter, votes needed), and Yes sends VoteMade.
    [Fact]
    public void AnOwnTeamSurrenderVoteShowsItsToastAndYesIsSent()
    {
        using (MatchScene match = new MatchScene("Arena_Pullen_PowerPlant_TDM", MatchmakingType.COMPETITIVE_PvP, null, typeof(GameModeVoteSystem), typeof(SurrenderManagerClient)))
        {
            TUUIToastPopUp toasts = SurrenderToasts(match, 0);
            TestGame.Game.SendRPC(MatchScene.ManagerViewID, "StartVote", WelreLia.Bot.None, GameModeVoteSystem.VoteType.Surrender, 30f, Faction.DECEPTICON, "Rival", 4);
            EngineHost.RunUntil(() => false, 0.5);
            Assert.Null(toasts.GetComponentInChildren<TUUIToastPopUpSurrenderVote>());
            TestGame.Game.SendRPC(MatchScene.ManagerViewID, "StartVote", WelreLia.Bot.None, GameModeVoteSystem.VoteType.Surrender, 30f, Faction.AUTOBOT, "Ally", 4);
            Assert.True(EngineHost.RunUntil(() => toasts.GetComponentInChildren<TUUIToastPopUpSurrenderVote>() != null, 10));
            TUUIToastPopUpSurrenderVote toast = toasts.GetComponentInChildren<TUUIToastPopUpSurrenderVote>();
            Assert.Equal("Ally", toast.labelName.text);
            Assert.Equal("3", toast.neededVotesLabel.text);

            toast.transform.Find("Yes").gameObject.SendMessage("OnClick");
            GameServer.ReceivedRpc vote = match.Sent("VoteMade", r => r.viewID == MatchScene.ManagerViewID);
            Assert.Equal(1, vote.args[1]);
            Assert.True(toast.finishedVoteParent.activeSelf);
        }
    }

    // Surrender vote toast, closed when the vote passes: it stops following the user count; a later vote's toast
    // follows it.
    [Fact]
    public void AClosedSurrenderToastNoLongerFollowsTheUserCount()
    {
        using (MatchScene match = new MatchScene("Arena_Pullen_PowerPlant_TDM", MatchmakingType.COMPETITIVE_PvP, null, typeof(GameModeVoteSystem), typeof(SurrenderManagerClient)))
        {
            TUUIToastPopUp toasts = SurrenderToasts(match, 0);
            TUUIToastPopUpSurrenderVote first = SurrenderToast(toasts);
            TestGame.Game.SendRPC(MatchScene.ManagerViewID, "SurrenderVoteFinished", true);
            Assert.True(EngineHost.RunUntil(() => !first, 10));

            TUUIToastPopUpSurrenderVote second = SurrenderToast(toasts);
            TestGame.Game.SendRPC(MatchScene.ManagerViewID, "UserCountChanged", 10);
            Assert.True(EngineHost.RunUntil(() => second.neededVotesLabel.text == "6", 10));
            Assert.Equal("3", first.neededVotesLabel.text);
        }
    }

    // Surrender vote toast, Yes clicked: when its display time ends the vote is shown failed, and no No is sent.
    [Fact]
    public void ASurrenderToastsTimerSendsNoNoAfterYes()
    {
        using (MatchScene match = new MatchScene("Arena_Pullen_PowerPlant_TDM", MatchmakingType.COMPETITIVE_PvP, null, typeof(GameModeVoteSystem), typeof(SurrenderManagerClient)))
        {
            TUUIToastPopUpSurrenderVote toast = SurrenderToast(SurrenderToasts(match, 1));
            toast.transform.Find("Yes").gameObject.SendMessage("OnClick");
            Assert.Equal(1, match.Sent("VoteMade").args[1]);
            Assert.True(EngineHost.RunUntil(() => toast.failedVoteParent.activeSelf, 10));
            Assert.Null(match.Sent("VoteMade", r => (int)r.args[1] == 0, 1));
        }
    }

    // Guest bot vote toast (TUUIToastPopUpVote), its content refreshed with the same options: one row per option.
    [Fact]
    public void ARefreshedVoteToastShowsEachOptionOnce()
    {
        using (MatchScene match = new MatchScene("Arena_Pullen_PowerPlant_TDM", MatchmakingType.COMPETITIVE_PvP, null, typeof(GameModeVoteSystem)))
        {
            TUUIToastPopUpVote toast = GuestBotVoteToast(match, 30f);
            Assert.Equal(3, toast.optionsGrid.transform.childCount);
            toast.ContentRefresh(new Assets.Scripts.Game.Events.Systems.TUUIToastPopUpVoteData
            {
                toastType = TUUIToastPopUp.ToastType.Vote, countdownSeconds = 20, voteSystem = match.Manager.GetComponent<GameModeVoteSystem>(),
                options = new[] { TextID.GuestBotVoteYes, TextID.GuestBotVoteMaybe, TextID.GuestBotVoteNo }, keys = new[] { KeyCode.Y, KeyCode.M, KeyCode.N },
            });
            Assert.Equal(3, toast.optionsGrid.transform.childCount);
            Assert.Equal(new[] { "Y", "M", "N" }, toast.optionsGrid.GetComponentsInChildren<TUUIToastPopUpVoteOption>().Select(o => o.keyLabel.text));
        }
    }

    // Guest bot vote toast, its countdown run out: the timer shows 00:00.
    [Fact]
    public void AVoteToastsTimerStopsAtZero()
    {
        using (MatchScene match = new MatchScene("Arena_Pullen_PowerPlant_TDM", MatchmakingType.COMPETITIVE_PvP, null, typeof(GameModeVoteSystem)))
        {
            TUUIToastPopUpVote toast = GuestBotVoteToast(match, 1f);
            EngineHost.RunUntil(() => false, 1.5);
            Assert.Equal("00:00", toast.labelTimer.text);
        }
    }

    // The toasts' screen with the guest bot vote toast's prefab (its options a grid of rows), and the server's guest
    // bot vote of the own side, counting down these seconds, shown.
    static TUUIToastPopUpVote GuestBotVoteToast(MatchScene match, float seconds)
    {
        GameObject prefabs = match.Made(new GameObject("prefabs"));
        prefabs.SetActive(false);
        TUUIToastPopUpVoteOption row = NGUITools.AddChild(prefabs).AddComponent<TUUIToastPopUpVoteOption>();
        row.keyLabel = NGUITools.AddChild(row.gameObject).AddComponent<UILabel>();
        row.voteDescriptionLabel = NGUITools.AddChild(row.gameObject).AddComponent<UILabel>();
        TUUIToastPopUpVote prefab = NGUITools.AddChild(prefabs).AddComponent<TUUIToastPopUpVote>();
        foreach (string label in new[] { "labelVoteHeader", "labelTitle", "labelExplanation", "labelTimer", "labelTimerTitle" })
            typeof(TUUIToastPopUpVote).GetField(label).SetValue(prefab, NGUITools.AddChild(prefab.gameObject).AddComponent<UILabel>());
        prefab.botPortrait = NGUITools.AddChild(prefab.gameObject).AddComponent<UISprite>();
        prefab.optionsGrid = NGUITools.AddChild(prefab.gameObject).AddComponent<TUUIGrid>();
        prefab.optionsGrid.itemPrefab = row.transform;
        TUUIToastPopUp toasts = Toasts(match, TUUIToastPopUp.ToastType.Vote, prefab.gameObject);
        TestGame.Game.SendRPC(MatchScene.ManagerViewID, "StartVote", WelreLia.Bot.None, GameModeVoteSystem.VoteType.GuestBot, seconds, Faction.AUTOBOT, "Ally", 4);
        Assert.True(EngineHost.RunUntil(() => toasts.GetComponentInChildren<TUUIToastPopUpVote>() != null, 10));
        return toasts.GetComponentInChildren<TUUIToastPopUpVote>();
    }

    // The toasts' screen, its surrender vote toast's prefab shown for timeToShow seconds (0: until closed).
    static TUUIToastPopUp SurrenderToasts(MatchScene match, int timeToShow)
    {
        GameObject prefabs = match.Made(new GameObject("prefabs"));
        prefabs.SetActive(false);
        TUUIToastPopUpSurrenderVote prefab = NGUITools.AddChild(prefabs).AddComponent<TUUIToastPopUpSurrenderVote>();
        prefab.timeToShow = timeToShow;
        foreach (string label in new[] { "labelName", "labelTimer", "labelTimerTitle", "yesVotesLabel", "neededVotesLabel" })
            typeof(TUUIToastPopUpSurrenderVote).GetField(label).SetValue(prefab, NGUITools.AddChild(prefab.gameObject).AddComponent<UILabel>());
        foreach (string part in new[] { "activeVoteParent", "finishedVoteParent", "failedVoteParent", "votedYesLabel", "votedNoLabel" })
            typeof(TUUIToastPopUpSurrenderVote).GetField(part).SetValue(prefab, NGUITools.AddChild(prefab.gameObject));
        MatchScene.Button(prefab, "OnYesClicked").name = "Yes";
        return Toasts(match, TUUIToastPopUp.ToastType.SurrenderVote, prefab.gameObject);
    }

    // The toasts' screen, showing toasts of that type from that prefab, the user announced.
    static TUUIToastPopUp Toasts(MatchScene match, TUUIToastPopUp.ToastType type, GameObject prefab)
    {
        TUUIToastPopUp toasts = match.Screen<TUUIToastPopUp>("ToastPopUp", TUUILayer.HUD1, t =>
        {
            Type lookup = typeof(TUUIToastPopUp).Assembly.GetType("ToastPrefabLookup");
            Array lookups = Array.CreateInstance(lookup, 1);
            lookups.SetValue(Activator.CreateInstance(lookup, true), 0);
            lookup.GetField("prefab").SetValue(lookups.GetValue(0), prefab);
            lookup.GetField("type").SetValue(lookups.GetValue(0), type);
            typeof(TUUIToastPopUp).GetField("toastTypeLookups", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, lookups);
        });
        match.AnnounceUser();
        return toasts;
    }

    // The server starts a surrender vote of the own side (by another player, 4 users), and its toast shows.
    static TUUIToastPopUpSurrenderVote SurrenderToast(TUUIToastPopUp toasts)
    {
        TestGame.Game.SendRPC(MatchScene.ManagerViewID, "StartVote", WelreLia.Bot.None, GameModeVoteSystem.VoteType.Surrender, 30f, Faction.AUTOBOT, "Ally", 4);
        Assert.True(EngineHost.RunUntil(() => toasts.GetComponentInChildren<TUUIToastPopUpSurrenderVote>() != null, 10));
        return toasts.GetComponentInChildren<TUUIToastPopUpSurrenderVote>();
    }

    // Hangar tutorial (HangarTutorialManager): each tutorial button clicked moves it a stage on; the click on the
    // last stage's button completes it, and the server is told (SetTutorialState Complete).
    [Fact]
    public void TheHangarTutorialsLastStepTellsTheServerItIsComplete()
    {
        Assert.NotNull(TestGame.User);
        TutorialSequence.HangarProgress progress = HangarManagerClient.m_HangarTutorialProgress;
        HangarTutorialManager tutorial = new GameObject("HangarTutorial").AddComponent<HangarTutorialManager>();
        GameServer.ReceivedRpc[] before = TestGame.Game.ReceivedRpcs;
        try
        {
            EngineHost.RunUntil(() => TUUIDataStore.instance.GetValue<bool>("HangarTutorial.Stage.1"), 5);
            for (int stage = 1; stage <= 10; stage++)
            {
                Assert.True(TUUIDataStore.instance.GetValue<bool>("HangarTutorial.Stage." + stage));
                Assert.Null(TestGame.SentSince(before, "SetTutorialState", stage == 10 ? 0.5 : 0));
                GameObject button = NGUITools.AddChild(tutorial.gameObject);
                button.AddComponent<BoxCollider>();
                button.AddComponent<TUUIHangarTutorialButton>().SendMessage("OnClick");
            }
            GameServer.ReceivedRpc complete = TestGame.SentSince(before, "SetTutorialState", match: r => r.viewID == TestGame.UserViewID);
            Assert.Equal(TutorialSequence.TutorialState.Complete, (TutorialSequence.TutorialState)Convert.ToInt32(complete.args[0]));
            Assert.Equal(false, complete.args[1]);
            Assert.False(TUUIDataStore.instance.GetValue<bool>("HangarTutorial.IsActive"));
        }
        finally
        {
            UnityEngine.Object.Destroy(tutorial.gameObject);
            HangarManagerClient.m_HangarTutorialProgress = progress;
        }
    }

    // Raids (RaidDispatcher, a part of the base's game mode): the server's RaidStarted switches the raid objective of
    // the attacked base on and sounds the base's siren; RaidEnded switches both off.
    [Fact]
    public void RaidStartedAndEndedSwitchTheRaidObjectiveOnAndOff()
    {
        RaidDispatcher.MessageTable messages = new RaidDispatcher.MessageTable
        {
            raidOnAutobotBase = new RaidDispatcher.MessageTable.Messages(),
            raidOnDecepticonBase = new RaidDispatcher.MessageTable.Messages(),
        };
        using (MatchScene match = new MatchScene("Autobot_Interior_InnerBase", MatchmakingType.SOCIAL, m =>
        {
            m._hasRaidDispatcher = true;
            m._allowedFaction = Faction.AUTOBOT;
            m._raidDispatcherMessagesToAutobots = m._raidDispatcherMessagesToDecepticons = messages;
        }))
        {
            match.Bot("1042").SetActive(true);   // the local bot, in its base
            GameObject siren = match.Made(new GameObject("Siren"));
            RaidSirenComponent sirenPart = siren.AddComponent<RaidSirenComponent>();
            sirenPart.m_raidWarningObjects = new[] { NGUITools.AddChild(siren) };
            sirenPart.m_raidWarningObjects[0].SetActive(false);
            sirenPart.m_raidActiveObjects = new GameObject[0];
            EngineHost.Frame();

            TestGame.Game.SendRPC(MatchScene.ManagerViewID, "RaidStarted", Faction.DECEPTICON);
            Assert.True(EngineHost.RunUntil(() => Objectives.GetObjective(813301763) == 1, 10));
            Assert.True(match.Manager.RaidDispatcher.IsRaidActive());
            Assert.Equal(0, Objectives.GetObjective(813301764));
            Assert.True(sirenPart.m_raidWarningObjects[0].activeSelf);

            TestGame.Game.SendRPC(MatchScene.ManagerViewID, "RaidEnded", Faction.DECEPTICON);
            Assert.True(EngineHost.RunUntil(() => Objectives.GetObjective(813301763) == 0, 10));
            Assert.False(match.Manager.RaidDispatcher.IsRaidActive());
            Assert.False(sirenPart.m_raidWarningObjects[0].activeSelf);
        }
    }

    // Death screen (UIDeathScreen): killed by another player's bot, its user (named by the server) above it, the
    // screen names that player.
    [Fact]
    public void TheDeathScreenNamesAPlayerKiller()
    {
        using (MatchScene match = new MatchScene("Arena_Pullen_PowerPlant_TDM", MatchmakingType.COMPETITIVE_PvP))
        {
            GameObject bot = match.Bot("1042");
            bot.AddComponent<HealthComponent>().m_regenEffects = new GameObject[0];
            bot.SetActive(true);
            GameObject enemy = match.Made(new GameObject("EnemyUser"));
            enemy.SetActive(false);
            enemy.AddComponent<uLink.NetworkView>().viewID = new uLink.NetworkViewID(702, new uLink.NetworkPlayer(2));
            enemy.AddComponent<DisplayNameProviderClient>();
            enemy.SetActive(true);
            TestGame.Game.SendRPC(702, "ReceiveDisplayName", "Megatron");
            Assert.True(EngineHost.RunUntil(() => enemy.GetComponent<DisplayNameProviderClient>().displayName.DisplayNamePlain == "Megatron", 10));
            GameObject killer = match.Networked("EnemyBot", 701);
            killer.transform.parent = enemy.transform;
            killer.SetActive(true);
            DeathScreenAfterKill(match, bot);
            Assert.Equal("Megatron", TUUIDataStore.instance.GetValue<string>("DeathScreen.KillerName"));
        }
    }

    // The server reports the local bot killed by the bot with view 701, and the death screen opens as the scene holds it.
    static UIDeathScreen DeathScreenAfterKill(MatchScene match, GameObject bot)
    {
        TestGame.Game.SendRPC(MatchScene.BotViewID, "OnRemoteDeath", new uLink.NetworkViewID(701, uLink.Network.player), 0, 0);
        Assert.True(EngineHost.RunUntil(() => bot.GetComponent<HealthComponent>().lastDeath != null, 10));

        return match.Screen<UIDeathScreen>("UIDeathScreen", TUUILayer.UIDeathScreen, s =>
        {
            s.DeathScreenCloseDelay = 30;
            TUUIDeathScreenEnemyHealthShieldBar bars = NGUITools.AddChild(s.gameObject).AddComponent<TUUIDeathScreenEnemyHealthShieldBar>();
            bars.healthBar = NGUITools.AddChild(bars.gameObject);
            bars.healthBar.AddComponent<UISlider>();
            bars.shieldBar = NGUITools.AddChild(bars.gameObject);
            bars.shieldBar.AddComponent<UISlider>();
        });
    }
}

/// <summary>
/// The signed-in client in a match of one of the game mode table's modes, as the map would hold it: the game modes
/// carry their rulesets, the client's game mode is the match's (a copy the test may shape), the game mode manager (a
/// networked object with the parts the test names) is set up for it, and the screens a test opens are shown as
/// TUUIRoot shows them. Dispose puts everything back.
/// </summary>
sealed class MatchScene : IDisposable
{
    public const int ManagerViewID = 600, BotViewID = 700;
    public readonly GameModeImpl Mode;
    public readonly GameModeManagerClient Manager;
    readonly GameModeImpl formerMode;
    readonly List<GameModeImpl> ruled;
    readonly List<KeyValuePair<GameObject, TUUILayer>> screens = new List<KeyValuePair<GameObject, TUUILayer>>();
    readonly List<UnityEngine.Object> made = new List<UnityEngine.Object>();
    GameServer.ReceivedRpc[] before;
    bool announced;

    public MatchScene(string gameMode, MatchmakingType matchmaking, Action<GameModeImpl> shape = null, params Type[] managerParts)
    {
        formerMode = (GameModeImpl)TestGame.Client.CurrentGameMode;   // the signed-in client, in its base
        ruled = TestGame.GiveRulesets((mode, ruleset) =>
        {
            ruleset._matchmakingType = MatchmakingType.SOCIAL;
            ruleset._ShowPauseMenuExitMapButton = true;
        });
        Mode = Made(UnityEngine.Object.Instantiate((GameModeImpl)GameModeProvider.instance.GetGameMode(gameMode)));
        Mode.name = gameMode;
        Mode._gameModeTemplateRuleset = Made(UnityEngine.Object.Instantiate(Mode._gameModeTemplateRuleset));
        Mode._gameModeTemplateRuleset._matchmakingType = matchmaking;
        if (shape != null) shape(Mode);
        typeof(ClientApplication).GetProperty("CurrentGameMode").SetValue(TestGame.Client, Mode);

        GameObject manager = Networked("GameModeManager", ManagerViewID);
        Manager = manager.AddComponent<GameModeManagerClient>();
        foreach (Type part in managerParts) manager.AddComponent(part);
        manager.SetActive(true);
        EngineHost.Frame();
        Manager.Setup(Mode);
        before = TestGame.Game.ReceivedRpcs;
    }

    public T Made<T>(T thing) where T : UnityEngine.Object
    {
        made.Add(thing);
        return thing;
    }

    /// <summary>TestGame.Networked's object, removed with the scene.</summary>
    public GameObject Networked(string name, int viewID)
    {
        return Made(TestGame.Networked(name, viewID));
    }

    /// <summary>
    /// The local player's bot under the network user, as the server instantiates it: tagged Player, its player
    /// interface holding the bot's data, and its player control, which is not run (it drives a model, cameras and
    /// physics) but joined as its Start joins it: to the interface and the camera, made the local player, and
    /// spawned (the server's spawn sequence done).
    /// </summary>
    public GameObject Bot(string numericName)
    {
        GameObject prefabs = Made(new GameObject("prefabs"));
        prefabs.SetActive(false);
        BotData data = NGUITools.AddChild(prefabs).AddComponent<BotData>();
        data.m_NumericName = numericName;
        GameObject bot = Made(TestGame.LocalBot("Bot", BotViewID, data));
        bot.tag = "Player";
        bot.transform.parent = TestGame.User.transform;
        PlayerControlClient control = bot.GetComponent<PlayerControlClient>();
        typeof(PlayerControlClient).GetField("m_ThirdPersonCamera", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, NGUITools.AddChild(prefabs).AddComponent<ThirdPersonCamera>());
        typeof(PlayerControl).GetField("m_isSpawning", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, false);
        return bot;
    }

    /// <summary>A screen as its scene holds it, opened and shown on its layer.</summary>
    public T Screen<T>(string name, TUUILayer layer, Action<T> widgets = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T screen = go.AddComponent<T>();
        if (screen is TUUIBaseScene) ((TUUIBaseScene)(object)screen).category = name;
        if (widgets != null) widgets(screen);
        go.SetActive(true);
        screens.Add(new KeyValuePair<GameObject, TUUILayer>(go, layer));
        EngineHost.Frame();
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_SceneVisible(name, layer, true), true);
        return screen;
    }

    /// <summary>A child widget of a screen: a button that sends its message to the screen when clicked.</summary>
    public static GameObject Button(Component screen, string message)
    {
        GameObject button = NGUITools.AddChild(screen.gameObject);
        button.AddComponent<BoxCollider>();
        UIButtonMessage click = button.AddComponent<UIButtonMessage>();
        click.target = screen.gameObject;
        click.functionName = message;
        return button;
    }

    /// <summary>The newest RPC of that name the server got since the scene was built (or the last Forget), else null.</summary>
    public GameServer.ReceivedRpc Sent(string name, Func<GameServer.ReceivedRpc, bool> match = null, double seconds = 10)
    {
        return TestGame.SentSince(before, name, seconds, match);
    }

    public void Forget()
    {
        before = TestGame.Game.ReceivedRpcs;
    }

    /// <summary>
    /// The scene's HUD (TUUIRoot and others) listens for the network user, and only then does the user singleton
    /// keep the user's faction; the signed-in client's scene has no such listener. Announces the user with one
    /// (Dispose announces it again without: faction unknown, as found).
    /// </summary>
    public void AnnounceUser()
    {
        Action<NetworkUserClient> hud = user => { };
        NetworkUserSingleton.OnNetworkUserReady += hud;
        NetworkUserSingleton.instance.OwnerNetworkUser = TestGame.User;
        NetworkUserSingleton.OnNetworkUserReady -= hud;
        announced = true;
    }

    public void Dispose()
    {
        if (announced) NetworkUserSingleton.instance.OwnerNetworkUser = TestGame.User;
        foreach (KeyValuePair<GameObject, TUUILayer> screen in screens)
        {
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_SceneVisible(screen.Key.name, screen.Value, false), true);
            UnityEngine.Object.Destroy(screen.Key);
        }
        Manager.Shutdown();
        foreach (UnityEngine.Object thing in made) UnityEngine.Object.Destroy(thing);
        typeof(PlayerControlClient).GetProperty("localPlayer").SetValue(null, null);
        // The managers keep their first instance statically; the next match's manager is the new one.
        typeof(GameModeManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(GameModeManagerClient).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        if (TestGame.Client != null) typeof(ClientApplication).GetProperty("CurrentGameMode").SetValue(TestGame.Client, formerMode);
        TestGame.TakeRulesets(ruled);
        // A map change starts deploying until the next map arrives; none arrives here.
        typeof(UserTransferClient).GetField("deploying", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(TestGame.User.GetComponent<UserTransferClient>(), false);
        InputManager.SetContext(InputToAction.InputContext.None);
        EngineHost.Frame();
    }
}

/*
 * Checks HUD parts of the signed-in client by building each part by hand on inactive GameObjects
 * and filling its references. Each test then drives the part as the server would, through RPCs
 * that TestGame.Game sends to a view ID or through static IGameUI calls. The engine runs until a
 * label, row or flag shows the expected state, and RunUntil returns false if its limit passes
 * first. Each test destroys what it built and runs a frame so Unity's deferred destroys finish.
 * The scoreboard test also swaps the input manager's bindings and restores them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HudTests
{
    // HUD scorebar: the team deathmatch bar shows the lives the server's ticket RPCs give, against the mode's limit.
    [Fact]
    public void ScorebarShowsTheTicketsTheServerGives()
    {
        Assert.NotNull(TestGame.User);
        // The HUD's scorebar, as the client scene holds it: the shared score labels and the TDM panel's prefab.
        GameObject bar = Hidden("Scorebar");
        // The scorebar's references are filled while the bar is inactive, so its start-up at
        // SetActive(true) finds them all.
        TUUIScorebar scorebar = bar.AddComponent<TUUIScorebar>();
        scorebar.defaultElementsObject = TestGame.Child(bar, "Defaults");
        scorebar.autobotScoreObject = TestGame.Child(bar, "AutobotScore", typeof(UILabel));
        scorebar.decepticonScoreObject = TestGame.Child(bar, "DecepticonScore", typeof(UILabel));
        scorebar.autobotIconOverlay = TestGame.Child(bar, "AutobotOverlay", typeof(UISprite));
        scorebar.decepticonIconOverlay = TestGame.Child(bar, "DecepticonOverlay", typeof(UISprite));
        scorebar.autobotIconPanel = TestGame.Child(bar, "AutobotIcon");
        scorebar.decepticonIconPanel = TestGame.Child(bar, "DecepticonIcon");
        // The same Left and Right objects serve as both the icon and the score anchors.
        scorebar.leftIconAnchor = scorebar.leftScoreAnchor = TestGame.Child(bar, "Left");
        scorebar.rightIconAnchor = scorebar.rightScoreAnchor = TestGame.Child(bar, "Right");
        GameObject prefabs = Hidden("Prefabs");
        // The TDM panel's prefab lives under the inactive Prefabs object; the ruleset's TDM
        // scorebar type below selects it.
        scorebar.tdmPrefab = TestGame.Child(prefabs, "TDM");
        TUUIScorebarTDM tdm = scorebar.tdmPrefab.AddComponent<TUUIScorebarTDM>();
        tdm.leftTargetLabel = TestGame.Child(scorebar.tdmPrefab, "LeftTarget", typeof(UILabel)).GetComponent<UILabel>();
        tdm.rightTargetLabel = TestGame.Child(scorebar.tdmPrefab, "RightTarget", typeof(UILabel)).GetComponent<UILabel>();
        bar.SetActive(true);

        // The map's game mode manager (a scene view), set up with a 20-lives team deathmatch as the client loads it.
        GameObject map = Hidden("GameModeManager");
        // View 701 is the ID the SendRPC calls below address.
        map.AddComponent<uLink.NetworkView>().viewID = new uLink.NetworkViewID(701);
        GameModeManagerClient manager = map.AddComponent<GameModeManagerClient>();
        map.SetActive(true);
        GameModeImpl mode = ScriptableObject.CreateInstance<GameModeImpl>();
        mode._gameModeTemplateRuleset = ScriptableObject.CreateInstance<GameModeRulesetImpl>();
        mode._gameModeTemplateRuleset._hasLimitedLives = true;
        mode._gameModeTemplateRuleset._scorebarPrefabType = ScorebarPrefabType.TDM;
        // 20 lives is the limit each target label shows as "/20".
        mode.lives = 20;
        manager.Setup(mode);
        TestGame.Game.SendRPC(701, "SetAutobotLives", 17);
        TestGame.Game.SendRPC(701, "SetDecepticonLives", 12);
        UILabel autobots = scorebar.autobotScoreObject.GetComponent<UILabel>();
        UILabel decepticons = scorebar.decepticonScoreObject.GetComponent<UILabel>();
        Assert.True(EngineHost.RunUntil(() => autobots.text == "17" && decepticons.text == "12", 10));
        // The target labels are searched under the bar, not the prefab, so they belong to a TDM
        // panel made from the prefab at run time.
        UILabel[] targets = bar.GetComponentsInChildren<UILabel>().Where(l => l.name.EndsWith("Target")).ToArray();
        Assert.Equal(new[] { "/20", "/20" }, targets.Select(l => l.text));
        // The manager is shut down before its objects are destroyed.
        manager.Shutdown();
        foreach (Object made in new Object[] { bar, prefabs, map, mode._gameModeTemplateRuleset, mode })
            Object.Destroy(made);
        EngineHost.Frame();
    }

    // HUD score targets (GameModeRuleScore): in an attack mode the attackers play to the attacker target, the defenders to theirs.
    [Fact]
    public void AttackModeGivesEachFactionItsOwnScoreTarget()
    {
        Assert.NotNull(TestGame.User);
        GameObject map = Hidden("GameModeManager");
        map.AddComponent<uLink.NetworkView>().viewID = new uLink.NetworkViewID(703);
        GameModeManagerClient manager = map.AddComponent<GameModeManagerClient>();
        map.SetActive(true);
        GameModeImpl mode = ScriptableObject.CreateInstance<GameModeImpl>();
        mode._gameModeTemplateRuleset = ScriptableObject.CreateInstance<GameModeRulesetImpl>();
        mode._gameModeTemplateRuleset._hasScoreTarget = true;
        mode._gameModeTemplateRuleset._isSpecificFactionAttacking = true;
        // Decepticons attack, so they get the attacker target of 300 and the defending Autobots
        // get 100.
        mode.attackingFaction = Faction.DECEPTICON;
        mode.attackerScoreTarget = 300;
        mode.defenderScoreTarget = 100;
        manager.Setup(mode);
        Assert.Equal(100, IGameUI.GetAutobotScoreTarget());
        Assert.Equal(300, IGameUI.GetDecepticonScoreTarget());
        manager.Shutdown();
        foreach (Object made in new Object[] { map, mode._gameModeTemplateRuleset, mode })
            Object.Destroy(made);
        EngineHost.Frame();
    }

    // HUD kill log (IGameUI.OnDeath): a player's kill gets a row with both names, an NPC killing an NPC none.
    [Fact]
    public void KillLogRowsAPlayersKillButNotAnNpcs()
    {
        Assert.NotNull(TestGame.User);
        GameObject prefabs = Hidden("Prefabs");
        // The kill log with its row prefab; another player (named by the server) kills the local player's bot.
        GameObject log = Hidden("KillLog");
        TUUIKillLog killLog = log.AddComponent<TUUIKillLog>();
        GameObject row = TestGame.Child(prefabs, "Row");
        TUUIKillLogInstance rowPrefab = row.AddComponent<TUUIKillLogInstance>();
        rowPrefab.dealerObject = TestGame.Child(row, "Dealer", typeof(UILabel));
        rowPrefab.receiverObject = TestGame.Child(row, "Receiver", typeof(UILabel));
        rowPrefab.weaponObject = TestGame.Child(row, "Weapon", typeof(UISprite));
        rowPrefab.alphaTween = row.AddComponent<TweenAlpha>();
        rowPrefab.positionTween = row.AddComponent<TweenPosition>();
        rowPrefab.lifeTime = 30;
        killLog.killLogInstancePrefab = row;
        log.SetActive(true);
        GameObject enemy = Hidden("EnemyUser");
        // NetworkPlayer(2) makes this view belong to another player rather than the local one.
        enemy.AddComponent<uLink.NetworkView>().viewID = new uLink.NetworkViewID(702, new uLink.NetworkPlayer(2));
        enemy.AddComponent<DisplayNameProviderClient>();
        enemy.SetActive(true);
        TestGame.Game.SendRPC(702, "ReceiveDisplayName", "Megatron");
        // The test waits for the display name to arrive, so the row can show it.
        Assert.True(EngineHost.RunUntil(() => enemy.GetComponent<DisplayNameProviderClient>().displayName.DisplayNamePlain == "Megatron", 10));
        GameObject killer = TestGame.Child(enemy, "EnemyBot");
        GameObject me = TestGame.Child(TestGame.User.gameObject, "LocalBot");
        // Both ends of this death are tagged Player, and both ends of the other death NPC.
        killer.tag = me.tag = "Player";
        GameObject npc1 = new GameObject("Drone"), npc2 = new GameObject("Turret");
        npc1.tag = npc2.tag = "NPC";

        // The NPC death comes first, so any row for it would already exist when the player's row
        // appears.
        IGameUI.OnDeath(npc1, npc2, "");
        IGameUI.OnDeath(killer, me, "");
        Assert.True(EngineHost.RunUntil(() => log.GetComponentsInChildren<TUUIKillLogInstance>().Length > 0, 5));
        // One more second runs after the first row appears, so a late row from the NPC death would
        // still break Assert.Single.
        EngineHost.RunUntil(() => false, 1);
        TUUIKillLogInstance shown = Assert.Single(log.GetComponentsInChildren<TUUIKillLogInstance>());
        Assert.Equal("Megatron", shown.dealerObject.GetComponent<UILabel>().text);
        Assert.Equal(TestGame.User.GetComponent<DisplayNameProviderClient>().displayName.DisplayNamePlain, shown.receiverObject.GetComponent<UILabel>().text);
        // The empty weapon name given to OnDeath yields this sprite.
        Assert.Equal("generic death", shown.weaponObject.GetComponent<UISprite>().spriteName);

        // The local bot is destroyed on its own because it hangs under the user's object, which
        // stays; the killer goes with enemy.
        foreach (Object made in new Object[] { prefabs, log, enemy, me, npc1, npc2 })
            Object.Destroy(made);
        EngineHost.Frame();
    }

    // Carried item locator (CarriedItemHUDComponent): hidden while the local player carries the flag, shown again once
    // the server says the flag has no carrier.
    [Fact]
    public void FlagLocatorComesBackWhenTheLocalPlayerDropsTheFlag()
    {
        Assert.NotNull(TestGame.User);
        GameObject bot = TestGame.LocalBot("LocalBot", 731);
        bot.SetActive(true);
        GameObject flag = TestGame.Networked("Flag", 732);
        CarriedItemHUDComponent locator = flag.AddComponent<CarriedItemHUDComponent>();
        locator.enabled = false;   // off until the server's SetVisibility, as the HUD draws nothing here
        flag.AddComponent<CarryableItem>();
        flag.SetActive(true);
        // Runs the flag's network-instantiate handlers as if the local player had instantiated it.
        uLink.NetworkInstantiatorUtility.BroadcastOnNetworkInstantiate(flag.GetComponent<uLink.NetworkView>(), new uLink.NetworkMessageInfo(uLink.Network.player, 0, null));
        // Parenting the flag to the local bot's view 731 makes the local player its carrier.
        TestGame.Game.SendRPC(732, "ReplicateParent", new uLink.NetworkViewID(731, uLink.Network.player));
        Assert.True(EngineHost.RunUntil(() => !locator.isVisible, 10));
        // An unassigned parent tells the client the flag has no carrier.
        TestGame.Game.SendRPC(732, "ReplicateParent", uLink.NetworkViewID.unassigned);
        Assert.True(EngineHost.RunUntil(() => locator.isVisible, 5));
        Object.Destroy(flag);
        Object.Destroy(bot);
        EngineHost.Frame();
    }

    /// <summary>
    /// Returns an inactive object, so components added later start only at SetActive(true).
    /// </summary>
    static GameObject Hidden(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // HUD scoreboard key (UIHud): holding it in a match opens the scoreboard and sends no close; letting go closes it.
    [Fact]
    public void HoldingTheScoreboardKeyOpensItAndReleasingClosesIt()
    {
        Assert.NotNull(TestGame.User);
        // The key bound to ShowScoreboard in the game's and the scoreboard's input contexts, as a schema binds it.
        InputToAction.Context[] contexts = (InputToAction.Context[])typeof(InputManager).GetField("m_Contexts", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(InputManager.instance);
        InputToAction.InputContext[] bound = { InputToAction.InputContext.InGame, InputToAction.InputContext.Scoreboard };
        // The original action arrays are saved per context, in bound's order, and the finally
        // block restores them in that same order.
        InputToAction.ActionDef[][] schema = bound.Select(context => contexts[(int)context].actions).ToArray();
        foreach (InputToAction.InputContext context in bound)
            contexts[(int)context].actions = new[] { new InputToAction.ActionDef { action = InputToAction.ActionIndex.ShowScoreboard, key = KeyCode.Tab, m_MouseAction = InputToAction.MouseAction.None, m_IsEnabled = true } };
        GameObject listener = Hidden("ScoreboardListener");
        int closes = 0;
        // The listener counts every CloseScoreboard event dispatched during the test.
        EventDispatcher.EventDelegate<CloseScoreboard> onClose = e => closes++;
        EventDispatcher.instance.AddEventListener(listener, onClose);
        try
        {
            using (MatchScene match = new MatchScene("Arena_Pullen_PowerPlant_TDM", MatchmakingType.COMPETITIVE_PvP, null, typeof(GameModePlayerStatus)))
            {
                UIHud hud = match.Screen<UIHud>("UIHud", TUUILayer.HUD0);
                InputManager.SetContext(InputToAction.InputContext.InGame);
                EngineHost.PressKey(KeyCode.Tab);
                EngineHost.Frame();
                EngineHost.Frame();
                // Holding Tab has switched the input context to Scoreboard without a single close.
                Assert.Equal(InputToAction.InputContext.Scoreboard, InputManager.CurrentContext());
                Assert.Equal(0, closes);
                EngineHost.ReleaseKey(KeyCode.Tab);
                EngineHost.Frame();
                EngineHost.Frame();
                Assert.Equal(1, closes);
                Object.Destroy(hud.gameObject);   // before the match's managers go
                EngineHost.Frame();
            }
        }
        finally
        {
            // Released again so a failed assertion does not leave Tab held for later tests.
            EngineHost.ReleaseKey(KeyCode.Tab);
            for (int i = 0; i < bound.Length; i++)
                contexts[(int)bound[i]].actions = schema[i];
            EventDispatcher.instance.RemoveEventListener(onClose);
            Object.Destroy(listener);
            EngineHost.Frame();
        }
    }
}

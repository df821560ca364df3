using System.Reflection;
using UnityEngine;
using WelreLia;
using Xunit;

public class QuickMatchTests
{
    // The quick-match screen takes the player's matchmaking tier from the network user: with the advanced tier
    // synced, both a TDM and an EQ (advanced only) request reach the game server.
    [Fact]
    public void QuickMatchRequestsFollowTheSyncedTier()
    {
        Assert.NotNull(TestGame.User);
        Cvn before = TestGame.Character.m_Tier;
        TestGame.SyncCharacter(c => c.m_Tier = Cvn.Three);   // UserMatchmakingTier.AdvancedPlayer
        bool hadInput = InputManager.isInstantiated;
        OfferGameModes(true);
        // The local robot, never woken: the screen reads only its bot data.
        GameObject bot = new GameObject("bot");
        bot.SetActive(false);
        PlayerInterface robot = bot.AddComponent<PlayerInterface>();
        BotData botData = bot.AddComponent<BotData>();
        botData.m_NumericName = "B001";
        typeof(PlayerInterface).GetField("m_BotData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(robot, botData);
        PlayerControlClient control = bot.AddComponent<PlayerControlClient>();
        typeof(PlayerControl).GetField("m_PlayerInterface", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, robot);
        PropertyInfo localPlayer = typeof(PlayerControlClient).GetProperty("localPlayer");
        localPlayer.SetValue(null, bot);
        try
        {
            UIQuickMatch screen = new GameObject("UIQuickMatch").AddComponent<UIQuickMatch>();
            screen.tdmModeObject = new GameObject("TDM");
            screen.eqModeObject = new GameObject("EQ");
            screen.kothModeObject = new GameObject("KOTH");
            EngineHost.Frame();
            Assert.True(screen.eqModeObject.activeSelf && !screen.kothModeObject.activeSelf);   // EQ open to the tier, KOTH not offered

            screen.gameObject.SendMessage("OnTDMClick");
            screen.gameObject.SendMessage("OnEQClick");
            foreach (GameModeRulesetId ruleset in new[] { GameModeRulesetId.TDM, GameModeRulesetId.EnergonQuest })
            {
                Assert.NotNull(TestGame.ReceivedRpc("QuickMatchRequest", r => "B001".Equals(r.args[0]) && ((GameModeRulesetId[])r.args[2])[0] == ruleset));
            }
            foreach (GameObject made in new[] { screen.gameObject, screen.tdmModeObject, screen.eqModeObject, screen.kothModeObject }) Object.Destroy(made);
            EngineHost.Frame();
        }
        finally
        {
            localPlayer.SetValue(null, null);
            Object.Destroy(bot);
            OfferGameModes(false);
            if (!hadInput) { Object.DestroyImmediate(InputManager.instance); InputManager.ResetSingleton(); }   // the screen made it
            TestGame.SyncCharacter(c => c.m_Tier = before);
        }
    }

    // The handed-in game modes get the ruleset their name tells, and the server offers them all (as the content and
    // the server's SetAvailableGameModes would); false takes both back.
    static void OfferGameModes(bool offer)
    {
        GameModeProvider provider = RegistrySingleton<GameModeProvider>.instance;
        foreach (GameModeImpl mode in provider.GetGameModes())
        {
            GameModeRulesetImpl ruleset = ScriptableObject.CreateInstance<GameModeRulesetImpl>();
            ruleset.rulesetId = mode.name.Contains("EnergonQuest") ? GameModeRulesetId.EnergonQuest : GameModeRulesetId.TDM;
            mode._gameModeTemplateRuleset = offer ? ruleset : null;
        }
        typeof(GameModeProvider).GetField("availableGameModes", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(provider, offer ? provider.GetGameModes() : null);
    }
}

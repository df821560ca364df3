using System.Collections.Generic;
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
        GameModeTier before = TestGame.Character.m_Tier;
        TestGame.SyncCharacter(c => c.m_Tier = GameModeTier.Three);   // UserMatchmakingTier.AdvancedPlayer
        bool hadInput = InputManager.isInstantiated;
        // The handed-in game modes get the ruleset their name tells, and the server offers them all (as the content and
        // the server's SetAvailableGameModes would).
        List<GameModeImpl> ruled = TestGame.GiveRulesets((mode, ruleset) => ruleset.rulesetId = mode.name.Contains("EnergonQuest") ? GameModeRulesetId.EnergonQuest : GameModeRulesetId.TDM);
        GameModeProvider provider = RegistrySingleton<GameModeProvider>.instance;
        FieldInfo available = typeof(GameModeProvider).GetField("availableGameModes", BindingFlags.Instance | BindingFlags.NonPublic);
        available.SetValue(provider, provider.GetGameModes());
        // The local robot, never woken: the screen reads only its bot data.
        BotData botData = new GameObject("BotData").AddComponent<BotData>();
        botData.m_NumericName = "B001";
        GameObject bot = TestGame.LocalBot("bot", 731, botData);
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
            typeof(PlayerControlClient).GetProperty("localPlayer").SetValue(null, null);
            Object.Destroy(bot);
            Object.Destroy(botData.gameObject);
            available.SetValue(provider, null);
            TestGame.TakeRulesets(ruled);
            if (!hadInput) { Object.DestroyImmediate(InputManager.instance); InputManager.ResetSingleton(); }   // the screen made it
            TestGame.SyncCharacter(c => c.m_Tier = before);
        }
    }

    // The quick-match screen before the server has offered any game mode, and then with offered modes that have no
    // ruleset template (as the start hands them in): it opens and offers none of its modes.
    [Fact]
    public void QuickMatchOffersNoModeTheServerDoesNotOffer()
    {
        Assert.NotNull(TestGame.User);
        bool hadInput = InputManager.isInstantiated;
        GameModeProvider provider = RegistrySingleton<GameModeProvider>.instance;
        FieldInfo available = typeof(GameModeProvider).GetField("availableGameModes", BindingFlags.Instance | BindingFlags.NonPublic);
        GameObject bot = TestGame.LocalBot("bot", 732);
        try
        {
            foreach (List<IGameMode> offered in new[] { null, provider.GetGameModes() })
            {
                available.SetValue(provider, offered);
                UIQuickMatch screen = new GameObject("UIQuickMatch").AddComponent<UIQuickMatch>();
                screen.tdmModeObject = new GameObject("TDM");
                screen.eqModeObject = new GameObject("EQ");
                screen.kothModeObject = new GameObject("KOTH");
                EngineHost.Frame();
                Assert.False(screen.tdmModeObject.activeSelf || screen.eqModeObject.activeSelf || screen.kothModeObject.activeSelf);
                foreach (GameObject made in new[] { screen.gameObject, screen.tdmModeObject, screen.eqModeObject, screen.kothModeObject }) Object.Destroy(made);
                EngineHost.Frame();
            }
        }
        finally
        {
            typeof(PlayerControlClient).GetProperty("localPlayer").SetValue(null, null);
            Object.Destroy(bot);
            available.SetValue(provider, null);
            if (!hadInput) { Object.DestroyImmediate(InputManager.instance); InputManager.ResetSingleton(); }   // the screen made it
        }
    }
}

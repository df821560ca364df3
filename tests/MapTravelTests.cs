using System.Linq;
using UnityEngine;
using Xunit;

public class MapTravelTests
{
    // Map doors (MoveMapTrigger -> Hooks.MoveMapInteract): a door the player goes through asks the server for its
    // game mode's map; a door with no game mode asks for nothing.
    [Fact]
    public void ADoorAsksForItsMapAndADoorWithNoGameModeAsksForNothing()
    {
        using (MatchScene match = new MatchScene("Autobot_Interior_InnerBase", MatchmakingType.SOCIAL))
        {
            GameObject bot = match.Bot("1042");
            bot.SetActive(true);
            MoveMapTrigger door = Door(match, 601, (GameModeImpl)GameModeProvider.instance.GetGameMode("EQ_Prototype_03_EnergonQuest_AutobotPlayers"));
            MoveMapTrigger closed = Door(match, 602, null);

            closed.Interact(bot);   // the server confirmed the bot's interaction
            Assert.Null(match.Sent("ChangeMapRequest", null, 1));
            door.Interact(bot);
            GameServer.ReceivedRpc request = match.Sent("ChangeMapRequest", r => r.viewID == TestGame.UserViewID);
            Assert.Equal(new[] { "EQ_Prototype_03_EnergonQuest_AutobotPlayers" }, (string[])request.args[2]);
            Assert.Equal(false, request.args[3]);
        }
    }

    // Ground bridge (GroundbridgeQuickMatch): the local bot walking in asks the server for a quick match of the
    // bridge's rulesets (the PvP ones) with that bot.
    [Fact]
    public void TheGroundBridgeAsksForAQuickMatchOfItsRulesets()
    {
        using (MatchScene match = new MatchScene("Autobot_Interior_InnerBase", MatchmakingType.SOCIAL))
        {
            GameObject bot = match.Bot("1042");
            bot.AddComponent<CapsuleCollider>();
            bot.SetActive(true);
            GameObject bridge = match.Made(new GameObject("Groundbridge"));
            bridge.AddComponent<BoxCollider>().isTrigger = true;
            bridge.AddComponent<GroundbridgeQuickMatch>();
            EngineHost.RunUntil(() => Time.time > 1, 5);   // not the second it spawned in

            bridge.SendMessage("OnTriggerEnter", bot.GetComponent<Collider>());   // the physics engine: the bot walked in
            GameServer.ReceivedRpc request = match.Sent("QuickMatchRequest", r => r.viewID == TestGame.UserViewID);
            Assert.Equal("1042", request.args[0]);
            Assert.Equal(new[] { WelreLia.GameModeRulesetId.TDM, WelreLia.GameModeRulesetId.KOTH }, (WelreLia.GameModeRulesetId[])request.args[2]);
        }
    }

    static MoveMapTrigger Door(MatchScene match, int viewID, GameModeImpl gameMode)
    {
        GameObject go = match.Networked("MapDoor", viewID);
        MoveMapTrigger door = go.AddComponent<MoveMapTrigger>();
        door.m_gameMode = gameMode;
        door.m_interactedEffects = new GameObject[0];
        go.SetActive(true);
        return door;
    }
}

using System;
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
            MoveMapTrigger door = Door(match, 601, (GameModeImpl)GameModeProvider.instance.GetGameMode("EQ_Prototype_03_EnergonQuest_AutobotPlayers"));
            MoveMapTrigger closed = Door(match, 602, null);

            closed.Interact(TestGame.User.gameObject);
            Assert.Null(match.Sent("ChangeMapRequest", null, 1));
            door.Interact(TestGame.User.gameObject);
            GameServer.ReceivedRpc request = match.Sent("ChangeMapRequest", r => r.viewID == TestGame.UserViewID);
            Assert.Equal(new[] { "EQ_Prototype_03_EnergonQuest_AutobotPlayers" }, (string[])request.args[2]);
            Assert.Equal(false, request.args[3]);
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

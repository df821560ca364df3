using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PauseMenuTests
{
    // Pause menu (UIOptionsMenu -> Hooks.OptionsExitMap/OptionsLogout): from a match, Exit map tells the server the
    // player quits and asks for the side's base; Logout tells it too and takes the client back to the login screen.
    [Fact]
    public void ExitMapAsksForTheSidesBaseAndLogoutReturnsToTheLoginScreen()
    {
        try
        {
            using (MatchScene match = new MatchScene("Arena_Pullen_PowerPlant_TDM", MatchmakingType.COMPETITIVE_PvP))
            {
                UIOptionsMenu menu = match.Screen<UIOptionsMenu>("UIOptionsMenu", TUUILayer.OptionsMenu);
                menu.OnExitMapClicked();
                Assert.NotNull(match.Sent("PlayerQuitFromOptions", r => r.viewID == TestGame.UserViewID));
                GameServer.ReceivedRpc request = match.Sent("ChangeMapRequest");
                Assert.Equal(new[] { "Autobot_Interior_InnerBase" }, (string[])request.args[2]);
                Assert.Equal(true, request.args[3]);

                match.Forget();
                menu.OnLogoutClicked();
                Assert.NotNull(match.Sent("PlayerQuitFromOptions"));
                Assert.True(EngineHost.RunUntil(() => uLink.Network.connections.Length == 0 && TestGame.Client.CurrentState == ClientApplication.ClientState.LOGIN_SCREEN, 10));
            }
        }
        finally
        {
            TestGame.SignOut();
        }
    }

    // Away from keyboard (InputManager -> DetectAwayFromKeyboard -> KickUserClient): with no key pressed for longer
    // than the limit (8 minutes until the player has spawned) the server is told the player is away; shorter, nothing.
    [Fact]
    public void ALongIdleTellsTheServerThePlayerIsAway()
    {
        DetectAwayFromKeyboard afk = InputManager.instance.GetDetectAwayFromKeyboard();
        KickUserClient kick = TestGame.User.gameObject.AddComponent<KickUserClient>();   // the network user's part that reports it
        FieldInfo lastKey = typeof(DetectAwayFromKeyboard).GetField("m_LastKeyInput", BindingFlags.Instance | BindingFlags.NonPublic);
        GameServer.ReceivedRpc[] before = TestGame.Game.ReceivedRpcs;
        try
        {
            lastKey.SetValue(afk, DateTime.UtcNow.AddMinutes(-7));
            Assert.Null(TestGame.SentSince(before, "RPCUserIsAwayFromKeyboard", 1));
            lastKey.SetValue(afk, DateTime.UtcNow.AddMinutes(-9));
            Assert.NotNull(TestGame.SentSince(before, "RPCUserIsAwayFromKeyboard", match: r => r.viewID == TestGame.UserViewID));
            Assert.Equal(DetectAwayFromKeyboard.AFKState.PlayerAway, afk.GetState());
        }
        finally
        {
            UnityEngine.Object.Destroy(kick);
            EngineHost.Frame();
        }
    }
}

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using TFUMod;
using UnityEngine;
using Xunit;

public class LoginPanelTests
{
    // The mod's login window (OriginalLoginScreen = false) logs in through the client's own login:
    // the account check asks the content server, which refuses a wrong password with its message
    // and lets a registered account in, and the client goes on to the game server with the side
    // picked in the window.
    [Fact]
    public void LoginPanelLogsInARegisteredAccountAndShowsTheRefusalOfAWrongPassword()
    {
        Assert.NotNull(TestGame.Folder);
        TestGame.SignOut();
        TestGame.Setting("AccountServer", "127.0.0.1:" + TestGame.Content.Port);
        TestGame.Setting("OriginalLoginScreen", "false");
        TestGame.Setting("Faction", "DECEPTICON");
        File.AppendAllText(Path.Combine(TestGame.Content.Folder, "accounts.txt"),
            "pilot@example.com\t" + AccountClient.Hash("pilot@example.com", "right password") + "\tPilot\t\n");
        PlayerPrefs.SetString("loginEmail", "pilot@example.com");

        ClientApplication app = TestGame.LoadClientScene();
        LoginPanel panel = (LoginPanel)UnityEngine.Object.FindObjectOfType(typeof(LoginPanel));
        try
        {
            Assert.NotNull(panel);

            LogIn(panel, "wrong password");
            Assert.True(panel.enabled);
            Assert.Equal("Wrong email address or password.", Field(panel, "message"));

            LogIn(panel, "right password");
            Assert.False(panel.enabled);
            Assert.Equal(ClientApplication.ClientState.CHANGE_SERVER, app.CurrentState);
        }
        finally
        {
            TestGame.Setting("OriginalLoginScreen", "true");
            TestGame.UnloadClientScene(app);
        }
    }

    // Types the password into the window (the e-mail box is filled from the last login) and
    // presses Enter, then runs frames until the answer is in.
    private static void LogIn(LoginPanel panel, string password)
    {
        typeof(LoginPanel).GetField("password", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, password);
        TestGame.Enter();
        Assert.True(EngineHost.RunUntil(() => !(bool)Field(panel, "busy"), 20));
    }

    private static object Field(object o, string name)
    {
        return typeof(AccountWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }
}

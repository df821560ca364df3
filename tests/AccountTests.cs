/*
 * Drives the account flow end to end against the content server. Two accounts are created by
 * filling SignUpPanel's private fields and calling its Submit. One of them is marked banned by
 * editing the server's accounts.txt directly. Four logins then each run on a fresh
 * MockLobbyService, and each outcome is reduced to one string for the asserts. Every wait pumps
 * engine frames through EngineHost.RunUntil with a limit of 15.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using TFUMod;
using UnityEngine;
using Xunit;

// The mod's account jobs against the content server's stand-in: sign-up through SignUpPanel, then the login
// rules of AccountClient.Login as the mock lobby runs it.
public class AccountTests
{
    /// <summary>
    /// Runs AccountClient.Login as a coroutine on a new mock lobby and turns its outcome into one
    /// string: "ok", "ok admin" when the success says admin, or the failure value followed by ": "
    /// and AccountClient.LastMessage. If RunUntil's limit passes first, it returns null and the
    /// caller's Equal fails. The lobby's GameObject is destroyed in both cases.
    /// </summary>
    static string Login(string email, string password)
    {
        MockLobbyService lobby = new GameObject("lobby").AddComponent<MockLobbyService>();
        string result = null;
        lobby.StartCoroutine(AccountClient.Login(lobby, new LoginDetails("127.0.0.1", email, password, LoginMode.HARD),
            success => result = "ok" + (success.admin ? " admin" : ""),
            failure => result = failure + ": " + AccountClient.LastMessage));
        EngineHost.RunUntil(() => result != null, 15);
        Object.Destroy(lobby.gameObject);
        return result;
    }

    static void SignUp(string email, string password, string name)
    {
        SignUpPanel.Show();
        SignUpPanel panel = Object.FindObjectOfType<SignUpPanel>();
        // The panel keeps its inputs in private fields, so they are set by reflection. pass2 gets
        // the same text as pass.
        foreach (string[] field in new[] { new[] { "email", email }, new[] { "pass", password }, new[] { "pass2", password }, new[] { "displayName", name } })
            typeof(SignUpPanel).GetField(field[0], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, field[1]);
        typeof(SignUpPanel).GetMethod("Submit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, null);
        // Waits for the panel's private done flag, so the account exists before the next sign-up
        // or login.
        EngineHost.RunUntil(() => (bool)typeof(SignUpPanel).GetField("done", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel), 15);
        typeof(SignUpPanel).GetMethod("Close", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, null);   // the player's OK
    }

    [Fact]
    public void SignedUpAccountLogsInAndWrongPasswordsAndBannedAccountsAreRefused()
    {
        Assert.NotNull(TestGame.Folder);
        TestGame.Setting("AccountServer", "127.0.0.1:" + TestGame.Content.Port);
        SignUp("pilot@test.example", "secret-1", "Pilot");
        SignUp("rogue@test.example", "secret-2", "Rogue");
        string accounts = Path.Combine(TestGame.Content.Folder, "accounts.txt");
        // Inserts "banned" right after the tab that follows the display name, which puts it at the
        // start of the next field of Rogue's record. This only works while the name is followed by
        // a tab in the file.
        File.WriteAllText(accounts, File.ReadAllText(accounts).Replace("Rogue\t", "Rogue\tbanned"));

        // Mixed case and a trailing space in the email are still expected to log in.
        Assert.Equal("ok", Login("Pilot@Test.example ", "secret-1"));
        // A wrong password and an unknown email (next assert) are expected to give the same
        // message.
        Assert.Equal("AUTHENTICATION_FAILED: Wrong email address or password.", Login("pilot@test.example", "secret-3"));
        Assert.Equal("AUTHENTICATION_FAILED: Wrong email address or password.", Login("nobody@test.example", "secret-1"));
        Assert.Equal("AUTHENTICATION_FAILED: This account is banned.", Login("rogue@test.example", "secret-2"));
    }
}

/*
 * Holds two UI tests. The first registers an account, types the email and password into the
 * account settings window's private fields and presses Enter. After the login it waits for the
 * private stage to reach 1, switches to the display-name mode, enters a new name and waits for
 * stage 2. It then reads the name back from the content server's accounts.txt. The second shows
 * NoticePanel twice and checks that one Enter closes it and turns the UICamera back on. Each test
 * cleans up in a finally block.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using TFUMod;
using UnityEngine;
using Xunit;

public class AccountWindowTests
{
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    // The account settings window logs in and changes the account's display name on the account server.
    [Fact]
    public void AccountSettingsWindowChangesTheDisplayName()
    {
        Assert.NotNull(TestGame.Folder);
        TestGame.Setting("AccountServer", "127.0.0.1:" + TestGame.Content.Port);
        TestGame.Register("renamer@test.example", "secret-7", "Renamer");
        AccountSettingsPanel.Show();
        AccountSettingsPanel window = Object.FindObjectOfType<AccountSettingsPanel>();
        try
        {
            Type(window, "email", "renamer@test.example");
            Type(window, "pass", "secret-7");
            TestGame.Enter();
            // Stage 1 means the login went through and the window is ready for changes.
            Assert.True(EngineHost.RunUntil(() => (int)typeof(AccountSettingsPanel).GetField("stage", Private).GetValue(window) == 1, 15));
            typeof(AccountSettingsPanel).GetField("mode", Private).SetValue(window, 1);   // the "Display name" tab
            Type(window, "newName", "Renamed Pilot");
            TestGame.Enter();
            // If the wait fails, the window's message field, declared on its base AccountWindow,
            // becomes the assert's failure text.
            Assert.True(EngineHost.RunUntil(() => (int)typeof(AccountSettingsPanel).GetField("stage", Private).GetValue(window) == 2, 15),
                (string)typeof(AccountWindow).GetField("message", Private).GetValue(window));
            // Single throws unless exactly one record starts with this email and a tab.
            string record = File.ReadAllLines(Path.Combine(TestGame.Content.Folder, "accounts.txt")).Single(l => l.StartsWith("renamer@test.example\t"));
            // The display name is the third tab-separated field.
            Assert.Equal("Renamed Pilot", record.Split('\t')[2]);
        }
        finally
        {
            Object.Destroy(window.gameObject);
        }
    }

    // Two notices in a row (Show on an open notice): closing it turns the game's UI camera back on.
    [Fact]
    public void ClosingANoticeShownTwiceTurnsTheGameUiCameraBackOn()
    {
        GameObject camera = new GameObject("UI Camera");   // the game's UI camera, as the client scene holds it
        UICamera ui = camera.AddComponent<UICamera>();
        try
        {
            NoticePanel.Show("FIRST", "One.");
            NoticePanel.Show("SECOND", "Two.");
            // Showing a notice turns the UI camera off, even after a second Show on an open
            // notice.
            Assert.False(ui.enabled);
            TestGame.Enter();   // OK
            Assert.False(Object.FindObjectOfType<NoticePanel>().enabled);
            Assert.True(ui.enabled);
        }
        finally
        {
            Object.Destroy(Object.FindObjectOfType<NoticePanel>().gameObject);
            Object.Destroy(camera);
            // Object.Destroy takes effect at the end of a frame, so one frame is run to remove
            // these objects before other tests.
            EngineHost.Frame();
        }
    }

    /// <summary>
    /// Sets one of the window's private string fields, standing in for typing into it.
    /// </summary>
    static void Type(AccountSettingsPanel window, string field, string text)
    {
        typeof(AccountSettingsPanel).GetField(field, Private).SetValue(window, text);
    }
}

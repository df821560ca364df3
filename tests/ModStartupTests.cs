using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using TFUMod;
using UnityEngine;
using Xunit;

/// <summary>
/// The mod's jobs that run at start. The test process is one start, so "a start" is the start's own entry called
/// again with the job's per-process state (its static fields) as a new process has it.
/// </summary>
public class ModStartupTests
{
    const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

    // Crash reports (CrashReports): an old crash folder is sent to /tfu/crash at start and marked sent
    [Fact]
    public void AnOldCrashFolderIsSentAtStartOnceAndNotAgainAfterACleanQuit()
    {
        string crash = Path.Combine(TestGame.Folder, "2020-01-31_235959"), sent = Path.Combine(crash, ".tfu_sent");
        string cause = "tuclient.exe caused an Access Violation " + Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(crash);
        File.WriteAllText(Path.Combine(crash, "error.log"), cause + "\n");
        string reports = Path.Combine(TestGame.Content.Folder, "crashes");
        string[] before = Directory.Exists(reports) ? Directory.GetFiles(reports) : new string[0];
        Func<string[]> received = () => Directory.Exists(reports) ? Directory.GetFiles(reports).Except(before).ToArray() : new string[0];
        try
        {
            StartCrashReports();
            Assert.True(EngineHost.RunUntil(() => File.Exists(sent), 10));
            Assert.Contains(cause, File.ReadAllText(Assert.Single(received())));

            CrashReports.Quit();   // a clean quit (ClientTools.OnApplicationQuit)
            StartCrashReports();
            EngineHost.RunUntil(() => false, 2);
            Assert.Single(received());
        }
        finally
        {
            Directory.Delete(crash, true);
            foreach (string file in received()) File.Delete(file);
        }
    }

    /// <summary>A new process's crash-report state, 8 seconds after start: ClientTools' next frame runs CrashReports.Tick.</summary>
    static void StartCrashReports()
    {
        typeof(CrashReports).GetField("started", Static).SetValue(null, false);
        typeof(CrashReports).GetField("quitting", Static).SetValue(null, false);
        typeof(CrashReports).GetField("startAt", Static).SetValue(null, Time.realtimeSinceStartup - 8f);
        CrashReports.Errors = 0;
    }

    // Server settings (ServerSettings, Config.ApplyServerSettings)
    [Fact]
    public void TheHostsSettingsAreAppliedAndSavedButACommandLineValueStillWins()
    {
        Assert.NotNull(TestGame.Folder);
        string served = Path.Combine(TestGame.Content.Folder, "tfu", "client_settings"), text = "HitchMs = 250\nFreezeSeconds = 40\n";
        string saved = TestGame.Read(Config.ServerSettingsFile);
        Directory.CreateDirectory(Path.GetDirectoryName(served));
        File.WriteAllText(served, text);
        string[] commandLine = Environment.GetCommandLineArgs();
        GameObject host = new GameObject("SettingsHost");
        try
        {
            SetCommandLine(commandLine.Concat(new[] { "-tfu:FreezeSeconds=30" }).ToArray());
            Config.Load();   // the start reads the settings (Hooks.ClientLoaderAwake)
            host.AddComponent<ServerSettings>();   // as ClientTools.Create adds it
            Assert.True(EngineHost.RunUntil(() => TestGame.Read(Config.ServerSettingsFile) == text, 15));
            Assert.Equal("250", Config.Get("HitchMs", ""));
            Assert.Equal("30", Config.Get("FreezeSeconds", ""));
        }
        finally
        {
            UnityEngine.Object.Destroy(host);
            File.Delete(served);
            SetCommandLine(commandLine);
            Config.ApplyServerSettings(saved ?? "");
            if (saved == null) File.Delete(Path.Combine(TestGame.Folder, Config.ServerSettingsFile));
            Config.Load();
        }
    }

    /// <summary>The process's command line as the player started it (the runtime keeps it in Environment).</summary>
    static void SetCommandLine(string[] args)
    {
        typeof(Environment).GetField("s_commandLineArgs", Static).SetValue(null, args);
    }

    // Auto-update (ClientUpdate): only the changed file of tfu/client/files.txt is downloaded and swapped in
    [Fact]
    public void OnlyTheChangedFileOfTheUpdateListIsDownloadedAndNamedInTheBatchFile()
    {
        string game = TestGame.Folder, client = Path.Combine(TestGame.Content.Folder, "tfu", "client");
        string bat = Path.Combine(game, "tfu_update.bat");
        Directory.CreateDirectory(client);
        File.WriteAllText(Path.Combine(game, "same.txt"), "kept");
        File.WriteAllText(Path.Combine(game, "changed.txt"), "old");
        File.WriteAllText(Path.Combine(client, "same.txt"), "kept");
        File.WriteAllText(Path.Combine(client, "changed.txt"), "new");
        File.WriteAllText(Path.Combine(client, "files.txt"), Md5("kept") + " same.txt\n" + Md5("new") + " changed.txt\n");
        GameObject host = new GameObject("UpdateHost");
        try
        {
            typeof(ClientUpdate).GetField("started", Static).SetValue(null, false);   // a new process
            ClientUpdate.Begin(host);   // as ClientTools.Create calls it
            Assert.True(EngineHost.RunUntil(() => File.Exists(bat), 10));
            Assert.Equal("new", File.ReadAllText(Path.Combine(game, "changed.txt.tfu_new")));
            Assert.False(File.Exists(Path.Combine(game, "same.txt.tfu_new")));
            string script = File.ReadAllText(bat);
            Assert.Contains("move /y \"changed.txt.tfu_new\" \"changed.txt\"", script);
            Assert.DoesNotContain("same.txt", script);
        }
        finally
        {
            UnityEngine.Object.Destroy(host);   // before it restarts the game through the batch file
            EngineHost.Frame();
            foreach (string file in new[] { "same.txt", "changed.txt", "changed.txt.tfu_new", "tfu_update.bat" }) File.Delete(Path.Combine(game, file));
            Directory.Delete(client, true);
        }
    }

    // Auto-update: a new file in a folder the client doesn't have yet is downloaded into that folder and swapped in
    [Fact]
    public void ANewFileInANewFolderOfTheUpdateListIsDownloaded()
    {
        string game = TestGame.Folder, client = Path.Combine(TestGame.Content.Folder, "tfu", "client");
        string bat = Path.Combine(game, "tfu_update.bat"), folder = Path.Combine(game, "tfu_added");
        Directory.CreateDirectory(Path.Combine(client, "tfu_added"));
        File.WriteAllText(Path.Combine(client, "tfu_added", "new.txt"), "added");
        File.WriteAllText(Path.Combine(client, "files.txt"), Md5("added") + " tfu_added/new.txt\n");
        GameObject host = new GameObject("UpdateHost");
        try
        {
            typeof(ClientUpdate).GetField("started", Static).SetValue(null, false);   // a new process
            ClientUpdate.Begin(host);
            Assert.True(EngineHost.RunUntil(() => File.Exists(bat), 10));
            Assert.Equal("added", File.ReadAllText(Path.Combine(folder, "new.txt.tfu_new")));
            Assert.Contains("move /y \"tfu_added\\new.txt.tfu_new\" \"tfu_added\\new.txt\"", File.ReadAllText(bat));
        }
        finally
        {
            UnityEngine.Object.Destroy(host);
            EngineHost.Frame();
            File.Delete(bat);
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.Delete(client, true);
        }
    }

    // Auto-update: a file the server serves that isn't the one its list names (a stale list) is not installed
    [Fact]
    public void ADownloadThatDiffersFromTheListedMd5IsNotInstalled()
    {
        string game = TestGame.Folder, client = Path.Combine(TestGame.Content.Folder, "tfu", "client");
        string bat = Path.Combine(game, "tfu_update.bat");
        Directory.CreateDirectory(client);
        File.WriteAllText(Path.Combine(game, "changed.txt"), "old");
        File.WriteAllText(Path.Combine(client, "changed.txt"), "newer than the list");
        File.WriteAllText(Path.Combine(client, "files.txt"), Md5("new") + " changed.txt\n");
        GameObject host = new GameObject("UpdateHost");
        try
        {
            typeof(ClientUpdate).GetField("started", Static).SetValue(null, false);   // a new process
            ClientUpdate.Begin(host);
            FieldInfo message = typeof(ClientUpdate).GetField("message", BindingFlags.Instance | BindingFlags.NonPublic);
            EngineHost.RunUntil(() => File.Exists(bat) || ((string)message.GetValue(host.GetComponent<ClientUpdate>()) ?? "").StartsWith("The update could not"), 10);
            Assert.False(File.Exists(bat));
            Assert.False(File.Exists(Path.Combine(game, "changed.txt.tfu_new")));
        }
        finally
        {
            UnityEngine.Object.Destroy(host);
            EngineHost.Frame();
            foreach (string file in new[] { "changed.txt", "changed.txt.tfu_new", "tfu_update.bat" }) File.Delete(Path.Combine(game, file));
            Directory.Delete(client, true);
        }
    }

    static string Md5(string text)
    {
        using (MD5 md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
    }

    // Video settings (VideoSettings): a changed size is saved and set at the next start; a bad ini value changes nothing
    [Fact]
    public void AChangedResolutionIsSetAtTheNextStartAndABadIniResolutionLeavesTheScreen()
    {
        const string Key = "TFUMod.Resolution";
        Assert.NotNull(TestGame.Folder);
        int width = Screen.width, height = Screen.height;
        bool full = Screen.fullScreen;
        string ini = Config.Get("Resolution", ""), saved = PlayerPrefs.HasKey(Key) ? PlayerPrefs.GetString(Key) : null;
        int savedFull = PlayerPrefs.GetInt(Key + ".Fullscreen", 1);
        int w = width == 1600 ? 1680 : 1600, h = width == 1600 ? 1050 : 900;
        try
        {
            Screen.SetResolution(w, h, true);   // the player picks another size
            Assert.True(EngineHost.RunUntil(() => PlayerPrefs.GetString(Key, "") == w + "x" + h, 10));
            Screen.SetResolution(1024, 768, false);   // the next start's window
            NextStart();
            Assert.Equal(new[] { w, h }, new[] { Screen.width, Screen.height });
            Assert.True(Screen.fullScreen);

            PlayerPrefs.DeleteKey(Key);   // nothing saved: the ini's value is used
            TestGame.Setting("Resolution", "1280 by 720");
            NextStart();
            Assert.Equal(new[] { w, h }, new[] { Screen.width, Screen.height });
        }
        finally
        {
            TestGame.Setting("Resolution", ini);
            Screen.SetResolution(width, height, full);
            EngineHost.RunUntil(() => PlayerPrefs.GetString(Key, "") == width + "x" + height, 10);   // VideoSettings saves it
            if (saved == null) { PlayerPrefs.DeleteKey(Key); PlayerPrefs.DeleteKey(Key + ".Fullscreen"); }
            else { PlayerPrefs.SetString(Key, saved); PlayerPrefs.SetInt(Key + ".Fullscreen", savedFull); }
            PlayerPrefs.Save();
        }
    }

    /// <summary>The next start: ClientLoader.Awake's hook, with VideoSettings not yet applied in this process.</summary>
    static void NextStart()
    {
        typeof(VideoSettings).GetField("applied", Static).SetValue(null, false);
        Hooks.ClientLoaderAwake(ClientLoader.Instance);
    }
}

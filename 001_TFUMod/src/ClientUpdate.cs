/*
 * On clients only, fetches a list of MD5 hashes with relative paths, downloads each listed file
 * that passes the path checks and whose local hash differs, and stages it beside its target. It
 * then writes and launches a batch script that performs the replacement. Begin attaches the
 * component once, and Unity runs Start as a coroutine. Start shares the message field with OnGUI,
 * which shows progress on screen. The file overload of Md5 returns an empty string on any failure,
 * so missing files count as changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TFUMod
{
    // Keeps client files identical to the server's list. On start the
    // client reads tfu/client/files.txt from the content address, compares
    // MD5s, downloads what differs (giving up if a download lacks its listed
    // MD5), and restarts through a batch file that waits for this process to
    // exit, swaps the files in, and starts the game again.
    public class ClientUpdate : MonoBehaviour
    {
        /// <summary>
        /// Listed paths are pasted between double quotes into batch commands, where these
        /// characters could end the quoting, expand variables, chain commands or split the line.
        /// </summary>
        private static readonly char[] UnsafeBatchChars = { '"', '%', '&', '|', '<', '>', '^', '\r', '\n' };
        private string message;
        /// <summary>
        /// Static, so a second Begin call with another host adds no second updater in this process.
        /// </summary>
        private static bool started;

        public static void Begin(GameObject host)
        {
            // Skipped on a server, on repeat calls, or when AutoUpdate is false; it defaults to
            // true.
            if (started || Config.IsServer || !Config.GetBool("AutoUpdate", true))
                return;
            started = true;
            host.AddComponent<ClientUpdate>();
        }

        private IEnumerator Start()
        {
            string cdn = CdnAddress();
            if (cdn == null) { Log.Info("Update check skipped: no GameCdnAddress in config.xml"); yield break; }
            WWW list = new WWW(cdn + "/tfu/client/files.txt");
            yield return list;
            if (!string.IsNullOrEmpty(list.error)) { Log.Info("Update check: the server has no update list (" + list.error + ")"); yield break; }
            string root = Config.GameFolder;
            List<string> todo = new List<string>();
            Dictionary<string, string> listed = new Dictionary<string, string>();
            // Each line is split at its first space, so "abc123 Data/x.dll" gives md5 "abc123" and
            // file "Data/x.dll"; a line with no space is ignored.
            foreach (string raw in list.text.Split('\n'))
            {
                string line = raw.Trim();
                int sp = line.IndexOf(' ');
                if (sp <= 0) continue;
                string md5 = line.Substring(0, sp);
                string file = line.Substring(sp + 1).Trim().Replace('\\', '/');
                // Refuses paths that could leave the game folder; any ".." is rejected, even
                // inside a file name.
                if (file.Contains("..") || Path.IsPathRooted(file)) continue;
                if (file.IndexOfAny(UnsafeBatchChars) >= 0) continue;
                // A missing or unreadable local file hashes to "", which never matches, so it is
                // queued.
                if (!string.Equals(Md5(Path.Combine(root, file)), md5, StringComparison.OrdinalIgnoreCase))
                {
                    todo.Add(file);
                    listed[file] = md5;
                }
            }
            if (todo.Count == 0) { Log.Info("Game is up to date"); yield break; }
            Log.Info("Update available: " + string.Join(", ", todo.ToArray()));
            message = "Downloading an update for the game...";
            foreach (string rel in todo)
            {
                // Percent-encodes spaces and similar characters while keeping the slashes.
                WWW w = new WWW(cdn + "/tfu/client/" + Uri.EscapeUriString(rel));
                yield return w;
                // An error, an empty body or a hash mismatch abandons the whole update; files
                // already staged stay as .tfu_new and are not moved in.
                if (!string.IsNullOrEmpty(w.error) || w.bytes == null || w.bytes.Length == 0 || !string.Equals(Md5(w.bytes), listed[rel], StringComparison.OrdinalIgnoreCase))
                {
                    Log.Info("Update download failed for " + rel + ": " + w.error);
                    message = "The update could not be downloaded - playing with the current version.";
                    yield return new WaitForSeconds(4f);
                    message = null;
                    yield break;
                }
                // The new content goes beside the target, and the real replacement waits for the
                // script after the game has exited.
                string dest = Path.Combine(root, rel) + ".tfu_new";
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.WriteAllBytes(dest, w.bytes);
            }
            // Swap and restart.
            string appName = Path.GetFileName(Application.dataPath);
            // The data folder is named after the executable, so "Game_Data" gives "Game.exe";
            // otherwise a fixed name is used.
            string exe = appName.EndsWith("_Data") ? appName.Substring(0, appName.Length - 5) + ".exe" : "tuclient.exe";
            StringBuilder bat = new StringBuilder();
            // :wait is a 1-second loop - the swap waits for this process to be
            // gone, checking every second up to two minutes.
            int removePid = -1;
            try { removePid = Process.GetCurrentProcess().Id; } catch { }
            // Without a process id, the loop waits on the image name instead, which also matches
            // other running copies.
            string taskFilter = removePid > 0 ? "PID eq " + removePid : "IMAGENAME eq " + exe;
            bat.Append("@echo off\r\n");
            bat.Append("title Updating Transformers Universe\r\n");
            bat.Append("cd /d \"%~dp0\"\r\n");
            bat.Append("echo Updating the game, please wait...\r\n");
            bat.Append("set /a tries=0\r\n");
            bat.Append(":wait\r\n");
            bat.Append("timeout /t 1 /nobreak >nul\r\n");
            bat.Append("set /a tries+=1\r\n");
            bat.Append("if %tries% geq 120 goto swap\r\n");
            // Loops back only while find sees the exe name in tasklist's output for the filter.
            bat.Append("tasklist /NH /FI \"" + taskFilter + "\" | find /I \"" + exe + "\" >nul && goto wait\r\n");
            bat.Append(":swap\r\n");
            foreach (string rel in todo)
            {
                string dos = rel.Replace('/', '\\');
                // A failed move is tried once more after two seconds.
                bat.Append("move /y \"" + dos + ".tfu_new\" \"" + dos + "\" >nul || (timeout /t 2 /nobreak >nul & move /y \"" + dos + ".tfu_new\" \"" + dos + "\" >nul)\r\n");
            }
            bat.Append("start \"\" \"" + exe + "\"\r\n");
            // Deletes the script's own file as its last act.
            bat.Append("(goto) 2>nul & del \"%~f0\"\r\n");
            string batPath = Path.Combine(root, "tfu_update.bat");
            // Turning CRLF into LF first keeps the second replace from doubling carriage returns.
            File.WriteAllText(batPath, bat.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n"));
            message = "Update downloaded - the game will restart in a moment.";
            Log.Info("Update downloaded; restarting through " + batPath);
            yield return new WaitForSeconds(3f);
            try
            {
                // cmd strips the outer quote pair, so the inner quotes still protect a path
                // containing spaces.
                Process.Start(new ProcessStartInfo("cmd.exe", "/c \"\"" + batPath + "\"\"") { WorkingDirectory = root, WindowStyle = ProcessWindowStyle.Minimized });
                Application.Quit();
            }
            catch (Exception e) { Log.Error("start update", e); message = "Please close the game and run tfu_update.bat to finish the update."; }
        }

        /// <summary>
        /// The layout pass is not needed because OnGUI draws only one box with a fixed Rect.
        /// </summary>
        private void Awake() { useGUILayout = false; }

        private void OnGUI()
        {
            if (message == null) return;
            GUIStyle box = new GUIStyle(GUI.skin.box) { fontSize = 22, alignment = TextAnchor.MiddleCenter, wordWrap = true };
            // A 640 by 100 box centred on the screen.
            GUI.Box(new Rect(Screen.width / 2 - 320, Screen.height / 2 - 50, 640, 100), message, box);
        }

        private static string CdnAddress()
        {
            try
            {
                // A value containing whitespace gives no match, and the trailing slash is trimmed
                // so the later "/tfu" joins cleanly.
                Match m = Regex.Match(File.ReadAllText(Path.Combine(Application.dataPath, "config.xml")), "<GameCdnAddress>\\s*([^<\\s]+)\\s*</GameCdnAddress>");
                return m.Success ? m.Groups[1].Value.TrimEnd('/') : null;
            }
            catch { return null; }
        }

        private static string Md5(string path)
        {
            // Produces 32 lowercase hex characters without dashes, which Start compares
            // case-insensitively with the list.
            try { using (MD5 md5 = MD5.Create()) using (FileStream fs = File.OpenRead(path)) return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "").ToLowerInvariant(); }
            catch { return ""; }
        }

        private static string Md5(byte[] bytes)
        {
            using (MD5 md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
        }
    }
}

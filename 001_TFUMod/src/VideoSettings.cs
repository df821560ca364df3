using System;
using UnityEngine;

namespace TFUMod
{
    /// <summary>Remembers the last screen size and fullscreen/windowed, and sets it again next time TFU starts; also keeps the graphics quality.</summary>
    public class VideoSettings : MonoBehaviour
    {
        /// <summary>
        /// The value is stored as "WxH"; the fullscreen flag lives under this key plus
        /// ".Fullscreen".
        /// </summary>
        private const string Key = "TFUMod.Resolution";
        private static bool applied;

        /// <summary>Sets the saved size, or the one in the ini file if none was saved, so the screen comes up that way.</summary>
        public static void ApplyAtStart()
        {
            // Set before the work so a failing parse is not retried on a later call.
            if (applied) return;
            applied = true;
            try
            {
                string r = PlayerPrefs.GetString(Key, "");
                string from = "saved settings";
                bool full;
                // A saved size wins over the ini file; the ini is read only when nothing has been
                // saved yet.
                if (r.Length == 0)
                {
                    r = Config.Get("Resolution", "");
                    full = Config.GetBool("Fullscreen", true);
                    from = "tfu_mod.ini";
                    if (r.Length == 0) return;
                }
                else full = PlayerPrefs.GetInt(Key + ".Fullscreen", 1) != 0;
                // Lower-casing lets "1280X720" parse too. Input without an "x" throws here and
                // ends up in the catch below.
                var p = r.ToLowerInvariant().Split('x');
                int w = int.Parse(p[0].Trim()), h = int.Parse(p[1].Trim());
                // Sizes under 640x480 are ignored, both here and when saving.
                if (w < 640 || h < 480) return;
                // Only windowed sizes are shrunk, e.g. 1920x1080 on a 1920x1080 desktop becomes
                // 1904x1008.
                if (!full && Clamp(ref w, ref h)) from += ", made to fit the screen";
                Screen.SetResolution(w, h, full);
                Log.Info("Resolution set to " + w + "x" + h + (full ? " fullscreen" : " windowed") + " (" + from + ")");
            }
            catch (Exception ex) { Log.Error("Resolution setting", ex); }
        }

        private int lastW, lastH, lastQ = -1; private bool lastFull;
        private float next, changedAt = -1f;

        private void Start()
        {
            lastW = Screen.width; lastH = Screen.height; lastFull = Screen.fullScreen;
            lastQ = QualitySettings.GetQualityLevel();
            // The first check waits 5 seconds, so the size set at start is not taken as a user
            // change.
            next = Time.realtimeSinceStartup + 5f;
        }

        private void Update()
        {
            if (Time.realtimeSinceStartup < next) return;
            // Checked once a second rather than every frame.
            next = Time.realtimeSinceStartup + 1f;
            try
            {
                int q = QualitySettings.GetQualityLevel();
                // An index outside QualitySettings.names throws after the save and is swallowed by
                // the catch below.
                if (q != lastQ) { lastQ = q; PlayerPrefs.SetInt("QualitySettings.QualityLevel", q); PlayerPrefs.Save(); Log.Info("Saved graphics quality: " + QualitySettings.names[q]); }
                if (Screen.width != lastW || Screen.height != lastH || Screen.fullScreen != lastFull)
                {
                    lastW = Screen.width; lastH = Screen.height; lastFull = Screen.fullScreen;
                    // Each new change restarts the wait, so only a size that stays put for over 2
                    // seconds gets saved.
                    changedAt = Time.realtimeSinceStartup;   // wait for it to settle before writing it down
                    return;
                }
                if (changedAt >= 0f && Time.realtimeSinceStartup - changedAt > 2f)
                {
                    changedAt = -1f;
                    Save();
                }
            }
            catch { }
        }

        /// <summary>Keeps a windowed size that fits the screen, so the title bar stays where it can be dragged.</summary>
        internal static bool Clamp(ref int w, ref int h)
        {
            Resolution desk = Screen.currentResolution;
            // A desktop reported below 640x480 is not trusted for the limit.
            if (desk.width < 640 || desk.height < 480) return false;
            int maxW = desk.width - 16, maxH = desk.height - 72;   // the border, and the title bar with some to spare
            if (w <= maxW && h <= maxH) return false;
            w = Mathf.Min(w, maxW);
            h = Mathf.Min(h, maxH);
            return true;
        }

        private void Save()
        {
            if (lastW < 640 || lastH < 480) return;
            // A windowed size too big for the screen is not saved, so the last good size stays on
            // record.
            if (!lastFull) { int w = lastW, h = lastH; if (Clamp(ref w, ref h)) return; }
            PlayerPrefs.SetString(Key, lastW + "x" + lastH);
            PlayerPrefs.SetInt(Key + ".Fullscreen", lastFull ? 1 : 0);
            PlayerPrefs.Save();
            Log.Info("Saved resolution " + lastW + "x" + lastH + (lastFull ? " fullscreen" : " windowed"));
        }

        /// <summary>
        /// Writes out any PlayerPrefs still pending when the game closes.
        /// </summary>
        private void OnApplicationQuit() { try { PlayerPrefs.Save(); } catch { } }
    }
}

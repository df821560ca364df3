/*
 * Timed runs a mod job and adds its elapsed milliseconds, measured with one shared Stopwatch, to
 * that job name's total for the current frame. Frame is called once per rendered frame. It
 * measures the gap since its previous call, and when that gap makes a hitch it folds the per-frame
 * job totals into the window's totals, then clears them. After 30 seconds of window, Frame calls
 * Report, which logs a summary only if the window had a hitch and then resets every window
 * counter. Settings are read on the first Frame call, and the watcher is switched off in server
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// Hitch watcher: mod jobs that run on the game's thread are timed, every rendered frame
    /// is timed, and a frame over HitchMs (default 60) is counted with those jobs' own time -
    /// so the log shows which mod call owns the spike instead of guessing. At most one line
    /// per ~30 s. HitchWatch=false disables.
    /// </summary>
    public static class HitchWatch
    {
        public static void Timed(string name, Action job)
        {
            // Until the first Frame call, on is still true, so jobs are timed from the start.
            if (!on) { job(); return; }
            long a = sw.ElapsedTicks;
            if (!sw.IsRunning) { sw.Start(); }
            try { job(); }
            finally
            {
                // Ticks become milliseconds: with a Frequency of 10,000,000, a gap of 25,000 ticks
                // gives 2.5 ms. This sits in finally, so a job that throws still has its time
                // counted while the exception goes on to the caller.
                double ms = (sw.ElapsedTicks - a) * 1000.0 / Stopwatch.Frequency;
                double got;
                jobMs.TryGetValue(name, out got);
                // Several calls under one name within a frame add up.
                jobMs[name] = got + ms;
            }
        }

        public static void Frame()
        {
            if (!looked)
            {
                looked = true;
                on = Config.GetBool("HitchWatch", true) && !Config.IsServer;
                if (on) { sw.Start(); }
            }
            if (!on) { return; }
            float now = Time.realtimeSinceStartup;
            // The first measured call only records starting times, since there is no earlier frame
            // to measure from.
            if (lastFrame < 0) { lastFrame = now; windowStart = now; return; }
            float ms = (now - lastFrame) * 1000f;
            lastFrame = now;
            frames++;
            frameSum += ms;
            int gc = GcCount();
            // True when the gen-0 collection count changed since the last frame; always false on
            // the first one, because lastGc starts at -1.
            bool collectedNow = lastGc >= 0 && gc != lastGc;
            lastGc = gc;
            // map loads are supposed to hitch - ignore those frames
            if (ms >= Config.GetFloat("HitchMs", 60f) && !Application.isLoadingLevel)
            {
                hitches++;
                if (collectedNow) { gcHitches++; }
                worst = Mathf.Max(worst, ms);
                foreach (KeyValuePair<string, double> pair in jobMs)
                {
                    double got;
                    hitchJobMs.TryGetValue(pair.Key, out got);
                    hitchJobMs[pair.Key] = got + pair.Value;
                }
            }
            // Cleared every frame, hitch or not, so each frame's totals cover only the jobs since
            // the previous Frame call.
            jobMs.Clear();
            if (now - windowStart >= 30f) { Report(now); }
        }

        private static int GcCount()
        {
            try { return GC.CollectionCount(0); }
            catch { return 0; }
        }

        private static string logPath;
        private static long LogSize()
        {
            try
            {
                // The path is built once, in Unity's data folder.
                if (logPath == null) { logPath = Path.Combine(Application.dataPath, "output_log.txt"); }
                FileInfo fi = new FileInfo(logPath);
                // Returns -1 when the file is missing or can't be read, and Report treats that as
                // an unknown size.
                return fi.Exists ? fi.Length : -1L;
            }
            catch { return -1L; }
        }

        private static void Report(float now)
        {
            float span = now - windowStart;
            long size = LogSize();
            // do the hitched frames coincide with the game writing to its log?
            string log = logStart >= 0 && size >= logStart ? "; game log +" + Kb(size - logStart) : "";
            if (hitches > 0)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (KeyValuePair<string, double> pair in hitchJobMs)
                {
                    // Jobs whose total across the hitch frames is under 1 ms are left out.
                    if (pair.Value < 1.0) { continue; }
                    sb.Append(sb.Length > 0 ? ", " : "").Append(pair.Key).Append(' ').Append(pair.Value.ToString("0")).Append(" ms");
                }
                Log.Info("Hitches (last " + Mathf.RoundToInt(span) + " s): " + hitches + " frames over "
                    + Config.GetFloat("HitchMs", 60f) + " ms, worst " + Mathf.RoundToInt(worst) + " ms, average frame "
                    + (frameSum / Math.Max(1, frames)).ToString("0") + " ms; garbage collection in " + gcHitches + " of them; mod jobs in those frames: "
                    + (sb.Length > 0 ? sb.ToString() : "none over 1 ms") + log
                    + (Hooks.MissingScriptWarnings > 0 ? "; " + Hooks.MissingScriptWarnings + " missing-script warnings hidden so far" : "")
                    + " (map " + Application.loadedLevelName + ", memory free "
                    + MemoryCleanup.FreeMB() + " MB)");
            }
            // The reset runs even when nothing was logged, so every window starts from zero.
            windowStart = now;
            worst = 0;
            frames = 0;
            hitches = 0;
            gcHitches = 0;
            frameSum = 0;
            hitchJobMs.Clear();
            // This size becomes the baseline for the next window's growth.
            logStart = size;
        }

        private static string Kb(long b)
        {
            // Sizes under 1 MiB show as whole kilobytes, rounded down (5000 bytes give "4 KB").
            // Larger sizes show one decimal of MiB (3,145,728 bytes give "3.0 MB").
            if (b < 1024 * 1024) { return (b / 1024) + " KB"; }
            return (b / 1048576.0).ToString("0.0") + " MB";
        }
        /// <summary>
        /// looked makes Frame read the settings just once.
        /// </summary>
        private static bool looked, on = true;
        private static float lastFrame = -1f, windowStart = -1f, worst;
        private static double frameSum;
        private static int frames, hitches, lastGc = -1, gcHitches;
        private static long logStart = -1;
        private static readonly Dictionary<string, double> jobMs = new Dictionary<string, double>();
        private static readonly Dictionary<string, double> hitchJobMs = new Dictionary<string, double>();
        private static readonly Stopwatch sw = new Stopwatch();
    }
}

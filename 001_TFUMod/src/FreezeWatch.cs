using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// Freeze watch: the game's thread beats once a frame (ClientTools.Update) and a background
    /// thread notes in tfu_client.log when the beats stop for FreezeSeconds (default 15): a
    /// "FREEZE:" line, which the crash report of the next start takes as its summary when the game
    /// never came back. Only the log file is written from that thread (Log.FileOnly). A map load
    /// may stop the beats too; the line says which map was on. FreezeWatch = false turns it off.
    /// </summary>
    public static class FreezeWatch
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static long lastBeat;
        private static Thread watcher;
        private static string map = "";

        public static void Beat()
        {
            Interlocked.Exchange(ref lastBeat, clock.ElapsedMilliseconds);
            map = Application.loadedLevelName ?? "";
            if (watcher != null) return;
            if (Config.IsServer || !Config.GetBool("FreezeWatch", true))
            {
                return;
            }
            watcher = new Thread(Watch) { IsBackground = true, Name = "TFU freeze watch" };
            watcher.Start();
        }

        private static void Watch()
        {
            long limit = (long)(Math.Max(2f, Config.GetFloat("FreezeSeconds", 15f)) * 1000f);
            long frozenFor = 0;
            while (true)
            {
                Thread.Sleep(1000);
                long since = clock.ElapsedMilliseconds - Interlocked.Read(ref lastBeat);
                if (frozenFor == 0 && since >= limit)
                {
                    frozenFor = since;
                    Log.FileOnly("FREEZE: no frame for " + since / 1000 + " s (map " + map + ")");
                }
                else if (frozenFor > 0 && since < limit)
                {
                    frozenFor = 0;
                    Log.FileOnly("Freeze over - frames again (map " + map + ")");
                }
            }
        }
    }
}

using System;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// Memory: after each map load the assets nothing uses any more (what the last map and its
    /// content files left behind) are unloaded and the garbage is collected, so that memory is free
    /// before the new map fills up; FreeMB says how much is left, for the hitch report.
    /// MemoryCleanup = false turns the cleanup off.
    /// </summary>
    public class MemoryCleanup : MonoBehaviour
    {
        private void OnLevelWasLoaded(int level)
        {
            if (!Config.GetBool("MemoryCleanup", true)) return;
            try
            {
                long before = FreeMB();
                Resources.UnloadUnusedAssets();
                GC.Collect();
                Log.Info("Memory cleanup after loading " + Application.loadedLevelName + ": " + before + " MB free before, " + FreeMB() + " MB after");
            }
            catch (Exception e) { Log.Error("memory cleanup", e); }
        }

        /// <summary>Megabytes of memory still free, as the runtime saw it at its last collection.</summary>
        public static long FreeMB()
        {
            GCMemoryInfo m = GC.GetGCMemoryInfo();
            return Math.Max(0L, m.TotalAvailableMemoryBytes - m.MemoryLoadBytes) / (1024 * 1024);
        }
    }
}

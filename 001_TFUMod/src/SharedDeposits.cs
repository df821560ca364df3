using System;
using System.Reflection;
using UnityEngine;

namespace TFUMod
{
    // The game's PersonalDepositPointTrigger refuses the other team ("factionCheck"). On the maps
    // named in SharedDepositMaps the check is switched off at each deposit point, a few times after
    // the map has loaded, so that EITHER team can use it. Only done in the client's copy of the map.
    public static class SharedDeposits
    {
        const float Settle = 10f;       // let the map come up, then make sure once more a little later
        static string level = "";
        static float[] checks = new float[0];
        static int next;
        static float since;

        public static void Tick()
        {
            // Nothing is checked while a level is loading, when the deposit points may not exist
            // yet.
            if (Config.IsServer || Application.isLoadingLevel) return;
            string lv = Application.loadedLevelName ?? "";
            float now = Time.realtimeSinceStartup;
            // A new map name, or the same map loaded again, starts a new schedule of checks 1 s,
            // 10 s and 30 s after it is first seen. A map not in the list gets none.
            float sinceLoad = Time.timeSinceLevelLoad;
            bool reloaded = sinceLoad < since;
            since = sinceLoad;
            if (lv != level || reloaded)
            {
                level = lv;
                checks = Applies(lv) ? new[] { now + 1f, now + Settle, now + 30f } : new float[0];
                next = 0;
            }
            // At most one check per Tick. If several due times have passed, they run on successive
            // Ticks.
            if (next >= checks.Length || now < checks[next]) return;
            next++;
            try { Open(); } catch (Exception e) { Log.Error("shared deposit points", e); }
        }

        static bool Applies(string lv)
        {
            foreach (string s in Config.Get("SharedDepositMaps", "Exterior, FreeRoam").Split(','))
            {
                string m = s.Trim();
                // This is a case-insensitive substring match, so "Exterior" matches any level name
                // containing it. Empty entries are ignored. The list is re-read on each map
                // change.
                if (m.Length > 0 && lv.IndexOf(m, StringComparison.OrdinalIgnoreCase) >= 0) return true;
            }
            return false;
        }

        static FieldInfo fCheck;
        static bool looked;

        // Switches the faction check off at every deposit point that still has it on.
        static void Open()
        {
            if (!looked)
            {
                // The lookup happens once per session. If the field is missing, this is logged
                // once and the feature stays off.
                looked = true;
                // Walks the base types with DeclaredOnly, because a private field declared on a
                // base class is not returned through the derived type.
                for (Type t = typeof(PersonalDepositPointTrigger); t != null && fCheck == null; t = t.BaseType)
                    fCheck = t.GetField("factionCheck", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (fCheck == null) Log.Info("Shared deposit points: the game's factionCheck was not found - off");
            }
            if (fCheck == null) return;
            int n = 0;
            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(PersonalDepositPointTrigger)))
            {
                // Only points still on are switched, so n counts newly opened ones and later
                // passes stay quiet.
                if ((bool)fCheck.GetValue(o))
                {
                    fCheck.SetValue(o, false);
                    n++;
                }
            }
            if (n > 0) Log.Info("Shared deposit points: " + n + " deposit point(s) on " + level + " can now be used by both sides");
        }
    }
}

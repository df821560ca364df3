using System;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// Switches on the game's own inactive garage terminals (its hangar triggers) in interior
    /// maps, so pressing interact there opens the Garage.
    /// </summary>
    public static class HangarTerminal
    {
        /// <summary>
        /// The same switch also governs GarageSpots.
        /// </summary>
        public static bool Enabled { get { return Config.GetBool("HangarTerminal", true); } }

        /// <summary>Client side: switch the game's inactive garage terminals on where their
        /// parent is active and the terminal or the map is an interior.</summary>
        public static void ClientSetup()
        {
            if (!Enabled) { return; }
            try
            {
                // A null level name becomes empty, which never contains "Interior".
                string ln = (Application.loadedLevelName ?? "");
                foreach (TagPlateTrigger trigger in Resources.FindObjectsOfTypeAll(typeof(TagPlateTrigger)))
                {
                    if (trigger == null) { continue; }
                    GameObject go = trigger.gameObject;
                    Transform parent = go.transform.parent;
                    // Only terminals turned off on their own are switched on; one already on, even
                    // if hidden by its parent, is left as it is.
                    if (go.activeSelf) { continue; } // already on
                    // A terminal whose parent is off, or that has no parent, stays off, because it
                    // would stay hidden anyway.
                    if (parent == null || !parent.gameObject.activeInHierarchy) { continue; }
                    // Either the terminal's own name or the map name carrying "Interior", in any
                    // case, is enough.
                    if (InInterior(go) || ln.IndexOf("Interior", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        go.SetActive(true);
                        Log.Info("Hangar terminal switched on: " + go.name + " at " + go.transform.position
                            + " - press interact there to open the Garage");
                    }
                }
            }
            catch (Exception ex) { Log.Error("hangar terminal (client)", ex); }
        }

        /// <summary>An interior terminal carries "Interior" in its name.</summary>
        private static bool InInterior(GameObject go)
        {
            return go.name.IndexOf("Interior", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}

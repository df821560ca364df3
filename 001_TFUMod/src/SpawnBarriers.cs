using UnityEngine;

namespace TFUMod
{
    // Spawn-area walls set up the way the final maps have them: the "AllowBotWeapon" /
    // "AllowConWeapon" walls on the team barrier layers (Layers.AutobotBarrierIndex /
    // DecepticonBarrierIndex) and listed in their area's exit trigger (m_ForceFields).
    public static class SpawnBarriers
    {
        // Brings spawn areas from an earlier build of the game into that setup; returns how many
        // exit triggers were given their walls.
        public static int PortOldShields()
        {
            int changed = 0;
            try
            {
                // an exit trigger without force fields gets the walls found under its parent
                foreach (Object t in Resources.FindObjectsOfTypeAll(typeof(SpawnAreaExitTrigger)))
                {
                    SpawnAreaExitTrigger exit = t as SpawnAreaExitTrigger;
                    // Exits that already list force fields are skipped, so a second run leaves
                    // them unchanged.
                    if (exit == null || exit.transform.parent == null || (exit.m_ForceFields != null && exit.m_ForceFields.Length > 0)) continue;
                    BoxCollider botWall = null, conWall = null;
                    // includeInactive is true so disabled walls are found. If several share a
                    // name, the last one found is used.
                    foreach (BoxCollider c in exit.transform.parent.GetComponentsInChildren<BoxCollider>(true))
                    {
                        if (c == null || c.isTrigger) continue;
                        if (c.gameObject.name == "AllowBotWeapon") botWall = c;
                        else if (c.gameObject.name == "AllowConWeapon") conWall = c;
                    }
                    if (botWall == null && conWall == null) continue;
                    System.Collections.Generic.List<BoxCollider> list = new System.Collections.Generic.List<BoxCollider>();
                    if (botWall != null) { botWall.gameObject.layer = Layers.AutobotBarrierIndex; list.Add(botWall); }
                    if (conWall != null) { conWall.gameObject.layer = Layers.DecepticonBarrierIndex; list.Add(conWall); }
                    // The list holds the bot wall first, then the con wall, with only those found.
                    exit.m_ForceFields = list.ToArray();
                    changed++;
                }

                // any other wall still on the old layers (25 / 26) moves to its team barrier layer
                int ported = 0;
                foreach (Object o in Resources.FindObjectsOfTypeAll(typeof(BoxCollider)))
                {
                    BoxCollider c = o as BoxCollider;
                    // Triggers and colliders at the root of the hierarchy are left alone.
                    if (c == null || c.isTrigger || c.transform.parent == null) continue;
                    GameObject go = c.gameObject;
                    // Only walls still on the exact old layer move, so walls already moved in the
                    // first pass are not counted again.
                    if (go.name == "AllowBotWeapon" && go.layer == 25) { go.layer = Layers.AutobotBarrierIndex; ported++; }
                    else if (go.name == "AllowConWeapon" && go.layer == 26) { go.layer = Layers.DecepticonBarrierIndex; ported++; }
                }
                // Only logged when no exit was changed, so the two messages are not both shown for
                // the same load.
                if (ported > 0 && changed == 0) Log.Info("Spawn shields from an earlier build of the game (" + Application.loadedLevelName + "): " + ported + " force fields moved to the team barrier layers");
                if (changed > 0) Log.Info("Spawn shields from an earlier build of the game (" + Application.loadedLevelName + "): " + changed + " set up the final maps' way (force fields on the team barrier layers, listed in their exit)");
            }
            catch (System.Exception e) { Log.Error("old spawn shields", e); }
            // Only exits are counted here; the layer moves of the second pass are not.
            return changed;
        }

        // Switches off the solid Default-layer walls of the old "SpawnAreaShieldProjector" objects.
        public static int OpenOldWalls()
        {
            int n = 0;
            try
            {
                // Unlike the porting pass, this sees only active objects.
                foreach (BoxCollider c in Object.FindObjectsOfType(typeof(BoxCollider)))
                {
                    // Layer 0 is Default. Walls already disabled are skipped, so n counts only
                    // walls switched off now.
                    if (c == null || !c.enabled || c.isTrigger || c.gameObject.layer != 0) continue;
                    if (!c.gameObject.name.StartsWith("SpawnAreaShieldProjector", System.StringComparison.OrdinalIgnoreCase)) continue;
                    c.enabled = false;
                    n++;
                }
            }
            catch (System.Exception e) { Log.Error("old spawn walls", e); }
            return n;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace TFUMod
{
    // Puts the player's bot somewhere else on the map:
    //   TeleportKey (F10 by default) - a random safe spot on the ground, or with Shift held a
    //   spot at one of the map's player spawn points (only while KeysAllowed lets it);
    //   AutoRescue - a player who has fallen for a while is put back on the last spot they
    //   stood on, or else at a spawn point or a random spot.
    public class Teleport : MonoBehaviour
    {
        float nextCheck;

        float fallStartY;                    // how high the bot was when it lost the ground
        float fallingSince = -1f;
        Vector3 lastSafe;                    // where the player last stood on something
        bool haveSafe;
        string level;                        // per map (this object lives for the whole session)
        float lastRescue = -100f;
        int rescues;                         // rescues within 20 seconds of each other -> use spawn points
        readonly List<Terrain> terrains = new List<Terrain>();
        float nextTerrainLook;

        static GameObject Me()
        {
            try { return PlayerControlClient.localPlayer; } catch { return null; }
        }

        void Update()
        {
            KeyCode key = KeyCode.F10;
            // A name that isn't a KeyCode keeps F10. The key is read every frame, so a change
            // applies at once.
            try { key = (KeyCode)Enum.Parse(typeof(KeyCode), Config.Get("TeleportKey", "F10"), true); } catch { }
            if (Input.GetKeyDown(key) && KeysAllowed())
            {
                bool spawn = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                GameObject me = Me();
                if (me == null) { Log.Info("Teleport: no bot yet"); return; }                 // joining / between maps
                Vector3 to;
                bool found = spawn ? SpawnPointSpot(out to) : RandomSpot(out to);
                if (found) MoveTo(me, to, spawn ? "map spawn point" : "random spot");
                else Log.Info("Teleport: couldn't find " + (spawn ? "a player spawn point" : "ground") + " on this map");
            }

            if (Time.realtimeSinceStartup >= nextCheck)
            {
                nextCheck = Time.realtimeSinceStartup + 0.5f;
                Rescue();
            }
        }

        // The same map loaded again is a new map too: its terrains are new objects.
        void OnLevelWasLoaded(int index) { level = null; }

        static bool KeysAllowed()
        {
            return false;
        }

        // Twice a second: remembers where the player stands on the map, and catches a fall of
        // more than 5 m that lasts 2 seconds or longer.
        void Rescue()
        {
            string lv = Application.loadedLevelName ?? "";
            // The reset runs before the AutoRescue check, so a spot from the previous map is never
            // used even if rescue was off.
            if (lv != level) { level = lv; haveSafe = false; fallingSince = -1f; rescues = 0; terrains.Clear(); nextTerrainLook = 0f; }  // a new map
            if (!Config.GetBool("AutoRescue", true) || ClientLink.Flying) return;
            GameObject me = Me();
            if (me == null) return;

            Vector3 at = me.transform.position;
            RaycastHit hit;
            // anything below the player but their own model means they aren't falling out of the world
            if (GroundBelow(at + Vector3.up * 1f, me.transform, out hit))
            {
                fallingSince = -1f;
                // standing (less than 3 m above solid ground that isn't their own model) on the map:
                // remembered as the rescue spot
                if (at.y - hit.point.y < 3f && !hit.collider.isTrigger && !hit.collider.transform.IsChildOf(me.transform) && OnMap(at))
                {
                    lastSafe = at;
                    haveSafe = true;
                }
                return;
            }

            // nothing under the player: falling out of the world
            if (fallingSince < 0f) { fallingSince = Time.realtimeSinceStartup; fallStartY = at.y; return; }
            if (Time.realtimeSinceStartup - fallingSince < 2f) return;        // not a long fall yet

            // The timer restarts, so a drop of less than 5 m in 2 s is treated as no fall and
            // timing begins again.
            fallingSince = -1f;
            // From 120 m down to 112 m is 8 m and gets a rescue. Down to 117 m is 3 m and does
            // not.
            if (fallStartY - at.y < 5f) return;                               // a short drop / a step off a low place

            // A rescue more than 20 s after the last one starts the count again.
            if (Time.realtimeSinceStartup - lastRescue > 20f) rescues = 0;
            lastRescue = Time.realtimeSinceStartup;
            Vector3 to;
            // rescued again and again: the last spot didn't hold - use the map's spawn points
            if (haveSafe && ++rescues > 2)
            {
                haveSafe = false;
                Log.Info("Teleport: the last spot you stood on didn't hold - using the map's spawn points instead");
            }
            // 1 m up, so the bot isn't put into the ground it stood on.
            if (haveSafe) MoveTo(me, lastSafe + Vector3.up * 1f, "last spot you stood on (you fell through the world)");
            else if (SpawnPointSpot(out to) || RandomSpot(out to)) MoveTo(me, to, "safe ground (you fell through the world)");
        }

        // The nearest hit straight down that isn't part of the player's own model.
        static bool GroundBelow(Vector3 from, Transform me, out RaycastHit hit)
        {
            hit = new RaycastHit();
            bool any = false;
            foreach (RaycastHit h in Physics.RaycastAll(from, Vector3.down, 3000f))
                if (!h.collider.transform.IsChildOf(me) && (!any || h.distance < hit.distance)) { hit = h; any = true; }
            return any;
        }

        void FindTerrains()
        {
            terrains.Clear();
            foreach (UnityEngine.Object t in UnityEngine.Object.FindObjectsOfType(typeof(Terrain))) terrains.Add((Terrain)t);
        }

        // A point inside some Unity Terrain's footprint and not more than 3 m below its surface;
        // any point counts on a map without a Unity Terrain.
        bool OnMap(Vector3 p)
        {
            // While no terrain is known, the scene is searched again at most every 10 s.
            if (terrains.Count == 0 && Time.realtimeSinceStartup >= nextTerrainLook) { nextTerrainLook = Time.realtimeSinceStartup + 10f; FindTerrains(); }
            if (terrains.Count == 0) return true;        // a map without a Unity Terrain - the ray and the 3 m rule decide
            foreach (Terrain t in terrains)
            {
                if (t == null || t.terrainData == null) continue;
                Vector3 o = t.transform.position, s = t.terrainData.size;
                // The footprint runs from the terrain's corner for its size. A terrain at (0,0,0)
                // of size 1000 covers x and z from 0 to 1000.
                if (p.x < o.x || p.z < o.z || p.x > o.x + s.x || p.z > o.z + s.z) continue;
                // SampleHeight is relative to the terrain's height, hence + o.y. With o.y 10 and a
                // sample of 50 the surface is at 60, and p.y 57 or lower fails.
                if (p.y <= t.SampleHeight(p) + o.y - 3f) continue;        // more than 3 m below the surface - inside it / a tunnel
                return true;
            }
            return false;
        }

        static void MoveTo(GameObject me, Vector3 p, string why)
        {
            // Non-kinematic bodies are stopped, so the bot doesn't keep its falling speed after
            // the move.
            foreach (Rigidbody rb in me.GetComponentsInChildren<Rigidbody>())
                if (!rb.isKinematic) { rb.velocity = Vector3.zero; rb.angularVelocity = Vector3.zero; }
            me.transform.position = p;
            Log.Info(string.Format(CultureInfo.InvariantCulture, "Teleport to {0}: {1:0.00},{2:0.00},{3:0.00} on {4}",
                why, p.x, p.y, p.z, Application.loadedLevelName));
        }

        // The playable area of the map: its terrains, or, on a map without any, all its solid
        // colliders.
        static bool MapBounds(out Bounds b)
        {
            b = new Bounds();
            bool any = false;
            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Terrain)))
            {
                Terrain t = (Terrain)o;
                if (t.terrainData == null) continue;
                // A terrain's position is its corner, so the centre of its box is the position
                // plus half its size.
                Bounds tb = new Bounds(t.transform.position + t.terrainData.size * 0.5f, t.terrainData.size);
                if (!any) { b = tb; any = true; } else b.Encapsulate(tb);
            }
            if (any) return true;
            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (c.isTrigger || !c.enabled) continue;
                if (!any) { b = c.bounds; any = true; } else b.Encapsulate(c.bounds);
            }
            return any;
        }

        // A random spot with ground under it: a solid collider hit (not a trigger, fairly level),
        // not the player's own model, and 4 m of free space above it.
        static bool RandomSpot(out Vector3 p)
        {
            p = Vector3.zero;
            Bounds b;
            if (!MapBounds(out b)) return false;
            GameObject me = Me();
            // After 60 tries with no fitting spot it gives up.
            for (int i = 0; i < 60; i++)
            {
                // Only the inner 70% of each axis is used. Bounds running from 0 to 1000 on x give
                // 150 to 850.
                float x = UnityEngine.Random.Range(b.min.x + b.size.x * 0.15f, b.max.x - b.size.x * 0.15f);
                float z = UnityEngine.Random.Range(b.min.z + b.size.z * 0.15f, b.max.z - b.size.z * 0.15f);
                RaycastHit hit;
                // The ray starts 50 m above the top and is size.y + 100 long, reaching 50 m below
                // the bottom.
                if (!Physics.Raycast(new Vector3(x, b.max.y + 50f, z), Vector3.down, out hit, b.size.y + 100f) || hit.collider.isTrigger) continue;
                // normal.y of 0.75 or more allows slopes up to about 41°.
                if (hit.normal.y < 0.75f) continue;
                if (me != null && hit.collider.transform.IsChildOf(me.transform)) continue;
                // The ray starts 0.3 m up so it doesn't hit the ground it starts from.
                if (Physics.Raycast(hit.point + Vector3.up * 0.3f, Vector3.up, 4f)) continue;
                p = hit.point + Vector3.up * 1f;
                return true;
            }
            return false;
        }

        // A random PlayerSpawnPoint in this scene, dropped on the ground underneath it.
        static bool SpawnPointSpot(out Vector3 p)
        {
            p = Vector3.zero;
            var spots = new List<Transform>();
            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(PlayerSpawnPoint))) spots.Add(((PlayerSpawnPoint)o).transform);
            if (spots.Count == 0) return false;
            // The int Range excludes its upper end, so any index from 0 to Count - 1 can be
            // chosen.
            Transform t = spots[UnityEngine.Random.Range(0, spots.Count)];
            p = MapGround(t.position) + Vector3.up * 1f;
            return true;
        }

        static Vector3 MapGround(Vector3 p)
        {
            RaycastHit hit;
            // The ray starts 4 m above the spawn point and reaches 60 m down. With no hit, the
            // spawn point's own position is used.
            if (Physics.Raycast(p + Vector3.up * 4f, Vector3.down, out hit, 60f)) return hit.point;
            return p;
        }
    }
}

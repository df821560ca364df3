using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TFUMod
{
    // Some maps ship without camera interest points and then lobby select opens looking at thin air.
    // This adds some over the spawn points on any level that has none, and for a while after each
    // level loads it keeps a loading camera on the main camera.
    public static class CameraPoints
    {
        const BindingFlags All = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static string level = "";
        static float checkAt = -1f;

        static Type tPoint, tCutter;
        static FieldInfo fPoints;
        static bool looked;
        static int terrainRescans;
        static string spotsLevel;
        static List<KeyValuePair<Vector3, Vector3>> spotsCache;
        static float spotsRetry;
        internal static float levelAt;

        public static void Tick()
        {
            if (Config.IsServer || Application.isLoadingLevel || !uLink.Network.isClient) return;
            string name = Application.loadedLevelName ?? "";
            if (name != level)
            {
                level = name;
                // Camera points are checked half a second after the level name changes, to give
                // the level's objects time to appear.
                checkAt = Time.realtimeSinceStartup + 0.5f;
                levelAt = Time.realtimeSinceStartup;   // how long we've been in this level, for the time limit
                // Terrains from the last level are dropped so BadSpot and ClearOf never test
                // against them.
                terrains.Clear();
                terrainRescans = 0;
            }

            // For a while after a level loads, keep the loading camera on the main camera.
            if (Time.realtimeSinceStartup - levelAt < Config.GetFloat("LoadingCameraSeconds", 90f) && Config.GetBool("LoadingCameraFix", true))
            {
                // Find the terrains once they have spawned, and a few more times later in case they turn up late.
                if (((terrains.Count == 0 && terrainRescans < 10 && Time.frameCount % 60 == 0) || (terrainRescans < 13 && Time.frameCount % 300 == 0 && terrains.Count > 0)))
                { terrainRescans++; FindTerrains(); }
                HookCamera();
            }

            // A negative checkAt means this level has already been checked; it is reset so Check
            // runs once per level.
            if (checkAt < 0f || Time.realtimeSinceStartup < checkAt) return;
            checkAt = -1f;
            if (!Config.GetBool("AddCameraPoints", true)) return;
            // Never let a bad level kill the whole mod.
            try { Check(); }
            catch (Exception e) { Log.Error("camera points", e); }
        }

        static void Check()
        {
            // The game types are looked up by reflection only once; if they are absent, Check does
            // nothing for the rest of the session.
            if (!looked)
            {
                looked = true;
                Assembly game = typeof(PlayerControl).Assembly;
                tPoint = game.GetType("CameraInterestPointComponent");
                tCutter = game.GetType("TUUICutToCameraInterestPoints");
                if (tPoint != null) fPoints = tPoint.GetField("s_points", All);
            }
            if (tPoint == null || fPoints == null) return;

            IList existing = fPoints.GetValue(null) as IList;
            // s_points is read as a static list; any entries at all mean nothing is added.
            if (existing != null && existing.Count > 0) return;   // the map brought its own - leave it

            List<KeyValuePair<Vector3, Vector3>> spots = Spots();
            if (spots.Count == 0) return;

            foreach (KeyValuePair<Vector3, Vector3> spot in spots)
            {
                GameObject go = new GameObject("TFU camera point");
                go.transform.position = spot.Key;
                // Each point faces from its camera position toward its aim.
                go.transform.rotation = Quaternion.LookRotation(spot.Value - spot.Key);
                go.AddComponent(tPoint);
            }
            Log.Info("Camera: " + level + " has no camera points of its own - added " + spots.Count + " over the spawn points");

            // Anything that cut to the camera points ran before these existed, so cut again now.
            if (tCutter != null)
            {
                MethodInfo cut = tCutter.GetMethod("CutCamera", All);
                foreach (UnityEngine.Object sw in UnityEngine.Object.FindObjectsOfType(tCutter))
                {
                    // Each cutter is tried on its own so one that throws does not stop the rest.
                    try { if (cut != null) cut.Invoke(sw, null); } catch { }
                }
            }
        }

        // The bounds of all the level's terrains together.
        static bool MapBounds(out Bounds b)
        {
            b = new Bounds();
            bool any = false;
            foreach (Terrain t in UnityEngine.Object.FindObjectsOfType(typeof(Terrain)))
            {
                if (t.terrainData == null) continue;
                // A terrain's position is its corner, so the centre is position plus half the
                // size.
                Bounds tb = new Bounds(t.transform.position + t.terrainData.size * 0.5f, t.terrainData.size);
                if (!any) { b = tb; any = true; }
                else b.Encapsulate(tb);
            }
            return any;
        }

        // Up to four views over the spawn points (camera position, aim), or one over the whole map
        // when there are none; cached per level.
        public static List<KeyValuePair<Vector3, Vector3>> Spots()
        {
            // A non-empty list is reused for the whole level; an empty one is reused for only 2
            // seconds, then built again in case spawn points have appeared.
            if (spotsLevel == level && spotsCache != null && (spotsCache.Count > 0 || Time.realtimeSinceStartup < spotsRetry)) return spotsCache;
            spotsLevel = level;
            spotsRetry = Time.realtimeSinceStartup + 2f;   // try again sometimes - the first look can beat the spawn points

            List<KeyValuePair<Vector3, Vector3>> list = new List<KeyValuePair<Vector3, Vector3>>();
            // Cached before it is filled, so even an early return leaves an empty list that the 2
            // second retry applies to.
            spotsCache = list;

            // Your own side's spawn points come first.
            Faction mine = Faction.AUTOBOT;
            try
            {
                var p = ClientLoader.Instance != null ? ClientLoader.Instance.clientParameters : null;
                // Only Decepticon or Autobot is taken from the player's choice; anything else leaves
                // Autobot first.
                if (p != null && (p.selectedFaction == Faction.DECEPTICON || p.selectedFaction == Faction.AUTOBOT)) mine = p.selectedFaction;
            }
            catch { }

            UnityEngine.Object[] found = UnityEngine.Object.FindObjectsOfType(typeof(PlayerSpawnPoint));
            List<PlayerSpawnPoint> spawns = new List<PlayerSpawnPoint>();
            foreach (UnityEngine.Object o in found) spawns.Add((PlayerSpawnPoint)o);
            FieldInfo fFaction = typeof(PlayerSpawnPoint).GetField("faction", All);
            // Sorted highest score first, so spawn points of the player's own faction come before
            // the rest.
            spawns.Sort(delegate(PlayerSpawnPoint a, PlayerSpawnPoint b) { return Score(b, fFaction, mine).CompareTo(Score(a, fFaction, mine)); });

            foreach (PlayerSpawnPoint sp in spawns)
            {
                if (list.Count >= 4) break;
                Vector3 pos = sp.transform.position;
                Vector3 dir = sp.transform.forward;
                dir.y = 0f;
                if (dir.sqrMagnitude < 0.01f) dir = Vector3.forward;
                dir.Normalize();
                bool close = false;
                // Skips a spawn within 40 units (1600 squared) of an aim already taken, so the
                // views are spread out.
                foreach (KeyValuePair<Vector3, Vector3> other in list) if ((other.Value - pos).sqrMagnitude < 1600f) close = true;
                if (close) continue;
                Vector3 aim = pos + dir * 35f + Vector3.up * 2f;          // look down the avenue
                // The camera stands 22 back and 14 up from the spawn, pushed at least 8 above
                // whatever is below it.
                Vector3 at = Clear(pos - dir * 22f + Vector3.up * 14f);   // and stand well behind them, high
                list.Add(new KeyValuePair<Vector3, Vector3>(at, aim));
            }

            if (list.Count == 0)
            {
                // A camera above the highest terrain, set well in to one side, looking at the middle.
                Bounds b;
                if (!MapBounds(out b)) return list;
                Vector3 c = b.center;
                // Placed 40% of the way from the centre toward the low x and z edges, 20 above the
                // highest terrain point.
                Vector3 at = Clear(new Vector3(c.x - b.extents.x * 0.4f, b.max.y + 20f, c.z - b.extents.z * 0.4f));
                list.Add(new KeyValuePair<Vector3, Vector3>(at, new Vector3(c.x, c.y, c.z)));
            }

            return list;
        }

        // Puts the loading camera on the main camera, once per camera.
        static void HookCamera()
        {
            Camera cam = Camera.main;
            // Runs each frame but only acts when Camera.main changes.
            if (cam == null || cam == hooked) return;
            hooked = cam;
            if (cam.GetComponent<LoadingCamera>() == null) cam.gameObject.AddComponent<LoadingCamera>();
        }

        static Camera hooked;
        // The level's terrains, for BadSpot and ClearOf.
        internal static readonly List<Terrain> terrains = new List<Terrain>();

        // True when the spot is more than a little under the ground of a known terrain, or outside all of them.
        internal static bool BadSpot(Vector3 p)
        {
            bool found = false, inside = false;
            foreach (Terrain t in terrains)
            {
                if (t == null || t.terrainData == null) continue;
                found = true;
                Vector3 o = t.transform.position, s = t.terrainData.size;
                // Only terrains whose x-z area holds the point are tested for height.
                if (p.x < o.x || p.z < o.z || p.x > o.x + s.x || p.z > o.z + s.z) continue;
                inside = true;
                // More than 3 units under that terrain's surface counts as underground.
                if (p.y < t.SampleHeight(p) + o.y - 3f) return true;
            }
            // With no usable terrains at all, nothing is judged bad.
            return found && !inside;
        }

        internal static void FindTerrains()
        {
            terrains.Clear();
            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Terrain))) terrains.Add((Terrain)o);
        }

        static int Score(PlayerSpawnPoint sp, FieldInfo fFaction, Faction mine)
        {
            // Faction values are compared by name, since the field is read by reflection.
            try { return fFaction != null && fFaction.GetValue(sp) != null && fFaction.GetValue(sp).ToString() == mine.ToString() ? 1 : 0; }
            catch { return 0; }
        }

        internal static Vector3 ClearOf(Vector3 p)
        {
            RaycastHit h;
            // Casts down from 500 above over 1000 units, so anything up to 500 below the point is
            // found; the point is raised to 8 above the hit.
            if (Physics.Raycast(p + Vector3.up * 500f, Vector3.down, out h, 1000f) && p.y < h.point.y + 8f) p.y = h.point.y + 8f;
            foreach (Terrain t in terrains)
            {
                if (t == null) continue;
                float g = t.SampleHeight(p) + t.transform.position.y;
                // Raised to 8 above every known terrain's height at that x-z, wherever it lies.
                if (p.y < g + 8f) p.y = g + 8f;
            }
            return p;
        }

        static Vector3 Clear(Vector3 p)
        {
            RaycastHit h;
            if (Physics.Raycast(p + Vector3.up * 500f, Vector3.down, out h, 1000f) && p.y < h.point.y + 8f) p.y = h.point.y + 8f;
            // Unlike ClearOf this looks up the terrains again, so it works before FindTerrains has
            // run.
            foreach (Terrain t in UnityEngine.Object.FindObjectsOfType(typeof(Terrain)))
            {
                float g = t.SampleHeight(p) + t.transform.position.y;
                if (p.y < g + 8f) p.y = g + 8f;
            }
            return p;
        }
    }

    // Sits on the loading-screen camera and keeps it behind you and above any world geometry while
    // you're still loading in.
    public class LoadingCamera : MonoBehaviour
    {
        int told;
        float angle;          // how far round the orbit
        string lastLevel;

        // Only maps you can actually walk around get the view that follows you - everything else keeps the
        // camera points / overview.
        static bool FreeRoamMap()
        {
            string name = Application.loadedLevelName ?? "";
            string names = Config.Get("LoadingCameraMaps", "Exterior");
            foreach (string part in names.Split(','))
            {
                string p = part.Trim();
                if (p.Length > 0 && name.IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0) return true;
            }
            return false;
        }

        void OnPreCull()
        {
            try
            {
                // Stops moving the camera once the same time limit that CameraPoints uses has
                // passed since the level changed.
                if (Time.realtimeSinceStartup - CameraPoints.levelAt > Config.GetFloat("LoadingCameraSeconds", 90f)) return;

                string name = Application.loadedLevelName ?? "";
                if (name != lastLevel) { lastLevel = name; told = 0; angle = 0f; }   // back to square one on each new level

                GameObject me = null;
                try { me = PlayerControlClient.localPlayer; } catch { }
                Vector3 my = me != null ? me.transform.position : Vector3.zero;
                // Following needs a player further than 2 from the origin whose position, 4 up, is
                // not under the ground or off the map.
                bool followMe = me != null && my.sqrMagnitude > 4f && (CameraPoints.terrains.Count == 0 || !CameraPoints.BadSpot(my + Vector3.up * 4f));

                // The camera is under the ground or off the map.
                bool hiding = CameraPoints.terrains.Count > 0 && CameraPoints.BadSpot(transform.position);
                // On a free-roam map, move the camera when it can't follow you or is far from you.
                bool followFree = FreeRoamMap() && (!followMe || (transform.position - my).sqrMagnitude > 3600f);
                if (!hiding && !followFree) return;

                Vector3 aim, pos;
                if (followMe)
                {
                    // Slowly circles the player, 4 degrees per second.
                    angle += Time.deltaTime * 4f;
                    Vector3 back = Quaternion.Euler(0f, angle, 0f) * (me.transform.forward.sqrMagnitude > 0.01f ? -me.transform.forward : Vector3.back);
                    back.y = 0f;
                    if (back.sqrMagnitude < 0.01f) back = Vector3.back;
                    back.Normalize();
                    aim = my + Vector3.up * 3f;
                    // 26 behind and 12 above, then lifted at least 8 over the ground.
                    pos = CameraPoints.ClearOf(my + back * 26f + Vector3.up * 12f);
                }
                else
                {
                    List<KeyValuePair<Vector3, Vector3>> spots = CameraPoints.Spots();
                    if (spots.Count == 0) return;
                    pos = spots[0].Key;
                    aim = spots[0].Value;
                }
                transform.position = pos;
                transform.rotation = Quaternion.LookRotation(aim - pos);

                // Logged only on the first move each level, since told is reset when the level
                // changes.
                if (told++ == 0) Log.Info("Camera: " + (hiding ? "was under the ground / off the map" : "free roam, not following your bot yet") + " while loading - showing " + (followMe ? ("where you'll come out (" + my + ")") : "the spawn area"));
            }
            catch { }
        }
    }
}

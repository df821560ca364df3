/*
 * Each frame Update works out whether the local player stands within a set radius of any garage
 * spot, and opens the Garage when the configured key is pressed there. OnGUI draws the prompt
 * whenever Update has left near set, so the two methods share that flag. Update throws the spot
 * list away when the map changes. It then calls Find, which fills the list and stops being called
 * once it holds a spot. While any of the game's own hangar triggers is active, Find adds nothing,
 * so no prompt ever shows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// Places in a map where pressing a key opens the Garage, for maps where the game's own
    /// hangar terminal isn't active. Spots come from named spawn objects and from per-map
    /// coordinates in the config.
    /// </summary>
    public class GarageSpots : MonoBehaviour
    {
        /// <summary>
        /// Map the spot list belongs to; it starts null, so the first Update always counts as a map
        /// change.
        /// </summary>
        private string level;
        private bool near;
        /// <summary>
        /// Time.time at or after which Find may run again.
        /// </summary>
        private float nextLookup;
        private readonly List<Vector3> spots = new List<Vector3>();

        private void Update()
        {
            // The same HangarTerminal switch that turns the game's own terminals on also gates
            // these spots.
            if (!Config.GetBool("HangarTerminal", true)) { return; }
            string current = Application.loadedLevelName ?? "";
            if (current != level)
            {
                level = current;
                spots.Clear();
                nextLookup = Time.time + 3f;
            }
            if (spots.Count == 0 && Time.time >= nextLookup)
            {
                nextLookup = Time.time + 10f;
                Find();
            }
            near = false;
            if (spots.Count == 0) { return; }
            GameObject player = null;
            try { player = PlayerControlClient.localPlayer; } catch { }
            if (player == null) { return; }
            float radius = Config.GetFloat("GarageSpotRadius", 7f);
            foreach (Vector3 spot in spots)
            {
                // Compares squared distances, which avoids a square root: with the default radius
                // of 7, a spot counts as near when the squared distance is at most 49.
                if ((player.transform.position - spot).sqrMagnitude <= radius * radius) { near = true; break; }
            }
            // The prompt and the key stay off while the Garage is already open.
            if (!near || HangarOpen()) { near = false; return; }
            KeyCode key = KeyCode.F;
            // An unknown key name keeps F; parsing ignores case, so "f" and "F" both give
            // KeyCode.F.
            try { key = (KeyCode)Enum.Parse(typeof(KeyCode), Config.Get("GarageKey", "F"), true); } catch { }
            if (Input.GetKeyDown(key)) { Open(); }
        }

        private void Awake()
        {
            // OnGUI draws only with explicit rectangles, so Unity's layout pass isn't needed.
            useGUILayout = false;
        }

        private void OnGUI()
        {
            if (!near) { return; }
            GUIStyle style = new GUIStyle(GUI.skin.label)
            {
                fontSize = 22,
                alignment = TextAnchor.MiddleCenter,
            };
            style.normal.textColor = Color.white;
            string key = Config.Get("GarageKey", "F").ToUpperInvariant();
            string text = "Press " + key + " to open the Garage";
            Rect r = new Rect(0, Screen.height * 0.62f, Screen.width, 40);
            // a dark shadow behind it keeps it readable against bright or dark ground
            GUIStyle shadow = new GUIStyle(style);
            shadow.normal.textColor = Color.black;
            // The shadow is drawn first, 2 pixels down and right, so the white text lands on top
            // of it.
            GUI.Label(new Rect(r.x + 2, r.y + 2, r.width, r.height), text, shadow);
            GUI.Label(r, text, style);
        }

        private void Find()
        {
            foreach (TagPlateTrigger trigger in Resources.FindObjectsOfTypeAll(typeof(TagPlateTrigger)))
            {
                // Any active hangar trigger means the game's own terminal works here. No spots are
                // added, and the lookup repeats 10 seconds later.
                if (trigger != null && trigger.gameObject.activeInHierarchy) { return; }
            }
            foreach (string name in Config.Get("GarageSpotObjects", "PlayerSpawnPoint_Hangar_01,PlayerSpawnPoint_Hangar_01a").Split(','))
            {
                if (name.Trim().Length == 0) { continue; }
                GameObject go = GameObject.Find(name.Trim());
                // Only active objects count. Their positions are read once, so an object that
                // moves later isn't followed.
                if (go != null && go.activeInHierarchy) { spots.Add(go.transform.position); }
            }
            // extra spots per map: "GarageSpots=MapName:x,y,z;MapName:x,y,z"
            foreach (string entry in Config.Get("GarageSpots", "").Split(';'))
            {
                int colon = entry.IndexOf(':');
                // Skips entries with no colon, or with nothing before it.
                if (colon <= 0) { continue; }
                if (!string.Equals(entry.Substring(0, colon).Trim(), level, StringComparison.OrdinalIgnoreCase)) { continue; }
                string[] parts = entry.Substring(colon + 1).Split(',');
                try
                {
                    CultureInfo ci = CultureInfo.InvariantCulture;
                    // Invariant culture makes "2.5" parse the same in every locale. An entry with
                    // fewer than three numbers, or a bad one, throws and is skipped. Example:
                    // "base:10,0,-5" on a map named Base adds (10, 0, -5), because the map match
                    // ignores case.
                    spots.Add(new Vector3(float.Parse(parts[0], ci), float.Parse(parts[1], ci), float.Parse(parts[2], ci)));
                }
                catch { }
            }
            // Logged once per map, since a filled list stops further lookups.
            if (spots.Count > 0)
            {
                System.Text.StringBuilder spotText = new System.Text.StringBuilder();
                foreach (Vector3 spot in spots) { spotText.Append(' ').Append(spot); }
                Log.Info("Garage spots in " + level + " (press " + Config.Get("GarageKey", "F") + " there):" + spotText);
            }
        }

        private static bool HangarOpen()
        {
            try { return IGameUI.IsHangarOpen(); }
            catch { return false; }
        }

        private static void Open()
        {
            try
            {
                Log.Info("Opening the Garage from a garage spot in " + Application.loadedLevelName);
                IGameUI.OpenHangar();
            }
            catch (Exception ex) { Log.Error("open garage", ex); }
        }
    }
}

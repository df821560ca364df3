/*
 * Toggles a top-left overlay that shows the map name, a measured FPS and the local player's
 * position and yaw, and logs a one-line SPOT record on a second key. Both keys are parsed from
 * config on every frame. FPS is sampled in Update only while the overlay is shown, and OnGUI draws
 * the text twice to give it a shadow.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace TFUMod
{
    // F7: on-screen map name, FPS, position and facing. F8 logs the current
    // spot with the map name. Both keys are configurable. Client-side only.
    public class CoordsOverlay : MonoBehaviour
    {
        private bool show;
        private GUIStyle style, shadow;
        private float fps;
        private float fpsTime;
        private int fpsFrames;

        /// <summary>
        /// Parses the setting without case each time it is called; an unparsable value gives the
        /// default.
        /// </summary>
        private static KeyCode Key(string setting, KeyCode def)
        {
            try { return (KeyCode)Enum.Parse(typeof(KeyCode), Config.Get(setting, def.ToString()), true); }
            catch { return def; }
        }

        /// <summary>
        /// Any exception while reading the local player is treated as no player.
        /// </summary>
        private static GameObject Me()
        {
            try { return PlayerControlClient.localPlayer; } catch { return null; }
        }

        private void Update()
        {
            if (Input.GetKeyDown(Key("CoordsKey", KeyCode.F7))) show = !show;
            if (show)
            {
                fpsFrames++;
                float now = Time.realtimeSinceStartup;
                // FPS is averaged over windows of at least half a second, for example 31 frames in
                // 0.52 s gives about 59.6. fpsTime does not advance while the overlay is hidden,
                // so the first reading after showing it spans the hidden time and reads low.
                if (now - fpsTime >= 0.5f) { fps = fpsFrames / (now - fpsTime); fpsFrames = 0; fpsTime = now; }
            }
            if (Input.GetKeyDown(Key("CoordsLogKey", KeyCode.F8)))
            {
                GameObject p = Me();
                if (p != null)
                {
                    Vector3 v = p.transform.position;
                    // The invariant culture keeps '.' as the decimal mark whatever the system
                    // locale, and the facing is the yaw from eulerAngles.y in degrees.
                    Log.Info(string.Format(CultureInfo.InvariantCulture, "SPOT {0}: position {1:0.00},{2:0.00},{3:0.00}  facing {4:0}",
                        Application.loadedLevelName, v.x, v.y, v.z, p.transform.eulerAngles.y));
                }
            }
        }

        /// <summary>
        /// Turning off GUILayout skips the layout pass; OnGUI draws only with explicit rectangles.
        /// </summary>
        private void Awake() { useGUILayout = false; }

        private void OnGUI()
        {
            if (!show) return;
            // The styles are built on the first draw because GUI.skin can only be read inside
            // OnGUI.
            if (style == null)
            {
                style = new GUIStyle(GUI.skin.label) { fontSize = 18 };
                style.normal.textColor = Color.yellow;
                shadow = new GUIStyle(style);
                shadow.normal.textColor = Color.black;
            }
            GameObject p = Me();
            string text = Application.loadedLevelName + "   " + Mathf.RoundToInt(fps) + " FPS\n";
            if (p != null)
            {
                Vector3 v = p.transform.position;
                text += string.Format(CultureInfo.InvariantCulture, "X {0:0.0}   Y {1:0.0}   Z {2:0.0}\nfacing {3:0}°", v.x, v.y, v.z, p.transform.eulerAngles.y);
            }
            else text += "(no bot yet)";
            // The hint shows the raw config text, not the parsed key.
            text += "\n" + Config.Get("CoordsLogKey", "F8") + " = save this spot to the log";
            Rect r = new Rect(12, 12, 600, 100);
            // The black copy is drawn one pixel down and to the right first, so the yellow text
            // sits on top of it.
            GUI.Label(new Rect(r.x + 1, r.y + 1, r.width, r.height), text, shadow);
            GUI.Label(r, text, style);
        }
    }
}

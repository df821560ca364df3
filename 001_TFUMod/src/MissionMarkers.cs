using System;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// Mission markers: a map's objective markers (LocatorHudTrigger) decide whether to show a frame
    /// after they start, and that look needs the player's side, which may not be known yet then (the
    /// trigger's own comment says so); a marker whose look came too early stays hidden until its
    /// objective changes. A few seconds after each map load every marker looks again, with its
    /// objective's current value.
    /// </summary>
    public class MissionMarkers : MonoBehaviour
    {
        private string level;
        private float lookAt = -1f;

        private void Update()
        {
            string current = Application.loadedLevelName ?? "";
            if (current != level)
            {
                level = current;
                lookAt = Time.time + 5f;
            }
            if (lookAt < 0f || Time.time < lookAt) return;
            lookAt = -1f;
            int n = 0;
            try
            {
                foreach (LocatorHudTrigger t in FindObjectsOfType(typeof(LocatorHudTrigger)))
                {
                    t.Callback(t.objective, Objectives.GetObjective(t.objective));
                    n++;
                }
            }
            catch (Exception e) { Log.Error("mission markers", e); }
            if (n > 0) Log.Info("Mission markers: " + n + " looked at their objectives again (" + current + ")");
        }
    }
}

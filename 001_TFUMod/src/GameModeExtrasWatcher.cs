using System;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// A map's game-mode-only objects (GameModeSpecificObjects under its GameModeObjectsManager)
    /// are all switched off when the map wakes, at any depth, and once the game mode is known the
    /// manager switches back on only its direct children that belong to that mode; the ones deeper
    /// down stayed off for the whole match. Once per map, as soon as the game mode is known, this
    /// switches those on too.
    /// </summary>
    public class GameModeExtrasWatcher : MonoBehaviour
    {
        private string level;
        private bool done;
        private float next;

        private void Update()
        {
            string current = Application.loadedLevelName ?? "";
            if (current != level)
            {
                level = current;
                done = false;
            }
            if (done || Time.time < next) return;
            next = Time.time + 1f;
            try
            {
                GameModeObjectsManager objects = GameModeObjectsManager.m_Instance;
                GameModeManager manager = GameModeManager.Get();
                IGameModeRuleset ruleset = manager != null ? manager.GameModeRuleset : null;
                if (objects == null || ruleset == null) return;
                done = true;
                int n = 0;
                foreach (GameModeSpecificObjects o in objects.GetComponentsInChildren<GameModeSpecificObjects>(true))
                {
                    // The direct children are the manager's own.
                    if (o.transform.parent == objects.transform || o.gameObject.activeSelf || !o.Contains(ruleset.name)) continue;
                    o.gameObject.SetActive(true);
                    n++;
                }
                if (n > 0) Log.Info("Game mode " + ruleset.name + ": switched on " + n + " of its own object(s) the map left off (" + current + ")");
            }
            catch (Exception e)
            {
                done = true;
                Log.Error("game mode objects", e);
            }
        }
    }
}

using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// The game's window. Going from fullscreen to windowed keeps the fullscreen size, and a window
    /// as big as the desktop has its title bar off the top of the screen where it can't be dragged;
    /// such a window is made to fit the desktop (the limit VideoSettings uses at start). Looked at
    /// once a second, and only when the size or mode has just changed.
    /// </summary>
    public static class GameWindow
    {
        private static float next;
        private static int lastW, lastH;
        private static bool lastFull;

        public static void Tick()
        {
            if (Time.realtimeSinceStartup < next) return;
            next = Time.realtimeSinceStartup + 1f;
            int w = Screen.width, h = Screen.height;
            bool full = Screen.fullScreen;
            bool first = lastW == 0;
            if (w == lastW && h == lastH && full == lastFull) return;
            lastW = w; lastH = h; lastFull = full;
            // The size at start is VideoSettings.ApplyAtStart's.
            if (first || full || !VideoSettings.Clamp(ref w, ref h)) return;
            Screen.SetResolution(w, h, false);
            lastW = w; lastH = h;
            Log.Info("Game window made to fit the screen: " + w + "x" + h);
        }
    }
}

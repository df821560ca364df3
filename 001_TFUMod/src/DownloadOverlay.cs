using System;
using System.Collections.Generic;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// A small box in the bottom left corner that lists the content files being downloaded from
    /// the content server, with how far each has got, so a long wait on a map shows what it waits
    /// for. Files read from disk (file:// copies) aren't listed. DownloadOverlay = false hides it.
    /// </summary>
    public class DownloadOverlay : MonoBehaviour
    {
        private static DownloadOverlay instance;
        private static readonly List<KeyValuePair<string, WWW>> tracked = new List<KeyValuePair<string, WWW>>();

        public static void Track(string url, WWW www)
        {
            if (www == null || url == null || url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return;
            if (Config.IsServer || !Config.GetBool("DownloadOverlay", true)) return;
            if (instance == null)
            {
                GameObject go = new GameObject("TFUDownloadOverlay");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DownloadOverlay>();
            }
            // The file name without its query, e.g. ".../12/UIShop.unity3d?x" gives "UIShop".
            string name = url;
            int q = name.IndexOf('?');
            if (q >= 0) name = name.Substring(0, q);
            name = name.Substring(name.LastIndexOf('/') + 1).Replace(".unity3d", "");
            tracked.Add(new KeyValuePair<string, WWW>(name, www));
        }

        private void Update()
        {
            // A finished or disposed download leaves the list.
            for (int i = tracked.Count - 1; i >= 0; i--)
            {
                bool done;
                try { done = tracked[i].Value.isDone; }
                catch { done = true; }
                if (done) tracked.RemoveAt(i);
            }
        }

        private void OnGUI()
        {
            if (tracked.Count == 0) return;
            int shown = Math.Min(tracked.Count, 4);
            float h = 22f + shown * 20f;
            Rect box = new Rect(8f, Screen.height - h - 8f, 300f, h);
            GUI.Box(box, "");
            GUI.Label(new Rect(box.x + 8f, box.y + 2f, 284f, 20f), "Downloading " + tracked.Count + " content file(s)");
            for (int i = 0; i < shown; i++)
            {
                float progress;
                try { progress = tracked[i].Value.progress; }
                catch { progress = 1f; }
                GUI.Label(new Rect(box.x + 8f, box.y + 22f + i * 20f, 284f, 20f), tracked[i].Key + "  " + Mathf.RoundToInt(progress * 100f) + "%");
            }
        }
    }
}

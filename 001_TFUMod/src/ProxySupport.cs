using System;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// Other players' bots and the NPCs reach the client as proxies whose state comes in
    /// uLink-coded packets; the codecs for them are registered by the game's own components
    /// (PlayerControlStateSerializer, NpcSerializer) when they wake in a scene. RegisterCodecs
    /// wakes them on an object of their own at start, so the codecs are there whatever scene the
    /// client starts in.
    /// </summary>
    public static class ProxySupport
    {
        private static readonly string[] Registrars = { "PlayerControlStateSerializer", "NpcSerializer" };
        private static GameObject host;

        public static void RegisterCodecs()
        {
            if (host != null) return;
            host = new GameObject("TFUCodecs");
            UnityEngine.Object.DontDestroyOnLoad(host);
            foreach (string name in Registrars)
            {
                // Found by name, like the match objects in ClientLink: a missing one is skipped.
                Type t = typeof(ProxySupport).Assembly.GetType(name);
                if (t == null || !typeof(MonoBehaviour).IsAssignableFrom(t))
                {
                    Log.Info("Proxy codecs: no " + name + " in this game build");
                    continue;
                }
                try { host.AddComponent(t); }
                catch (Exception e) { Log.Error("proxy codecs " + name, e); }
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TFUMod
{
    // Gameplay choices the host makes for every player: fetched from the host's
    // "client_settings.ini" two seconds after start, then again every FetchMinutes minutes,
    // and handed to Config. Not used on a server.
    public class ServerSettings : MonoBehaviour
    {
        void Start()
        {
            if (Config.IsServer) { enabled = false; return; }
            StartCoroutine(Loop());
        }

        IEnumerator Loop()
        {
            // The first fetch comes 2 s after start.
            yield return new WaitForSeconds(2f);
            while (true)
            {
                string text = null;
                bool answered = false;
                // If no answer arrives within the 10 s given, answered stays false and the current
                // settings are kept.
                var get = AccountClient.GetText("/tfu/client_settings", 10f, delegate (string t) { text = t; answered = true; });
                while (get.MoveNext()) yield return get.Current;
                if (answered && text != null)
                {
                    try
                    {
                        var applied = Config.ApplyServerSettings(text);
                        if (applied.Count > 0) Log.Info("Host's settings (client_settings.ini): " + string.Join(", ", applied.ToArray()));
                    }
                    catch (Exception e) { Log.Error("host's settings", e); }
                }
                // Re-read each pass, so a new FetchMinutes takes effect from the next wait. The
                // floor of 1 min stops 0 or a negative value from fetching in a tight loop. The
                // default of 15 gives 900 s.
                yield return new WaitForSeconds(Mathf.Max(1f, Config.GetFloat("FetchMinutes", 15f)) * 60f);
            }
        }
    }
}

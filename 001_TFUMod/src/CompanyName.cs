/*
 * Runs at most once per process and only in a Windows client build. It reads every value under the
 * old per-user key and writes it under the new key with a matching registry kind, then logs how
 * many were copied. Any exception is caught and logged.
 */
using System;
using Microsoft.Win32;

namespace TFUMod
{
    // The game's player prefs live in the registry under HKCU\Software\
    // <company>\<product>. When the company name changed, the values under
    // the old key are copied once to the new one, unless the new one
    // already holds settings.
    public static class CompanyName
    {
        private const string OldKey = "Software\\Jagex Ltd\\Transformers Universe";
        private const string NewKey = "Software\\ZalroVex\\Transformers Universe";
        /// <summary>
        /// Set before the platform check and before the copy, so a skipped or failed attempt is
        /// never retried.
        /// </summary>
        private static bool done;

        public static void MoveSettings()
        {
            if (done || Config.IsServer) return;
            done = true;
            if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.WindowsPlayer) return;
            try
            {
                RegistryKey hkcu = Registry.CurrentUser;
                using (RegistryKey old = hkcu.OpenSubKey(OldKey))
                {
                    if (old == null) return;                                  // nothing to copy
                    using (RegistryKey existing = hkcu.OpenSubKey(NewKey))
                        if (existing != null && existing.ValueCount > 0) return; // already carries settings
                    int count = 0;
                    // CreateSubKey also opens an existing key, so a new key that exists but has no
                    // values is written into.
                    using (RegistryKey to = hkcu.CreateSubKey(NewKey))
                    {
                        foreach (string name in old.GetValueNames())
                        {
                            object v = old.GetValue(name);
                            // Each .NET type returned by GetValue is mapped back to a value kind.
                            // Any other value is stored as a string through ToString, and GetValue
                            // returns expandable strings already expanded.
                            if (v is int) to.SetValue(name, v, RegistryValueKind.DWord);
                            else if (v is long) to.SetValue(name, v, RegistryValueKind.QWord);
                            else if (v is byte[]) to.SetValue(name, v, RegistryValueKind.Binary);
                            else if (v is string[]) to.SetValue(name, v, RegistryValueKind.MultiString);
                            else if (v != null) to.SetValue(name, v.ToString(), RegistryValueKind.String);
                            else continue;
                            // Only values that were written are counted, so null values are left
                            // out.
                            count++;
                        }
                    }
                    // Nothing is logged when the old key held no values.
                    if (count > 0) Log.Info("Saved settings: copied " + count + " from the old place (Software\\Jagex Ltd) to Software\\ZalroVex");
                }
            }
            catch (Exception e) { Log.Info("Saved settings: couldn't copy them from the old place (" + e.Message + ") - the game starts with defaults"); }
        }
    }
}

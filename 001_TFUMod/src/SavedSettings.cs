/*
 * Mirrors every instance field of the game's options object into a "name=value" text file and
 * back, using reflection. Save turns scalars into single lines and lists or arrays into a count
 * line plus one line per item field. Restore reads the file into a dictionary, rebuilds each field
 * from it, then has the game apply the values through Refresh, once at once and once about three
 * seconds later. Save writes nothing until Restore has run at least once, and one shared error
 * counter caps the logging of all three.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace TFUMod
{
    // Keeps the player's own settings (every field of the game's options object, the key bindings
    // included) in a copy of its own in the game folder - "tfu_settings.txt", one "name=value" line
    // each - written whenever the game saves its options and put back when it loads them. Not used
    // on a server, and off when SaveSettingsLocally is false.
    static class SavedSettings
    {
        static string FilePath { get { return Path.Combine(Config.GameFolder, "tfu_settings.txt"); } }

        const BindingFlags Inst = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        const BindingFlags Stat = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
        /// <summary>
        /// Set by the first Restore call even when no file exists, so the next Save after that
        /// creates the file.
        /// </summary>
        static bool restoredOnce;
        /// <summary>
        /// Shared by Save, Restore and Refresh and never reset: once it passes 3, Save and
        /// whole-restore failures go unlogged, and past 6 so do per-field and refresh failures.
        /// </summary>
        static int errors;
        /// <summary>
        /// Only Save sets this, so the first Save after a restore always writes, and later
        /// identical text skips the disk.
        /// </summary>
        static string lastSaved;

        public static bool On { get { return Config.GetBool("SaveSettingsLocally", true) && !Config.IsServer; } }

        public static void Save(object options)
        {
            if (!On || options == null || !restoredOnce) return;      // never write a default-valued copy
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("# TFU settings (audio, controls, camera, chat, key bindings) - written by the game; delete to reset");
                foreach (FieldInfo f in options.GetType().GetFields(Inst))
                {
                    object v = f.GetValue(options);
                    IList list = v as IList;
                    if (list != null)                                // a list or array: its count, then each item's fields
                    {
                        // Example: a field "keys" holding two items, each with a field "code",
                        // gives "keys.count=2", "keys[0].code=…" and "keys[1].code=…". A null item
                        // still counts but writes no lines, so Restore brings it back as a fresh
                        // default instance.
                        sb.Append(f.Name).Append(".count=").Append(list.Count).AppendLine();
                        for (int i = 0; i < list.Count; i++)
                        {
                            object item = list[i];
                            if (item == null) continue;
                            foreach (FieldInfo sf in item.GetType().GetFields(Inst))
                                sb.Append(f.Name).Append('[').Append(i).Append("].").Append(sf.Name).Append('=').Append(Text(sf.GetValue(item))).AppendLine();
                        }
                        continue;
                    }
                    sb.Append(f.Name).Append('=').Append(Text(v)).AppendLine();
                }
                string text = sb.ToString();
                if (text == lastSaved) return;
                lastSaved = text;
                File.WriteAllText(FilePath, text);
            }
            catch (Exception e) { if (errors++ < 3) Log.Error("save settings", e); }
        }

        static string Text(object v)
        {
            if (v == null) return "";
            // Round-trip format in the invariant culture, so 0.1f reads back as the same float
            // whatever the machine's decimal separator.
            if (v is float) return ((float)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public static void Restore(object options)
        {
            if (!On || options == null) return;
            // Remembered before the flag is set, so the info messages below appear only on the
            // first restore.
            bool first = !restoredOnce;
            restoredOnce = true;                                     // from now on Save() will write
            try
            {
                if (!File.Exists(FilePath))
                {
                    if (first) Log.Info("Settings: none saved yet (they're saved the first time you change one)");
                    return;
                }
                Dictionary<string, string> kv = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    // Lines starting with '#' and lines with no name before '=' are skipped. The
                    // split is at the first '=', so a value may itself contain '='. A repeated
                    // name keeps its last value.
                    if (line.StartsWith("#")) continue;
                    int eq = line.IndexOf('=');
                    if (eq <= 0) continue;
                    kv[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
                int n = 0;
                foreach (FieldInfo f in options.GetType().GetFields(Inst))
                {
                    try
                    {
                        string s;
                        // List and array fields are replaced whole; without a ".count" entry the
                        // field keeps its current value.
                        if (typeof(IList).IsAssignableFrom(f.FieldType))
                        {
                            if (!kv.TryGetValue(f.Name + ".count", out s)) continue;
                            int count = int.Parse(s, CultureInfo.InvariantCulture);
                            // A non-generic IList that isn't an array gives no element type and is
                            // left alone.
                            Type et = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : null;
                            if (et == null) continue;
                            System.Collections.Generic.List<object> made = new System.Collections.Generic.List<object>();
                            for (int i = 0; i < count; i++)
                            {
                                // An element type without a parameterless constructor throws here;
                                // the per-field catch then leaves that field untouched, since
                                // SetValue is never reached.
                                object item = Activator.CreateInstance(et);
                                foreach (FieldInfo sf in et.GetFields(Inst))
                                    if (kv.TryGetValue(f.Name + "[" + i + "]." + sf.Name, out s))
                                        sf.SetValue(item, Parse(s, sf.FieldType));
                                made.Add(item);
                            }
                            object whole;
                            if (f.FieldType.IsArray)
                            {
                                Array arr = Array.CreateInstance(et, count);
                                for (int i = 0; i < count; i++) arr.SetValue(made[i], i);
                                whole = arr;
                            }
                            else
                            {
                                // A generic list field is created through its own parameterless
                                // constructor and filled in order.
                                IList list = (IList)Activator.CreateInstance(f.FieldType);
                                foreach (object item in made) list.Add(item);
                                whole = list;
                            }
                            f.SetValue(options, whole);
                            n++;
                        }
                        else if (kv.TryGetValue(f.Name, out s))
                        {
                            f.SetValue(options, Parse(s, f.FieldType));
                            n++;
                        }
                    }
                    catch (Exception e) { if (errors++ < 6) Log.Error("settings: " + f.Name, e); }
                }
                if (first) Log.Info("Settings: put back " + n + " saved setting(s) from tfu_settings.txt");
                // Applied straight away and again a few seconds later through the coroutine.
                Refresh();
                ClientTools.Run(RefreshLater());
            }
            catch (Exception e) { if (errors++ < 3) Log.Error("restore settings", e); }
        }

        static object Parse(string s, Type t)
        {
            if (t.IsEnum) return Enum.Parse(t, s, true);
            // Only "1" or "true" in any case reads as true; any other text is false rather than an
            // error.
            if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            // Text that doesn't convert throws; the per-field catch logs it and moves on to the
            // next field.
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        static IEnumerator RefreshLater()
        {
            // Uses real time polled each frame, so the game's time scale doesn't change the delay.
            float deadline = Time.realtimeSinceStartup + 3f;        // once more, three seconds later
            while (Time.realtimeSinceStartup < deadline) yield return null;
            Refresh();
        }

        // Tell the game to apply what it just read - the volumes to the speakers and the key
        // bindings to the inputs.
        static void Refresh()
        {
            try
            {
                // Both types are looked up by name in the game's assembly. If either is missing,
                // the volumes are skipped but the key reload still runs.
                Type om = typeof(PlayerControl).Assembly.GetType("OptionsManager");
                Type mvc = typeof(PlayerControl).Assembly.GetType("MasterVolumeControl");
                if (om != null && mvc != null)
                {
                    foreach (string name in new string[] { "MasterVolume", "MusicVolume", "SfxVolume", "ChatSfxVolume" })
                    {
                        MethodInfo get = om.GetMethod("Get" + name, Stat);
                        MethodInfo set = mvc.GetMethod("set_" + name, Stat);
                        if (get == null || set == null) continue;
                        // Each getter is called with a single null argument, and its result is
                        // passed on to the matching static setter.
                        object v = get.Invoke(null, new object[1]);
                        set.Invoke(null, new object[] { v });
                    }
                }
                Type input = typeof(PlayerControl).Assembly.GetType("InputManager");
                MethodInfo reload = input != null ? input.GetMethod("ReloadKeys", Stat) : null;
                if (reload != null)
                    foreach (UnityEngine.Object im in UnityEngine.Object.FindObjectsOfType(input))
                        reload.Invoke(im, null);
            }
            catch (Exception e) { if (errors++ < 6) Log.Error("refresh settings", e); }
        }
    }
}

// Stand-in for the engine (UnityEngine): PlayerPrefs, typed key/value settings kept in a JSON file in the game folder
// (EngineHost.Boot names it); Save writes it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        // Values are stored as "i:<int>", "f:<float>" or "s:<string>".
        static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();
        static string s_File;

        internal static void Open(string file)
        {
            lock (s_Values)
            {
                s_Values.Clear();
                s_File = file;
                if (file == null || !File.Exists(file)) return;
                try
                {
                    var stored = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
                    if (stored != null) foreach (var kv in stored) s_Values[kv.Key] = kv.Value;
                }
                catch (Exception e)
                {
                    Console.WriteLine("[engine] PlayerPrefs file unreadable, starting empty: " + e.Message);
                }
            }
        }

        static void Set(string key, string value) { lock (s_Values) s_Values[key] = value; }
        static string Get(string key, char kind)
        {
            lock (s_Values)
                return s_Values.TryGetValue(key, out string v) && v.Length >= 2 && v[0] == kind ? v.Substring(2) : null;
        }

        public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s:" + (value ?? ""));

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, 'i');
            return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, 'f');
            return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;

        public static bool HasKey(string key) { lock (s_Values) return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Values) s_Values.Remove(key); }
        public static void DeleteAll() { lock (s_Values) s_Values.Clear(); }

        /// <summary>
        /// Values reach the file only through this call, and not at all when Open got no file;
        /// Unity also writes the preferences by itself when the application quits.
        /// </summary>
        public static void Save()
        {
            lock (s_Values)
            {
                if (s_File == null) return;
                File.WriteAllText(s_File, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
            }
        }
    }
}

/*
 * Stores log-level overrides in PlayerPrefs as JSON, applies them to Logger at Start, and
 * registers debug commands to read, change and reset levels. Keys are either "Category", meaning
 * the whole enum type, or "Category.Member" for one value of it. loglevel_set changes Logger at
 * once but saves only the dotted form; loglevel_reset clears both Logger and the stored key.
 * ReadConfig registers the JSON codec on each call, and in this code SaveConfig is only reached
 * after ReadConfig has run.
 */
using System;
using System.Collections.Generic;

using Jboy;

using Logging;

using uLink;

using UnityEngine;

public class LoggingConfigurationComponent : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key under which the whole category-to-level map is kept as one JSON string.
    /// </summary>
    private const string loggerPrefsName = "Logger.DefaultLevels";

    private void Start()
    {
        // Stored overrides are applied before the commands exist, so a reset afterwards starts
        // from the loaded state.
        LoadConfig();

        DebugCommands.Register(
            DbgCmd.loglevel_get,
            false,
            "Usage: loglevel_get $logCategory",
            (a, b) =>
                {
                    // A missing argument throws ArgumentException rather than returning the usage
                    // text.
                    string[] args = a.Split(new[] { ' ' });
                    if (args.Length < 2)
                    {
                        throw new ArgumentException();
                    }

                    // The part before the dot picks the enum type through Logger.TryGetEnumType;
                    // the part after names one of its members.
                    string[] splitLevel = args[1].Split(new[] { '.' });
                    Type enumType;
                    if (!Logger.TryGetEnumType(splitLevel[0], out enumType))
                    {
                        return "Invalid logger category " + splitLevel[0] + " supplied";
                    }

                    // With no dot, splitLevel[1] is out of range and throws; an unknown member
                    // name makes the case-sensitive Enum.Parse throw ArgumentException.
                    LogLevel? level = Logger.GetLevel(enumType, (Enum)Enum.Parse(enumType, splitLevel[1]));
                    if (level.HasValue)
                    {
                        return level.Value;
                    }
                    return "Invalid logger category";
                });

        DebugCommands.Register(
            DbgCmd.loglevel_set,
            false,
            "Usage: loglevel_set $logCategory $newLevel",
            (a, b) =>
                {
                    string[] args = a.Split(new[] { ' ' });
                    if (args.Length < 3)
                    {
                        throw new ArgumentException();
                    }

                    string[] splitLevel = args[1].Split(new[] { '.' });
                    Type enumType;
                    if (!Logger.TryGetEnumType(splitLevel[0], out enumType))
                    {
                        return "Invalid logger category " + splitLevel[0] + " supplied";
                    }

                    // The level name is parsed ignoring case, while the category member below is
                    // parsed case-sensitively.
                    LogLevel newLevel = (LogLevel)Enum.Parse(typeof(LogLevel), args[2], true);
                    // The category-only form sets the level for the whole enum type and is not
                    // saved, so it lasts only until the next start.
                    if (splitLevel.Length == 1)
                    {
                        Logger.TrySetGlobalLevel(enumType, newLevel);
                    }
                    else
                    {
                        if (!Logger.TrySetLevel(enumType, (Enum)Enum.Parse(enumType, splitLevel[1]), newLevel))
                        {
                            return "Invalid logger category";
                        }

                        // Read, replace, write: removing then adding overwrites an earlier value.
                        // The key is the exact typed text, so different casing of the same member
                        // yields separate stored keys.
                        LoggerConfig config = ReadConfig();
                        if (config.categoryLogLevels.ContainsKey(args[1]))
                        {
                            config.categoryLogLevels.Remove(args[1]);
                        }

                        config.categoryLogLevels.Add(args[1], newLevel);
                        SaveConfig(config);
                    }
                    return null;
                });

        DebugCommands.Register(
            DbgCmd.loglevel_reset,
            false,
            "Usage: loglevel_reset",
            (a, b) =>
                {
                    // Deleting the stored key as well keeps the cleared overrides from being
                    // reapplied on the next Start.
                    Logger.Reset();
                    ResetConfig();
                    return null;
                });
    }

    /// <summary>
    /// Returns an empty config when the key is absent or unreadable; unreadable text is logged and
    /// the key deleted so the same error does not recur on every read.
    /// </summary>
    public static LoggerConfig ReadConfig()
    {
        Json.AddCodec<LoggerConfig>(LoggerConfig.JsonDeserialize, LoggerConfig.JsonSerialize);

        if (!PlayerPrefs.HasKey(loggerPrefsName))
        {
            return new LoggerConfig();
        }

        var reader = new JsonReader(PlayerPrefs.GetString(loggerPrefsName));
        try
        {
            return Json.ReadObject<LoggerConfig>(reader);
        }
        catch (Exception ex)
        {
            Debug.LogError("Error reading " + loggerPrefsName + ": " + ex);
            PlayerPrefs.DeleteKey(loggerPrefsName);
            return new LoggerConfig();
        }
    }

    /// <summary>
    /// Replaces the whole stored string with the serialised map.
    /// </summary>
    public static void SaveConfig(LoggerConfig config)
    {
        PlayerPrefs.SetString(loggerPrefsName, Json.WriteObject(config));
    }

    /// <summary>
    /// Serialised as one flat JSON object: each key is a category string and each value the
    /// LogLevel name written as a string.
    /// </summary>
    public class LoggerConfig
    {
        public readonly Dictionary<string, LogLevel> categoryLogLevels = new Dictionary<string, LogLevel>();

        public static void JsonSerialize(JsonWriter writer, object obj)
        {
            var instance = (LoggerConfig)obj;
            writer.WriteObjectStart();
            foreach (KeyValuePair<string, LogLevel> pair in instance.categoryLogLevels)
            {
                writer.WritePropertyName(pair.Key);
                writer.WriteString(pair.Value.ToString());
            }
            writer.WriteObjectEnd();
        }

        /// <summary>
        /// Reads pairs until no property name remains; a level name not matching exactly, or a
        /// repeated key hitting Add, throws, and ReadConfig's catch then discards the stored
        /// config.
        /// </summary>
        public static object JsonDeserialize(JsonReader reader)
        {
            var instance = new LoggerConfig();
            reader.ReadObjectStart();
            string categoryName;
            while (reader.TryReadPropertyName(out categoryName))
            {
                var level = (LogLevel)Enum.Parse(typeof(LogLevel), reader.ReadString());
                instance.categoryLogLevels.Add(categoryName, level);
            }
            reader.ReadObjectEnd();
            return instance;
        }
    }

    /// <summary>
    /// A one-part key sets the whole enum type's level, a two-part key sets one member; keys whose
    /// type is unknown or whose member fails to parse are skipped silently. Parts after the second
    /// are ignored, so "A.B.C" acts as "A.B".
    /// </summary>
    private static void LoadConfig()
    {
        LoggerConfig config = ReadConfig();
        foreach (var value in config.categoryLogLevels)
        {
            var sections = value.Key.Split(new[] { '.' });

            Type enumType;
            if (Logger.TryGetEnumType(sections[0], out enumType))
            {
                if (sections.Length == 1)
                {
                    Logger.TrySetGlobalLevel(enumType, value.Value);
                }
                else
                {
                    Enum enumValue;
                    try
                    {
                        enumValue = (Enum)Enum.Parse(enumType, sections[1]);
                    }
                    catch (ArgumentException)
                    {
                        continue;
                    }
                    Logger.TrySetLevel(enumType, enumValue, value.Value);
                }
            }
        }
    }

    private static void ResetConfig()
    {
        // The HasKey check means resetting with nothing stored does nothing.
        if (PlayerPrefs.HasKey(loggerPrefsName))
        {
            PlayerPrefs.DeleteKey(loggerPrefsName);
        }
    }
}

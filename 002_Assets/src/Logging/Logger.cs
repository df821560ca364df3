/*
 * Filters game log messages by category and level, then writes them to Unity's console. Each entry
 * point wraps its text in a closure and passes it to Write, which checks the level before calling
 * that closure, so a message that is filtered out is never concatenated or formatted. The two
 * level tables and the deferred queue are all guarded by the one sync lock. Queued calls and Emit
 * run outside that lock, so it is never held while Unity writes a message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Logging
{
    /// <summary>
    /// The game's log. The first argument of every call is a category: a value of one of the log
    /// category enums (GameLog, GameEngineLog, UILog, ...). A message goes to UnityEngine.Debug when
    /// its level is at or above the level set for its category: a level set for the category value
    /// itself, else the level set for its whole enum, else DefaultLevel.
    /// Calls made off the main thread (once MainThread is set) are queued and run by
    /// ProcessDeferredCalls on the main thread.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// A category with no level set shows Error and Warning messages but not Info or Debug
        /// ones.
        /// </summary>
        public const LogLevel DefaultLevel = LogLevel.Warning;

        private static readonly object sync = new object();
        private static readonly Dictionary<Type, LogLevel> globalLevels = new Dictionary<Type, LogLevel>();
        /// <summary>
        /// Levels for single values, keyed per enum type by the value's Int64 number, so enum
        /// members that share a number also share a level.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<long, LogLevel>> valueLevels = new Dictionary<Type, Dictionary<long, LogLevel>>();
        private static readonly Queue<Action> deferredCalls = new Queue<Action>();

        /// <summary>
        /// While this is null, every call writes at once on whatever thread made it.
        /// </summary>
        public static Thread MainThread { get; set; }

        #region Levels

        public static bool IsLogLevelEnabled<T>(LogLevel level, T category) where T : struct, IConvertible
        {
            // None never passes. Example: with the category at Warning (2), Error (1) passes
            // because 1 <= 2, and Info (3) fails. A category set to None (0) passes nothing.
            return level != LogLevel.None && level <= LevelOf(typeof(T), ToKey(category));
        }

        public static bool TryGetEnumType(string name, out Type enumType)
        {
            // Searches only the assembly Logger lives in, so the name must be the type's full
            // name. The false argument makes GetType return null instead of throwing when the type
            // isn't found.
            enumType = string.IsNullOrEmpty(name) ? null : typeof(Logger).Assembly.GetType(name, false);
            if (enumType != null && enumType.IsEnum)
                return true;
            enumType = null;
            return false;
        }

        /// <summary>The level a category value logs at, or null when the type is no enum or the value is not of it.</summary>
        public static LogLevel? GetLevel(Type enumType, Enum value)
        {
            if (!IsCategory(enumType, value))
                return null;
            // Convert.ToInt64 yields the same number ToKey gives for the generic call, so both
            // paths find the same entry.
            return LevelOf(enumType, Convert.ToInt64(value));
        }

        public static bool TrySetGlobalLevel(Type enumType, LogLevel level)
        {
            if (enumType == null || !enumType.IsEnum)
                return false;
            lock (sync)
            {
                globalLevels[enumType] = level;
                // A level for the whole category replaces the levels set for its values.
                valueLevels.Remove(enumType);
            }
            return true;
        }

        public static bool TrySetLevel(Type enumType, Enum value, LogLevel level)
        {
            if (!IsCategory(enumType, value))
                return false;
            lock (sync)
            {
                Dictionary<long, LogLevel> levels;
                // The inner table is created on the first value-level set for this enum type.
                if (!valueLevels.TryGetValue(enumType, out levels))
                    valueLevels[enumType] = levels = new Dictionary<long, LogLevel>();
                levels[Convert.ToInt64(value)] = level;
            }
            return true;
        }

        /// <summary>Every category back to DefaultLevel.</summary>
        public static void Reset()
        {
            lock (sync)
            {
                globalLevels.Clear();
                valueLevels.Clear();
            }
        }

        private static bool IsCategory(Type enumType, Enum value)
        {
            // Requires the exact enum type, so a value of another enum with the same number is
            // rejected.
            return enumType != null && enumType.IsEnum && value != null && value.GetType() == enumType;
        }

        private static long ToKey<T>(T category) where T : struct, IConvertible
        {
            // For an enum, this is its underlying number, the same key TrySetLevel stores under.
            return category.ToInt64(null);
        }

        private static LogLevel LevelOf(Type enumType, long value)
        {
            lock (sync)
            {
                Dictionary<long, LogLevel> levels;
                LogLevel level;
                // Example: GameLog set to Debug as a whole and one GameLog value set to Error.
                // That value logs at Error, and every other GameLog value logs at Debug.
                if (valueLevels.TryGetValue(enumType, out levels) && levels.TryGetValue(value, out level))
                    return level;
                if (globalLevels.TryGetValue(enumType, out level))
                    return level;
                return DefaultLevel;
            }
        }

        #endregion

        #region Writing

        /// <summary>Runs the calls queued by other threads; called once a frame on the main thread.</summary>
        public static void ProcessDeferredCalls()
        {
            // Takes one call per lock, so other threads can keep queueing while calls run. Calls
            // queued during the drain run in the same pass, and the loop ends only once the queue
            // is empty.
            while (true)
            {
                Action call;
                lock (sync)
                {
                    if (deferredCalls.Count == 0)
                        return;
                    call = deferredCalls.Dequeue();
                }
                call();
            }
        }

        private static void Write<T>(LogLevel level, T category, UnityEngine.Object context, Func<string> message) where T : struct, IConvertible
        {
            if (!IsLogLevelEnabled(level, category))
                return;
            // Read once, so the check and the branch both use the same value.
            var thread = MainThread;
            if (thread != null && thread != Thread.CurrentThread)
            {
                // The text is made now, so it shows the values as they were at the call.
                string text = message();
                lock (sync)
                    deferredCalls.Enqueue(() => Emit(level, category, context, text));
                return;
            }
            Emit(level, category, context, message());
        }

        private static void Emit<T>(LogLevel level, T category, UnityEngine.Object context, string text) where T : struct, IConvertible
        {
            // The prefix is the enum type's name and the value's ToString, which is the member
            // name, or its number when the value names no member.
            string line = "[" + typeof(T).Name + "." + category + "] " + text;
            switch (level)
            {
                case LogLevel.Error:
                    UnityEngine.Debug.LogError(line, context);
                    break;
                case LogLevel.Warning:
                    UnityEngine.Debug.LogWarning(line, context);
                    break;
                // Info and Debug both go to Debug.Log; only Error and Warning get their own Unity
                // calls.
                default:
                    UnityEngine.Debug.Log(line, context);
                    break;
            }
        }

        /// <summary>
        /// Joins the parts with no separator. Example: ("hp ", 5, null) gives "hp 5null", and a
        /// null array gives "null".
        /// </summary>
        private static string Concat(object[] parts)
        {
            if (parts == null)
                return "null";
            var builder = new StringBuilder();
            foreach (var part in parts)
                builder.Append(part == null ? "null" : part.ToString());
            return builder.ToString();
        }

        private static string Format(string format, object[] args)
        {
            // Without args the format is returned untouched, so braces in it are not parsed. With
            // args, it goes through string.Format.
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        #endregion

        #region Entry points

        public static void Error<T>(T category, params object[] message) where T : struct, IConvertible
        {
            // These take the same path as the Concat entry points, with the parts joined and not
            // formatted.
            Write(LogLevel.Error, category, null, () => Concat(message));
        }

        public static void Warning<T>(T category, params object[] message) where T : struct, IConvertible
        {
            Write(LogLevel.Warning, category, null, () => Concat(message));
        }

        public static void Info<T>(T category, params object[] message) where T : struct, IConvertible
        {
            Write(LogLevel.Info, category, null, () => Concat(message));
        }

        public static void Debug<T>(T category, params object[] message) where T : struct, IConvertible
        {
            Write(LogLevel.Debug, category, null, () => Concat(message));
        }

        public static void ErrorConcat<T>(T category, params object[] parts) where T : struct, IConvertible
        {
            Write(LogLevel.Error, category, null, () => Concat(parts));
        }

        public static void WarningConcat<T>(T category, params object[] parts) where T : struct, IConvertible
        {
            Write(LogLevel.Warning, category, null, () => Concat(parts));
        }

        public static void InfoConcat<T>(T category, params object[] parts) where T : struct, IConvertible
        {
            Write(LogLevel.Info, category, null, () => Concat(parts));
        }

        public static void DebugConcat<T>(T category, params object[] parts) where T : struct, IConvertible
        {
            Write(LogLevel.Debug, category, null, () => Concat(parts));
        }

        /// <summary>
        /// Unity is given the context object, so the console entry links to it.
        /// </summary>
        public static void ErrorConcatWithExplicitContext<T>(UnityEngine.Object context, T category, params object[] parts) where T : struct, IConvertible
        {
            Write(LogLevel.Error, category, context, () => Concat(parts));
        }

        public static void WarningConcatWithExplicitContext<T>(UnityEngine.Object context, T category, params object[] parts) where T : struct, IConvertible
        {
            Write(LogLevel.Warning, category, context, () => Concat(parts));
        }

        public static void ErrorFormat<T>(T category, string format, params object[] args) where T : struct, IConvertible
        {
            // The format and args are captured and formatted only if the level passes.
            Write(LogLevel.Error, category, null, () => Format(format, args));
        }

        public static void WarningFormat<T>(T category, string format, params object[] args) where T : struct, IConvertible
        {
            Write(LogLevel.Warning, category, null, () => Format(format, args));
        }

        public static void InfoFormat<T>(T category, string format, params object[] args) where T : struct, IConvertible
        {
            Write(LogLevel.Info, category, null, () => Format(format, args));
        }

        public static void DebugFormat<T>(T category, string format, params object[] args) where T : struct, IConvertible
        {
            Write(LogLevel.Debug, category, null, () => Format(format, args));
        }

        #endregion
    }
}

// Stand-in for the engine (UnityEngine): Debug: the log writes to stdout and reaches the callbacks registered with
// Application.RegisterLogCallback / logMessageReceived; the drawing helpers draw nothing.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public sealed class Debug
    {
        /// <summary>
        /// This stub always returns false. In Unity it is true in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write(LogType.Log, message, null);
        /// <summary>
        /// The context object is ignored in this stub. Unity keeps it with the message so the
        /// console can point at that object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message, null);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, null);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, null);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
            => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed", null);
        }
        public static void Assert(bool condition, string message)
        {
            if (!condition) Write(LogType.Assert, message, null);
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Log: Console.WriteLine(text); break;
                case LogType.Warning: Console.WriteLine("Warning: " + text); break;
                default: Console.WriteLine(type + ": " + text + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace)); break;
            }
            // Log and Warning pass an empty stack trace to the callbacks here. By default, Unity
            // gives a script stack trace for these too.
            if (stackTrace == null)
                stackTrace = type == LogType.Log || type == LogType.Warning ? "" : new StackTrace(2, true).ToString();
            Application.CallLogCallbacks(text, stackTrace, type);
        }
    }
}

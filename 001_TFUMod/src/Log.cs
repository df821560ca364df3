/*
 * Appends timestamped lines to one log file, tfu_server<Instance>.log on a server or
 * tfu_client.log on a client, and also echoes Info lines to the Unity log. The file name is fixed
 * on the first Info call, so Config must be loaded and IsServer set before anything is logged.
 */
using System;
using System.IO;
using UnityEngine;

namespace TFUMod {
    public static class Log {
        static readonly object gate = new object();
        static string path;

        public static void Info(string msg) {
            string line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg;
            try {
                lock (gate) {
                    // The path is computed once and cached, so later changes to IsServer or
                    // InstanceName do not move the log.
                    if (path == null) {
                        path = Path.Combine(Config.GameFolder, Config.IsServer ? "tfu_server" + Config.Instance + ".log" : "tfu_client.log");
                    }
                    File.AppendAllText(path, line + Environment.NewLine);
                }
            } catch { }
            // Runs outside the try block, so the message reaches the Unity log even when the file
            // write fails.
            Debug.Log("[TFUMod] " + msg);
        }

        // Only the log file, not the Unity log / console
        public static void FileOnly(string msg) {
            try {
                lock (gate) {
                    // Writes nothing until Info has run once and set the path.
                    if (path != null) {
                        File.AppendAllText(path, DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg + Environment.NewLine);
                    }
                }
            } catch { }
        }

        public static void Error(string msg, Exception e) {
            // A non-null exception is appended through its ToString, which includes its message
            // and stack trace.
            Info("ERROR " + msg + (e == null ? "" : ": " + e));
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TFUMod
{
	/// The client's own crash reports. A few seconds after start, what earlier sessions left behind
	/// is sent to the account server: crash folders holding error.log / crash.dmp that weren't sent
	/// yet, a previous session that didn't end properly (its session marker is still there), and
	/// error reports saved at quit. At most three reports go per start; the ones that couldn't be
	/// sent are tried again next time.
	///
	/// Sends nothing when SendCrashReports = false.
	public static class CrashReports
	{
		private const string Marker = "tfu_session.txt";
		private const string PendingDir = "tfu_reports";

		private static float startAt = -1;
		private static bool started, quitting;
		private static long logStartAt;
		public static int Errors;
		private static readonly Dictionary<string, int> errorKinds = new Dictionary<string, int>();

		public static void Counted(string message, LogType type)
		{
			if (type != LogType.Error && type != LogType.Exception && type != LogType.Assert) return;
			Errors++;
			// Only the first 200 distinct messages are tallied, each cut to 160 characters; Errors
			// still counts every one.
			if (errorKinds.Count < 200 && message != null)
			{
				string key = message.Length > 160 ? message.Substring(0, 160) : message;
				// A missing key leaves n at 0, so the first occurrence stores 1.
				int n; errorKinds.TryGetValue(key, out n);
				errorKinds[key] = n + 1;
			}
		}
		private static string Folder { get { return Config.GameFolder; } }

		public static void Tick()
		{
			if (started || Config.IsServer) return;
			// The first call only records the time; reports start 8 seconds of real time later,
			// and started keeps Begin to a single run.
			if (startAt < 0) { startAt = Time.realtimeSinceStartup; return; }
			if (Time.realtimeSinceStartup - startAt < 8) return;
			started = true;
			try { Begin(); }
			catch (Exception e) { Log.Error("crash reports", e); }
		}

		private static void Begin()
		{
			string marker = Path.Combine(Folder, Marker);
			string log = Path.Combine(Folder, "tfu_client.log");
			var reports = new List<Report>();
			bool send = Config.GetBool("SendCrashReports", true);

			// Whatever froze or crashed last time: it has to be read before the new session's
			// marker replaces the old one.
			long previousLogEnd = -1;
			if (File.Exists(marker))
			{
				// The marker holds "<log length>|<time>"; an unreadable or malformed marker leaves
				// previousLogEnd at -1, so no freeze report is made.
				try { long.TryParse(File.ReadAllText(marker).Trim().Split('|')[0], out previousLogEnd); }
				catch {}
			}
			// This session's own log starts where the file ends now.
			try { logStartAt = File.Exists(log) ? new FileInfo(log).Length : 0; }
			catch { logStartAt = 0; }
			// Written on every start, sending or not, so the next start can tell whether this
			// session reached Quit.
			try { File.WriteAllText(marker, logStartAt + "|" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")); }
			catch {}

			if (!send) return;

			// 1. crash folders holding an error report
			var folders = new List<string>();
			try
			{
				foreach (string d in Directory.GetDirectories(Folder))
				{
					string name = Path.GetFileName(d);
					// Only folders named like 2024-01-31_235959 count; Sort then Reverse puts the
					// newest first.
					if (!Regex.IsMatch(name, @"^\d{4}-\d{2}-\d{2}_\d{6}$")) continue;
					// The .tfu_sent file left by Done keeps a folder from being sent twice.
					if (File.Exists(Path.Combine(d, ".tfu_sent"))) continue;
					if (File.Exists(Path.Combine(d, "error.log")) || File.Exists(Path.Combine(d, "crash.dmp"))) folders.Add(d);
				}
			}
			catch {}
			folders.Sort();
			folders.Reverse();
			foreach (string d in folders)
			{
				if (reports.Count >= 3) break;
				Report r = new Report
				{
					Kind = "crash",
					Done = delegate
					{
						// Runs only once the server answered result=ok, or when the report ended
						// up with no files.
						try { File.WriteAllText(Path.Combine(d, ".tfu_sent"), DateTime.Now.ToString()); }
						catch {}
					}
				};
				foreach (string f in Directory.GetFiles(d)) r.Add(f);
				r.Summary = CrashSummary(Path.Combine(d, "error.log"));
				r.AddText("tfu_client_tail.log", Tail(log, -1, 300 * 1024));
				reports.Add(r);
			}

			// 2. The previous session froze (or was killed or the PC went off mid-game) - there's
			// no exception, so the log is all there is. When crash folders were found, those are
			// reported instead.
			if (previousLogEnd >= 0 && folders.Count == 0)
			{
				// Tail starts at the previous session's log start unless that part is over 600 KB,
				// in which case only the last 600 KB are used.
				Report r = new Report { Kind = "freeze", Summary = FreezeSummary(Tail(log, previousLogEnd, 600 * 1024)) };
				r.AddText("tfu_client_session.log", Tail(log, previousLogEnd, 600 * 1024));
				reports.Add(r);
			}

			// 3. Error reports earlier sessions saved at quit
			try
			{
				string pending = Path.Combine(Folder, PendingDir);
				if (Directory.Exists(pending))
					foreach (string d in Directory.GetDirectories(pending))
					{
						if (reports.Count >= 3) break;
						// A copy of the loop variable, so each delegate deletes its own folder.
						string dir = d;
						Report r = new Report
						{
							Kind = "errors",
							Done = delegate
							{
								try { Directory.Delete(dir, true); }
								catch {}
							}
						};
						foreach (string f in Directory.GetFiles(d))
						{
							// summary.txt becomes the report's summary field and is not uploaded
							// as a file.
							if (Path.GetFileName(f) == "summary.txt") { try { r.Summary = File.ReadAllText(f); } catch {} continue; }
							r.Add(f);
						}
						reports.Add(r);
					}
			}
			catch {}

			if (reports.Count == 0) return;
			Log.Info("Crash reports: sending " + reports.Count + " report(s) about earlier sessions ("
				+ string.Join(", ", reports.ConvertAll(x => x.Kind).ToArray()) + ")");
			ClientTools.Run(SendAll(reports));
		}

		/// A session with a serious amount of errors (CrashReportErrors) leaves its logs behind
		/// to be sent on the next start; the session marker is removed on a clean quit.
		public static void Quit()
		{
			// Quit before Begin has run does nothing, not even removing the marker, so an earlier
			// marker still counts as a freeze next start.
			if (quitting || Config.IsServer || !started) return;
			quitting = true;
			try
			{
				int limit = Config.GetInt("CrashReportErrors", 300);
				// Below the limit nothing is saved, but the marker below is still removed, which
				// marks the quit as clean.
				if (Errors < limit || !Config.GetBool("SendCrashReports", true)) return;

				string dir = Path.Combine(Path.Combine(Folder, PendingDir), DateTime.Now.ToString("yyyy-MM-dd_HHmmss"));
				Directory.CreateDirectory(dir);

				// Unity's own log goes along with this session's part of tfu_client.log.
				string unityLog = Path.Combine(Application.dataPath, "output_log.txt");
				if (File.Exists(unityLog)) File.WriteAllText(Path.Combine(dir, "output_log.txt"), Tail(unityLog, 0, 8 * 1024 * 1024));
				File.WriteAllText(Path.Combine(dir, "tfu_client_session.log"), Tail(Path.Combine(Folder, "tfu_client.log"), logStartAt, 2048 * 1024));

				string top = ""; int topN = 0;
				foreach (KeyValuePair<string, int> kv in errorKinds) if (kv.Value > topN) { topN = kv.Value; top = kv.Key; }
				File.WriteAllText(Path.Combine(dir, "summary.txt"), Errors + " errors in one session (map " + Application.loadedLevelName + "); most often (" + topN + "x): " + top);
				Log.Info("Crash reports: " + Errors + " errors this session - saved to send next time");
			}
			catch (Exception e) { Log.Error("crash report at quit", e); }
			// Runs even when saving failed, since the quit itself was clean.
			finally { try { File.Delete(Path.Combine(Folder, Marker)); } catch {} }
		}

		private static IEnumerator SendAll(List<Report> reports)
		{
			string player = LastPlayerName(), version = "";
			// The mod's build time stands in as the version: the DLL's last write time.
			try { var dll = typeof(CrashReports).Assembly; version = File.GetLastWriteTime(dll.Location).ToString("yyyy-MM-dd HH:mm"); }
			catch {}
			foreach (Report r in reports)
			{
				// An empty report is marked done without sending, so it isn't retried forever.
				if (r.Files.Count == 0) { if (r.Done != null) r.Done(); continue; }
				var form = new WWWForm();
				form.AddField("kind", r.Kind);
				// The server gets at most 300 characters of summary.
				form.AddField("summary", r.Summary.Length > 300 ? r.Summary.Substring(0, 300) : r.Summary);
				form.AddField("player", player);
				form.AddField("version", version);
				foreach (KeyValuePair<string, byte[]> f in r.Files) form.AddBinaryData("file", f.Value, f.Key, "application/octet-stream");
				string answer = null, err = null;
				var req = AccountClient.Post("/tfu/crash", form, 120f, delegate(string text, string error) { answer = text; err = error; });
				while (req.MoveNext()) yield return req.Current;
				// Anything but a result=ok answer leaves the report's files in place for the next
				// start.
				if (answer != null && answer.Contains("result=ok"))
				{
					Log.Info("Crash reports: sent the " + r.Kind + " report");
					if (r.Done != null) r.Done();
				}
				else Log.Info("Crash reports: could not send the " + r.Kind + " report (" + (err ?? answer) + ") - trying again next start");
			}
		}

		// Ionic.Zip is looked up by reflection; without it, files go up uncompressed.
		private static System.Reflection.MethodInfo mCompress;
		private static bool lookedZip;

		private static byte[] Gzip(byte[] data)
		{
			try
			{
				if (!lookedZip)
				{
					lookedZip = true;
					Type t = Type.GetType("Ionic.Zlib.GZipStream, Ionic.Zip.Reduced");
					if (t != null) mCompress = t.GetMethod("CompressBuffer", new Type[] { typeof(byte[]) });
				}
				// Null means not compressed; callers then send the raw bytes under the plain name.
				return mCompress != null ? (byte[])mCompress.Invoke(null, new object[] { data }) : null;
			}
			catch { return null; }
		}

		// ------------------------------------------------------------------ files

		private static string Tail(string path, long from, int max)
		{
			try
			{
				if (!File.Exists(path)) return "";
				using (FileStream s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					long end = s.Length;
					// From a negative start, or a span longer than max, only the last max bytes
					// are read; e.g. end 1000, from 100, max 500 reads bytes 500-999. A start past
					// the end reads nothing.
					long start = from < 0 || end - from > max ? Math.Max(0, end - max) : Math.Min(from, end);
					s.Seek(start, SeekOrigin.Begin);
					byte[] bytes = new byte[end - start];
					int read = 0;
					// Stops early if the file shrank while reading; only the bytes read are
					// decoded.
					while (read < bytes.Length) { int n = s.Read(bytes, read, bytes.Length - read); if (n <= 0) break; read += n; }
					return Encoding.UTF8.GetString(bytes, 0, read);
				}
			}
			catch { return ""; }
		}

		private static string CrashSummary(string errorLog)
		{
			// The first line naming a cause, an access violation or out of memory becomes the
			// summary, cut to 250 characters.
			foreach (string line in Tail(errorLog, 0, 64 * 1024).Split('\n'))
			{
				string l = line.Trim();
				if (l.IndexOf("caused", StringComparison.OrdinalIgnoreCase) >= 0 || l.IndexOf("Access Violation", StringComparison.OrdinalIgnoreCase) >= 0 || l.IndexOf("out of memory", StringComparison.OrdinalIgnoreCase) >= 0)
					return l.Length > 250 ? l.Substring(0, 250) : l;
			}
			return "crash";
		}

		private static string FreezeSummary(string session)
		{
			// The last FREEZE: line wins, up to its line end or the end of the text.
			int i = session.LastIndexOf("FREEZE:", StringComparison.Ordinal);
			if (i >= 0)
			{
				int end = session.IndexOf('\n', i);
				string line = session.Substring(i, (end > i ? end : session.Length) - i).Trim();
				return line.Length > 250 ? line.Substring(0, 250) : line;
			}
			return "the game didn't close properly (killed, froze or the PC turned off)";
		}

		private static string LastPlayerName()
		{
			string log = Tail(Path.Combine(Folder, "tfu_client.log"), -1, 2 * 1024 * 1024);
			// The last login in the newest 2 MB of the log gives the name; empty when none.
			MatchCollection m = Regex.Matches(log, "Account login OK: '([^']*)'");
			return m.Count > 0 ? m[m.Count - 1].Groups[1].Value : "";
		}

		// ------------------------------------------------------------------ one report

		private class Report
		{
			public string Kind;
			public string Summary = "";
			public readonly List<KeyValuePair<string, byte[]>> Files = new List<KeyValuePair<string, byte[]>>();
			public Action Done;

			public Report() {}

			/// A whole file: memory dumps as they are, everything else gzipped if possible.
			public void Add(string path)
			{
				try
				{
					FileInfo fi = new FileInfo(path);
					// Empty files and dot-files such as the .tfu_sent marker are skipped.
					if (!fi.Exists || fi.Length == 0 || fi.Name.StartsWith(".")) return;
					if (fi.Extension.ToLowerInvariant() == ".dmp")
					{
						// a memory dump: only ones up to 15 MB are sent
						if (fi.Length > 15 * 1024 * 1024) return;
						Files.Add(new KeyValuePair<string, byte[]>(fi.Name, File.ReadAllBytes(path)));
						return;
					}
					byte[] data = fi.Length > 8 * 1024 * 1024
						? Encoding.UTF8.GetBytes(Tail(path, 0, 8 * 1024 * 1024))	// a huge log: only its tail goes
						: File.ReadAllBytes(path);
					AddBytes(fi.Name, data);
				}
				catch {}
			}

			public void AddText(string name, string text)
			{
				if (string.IsNullOrEmpty(text)) return;
				AddBytes(name, Encoding.UTF8.GetBytes(text));
			}

			private void AddBytes(string name, byte[] data)
			{
				byte[] z = Gzip(data);
				// Compressed copies get ".gz" added to their name so the server can tell them
				// apart.
				if (z != null) Files.Add(new KeyValuePair<string, byte[]>(name + ".gz", z));
				else Files.Add(new KeyValuePair<string, byte[]>(name, data));
			}
		}
	}
}

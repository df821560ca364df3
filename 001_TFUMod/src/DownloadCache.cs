using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

namespace TFUMod
{
	/// Keeps the game's bundle downloads for next time. The content server lists every bundle with
	/// its current id (/tfu/manifest); a bundle the game asks for that is already kept under that id
	/// is loaded from disk, otherwise the game's own download goes ahead and a copy is fetched in
	/// the background for the next session. Any doubt and the game's own download goes ahead,
	/// exactly as it would without the mod.
	///
	/// Files live under tfu_cache\<ver>\<name>__<id>.unity3d next to the game. ver is the server's
	/// version number and <name> is the bundle's name in the server's list. A file only exists once
	/// it has downloaded completely, and the id in its name is the whole check.
	public class DownloadCache : MonoBehaviour
	{
		private static DownloadCache instance;

		public static bool Enabled { get { return !Config.IsServer && Config.GetBool("DownloadCache", true); } }

		private static string Folder { get { return Path.Combine(Config.GameFolder, "tfu_cache"); } }

		// ------------------------------------------------------------------- called by BundleDownloads

		public static WWW Open(string url)
		{
			WWW www = OpenInner(url);
			DownloadOverlay.Track(www != null ? www.url : url, www);
			return www;
		}

		private static WWW OpenInner(string url)
		{
			if (!Enabled) return new WWW(url);
			try
			{
				string name; int ver;
				if (!Parse(url, out name, out ver)) return new WWW(url);
				// Also starts the manifest fetch on the first bundle request; until it arrives
				// every bundle goes through the network.
				EnsureRunning(url);
				if (manifest == null && manifestWww != null && manifestWww.isDone) ReadManifest();

				string id;
				// A kept copy is used only when the manifest's current id matches the one in its
				// file name.
				if (manifest != null && manifest.TryGetValue(name, out id) && File.Exists(FileFor(ver, name, id)))
				{
					hits++;
					// Backslashes become forward slashes for the file URL.
					return new WWW("file:///" + FileFor(ver, name, id).Replace('\\', '/'));
				}
				downloads++;
				// Not there yet: download it for next time, in the background, while this
				// session's own download goes ahead exactly as it would do anyway.
				if (queued.Add(name + "/" + ver)) waiting.Enqueue(new Pending { url = url, name = name, ver = ver });
				return new WWW(url);
			}
			catch (Exception e)
			{
				Log.Error("download cache", e);
				return new WWW(url);
			}
		}

		// ------------------------------------------------------------------ Unity's own cache
		//
		// Bundles can also be loaded through Unity's WWW cache (LoadFromCacheOrDownload). A bundle
		// our copy holds under its id is loaded into that cache from the copy (a file:// URL),
		// anything else from the content server.

		public static bool UseUnityCache { get { return !Config.IsServer && !unityCacheOff && Config.GetBool("UnityCache", true); } }

		/// Raises the size Unity's cache may grow to (UnityCacheGB) and logs how full it is.
		public static bool Authorize(string name, string domain, long size, int expiration, string signature)
		{
			if (Config.IsServer) return true;
			try
			{
				// At least 1 GB; the default 12 GB is 12 * 1024^3 bytes. The limit is only raised,
				// never lowered.
				long wanted = (long)(Mathf.Max(1f, Config.GetFloat("UnityCacheGB", 12f)) * 1024 * 1024 * 1024);
				if (Caching.maximumAvailableDiskSpace < wanted) Caching.maximumAvailableDiskSpace = wanted;
				Log.Info("Unity's content cache: " + (Caching.enabled ? "on" : "OFF") + (Caching.ready ? "" : " (not ready yet)")
					+ ", " + (Caching.spaceOccupied / (1024 * 1024)) + " MB used of " + (Caching.maximumAvailableDiskSpace / (1024 * 1024))
					+ " MB" + (UseUnityCache ? "" : " - not used (UnityCache = false)"));
			}
			catch (Exception e) { Log.Error("unity cache", e); }
			// Always true: this never blocks the game's cache use.
			return true;
		}

		/// Opens a .unity3d through Unity's WWW cache: straight from its disk copy if it's there,
		/// from our own copy or the content server otherwise. Falls back to Open when the cache
		/// can't be used.
		public static WWW OpenCached(string url, int version, uint crc)
		{
			if (!UseUnityCache) return Open(url);
			WWW www = null;
			bool fill = false;
			try
			{
				string name; int ver;
				if (!Parse(url, out name, out ver) || plainOnly.Contains(name)
					|| !Caching.enabled || !Caching.ready) return Open(url);
				EnsureRunning(url);
				if (manifest == null && manifestWww != null && manifestWww.isDone) ReadManifest();

				string id = null;
				if (manifest != null) manifest.TryGetValue(name, out id);
				else if (!manifestFailed) return Open(url);
				int cv = id != null ? CacheVersion(version, id) : version;

				string load = url;
				if (id != null)
				{
					string mine = FileFor(ver, name, id);
					if (File.Exists(mine)) load = "file:///" + mine.Replace('\\', '/');
				}
				if (Caching.IsVersionCached(load, cv)) cacheFromDisk++;
				else { cacheFills++; fill = !load.StartsWith("file:", StringComparison.OrdinalIgnoreCase); }  // our copies are read from disk anyway
				// A crc of 0 skips Unity's crc check; the id-based version alone decides whether
				// the cached entry fits.
				www = WWW.LoadFromCacheOrDownload(load, cv, 0u);
				cachedNames.Add(name);
				if (!cacheAnnounced)
				{
					cacheAnnounced = true;
					Log.Info("Content files load through Unity's own cache now (like the original game) - only what's in use is kept in memory");
				}
			}
			catch (Exception e) { Log.Error("unity cache", e); www = null; }
			if (www == null) return Open(url);	// Unity's cache refused this file - plain copy instead
			if (fill) DownloadOverlay.Track(url, www);
			return www;
		}

		public static void Failed(string name, string error)
		{
			// A bundle that Unity's cache fails to load is loaded plain for the rest of the session;
			// too many failures turn the cache off altogether.
			if (name == null || !cachedNames.Remove(name)) return;
			plainOnly.Add(name);
			cacheFailures++;
			if (cacheFailures <= 5) Log.Info("Unity's content cache couldn't load '" + name + "' (" + (error ?? "?") + ") - loading it the plain way instead");
			// The limit is at least 1; the default 10 turns the cache off after the tenth failure.
			if (!unityCacheOff && cacheFailures >= Math.Max(1, Config.GetInt("UnityCacheMaxFailures", 10)))
			{
				unityCacheOff = true;
				Log.Info("Unity's content cache failed " + cacheFailures + " times - not used for the rest of this session");
			}
		}

		/// Logs the folders of Unity's WebPlayer cache written in the last two hours.
		private static void LogCacheFolder()
		{
			try
			{
				string user = System.Environment.GetEnvironmentVariable("USERPROFILE") ?? "";
				string dir = Path.Combine(user, Path.Combine("AppData", Path.Combine("LocalLow", Path.Combine("Unity", Path.Combine("WebPlayer", "Cache")))));
				if (!Directory.Exists(dir)) { Log.Info("Unity's cache folder: not in " + dir); return; }
				var slots = new List<string>();
				foreach (string d in Directory.GetDirectories(dir))
					if ((DateTime.Now - Directory.GetLastWriteTime(d)).TotalHours < 2) slots.Add(d);
				Log.Info("Unity's cache folder: " + (slots.Count > 0 ? string.Join(", ", slots.ToArray()) : "(nothing written under " + dir + " yet)")
					+ " - " + (Caching.spaceOccupied / (1024 * 1024)) + " MB used");
			}
			catch (Exception e) { Log.Info("Unity's cache folder: couldn't look (" + e.Message + ")"); }
		}

		/// A cache version built from the server's version number and the bundle's id - a new
		/// version (number or id) is a different cache entry. Always positive.
		private static int CacheVersion(int version, string id)
		{
			uint h = 2166136261u;
			string s = version + ":" + id;
			// 32-bit FNV-1a over "version:id", wrapping on overflow as C# does by default.
			for (int i = 0; i < s.Length; i++) { h = (h ^ s[i]) * 16777619u; }
			// The sign bit is masked off and 0 is mapped to 1, so the result is always positive
			// and never 0.
			int v = (int)(h & 0x7fffffff);
			return v != 0 ? v : 1;
		}

		// ------------------------------------------------------------------ cache copies

		/// .../<ver>/<name>.unity3d[?query] -> ver, name
		private static bool Parse(string url, out string name, out int ver)
		{
			name = null; ver = 0;
			string path = url;
			int q = path.IndexOf('?');
			if (q >= 0) path = path.Substring(0, q);
			// The query is dropped first so "x.unity3d?v=2" still matches.
			if (!path.EndsWith(".unity3d", StringComparison.OrdinalIgnoreCase)) return false;
			string[] bits = path.Split('/');
			if (bits.Length < 2) return false;
			name = Uri.UnescapeDataString(bits[bits.Length - 1]);
			name = name.Substring(0, name.Length - ".unity3d".Length);
			// The folder right before the file must be a number; "/12/foo.unity3d" gives ver 12,
			// name foo.
			return int.TryParse(bits[bits.Length - 2], out ver) && name.Length > 0;
		}

		/// The kept copy of a bundle, or null when name or id can't make a plain file name in the version's folder.
		private static string FileFor(int ver, string name, string id)
		{
			if (name == null || id == null) return null;
			string leaf = name + "__" + id + ".unity3d";
			// A manifest id containing path characters would let the file land outside the version
			// folder; such entries get no copy.
			if (leaf.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || leaf.IndexOf('/') >= 0 || leaf.IndexOf('\\') >= 0) return null;
			return Path.Combine(Path.Combine(Folder, ver.ToString()), leaf);
		}

		// ------------------------------------------------------------------ background fetch

		private class Pending
		{
			public WWW www;
			public string url, name;
			public int ver;
		}

		private static void EnsureRunning(string url)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("TFU download cache");
				UnityEngine.Object.DontDestroyOnLoad(go);
				instance = go.AddComponent<DownloadCache>();
			}
			if (manifestWww == null && !manifestFailed)
			{
				int slash = url.LastIndexOf('/');
				// Goes up two slashes: ".../12/foo.unity3d" gives "..." + "/tfu/manifest". Without
				// two slashes the manifest is given up for the session.
				slash = slash > 0 ? url.LastIndexOf('/', slash - 1) : -1;
				if (slash <= 0) { manifestFailed = true; return; }
				manifestWww = new WWW(url.Substring(0, slash) + "/tfu/manifest");
			}
		}

		private static void ReadManifest()
		{
			if (manifest != null || manifestWww == null || !manifestWww.isDone) return;
			if (!String.IsNullOrEmpty(manifestWww.error))
			{
				manifestFailed = true;
				Log.Info("Download cache off this time: the content server has no /tfu/manifest (" + manifestWww.error + ") - update cdn_server.py on the host");
				manifestWww = null;
				return;
			}
			var m = new Dictionary<string, string>();
			foreach (string line in manifestWww.text.Split('\n'))
			{
				int sp = line.IndexOf(' ');
				// Each line is "<name> <id>"; lines without a space or starting with one are
				// ignored, and a later duplicate name wins.
				if (sp > 0) m[line.Substring(0, sp)] = line.Substring(sp + 1).Trim();
			}
			manifest = m;
			Log.Info("Download cache: " + m.Count + " bundles listed by the content server, keeping copies in " + Folder);
		}

		private void Update()
		{
			// Once the manifest failed, queued fetches are dropped for good so nothing downloads
			// in the background.
			if (manifest == null) { ReadManifest(); if (manifest == null) { if (manifestFailed) { pending.Clear(); waiting.Clear(); } return; } }

			// start a few fetches at a time (DownloadCacheParallel)
			int parallel = Mathf.Clamp(Config.GetInt("DownloadCacheParallel", 2), 1, 8);
			while (pending.Count < parallel && waiting.Count > 0)
			{
				Pending p = waiting.Dequeue();
				string id;
				if (!manifest.TryGetValue(p.name, out id) || FileFor(p.ver, p.name, id) == null || File.Exists(FileFor(p.ver, p.name, id))) continue;	// not listed, or kept from an earlier session
				p.www = new WWW(p.url);
				pending.Add(p);
			}
			// Backwards, so RemoveAt doesn't skip entries.
			for (int i = pending.Count - 1; i >= 0; i--)
			{
				Pending p = pending[i];
				bool done;
				// A request that throws on isDone is dropped without saving.
				try { done = p.www.isDone; } catch { pending.RemoveAt(i); continue; }
				if (!done) continue;
				pending.RemoveAt(i);
				Save(p);
				try { p.www.Dispose(); } catch {}
			}

			// Logged once, on a frame divisible by 1800, once anything was loaded.
			if (Time.frameCount % 1800 == 0 && hits + downloads + cacheFromDisk + cacheFills > 0 && !reported)
			{
				reported = true;
				Log.Info("Download cache: " + hits + " loaded from disk, " + downloads + " downloaded, " + saved + " kept for next time"
					+ (cacheFromDisk + cacheFills > 0 ? "; Unity's cache: " + cacheFromDisk + " already there, " + cacheFills + " unpacked into it" : ""));
				if (cacheFromDisk + cacheFills > 0) LogCacheFolder();
			}
		}

		private static void Save(Pending p)
		{
			string id;
			// The id is read again on save, so the file is named after the manifest's id.
			if (!manifest.TryGetValue(p.name, out id)) return;
			byte[] data;
			try
			{
				if (!String.IsNullOrEmpty(p.www.error)) return;
				data = p.www.bytes;
			}
			catch (ObjectDisposedException) { return; }	// the cache stopped with the session
			catch (Exception e)
			{
				if (Interlocked.Increment(ref saveErrors) <= 5) Log.Info("download cache: couldn't keep " + p.name + ": " + e.Message);
				return;
			}
			// Fewer than 16 bytes is not taken as a bundle and isn't kept.
			if (data == null || data.Length < 16) return;

			string file = FileFor(p.ver, p.name, id);
			if (file == null) return;
			string name = p.name;
			// Disk writes run off the main thread; counters there use Interlocked.
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					string dir = Path.GetDirectoryName(file);
					Directory.CreateDirectory(dir);
					// Only one id per bundle and version stays on disk.
					foreach (string old in Directory.GetFiles(dir, name + "__*.unity3d"))
						if (old != file) { try { File.Delete(old); } catch {} }	// an older id of the same bundle
					string part = file + ".part";
					// Written as .part first and moved into place, so a file under the final name
					// is always complete; the id is its only check.
					File.WriteAllBytes(part, data);
					if (File.Exists(file)) File.Delete(file);
					File.Move(part, file);
					Interlocked.Increment(ref saved);
				}
				catch (Exception e)
				{
					if (Interlocked.Increment(ref saveErrors) <= 5) Log.Info("download cache: couldn't keep " + name + ": " + e.Message);
				}
			});
		}

		private static readonly HashSet<string> cachedNames = new HashSet<string>();
		private static readonly HashSet<string> plainOnly = new HashSet<string>();
		private static bool unityCacheOff, cacheAnnounced;
		private static int cacheFromDisk, cacheFills, cacheFailures, saveErrors;

		private static WWW manifestWww;
		private static Dictionary<string, string> manifest;
		private static bool manifestFailed, reported;
		private static int hits, downloads, saved;

		private static readonly List<Pending> pending = new List<Pending>();
		private static readonly Queue<Pending> waiting = new Queue<Pending>();
		private static readonly HashSet<string> queued = new HashSet<string>();
	}
}

/*
 * Loads one listed bundle twice and one unlisted bundle once through SharedBundle's private
 * Initialise, then checks the results against the content server's request log. The first load
 * must leave a byte-identical copy in the cache folder, and the second must finish without a new
 * request. With BundleMaxAttempts set to 2, the missing bundle must fail after exactly two
 * requests. NewSession clears DownloadCache's static manifest state before and after the test, so
 * the manifest written here is read and not kept afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ContentCacheTests
{
    // Content download and cache (SharedBundle -> Hooks.OpenBundleCached/OpenBundle -> DownloadCache, Hooks.BundleRetry)
    [Fact]
    public void AListedBundleIsKeptAndLoadedFromTheCacheAndAMissingOneIsAskedForAtMostBundleMaxAttemptsTimes()
    {
        Assert.NotNull(TestGame.Folder);
        // A random suffix keeps the name apart from bundles, cached files and logged requests of
        // earlier runs.
        string name = "cachetest" + Guid.NewGuid().ToString("N").Substring(0, 8), missing = name + "_missing";
        string served = Path.Combine(TestGame.Content.Folder, "0", name + ".unity3d");
        string manifest = Path.Combine(TestGame.Content.Folder, "tfu", "manifest");
        // The cached copy is expected as name plus "__" plus the manifest's id, so the manifest
        // line "name id1" gives name__id1.unity3d.
        string kept = Path.Combine(TestGame.Folder, "tfu_cache", "0", name + "__id1.unity3d");
        // Saved so the finally block can restore the setting; an unset setting comes back as "".
        string attempts = TFUMod.Config.Get("BundleMaxAttempts", "");
        Directory.CreateDirectory(Path.GetDirectoryName(served));
        Directory.CreateDirectory(Path.GetDirectoryName(manifest));
        // Known contents, bytes 0 to 63, so the cached copy can be compared byte for byte.
        File.WriteAllBytes(served, Enumerable.Range(0, 64).Select(i => (byte)i).ToArray());
        File.WriteAllText(manifest, name + " id1\n");
        SharedBundle first = null, second = null, gone = null;
        NewSession();
        try
        {
            first = Load(name, 0);
            Assert.True(EngineHost.RunUntil(() => Done(first) && File.Exists(kept), 10));
            Assert.Null(Error(first));
            Assert.Equal(File.ReadAllBytes(served), File.ReadAllBytes(kept));
            // The request count after the first load is the baseline for the second load.
            int asked = Asked(name, 0);

            second = Load(name, 0);
            Assert.True(EngineHost.RunUntil(() => Done(second), 10));
            Assert.Null(Error(second));
            Assert.Equal(asked, Asked(name, 0));   // the kept file was read, the server was not asked

            TestGame.Setting("BundleMaxAttempts", "2");
            gone = Load(missing, 7);
            Assert.True(EngineHost.RunUntil(() => Done(gone), 10));
            Assert.NotNull(Error(gone));
            // A condition that is never true runs a full second of frames, so any extra retry
            // would be logged before counting.
            EngineHost.RunUntil(() => false, 1);
            Assert.Equal(2, Asked(missing, 7));
        }
        finally
        {
            foreach (SharedBundle bundle in new[] { first, second, gone }) if (bundle != null) UnityEngine.Object.Destroy(bundle);
            // Destroy takes effect at frame end; this frame lets it happen before the files are
            // deleted.
            EngineHost.Frame();
            File.Delete(served);
            File.Delete(manifest);
            if (File.Exists(kept)) File.Delete(kept);
            TestGame.Setting("BundleMaxAttempts", attempts);
            NewSession();
        }
    }

    /// <summary>The download cache reads the manifest once a session: earlier bundle loads of the test run read it before this test's entry.</summary>
    static void NewSession()
    {
        foreach (string field in new[] { "manifestWww", "manifest", "manifestFailed" })
        {
            FieldInfo info = typeof(TFUMod.DownloadCache).GetField(field, BindingFlags.Static | BindingFlags.NonPublic);
            // Bool fields are reset to false, and all others to null.
            info.SetValue(null, info.FieldType == typeof(bool) ? (object)false : null);
        }
    }

    /// <summary>A shared bundle as BundleLoader makes one for an index entry (Initialise starts its download; version 0 is
    /// downloaded plain, another through Unity's cache).</summary>
    static SharedBundle Load(string name, int version)
    {
        SharedBundle bundle = ScriptableObject.CreateInstance<SharedBundle>();
        typeof(SharedBundle).GetMethod("Initialise", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(bundle, new object[] { name, version, 0, false, null, null, null });
        return bundle;
    }

    static bool Done(SharedBundle bundle)
    {
        string error;
        return bundle.BundleIsDone(out error);
    }

    static string Error(SharedBundle bundle)
    {
        string error;
        bundle.BundleIsDone(out error);
        return error;
    }

    static int Asked(string name, int version)
    {
        // Counts requests whose path ends in /version/name.unity3d, e.g.
        // "/7/cachetestab12cd34_missing.unity3d".
        lock (TestGame.Content.Asked) return TestGame.Content.Asked.Count(p => p.EndsWith("/" + version + "/" + name + ".unity3d"));
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Logger = Logging.Logger;

/// <summary>
/// The main entry point to bundle handling code.
/// </summary>
public class BundleLoader : MonoBehaviour {
	/// <summary>
	/// Per-user Bundles live in the bundles map.  Shared bundles are keyed by name only, and the
	/// index itself is the shared bundle named "_Index".
	/// </summary>
	public static IDownloadFailureHooks downloadFailureHooks;

	/// <summary>
	/// The fallback logs an error and returns an instance with zero fields, so loading can continue
	/// without a provider.
	/// </summary>
	public static System.Func<BundleIndexVersion> bundleIndexVersionProvider = delegate() {
		Logger.Error(GameEngineLog.BUNDLING, "BundleLoader: No bundleIndexVersionProvider provided for current platform!");
		return ScriptableObject.CreateInstance<BundleIndexVersion>();
	};

	/// <summary>
	/// Compared by reference, so that destroyed Unity objects, which compare equal to null, can
	/// still be found and removed.
	/// </summary>
	internal HashSet<SharedBundle> sharedBundlesCurrentlyLoadingSomething = new HashSet<SharedBundle>(new ReferenceComparer<SharedBundle>());
	internal List<Bundle.SceneRequest> currentSceneRequests = new List<Bundle.SceneRequest>();

	private static BundleIndex rawIndex;
	private static Dictionary<string, BundleIndexEntry> index;

	private static BundleLoader cachedInstance;
	private static Dictionary<string, SharedBundle> sharedBundles = new Dictionary<string, SharedBundle>();

	private Dictionary<UserAndBundleName, Bundle> bundles = new Dictionary<UserAndBundleName, Bundle>();

	/// <summary>
	/// Adds/updates the SharedBundle in sharedBundles and marks it as loading something if it hasn't finished its requests.
	/// </summary>
	internal static void Relist(SharedBundle bundle) {
		sharedBundles[bundle.bundleName] = bundle;
		// A bundle that still has unfinished requests is added to the set that Update keeps
		// polling.
		if (!bundle.FinishCurrentRequests()) {
			instance.sharedBundlesCurrentlyLoadingSomething.Add(bundle);
		}
	}

	/// <summary>
	/// Called by explicit unload calls.  Removes the Bundle instance from BundleLoader.instance.bundles if the Bundle was
	/// destroyed, or adds it to bundles otherwise.
	/// </summary>
	internal static void Relist(Bundle bundle) {
		if (bundle != null) {
			// Key for the entry added or replaced when the bundle is still alive.
			instance.bundles[new UserAndBundleName(bundle.User, bundle.BundleName)] = bundle;
		} else {
			instance.bundles.Remove(new UserAndBundleName(bundle.User, bundle.BundleName));
		}
	}

	/// <summary>
	/// Starts loading the bundle with the given name for the given user.  A user may load a given bundle only once at a time.
	/// </summary>
	public static Bundle LoadAsync(Object user, string bundleName, int priority) {
		return LoadAsync<PackedBundle>(user, bundleName, priority);
	}

	/// <summary>
	/// A version of LoadAsync that lets a subclass be specified.
	/// </summary>
	public static T LoadAsync<T>(Object user, string bundleName, int priority) where T : Bundle, new() {
		// A user is required because a null user makes UnloadUnusedCoroutine destroy the Bundle.
		// The key's hash also calls into the user object.
		if (user == null) throw new System.NullReferenceException("You must supply a valid user object when loading a bundle.");
		if (bundleName == null) throw new System.NullReferenceException("bundleName is null!");
		
		// Just internally use underscores instead of slashes.
		bundleName = bundleName.Replace('/', '_');

		var userAndBundleName = new UserAndBundleName(user, bundleName);

		Bundle existingBundle;
		// An entry whose Bundle was destroyed doesn't block a new load for the same user and name.
		if (instance.bundles.TryGetValue(userAndBundleName, out existingBundle) && existingBundle != null) {
			throw new System.InvalidOperationException("User \"" + user + "\" doesn't need to load bundle \"" + bundleName + "\" twice!");
		}

		T ret;
		instance.bundles[userAndBundleName] = ret = ScriptableObject.CreateInstance<T>();
		ret.Initialise(user, bundleName, priority);
		return ret;
	}

	private static void PrepareIndex() {
		string error;
		if (!IndexIsDone(out error)) error = "Please wait for IndexIsDone!";
		if (error != null) {
			Logger.Error(GameEngineLog.BUNDLING, error);
			return;
		}
		// Built only once, on the first call after the raw index exists.
		if (index == null) {
			index = new Dictionary<string, BundleIndexEntry>();
			foreach (var entry in rawIndex.entries) {
				index[entry.name] = entry;
			}
		}
	}

	public static bool IndexContainsBundle(string bundleName) {
		bundleName = bundleName.Replace('/', '_');
		PrepareIndex();
		// index stays null until the raw index has finished loading, so this returns false instead
		// of throwing.
		return index != null && index.ContainsKey(bundleName);
	}

	/// <summary>
	/// Returns a reference to a unique shared Bundle instance for the index entry at the given position.  It may be in the
	/// middle of loading.
	/// </summary>
	internal static SharedBundle GetSharedBundle_DoesntUpdateUsers(int index) {
		BundleIndexEntry entry = rawIndex.entries[index];
		string bundleName = entry.name;

		return GetSharedBundle_DoesntUpdateUsers(bundleName, entry);
	}

	/// <summary>
	/// See docs for GetSharedBundle_DoesntUpdateUsers(int).  Returns null if the bundle isn't found in the index.
	/// </summary>
	internal static SharedBundle GetSharedBundle_DoesntUpdateUsers(string bundleName, out string errorMessage) {
		PrepareIndex();
		BundleIndexEntry entry;
		if (!index.TryGetValue(bundleName, out entry)) {
			errorMessage = "Bundle \"" + bundleName + "\" not found in index!";
			return null;
		}
		errorMessage = null;

		return GetSharedBundle_DoesntUpdateUsers(bundleName, entry);
	}

	private static SharedBundle GetSharedBundle_DoesntUpdateUsers(string bundleName, BundleIndexEntry entry) {
		SharedBundle ret;
		// Also recreates an entry whose SharedBundle was destroyed.  A new shared bundle is polled
		// by Update until its requests finish.
		if (!sharedBundles.TryGetValue(bundleName, out ret) || ret == null) {
			sharedBundles[bundleName] = ret = ScriptableObject.CreateInstance<SharedBundle>();
			ret.Initialise(bundleName, entry.version, entry.crc, entry.isSceneBundle, entry.contents, entry.clipIs3D, entry.deps);
			instance.sharedBundlesCurrentlyLoadingSomething.Add(ret);
		}
		return ret;
	}

	/// <summary>
	/// Unloads any loaded Bundle instances that aren't being used anymore, unloads unused assets, and then unloads shared
	/// bundles that have no users and don't need to stay loaded.
	/// </summary>
	public static Coroutine UnloadUnusedAsync() {
		return instance.StartCoroutine(UnloadUnusedCoroutine());
	}

	private static IEnumerator UnloadUnusedCoroutine() {
		// First unload Bundles that don't have users anymore.
		foreach (var entry in instance.bundles.ToArray()) {
			var bundle = entry.Value;
			if (bundle == null) {
				instance.bundles.Remove(entry.Key);
			} else if (bundle.User == null) {
				DestroyImmediate(bundle);
				instance.bundles.Remove(entry.Key);
			}
		}
		// Waits at maximum priority until Unity has released unreferenced assets.  Only after that
		// are shared bundle users checked.
		yield return Resources.UnloadUnusedAssets().SetPriority(int.MaxValue);
		System.GC.Collect();
		// Iterate through *all* shared Bundles and unload ones that can be unloaded.
		var sharedBundlesArray = sharedBundles.Values.ToArray();
		// Handling removing dependencies that were unloaded in the previous round is inside SharedBundle.
		HashSet<int> prunedRecentAssetUnloads = new HashSet<int>();
		foreach (SharedBundle sharedBundle in sharedBundlesArray) sharedBundle.PruneLoadedDependencyBundles(recentAssetUnloads, prunedRecentAssetUnloads);
		// Keeps only the IDs that PruneLoadedDependencyBundles added to the pruned set.
		recentAssetUnloads = prunedRecentAssetUnloads;
		// New unloads.
		foreach (SharedBundle sharedBundle in sharedBundlesArray) UnloadIfUnusedInternal(sharedBundle);
	}

	private static HashSet<int> recentAssetUnloads = new HashSet<int>();

	internal static void UnloadIfUnusedInternal(SharedBundle sharedBundle) {
		if (sharedBundle == null) {
			sharedBundles.Remove(sharedBundle.bundleName);
		} else if (!sharedBundle.HasUsers && !sharedBundle.MustStayLoaded) {
			DestroyImmediate(sharedBundle);
			sharedBundles.Remove(sharedBundle.bundleName);
			foreach (SharedBundle dependency in sharedBundle.dependenciesSoFar) {
				UnloadIfUnusedInternal(dependency);
			}
		}
	}

	internal static void HandleRecentUnloadsInternal() {
		if (BundleAggregate.someUnloaded) {
			foreach (var sharedBundle in sharedBundles.Values) {
				sharedBundle.DiscardFinishedRequests();
			}
			BundleAggregate.someUnloaded = false;
		}
	}

	/// <summary>
	/// Schedules the specified asset to have Resources.UnloadAsset called on it during the next update.
	/// </summary>
	public static void UnloadAsset(Object asset) {
		// Keyed by instance ID, so queuing the same asset twice unloads it only once.  The unload
		// happens at the end of the next Update.
		if (!ReferenceEquals(asset, null)) instance.queuedAssetUnloads[asset.GetInstanceID()] = asset;
	}

	/// <summary>
	/// Returns whether or not an asset with the specified instance ID was unloaded since it was last reported as reloaded
	/// through InternalOnAssetReloaded.
	/// </summary>
	public static bool AssetWasUnloaded(int instanceId) {
		return recentAssetUnloads.Contains(instanceId);
	}

	/// <summary>
	/// Returns whether or not an asset that was queued with UnloadAsset was actually unloaded.  If the asset was
	/// null, returns false.
	/// </summary>
	public static bool AssetWasUnloaded(Object asset) {
		return !ReferenceEquals(asset, null) && recentAssetUnloads.Contains(asset.GetInstanceID());
	}

	/// <summary>
	/// Removes the asset from the set of recently unloaded assets once it has been loaded again.
	/// </summary>
	internal static void InternalOnAssetReloaded(Object asset) {
		recentAssetUnloads.Remove(asset.GetInstanceID());
	}

	private Dictionary<int, Object> queuedAssetUnloads = new Dictionary<int, Object>();

	private void DoQueuedAssetUnloads() {
		foreach (var pair in queuedAssetUnloads) {
			Resources.UnloadAsset(pair.Value);
			// Recorded so that AssetWasUnloaded can report it until InternalOnAssetReloaded clears
			// the ID.
			recentAssetUnloads.Add(pair.Key);
		}
		queuedAssetUnloads.Clear();
	}

	private static SharedBundle IndexBundle {
		get {
			SharedBundle ret;
			if (!sharedBundles.TryGetValue("_Index", out ret) || ret == null) {
				sharedBundles["_Index"] = ret = ScriptableObject.CreateInstance<SharedBundle>();
				var version = bundleIndexVersionProvider();
				ret.Initialise("_Index", version.version, version.crc, false, null, null, null);
				// The index bundle is created with one user of version 0.
				ret.AddUser(0);
			}
			return ret;
		}
	}

	/// <summary>
	/// Registers a user of the index bundle.
	/// </summary>
	internal static void AddIndexUser(int version) {
		IndexBundle.AddUser(version);
	}

	/// <summary>
	/// Removes a user of the index bundle if it's currently loaded.
	/// </summary>
	internal static void RemoveIndexUser(int version) {
		SharedBundle ret;
		if (sharedBundles.TryGetValue("_Index", out ret) && ret != null) {
			ret.RemoveUser(version);
		}
	}

	private static void GetIndexVersionAndCrcIfRequired(out int version, out int crc) {
		version = crc = 0;
	}

	/// <summary>
	/// Do this once per client run before loading anything.
	/// </summary>
	public static bool IndexIsDone() {
		string error;
		return IndexIsDone(out error);
	}

	public static bool IndexIsDone(out string error) {
		error = null;
		if (rawIndex != null) return true;
		Object fileAsset;
		// Returns false while the index is still loading.  Once loading finished, true is returned
		// even on error, so callers must check error.
		if (!IndexBundle.PollLoadFile("_Index", false, out fileAsset, out error)) {
			return false;
		}
		if (error == null) {
			rawIndex = fileAsset as BundleIndex;
			if (rawIndex == null) {
				error = "Index asset has type " + fileAsset.GetType().CSharpName() + " instead of BundleIndex!";
			}
		}
		return true;
	}

	public static float IndexProgress {
		get {
			// Same 9 to 1 weighting as FileCombinedProgress.
			return (IndexBundle.BundleProgress * 9 + IndexBundle.FileInstantiateProgress("_Index")) / 10;
		}
	}

	internal static BundleLoader instance {
		get {
			if (cachedInstance == null) {
				var go = new GameObject("BundleLoader");
				// Created lazily and kept across scene loads so that polling never stops.
				DontDestroyOnLoad(go);
				cachedInstance = go.AddComponent<BundleLoader>();
			}
			return cachedInstance;
		}
	}

	private void Update() {
		// The discard of finished requests runs before any new request is polled this frame.
		HandleRecentUnloadsInternal();
		foreach (var pair in bundles) {
			// Bundles whose user is destroyed are skipped.  UnloadUnusedCoroutine removes them
			// later.
			if (pair.Key.user != null) {
				pair.Value.InternalUpdateUnfinishedRequests();
			}
		}
		// Iterates a copy, because finished bundles are removed while looping.
		foreach (var sharedBundle in sharedBundlesCurrentlyLoadingSomething.ToArray()) {
			if (sharedBundle == null || sharedBundle.FinishCurrentRequests()) {
				sharedBundlesCurrentlyLoadingSomething.Remove(sharedBundle);
			}
		}
		int outIndex = 0;
		// Compacts in place: each IsDone call also advances that request.
		for (int i = 0; i < currentSceneRequests.Count; i++) {
			var sceneRequest = currentSceneRequests[i];
			if (!sceneRequest.IsDone) {
				currentSceneRequests[outIndex++] = sceneRequest;
			}
		}
		currentSceneRequests.RemoveRange(outIndex, currentSceneRequests.Count - outIndex);
		// Runs last, so any asset queued during this frame's callbacks is unloaded in the same
		// frame.
		DoQueuedAssetUnloads();
	}

	public Bundle[] InternalAllBundles
	{
		get { return bundles.Values.ToArray(); }
	}
	
	public Dictionary<string, SharedBundle> InternalAllSharedBundles
	{
		get { return sharedBundles; }
	}

	// Dictionary key combining the user and the bundle name.
	private struct UserAndBundleName {
		public readonly Object user;
		public readonly string bundleName;
		public UserAndBundleName(Object _user, string _bundleName) {
			user = _user;
			bundleName = _bundleName;
		}
		public override int GetHashCode() {
			// Calls user.GetHashCode, so the key needs a non-null user.
			return user.GetHashCode() ^ bundleName.GetHashCode();
		}
		public override bool Equals(object obj) {
			UserAndBundleName that = (UserAndBundleName)obj;
			return user == that.user && bundleName == that.bundleName;
		}
	}
}

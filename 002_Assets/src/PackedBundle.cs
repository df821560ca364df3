/*
 * Serves the named assets and scenes of one bundle to a single user object. The assets come either
 * from a BuiltInBundleAsset found in Resources or from a SharedBundle that BundleLoader provides
 * once its index is done. SetSharedBundle resolves that source lazily on each query and stores an
 * unrecoverable lookup failure in permanentError, after which queries report done with that error.
 * Single-entry loads go through caches of assets and errors, and each entry this object touches
 * raises the shared bundle's preload count once, lowered again in OnDestroy. Calls that answer
 * "not done yet" stay pending, and InternalUpdateUnfinishedRequests polls them again until they
 * finish, then logs their errors against the caller's stack trace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using Logging;


public class PackedBundle : Bundle {
	/// <summary>
	/// One pending poll-style request. isActive keeps it in the re-poll set, and the stored trace,
	/// present only when a logging overload started the request, is where its late error gets
	/// reported.
	/// </summary>
	struct REQUEST_TO_FINISH {
		public bool isActive;
		public string originalStackTraceIfShouldLogErrors;

		/// <summary>
		/// A second activation keeps the first trace, so a logging wrapper's Activate(true)
		/// survives the Activate(false) of the overload it calls next. StackTrace(2, true) skips
		/// this method and the public method that called it, so the trace begins at that method's
		/// caller.
		/// </summary>
		public void Activate (bool shouldLogErrors) {
			isActive = true;
			if (shouldLogErrors  &&  originalStackTraceIfShouldLogErrors == null)
				originalStackTraceIfShouldLogErrors = new StackTrace(2, true).ToString();  // incl. file info
		}


		public void Reset () {
			isActive = false;
			originalStackTraceIfShouldLogErrors = null;
		}
	}


	/// <summary>
	/// A class rather than a struct, so Activate and Reset change the struct fields of the object
	/// held in the dictionary in place; a struct value read from a Dictionary would only be a copy.
	/// </summary>
	class RequestsToFinish {
		public REQUEST_TO_FINISH preloadFile, loadFileAsync, preloadScene;
	}


	/// <summary>
	/// Non-null only after Initialise2, which uses it to refuse a second initialisation.
	/// </summary>
	UnityEngine.Object user;
	string bundleName;
	/// <summary>
	/// SetSharedBundle fills in the source: builtInBundleAsset if Resources has one, otherwise
	/// sharedBundle, or permanentError when the index or bundle lookup fails. Most methods test
	/// them in that order.
	/// </summary>
	BuiltInBundleAsset builtInBundleAsset;
	SharedBundle sharedBundle;
	string permanentError;

	/// <summary>
	/// Pending whole-bundle requests, polled again by InternalUpdateUnfinishedRequests.
	/// </summary>
	RequestsToFinish requestsToFinishOnAllFiles = new RequestsToFinish();
	/// <summary>
	/// Pending requests keyed by entry name or scene path. An entry is dropped once none of its
	/// three requests is still active.
	/// </summary>
	Dictionary<string, RequestsToFinish> requestsToFinishByEntryName = new Dictionary<string, RequestsToFinish>();

	/// <summary>
	/// Finished shared-bundle loads. Cached errors are final, while a cached asset is dropped and
	/// loaded again if BundleLoader reports it unloaded.
	/// </summary>
	Dictionary<string, UnityEngine.Object> cachedAssets = new Dictionary<string,UnityEngine.Object>();
	Dictionary<string, string> cachedErrors = new Dictionary<string, string>();
	/// <summary>
	/// Entries whose preload count this object has raised on the shared bundle, so that each count
	/// is raised once here and lowered once in OnDestroy.
	/// </summary>
	HashSet<string> preloadedEntries = new HashSet<string>();

	////

	protected override void Initialise2 (UnityEngine.Object user, string bundleName) {
		// called from BundleLoader

		if (this.user != null)
			throw new InvalidOperationException("Already initialised!");
		this.user = user;

		this.bundleName = bundleName;
		name = bundleName;
		// Tries to resolve the source right away; if the index isn't done yet, later queries
		// retry.
		SetSharedBundle();
	}


	void OnDestroy () {
		// called from Unity engine

		if (sharedBundle != null) {
			// Releases the preload counts raised by the load methods, then the user registration.
			// That registration is removed at the current Priority, which ApplyPriority keeps
			// equal to the registered one.
			foreach (var entry in preloadedEntries)
				sharedBundle.DecrementPreloadRequestCount(entry);
			sharedBundle.RemoveUser(Priority);
		}
	}

	////

	bool SetSharedBundle () {
		// With a built-in source both fields stay null, so this block runs again on each call, but
		// the cached builtInBundleAsset returns before any further lookup.
		if (sharedBundle == null  &&  permanentError == null) {
			if (builtInBundleAsset == null)
				builtInBundleAsset = Resources.Load(
					"BuiltInBundleAssets/" + bundleName
				) as BuiltInBundleAsset;
			if (builtInBundleAsset != null)
				return true;

			// False means the index is still loading, the only case in which callers must wait; an
			// index failure sets permanentError and counts as done.
			if (!BundleLoader.IndexIsDone(out permanentError))
				return false;
			if (permanentError != null)
				return true;

			// Registers as a user at the current priority; OnDestroy and ApplyPriority undo this
			// with the matching priority.
			sharedBundle = BundleLoader.GetSharedBundle_DoesntUpdateUsers(bundleName, out permanentError);
			if (sharedBundle != null)
				sharedBundle.AddUser(Priority);
		}
		return true;
	}


	bool SetSharedBundle (out string errors) {
		var setSharedBundleDone = SetSharedBundle();
		errors = permanentError;
		return setSharedBundleDone;
	}


	////  properties

	public override UnityEngine.Object User {
		get {
			return user;
		}
	}


	public override string BundleName {
		get {
			return bundleName;
		}
	}


	////  methods

	protected override void ApplyPriority (int oldPriority, int newPriority) {
		// The new priority is added before the old one is removed, so the shared bundle never
		// lacks this user between the two calls. Nothing is registered until a shared bundle has
		// been found.
		if (sharedBundle != null) {
			sharedBundle.AddUser(newPriority);
			sharedBundle.RemoveUser(oldPriority);
		}
	}

	////

	public override bool BundleIsDone (out string errors) {
		if (!SetSharedBundle(out errors))
			return false;
		// A built-in source, or a permanent error already placed in errors, counts as done.
		if (sharedBundle == null)
			return true;
		return sharedBundle.BundleIsDone(out errors);
	}


	public override float BundleProgress {
		get {
			// Progress is 0 while the index is pending and 1 for a built-in source or a permanent
			// error.
			if (!SetSharedBundle())
				return 0;
			if (sharedBundle == null)
				return 1;
			return sharedBundle.BundleProgress;
		}
	}

	////

	public override bool IsSceneBundle {
		get {
			if (!SetSharedBundle()) {
				Logger.Error(GameEngineLog.BUNDLING, "Please wait for BundleLoader.IndexIsDone!");
				return false;
			}
			// A built-in source is never a scene bundle.
			if (builtInBundleAsset != null)
				return false;
			if (sharedBundle == null) {
				Logger.Error(GameEngineLog.BUNDLING, permanentError);
				return false;
			}
			return sharedBundle.isSceneBundle;
		}
	}


	/// <summary>
	/// Returns a copy so callers can't change the source's table. On any error it logs once and
	/// returns an empty array.
	/// </summary>
	public override string[] Contents {
		get {
			string errors;
			if (!SetSharedBundle(out errors))
				errors = "Please wait for BundleLoader.IndexIsDone!";

			if (errors != null) {
				LogErrorOnce(errors, null);
				return EmptyArray<string>.Array;
			}
			if (builtInBundleAsset != null)
				return (string[]) builtInBundleAsset.contents.Clone();
			return (string[]) sharedBundle.contents.Clone();
		}
	}

	////  loading

	UnityEngine.Object TryLoadBuiltInFile (string entryName, out string errors) {
		// contents and assets are parallel arrays and the first matching name wins. A match whose
		// asset is null is reported as an error, and the null is still returned.
		for (int i = 0; i < builtInBundleAsset.assets.Length; ++i)
			if (builtInBundleAsset.contents[i] == entryName) {
				var obj = builtInBundleAsset.assets[i];
				errors =
					obj == null  ?
						"Asset \"" + entryName + "\" is null in BuiltInBundleAsset for bundle \"" + bundleName + "\"!"
					:
						null;
				return obj;
			}

		errors = "Asset \"" + entryName + "\" is not in contents table in BuiltInBundleAsset for bundle \"" + bundleName + "\"!";
		return null;
	}


	/// <summary>
	/// Walks the parallel arrays once: null assets become errors and the rest go into the table
	/// when one is given. Passing a null table only gathers errors. Dictionary.Add throws if a name
	/// appears twice in contents.
	/// </summary>
	void LoadAllBuiltInFiles (
		Dictionary<string, UnityEngine.Object> assetsByEntryName,
		out string[] errors
	) {
		errors = EmptyArray<string>.Array;

		for (int i = 0; i < builtInBundleAsset.assets.Length; ++i) {
			string entryName = builtInBundleAsset.contents[i];
			var obj = builtInBundleAsset.assets[i];
			if (obj == null)
				errors = errors.WithAdd("Asset \"" + entryName + "\" is null in BuiltInBundleAsset for bundle \"" + bundleName + "\"!");
			else if (assetsByEntryName != null)
				assetsByEntryName.Add(entryName, obj);
		}
	}

	////

	public override bool PreloadFile (string entryName) {
		// Logging overloads mark the request with a stack trace, so if it isn't done now,
		// InternalUpdateUnfinishedRequests logs its eventual error at that trace.
		var requestsToFinish = requestsToFinishByEntryName.GetOrCreate(entryName);
		requestsToFinish.preloadFile.Activate(true);

		string errors;
		var fileDone = PreloadFile(entryName, out errors);
		LogErrorOnce(errors, null);

		return fileDone;
	}


	public override bool PreloadFile (string entryName, out string errors) {
		var requestsToFinish = requestsToFinishByEntryName.GetOrCreate(entryName);
		requestsToFinish.preloadFile.Activate(false);

		// Returns false only while waiting for the index or the shared bundle; an error makes the
		// call done.
		if (!BundleIsDone(out errors))
			return false;
		if (errors != null)
			return true;

		// Built-in assets are already loaded, so preloading only checks that the entry exists.
		if (builtInBundleAsset != null) {
			TryLoadBuiltInFile(entryName, out errors);
			return true;
		}

		// HashSet.Add is true only the first time an entry is seen, which keeps one preload count
		// per entry for each PackedBundle.
		if (preloadedEntries.Add(entryName))
			sharedBundle.IncrementPreloadRequestCount(entryName);

		return sharedBundle.PollPreloadFile(entryName, out errors);
	}

	////

	public override bool LoadFileAsync (string entryName, out UnityEngine.Object asset) {
		var requestsToFinish = requestsToFinishByEntryName.GetOrCreate(entryName);
		requestsToFinish.loadFileAsync.Activate(true);

		string errors;
		var fileDone = LoadFileAsync(entryName, out asset, out errors);
		LogErrorOnce(errors, null);

		return fileDone;
	}


	public override bool LoadFileAsync (string entryName, out UnityEngine.Object asset, out string errors) {
		var requestsToFinish = requestsToFinishByEntryName.GetOrCreate(entryName);
		requestsToFinish.loadFileAsync.Activate(false);

		asset = null;

		if (!BundleIsDone(out errors))
			return false;
		if (errors != null)
			return true;

		if (builtInBundleAsset != null) {
			asset = TryLoadBuiltInFile(entryName, out errors);
			return true;
		}

		// A cached asset is reused unless BundleLoader reports it unloaded; in that case it is
		// loaded again below.
		if (cachedAssets.TryGetValue(entryName, out asset)) {
			if (!BundleLoader.AssetWasUnloaded(asset))
				return true;
			cachedAssets.Remove(entryName);
		}

		// A cached error is final, and the entry isn't polled again.
		if (cachedErrors.TryGetValue(entryName, out errors))
			return true;

		if (preloadedEntries.Add(entryName))
			sharedBundle.IncrementPreloadRequestCount(entryName);

		// false asks for an asynchronous load. A false return means the entry is still loading,
		// and nothing is cached yet.
		if (!sharedBundle.PollLoadFile(entryName, false, out asset, out errors))
			return false;

		// Only finished results are cached, and they answer later calls before the shared bundle
		// is polled.
		if (errors != null)
			cachedErrors.Add(entryName, errors);
		else
			cachedAssets.Add(entryName, asset);

		return true;
	}

	////

	public override UnityEngine.Object LoadFileSync (string entryName) {
		// Marks a preload, not a load, as pending: a synchronous load has nothing to finish later,
		// but the update loop keeps the preload running so a retry can succeed.
		var requestsToFinish = requestsToFinishByEntryName.GetOrCreate(entryName);
		requestsToFinish.preloadFile.Activate(true);

		string errors;
		var result = LoadFileSync(entryName, out errors);
		LogErrorOnce(errors, null);

		return result;
	}


	public override UnityEngine.Object LoadFileSync (string entryName, out string errors) {
		var requestsToFinish = requestsToFinishByEntryName.GetOrCreate(entryName);
		requestsToFinish.preloadFile.Activate(false);

		// Unlike the async form, not being done is an error here: the caller gets null and a hint
		// to preload first.
		if (!BundleIsDone(out errors))
			errors = "Please wait for PreloadFile(\"" + entryName + "\")!";
		if (errors != null)
			return null;

		if (builtInBundleAsset != null)
			return TryLoadBuiltInFile(entryName, out errors);

		UnityEngine.Object asset;
		if (cachedAssets.TryGetValue(entryName, out asset)) {
			if (!BundleLoader.AssetWasUnloaded(asset))
				return asset;
			cachedAssets.Remove(entryName);
		}

		if (cachedErrors.TryGetValue(entryName, out errors))
			return null;

		if (preloadedEntries.Add(entryName))
			sharedBundle.IncrementPreloadRequestCount(entryName);

		// true asks for a synchronous load. If the shared bundle still can't deliver, the same
		// hint replaces its errors and nothing is cached.
		if (!sharedBundle.PollLoadFile(entryName, true, out asset, out errors)) {
			errors = "Please wait for PreloadFile(\"" + entryName + "\")!";
			return null;
		}

		if (errors != null)
			cachedErrors.Add(entryName, errors);
		else
			cachedAssets.Add(entryName, asset);

		return asset;
	}

	////

	public override float FilePreloadProgress (string entryName) {
		if (!SetSharedBundle())
			return 0;
		if (sharedBundle == null)
			return 1;
		return sharedBundle.FilePreloadProgress(entryName);
	}


	public override float FileInstantiateProgress (string entryName) {
		if (!SetSharedBundle())
			return 0;
		if (sharedBundle == null)
			return 1;
		return sharedBundle.FileInstantiateProgress(entryName);
	}


	protected override bool ClipIs3D (string entryName, AudioClip clip) {
		// Without a shared bundle there is no 3D information, so the method logs and falls back to
		// false.
		if (sharedBundle == null) {
			Logger.Error(GameEngineLog.BUNDLING, "Bundle \"", bundleName, "\": clipIs3D information is not supported for bundles built into Resources!");
			// I can't think of any better way of signalling an error here
			// that doesn't double the number of GetAudioClipStreamerSettings calls
			return false;
		}
		return sharedBundle.ClipIs3D(entryName);
	}

	////

	public override bool PreloadAllFiles () {
		requestsToFinishOnAllFiles.preloadFile.Activate(true);

		string errors;
		var fileDone = PreloadAllFiles(out errors);
		LogErrorOnce(errors, null);

		return fileDone;
	}


	public override bool PreloadAllFiles (out string errors) {
		requestsToFinishOnAllFiles.preloadFile.Activate(false);

		if (!BundleIsDone(out errors))
			return false;
		if (errors != null)
			return true;

		// Scene bundles hold scenes, and PreloadAllScenes handles those.
		if (IsSceneBundle) {
			errors = "Bundle \"" + bundleName + "\": can't request all files because it's a scene bundle!";
			return true;
		}

		// &= doesn't short-circuit, so every entry is polled even after one reports not done, and
		// each call also registers a per-entry request. Per-entry errors are overwritten on each
		// pass and cleared below, so the result carries only the done flag.
		var doneTable = true;
		foreach (var entryName in Contents)
			doneTable &= PreloadFile(entryName, out errors);

		errors = null;
		return doneTable;
	}

	////

	public override bool LoadAllFilesAsync () {
		requestsToFinishOnAllFiles.loadFileAsync.Activate(true);

		Dictionary<string, UnityEngine.Object> assetsByEntryName;
		string[] errors;
		// Passing false skips building the asset table.
		var tableDone = LoadAllFilesAsync(false, out assetsByEntryName, out errors);
		foreach (var e in errors)
			LogErrorOnce(e, null);

		return tableDone;
	}


	public override bool LoadAllFilesAsync (out string[] errors) {
		requestsToFinishOnAllFiles.loadFileAsync.Activate(false);

		Dictionary<string, UnityEngine.Object> assetsByEntryName;
		return LoadAllFilesAsync(false, out assetsByEntryName, out errors);
	}


	public override bool LoadAllFilesAsync (out Dictionary<string, UnityEngine.Object> assetsByEntryName) {
		requestsToFinishOnAllFiles.loadFileAsync.Activate(true);

		string[] errors;
		var tableDone = LoadAllFilesAsync(true, out assetsByEntryName, out errors);
		foreach (var e in errors)
			LogErrorOnce(e, null);

		return tableDone;
	}


	public override bool LoadAllFilesAsync (out Dictionary<string, UnityEngine.Object> assetsByEntryName, out string[] errors) {
		requestsToFinishOnAllFiles.loadFileAsync.Activate(false);

		return LoadAllFilesAsync(true, out assetsByEntryName, out errors);
	}


	/// <summary>
	/// Preloads everything, then loads each entry through the caches, and builds the table and
	/// error list only once every entry has finished. A bundle-level error returns done with that
	/// single error, plus an empty table when one is requested.
	/// </summary>
	bool LoadAllFilesAsync (
		bool shouldRequestAssetTable,
		out Dictionary<string, UnityEngine.Object> assetsByEntryName,
		out string[] errors
	) {
		assetsByEntryName = null;
		errors = EmptyArray<string>.Array;

		string prepareError;
		if (!PreloadAllFiles(out prepareError))
			return false;

		if (prepareError != null) {
			if (shouldRequestAssetTable)
				assetsByEntryName = new Dictionary<string, UnityEngine.Object>();
			errors = new string[]{prepareError};
			return true;
		}

		if (builtInBundleAsset != null) {
			if (shouldRequestAssetTable)
				assetsByEntryName = new Dictionary<string, UnityEngine.Object>();
			LoadAllBuiltInFiles(assetsByEntryName, out errors);
			return true;
		}

		// The aggregate object is requested only while some entries have no cached result. For
		// example, 5 entries with 3 cached assets and 1 cached error give 4 < 5, so it is
		// requested; 5 cached results skip it.
		if (cachedAssets.Count + cachedErrors.Count < sharedBundle.contents.Length)
			sharedBundle.RequestAggregateObject();

		var doneTable = true;
		var someError = false;
		var contents = sharedBundle.contents;
		foreach (var entryName in contents) {
			// &= keeps polling every entry, so none falls behind.
			doneTable &= LoadFileAsync(entryName, out prepareError);
			if (prepareError != null)
				someError = true;
		}

		if (!doneTable)
			return false;

		// Copies the cache, so the table holds every cached asset and later cache changes don't
		// reach the caller.
		if (shouldRequestAssetTable)
			assetsByEntryName = new Dictionary<string, UnityEngine.Object>(cachedAssets);

		// This second pass runs only when something failed. Finished entries answer from the
		// caches, so the pass only gathers the error strings.
		if (someError) {
			var errorList = new List<string>();
			foreach (var entryName in contents) {
				LoadFileAsync(entryName, out prepareError);
				if (prepareError != null)
					errorList.Add(prepareError);
			}
			errors = errorList.ToArray();
		}

		return true;
	}

	////

	public override Dictionary<string, UnityEngine.Object> LoadAllFilesSync () {
		// Like LoadFileSync, this marks a pending preload of all files rather than a load.
		requestsToFinishOnAllFiles.preloadFile.Activate(true);

		string[] errors;
		var assetsByEntryName = LoadAllFilesSync(out errors);
		foreach (var e in errors)
			LogErrorOnce(e, null);

		return assetsByEntryName;
	}


	public override Dictionary<string, UnityEngine.Object> LoadAllFilesSync (out string[] errors) {
		requestsToFinishOnAllFiles.preloadFile.Activate(false);

		string error;
		// An unfinished preload becomes a wait hint, and the caller still gets a dictionary, which
		// is empty on error.
		if (!PreloadAllFiles(out error))
			error = "Please wait for PreloadAllFiles()!";

		if (error != null) {
			errors = new string[]{error};
			return new Dictionary<string, UnityEngine.Object>();
		}

		if (builtInBundleAsset != null) {
			var assetsByEntryName = new Dictionary<string, UnityEngine.Object>();
			LoadAllBuiltInFiles(assetsByEntryName, out errors);
			return assetsByEntryName;
		}

		// this fills the cache table for faster access later
		List<string> errorList = null;
		// Loads every entry into the caches and creates the error list only when the first error
		// appears; with no errors the shared empty array is returned.
		foreach (var entryName in sharedBundle.contents) {
			LoadFileSync(entryName, out error);
			if (error != null) {
				if (errorList == null)
					errorList = new List<string>();
				errorList.Add(error);
			}
		}
		errors = errorList == null ? EmptyArray<string>.Array : errorList.ToArray();
		return new Dictionary<string, UnityEngine.Object>(cachedAssets);
	}

	////

	public override float AllFilesPreloadProgress {
		get {
			return AllFilesProgress(FilePreloadProgress);
		}
	}


	public override float AllFilesInstantiateProgress {
		get {
			return AllFilesProgress(FileInstantiateProgress);
		}
	}


	public override float AllFilesCombinedProgress {
		get {
			return AllFilesProgress(FileCombinedProgress);
		}
	}


	/// <summary>
	/// Averages per-entry progress: four entries at 1, 1, 0.5 and 0 give 2.5 / 4 = 0.625. Errors,
	/// scene bundles and empty bundles count as complete, and waiting for the index counts as 0.
	/// </summary>
	float AllFilesProgress (Func<string, float> entryProgress) {
		string errors;
		if (!BundleIsDone(out errors))
			return 0;
		if (errors != null)
			return 1;

		if (IsSceneBundle)
			return 1;

		var contents = Contents;
		if (contents.Length == 0)
			return 1;

		float sum = 0;
		foreach (var entryName in contents)
			sum += entryProgress(entryName);
		return sum / contents.Length;
	}

	////

	public override bool PreloadScene (string scenePathWithoutExtension) {
		var requestsToFinish = requestsToFinishByEntryName.GetOrCreate(scenePathWithoutExtension);
		requestsToFinish.preloadScene.Activate(true);

		string errors;
		var sceneDone = PreloadScene(scenePathWithoutExtension, out errors);
		LogErrorOnce(errors, null);

		return sceneDone;
	}


	public override bool PreloadScene (string scenePathWithoutExtension, out string errors) {
		var requestsToFinish = requestsToFinishByEntryName.GetOrCreate(scenePathWithoutExtension);
		requestsToFinish.preloadScene.Activate(false);

		if (!BundleIsDone(out errors))
			return false;
		if (errors != null)
			return true;

		if (builtInBundleAsset != null) {
			errors = "Bundle \"" + bundleName + "\" can't have been a scene bundle, since it's been built into Resources!";
			return true;
		}

		// Scene paths share preloadedEntries with file names and are likewise counted once.
		if (preloadedEntries.Add(scenePathWithoutExtension))
			sharedBundle.IncrementPreloadRequestCount(scenePathWithoutExtension);

		// Only the done flag and errors matter here; ScenePreloadProgress reads the progress from
		// the same call.
		float ignored;
		return sharedBundle.PollPreloadScene(scenePathWithoutExtension, out errors, out ignored);
	}


	public override float ScenePreloadProgress (string scenePathWithoutExtension) {
		string errors;
		if (!BundleIsDone(out errors))
			return 0;
		if (errors != null)
			return 1;

		if (builtInBundleAsset != null)
			return 1;

		float progress;
		sharedBundle.PollPreloadScene(scenePathWithoutExtension, out errors, out progress);
		return progress;
	}

	////

	public override bool PreloadAllScenes () {
		requestsToFinishOnAllFiles.preloadScene.Activate(true);

		string errors;
		var filesDone = PreloadAllScenes(out errors);
		LogErrorOnce(errors, null);

		return filesDone;
	}


	public override bool PreloadAllScenes (out string errors) {
		requestsToFinishOnAllFiles.preloadScene.Activate(false);

		if (!BundleIsDone(out errors))
			return false;
		if (errors != null)
			return true;

		if (!IsSceneBundle) {
			errors = "Bundle \"" + bundleName + "\": can't request all scenes because it's not a scene bundle!";
			return true;
		}

		var doneTable = true;
		// Uses the logging overload, so each scene gets its own pending request that logs its
		// errors when it finishes; &= polls every scene.
		foreach (var sceneEntryName in Contents)
			doneTable &= PreloadScene(sceneEntryName);

		return doneTable;
	}


	public override float AllScenesPreloadProgress {
		get {
			string errors;
			if (!BundleIsDone(out errors))
				return 0;
			if (errors != null)
				return 1;

			if (!IsSceneBundle)
				return 1;

			var contents = Contents;
			if (contents.Length == 0)
				return 1;

			// Same averaging as AllFilesProgress, but over scenes; a bundle that isn't a scene
			// bundle counts as complete.
			float sum = 0;
			foreach (var sceneEntryName in contents)
				sum += ScenePreloadProgress(sceneEntryName);
			return sum / contents.Length;
		}
	}

	////

	protected override AsyncOperation LoadScene (
		string scenePathWithoutExtension,
		bool shouldLoadAdditive, bool isAsync,
		out Action AddUpdateAction, out string errors
	) {
		// Returns null with a wait hint until the scene is preloaded, and finishing with an error
		// counts as preloaded.
		if (!PreloadScene(scenePathWithoutExtension, out errors)) {
			errors = "Please wait for PreloadScene(\"" + scenePathWithoutExtension + "\")!";
			AddUpdateAction = null;
			return null;
		}

		AsyncOperation op;
		if (sharedBundle != null)
			op = sharedBundle.LoadScene(scenePathWithoutExtension, shouldLoadAdditive, isAsync, out AddUpdateAction, out errors);
		else {
			op = null;
			AddUpdateAction = null;
			if (builtInBundleAsset != null)
				errors = "Bundle \"" + bundleName + "\" can't have been a scene bundle, since it's been built into Resources!";
		}

		// Any failure falls back to Unity's own scene loading when the scene is in the build; the
		// method then warns instead of failing and returns no update action. In the synchronous
		// branch op keeps whatever was assigned above.
		if (errors != null) {
			if (Application.CanStreamedLevelBeLoaded(scenePathWithoutExtension)) {
				if (isAsync)
					op = shouldLoadAdditive ?
						Application.LoadLevelAdditiveAsync(scenePathWithoutExtension)
						: Application.LoadLevelAsync(scenePathWithoutExtension);
				else {
					if (shouldLoadAdditive)
						Application.LoadLevelAdditive(scenePathWithoutExtension);
					else
						Application.LoadLevel(scenePathWithoutExtension);
				}
				Logger.Warning(
					GameEngineLog.BUNDLING,
					errors + " - However, scene \"" + scenePathWithoutExtension + "\" seems to be available anyway, and is now loading."
				);
				errors = null;
				AddUpdateAction = null;
			}
		}

		return op;
	}

	////  inter-bundle Update (async request timeouts) communication

	internal override void InternalUpdateUnfinishedRequests () {
		string error;
		string[] errors;

		// Each pending whole-bundle request is polled again. Once done, its error is logged
		// against the stored trace only if a logging overload started it, and then it is cleared;
		// an unfinished request stays active for the next call.
		if (requestsToFinishOnAllFiles.preloadFile.isActive  &&  PreloadAllFiles(out error)) {
			if (requestsToFinishOnAllFiles.preloadFile.originalStackTraceIfShouldLogErrors != null) {
				LogErrorOnce(error, requestsToFinishOnAllFiles.preloadFile.originalStackTraceIfShouldLogErrors);
			}
			requestsToFinishOnAllFiles.preloadFile.Reset();
		}
		if (requestsToFinishOnAllFiles.loadFileAsync.isActive  &&  LoadAllFilesAsync(out errors)) {
			if (requestsToFinishOnAllFiles.loadFileAsync.originalStackTraceIfShouldLogErrors != null) {
				foreach (var e in errors) {
					LogErrorOnce(e, requestsToFinishOnAllFiles.loadFileAsync.originalStackTraceIfShouldLogErrors);
				}
			}
			requestsToFinishOnAllFiles.loadFileAsync.Reset();
		}
		if (requestsToFinishOnAllFiles.preloadScene.isActive  &&  PreloadAllScenes(out error)) {
			if (requestsToFinishOnAllFiles.preloadScene.originalStackTraceIfShouldLogErrors != null) {
				LogErrorOnce(error, requestsToFinishOnAllFiles.preloadScene.originalStackTraceIfShouldLogErrors);
			}
			requestsToFinishOnAllFiles.preloadScene.Reset();
		}

		if (requestsToFinishByEntryName.Count > 0) {
			// Finished entries are collected and removed after the loop, because removing from a
			// Dictionary while enumerating it throws.
			var toRemove = (List<string>) null;

			foreach (KeyValuePair<string, RequestsToFinish> kv in requestsToFinishByEntryName) {
				string entryName = kv.Key;
				RequestsToFinish requestsToFinish = kv.Value;
				// An entry stays while any of its active requests is unfinished.
				bool done = true;

				if (requestsToFinish.preloadFile.isActive) {
					if (PreloadFile(entryName, out error)) {
						if (requestsToFinish.preloadFile.originalStackTraceIfShouldLogErrors != null) {
							LogErrorOnce(error, requestsToFinish.preloadFile.originalStackTraceIfShouldLogErrors);
						}
						requestsToFinish.preloadFile.Reset();
					}
					else
						done = false;
				}
				if (requestsToFinish.loadFileAsync.isActive) {
					if (LoadFileAsync(entryName, out error)) {
						if (requestsToFinish.loadFileAsync.originalStackTraceIfShouldLogErrors != null) {
							LogErrorOnce(error, requestsToFinish.loadFileAsync.originalStackTraceIfShouldLogErrors);
						}
						requestsToFinish.loadFileAsync.Reset();
					}
					else
						done = false;
				}
				if (requestsToFinish.preloadScene.isActive) {
					if (PreloadScene(entryName, out error)) {
						if (requestsToFinish.preloadScene.originalStackTraceIfShouldLogErrors != null) {
							LogErrorOnce(error, requestsToFinish.preloadScene.originalStackTraceIfShouldLogErrors);
						}
						requestsToFinish.preloadScene.Reset();
					}
					else
						done = false;
				}

				if (done) {
					if (toRemove == null)
						toRemove = new List<string>();
					toRemove.Add(entryName);
				}
			}

			if (toRemove != null)
				foreach (var entryName in toRemove)
					requestsToFinishByEntryName.Remove(entryName);
		}
	}
}

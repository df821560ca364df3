using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Logger = Logging.Logger;

/// <summary>
/// Per-user view of a bundle.  Subclasses supply the actual loading; this base keeps the priority,
/// the scene load operations that inherit it, and the set of errors already logged.
/// </summary>
public abstract class Bundle : ScriptableObject {
	private int priority;
	private List<AsyncOperation> sceneLoadRequestsToManagePriorityFor;
	private HashSet<string> errorsAlreadyLogged;

	protected abstract void Initialise2(Object user, string bundleName);

	/// <summary>
	/// The user this Bundle was loaded for.
	/// </summary>
	public abstract Object User {
		get;
	}

	/// <summary>
	/// The name this Bundle was loaded with.  Slashes are replaced with underscores.
	/// </summary>
	public abstract string BundleName {
		get;
	}

	protected abstract void ApplyPriority (int priorityBefore, int newPriority);

	public abstract bool BundleIsDone(out string errorMessage);

	public abstract float BundleProgress {
		get;
	}

	public abstract bool IsSceneBundle {
		get;
	}

	public abstract string[] Contents {
		get;
	}

	public abstract bool PreloadFile(string name);

	public abstract bool PreloadFile(string name, out string error);

	public abstract bool LoadFileAsync(string name, out Object fileAsset);

	public abstract bool LoadFileAsync(string name, out Object fileAsset, out string error);

	public abstract Object LoadFileSync(string name);

	public abstract Object LoadFileSync(string name, out string error);

	public abstract float FilePreloadProgress(string name);

	public abstract float FileInstantiateProgress(string name);

	protected abstract bool ClipIs3D(string name, AudioClip clip);

	public abstract bool PreloadAllFiles();

	public abstract bool PreloadAllFiles(out string error);

	public abstract bool LoadAllFilesAsync();

	public abstract bool LoadAllFilesAsync(out string[] errors);

	public abstract bool LoadAllFilesAsync(out Dictionary<string, Object> fileAssets);

	public abstract bool LoadAllFilesAsync(out Dictionary<string, Object> fileAssets, out string[] errors);

	public abstract Dictionary<string, Object> LoadAllFilesSync();

	public abstract Dictionary<string, Object> LoadAllFilesSync(out string[] errors);

	public abstract float AllFilesPreloadProgress {
		get;
	}

	public abstract float AllFilesInstantiateProgress {
		get;
	}

	public abstract float AllFilesCombinedProgress {
		get;
	}

	public abstract bool PreloadScene(string name);

	public abstract bool PreloadScene(string name, out string error);

	public abstract float ScenePreloadProgress(string name);

	public abstract bool PreloadAllScenes();

	public abstract bool PreloadAllScenes(out string error);

	public abstract float AllScenesPreloadProgress {
		get;
	}

	protected abstract AsyncOperation LoadScene(string name, bool loadAdditively, bool allowSceneActivation, out System.Action onSceneLoadFinished, out string error);

	internal abstract void InternalUpdateUnfinishedRequests();

	/// <summary>
	/// Logs each distinct error only once per Bundle.
	/// </summary>
	protected void LogErrorOnce(string error, string originalRequestStackTrace = null) {
		// A null error means nothing went wrong, so callers can pass the out value of any request
		// straight through.
		if (error == null) return;
		if (errorsAlreadyLogged == null) errorsAlreadyLogged = new HashSet<string>();
		// HashSet.Add returns false for a repeat, so code that polls every frame logs each
		// distinct message once per Bundle instead of once per frame.
		if (errorsAlreadyLogged.Add(error)) {
			if (originalRequestStackTrace != null) {
				error = error + "\nThis error was detected late. The original request stacktrace is:\n" + originalRequestStackTrace;
			}
			Logger.Error(GameEngineLog.BUNDLING, error);
		}
	}

	internal void Initialise(Object user, string bundleName, int initialPriority) {
		// Set before Initialise2 so the subclass already sees the initial priority while it sets
		// itself up.
		priority = initialPriority;
		Initialise2(user, bundleName);
	}

	/// <summary>
	/// This bundle's priority.  It's also applied to scene loading operations started by this Bundle.
	/// </summary>
	public int Priority {
		get { return priority; }
		set {
			// An equal value changes nothing.  Otherwise ApplyPriority receives the old value
			// before the field is overwritten.
			if (value != priority) {
				// A value that fails the range check leaves the priority untouched, but the pass
				// over scene operations below still runs.
				if (LoadPriority.VerifyRange(value)) {
					ApplyPriority(priority, value);
					priority = value;
				}
				UpdateAndPruneSceneLoadRequests();
			}
		}
	}

	/// <summary>
	/// Starts tracking a scene load so later priority changes reach it as well.
	/// </summary>
	private void ManageSceneLoadPriority(AsyncOperation sceneLoadOperation) {
		if (sceneLoadOperation == null) return;
		if (sceneLoadRequestsToManagePriorityFor == null) sceneLoadRequestsToManagePriorityFor = new List<AsyncOperation>();
		// Pruning first keeps the list from growing with finished operations while a Bundle starts
		// many scene loads.
		UpdateAndPruneSceneLoadRequests();
		sceneLoadRequestsToManagePriorityFor.Add(sceneLoadOperation);
		sceneLoadOperation.priority = priority;
	}

	/// <summary>
	/// Compacts the list in place, keeping only unfinished operations and pushing the current
	/// priority to them.  The relative order of the survivors is kept.  Example: [done, A, null, B]
	/// becomes [A, B].
	/// </summary>
	private void UpdateAndPruneSceneLoadRequests() {
		if (sceneLoadRequestsToManagePriorityFor == null) return;
		int count = sceneLoadRequestsToManagePriorityFor.Count;
		int outIndex = 0;
		for (int i = 0; i < count; i++) {
			var operation = sceneLoadRequestsToManagePriorityFor[i];
			if (operation != null && !operation.isDone) {
				operation.priority = priority;
				sceneLoadRequestsToManagePriorityFor[outIndex++] = operation;
			}
		}
		// Trims the tail left over after compaction, count - outIndex entries long, which may be
		// zero.
		sceneLoadRequestsToManagePriorityFor.RemoveRange(outIndex, count - outIndex);
	}

	/// <summary>
	/// Checks if the index and this Bundle are ready for use.
	/// </summary>
	public bool BundleIsDone() {
		string errorMessage;
		return BundleIsDone(out errorMessage);
	}

	/// <summary>
	/// To be used only when you can't use one of the other versions.  It doesn't actually initiate asset loading,
	/// so you need to either poll this same method later or use a PreloadFile, otherwise you'll wait forever.
	/// </summary>
	public bool LoadFileAsync(string name) {
		Object fileAsset;
		return LoadFileAsync(name, out fileAsset);
	}

	/// <summary>
	/// To be used only when you can't use one of the other versions.  It doesn't actually initiate asset loading,
	/// so you need to either poll this same method later or use a PreloadFile, otherwise you'll wait forever.
	/// </summary>
	public bool LoadFileAsync(string name, out string errorMessage) {
		Object fileAsset;
		return LoadFileAsync(name, out fileAsset, out errorMessage);
	}

	/// <summary>
	/// An approximation of the real progress of a combined preload-then-instantiate operation.  The weighing of the two parts
	/// is completely arbitrary.  Each individual part will have their own progresses, which should be used if you want something
	/// better than a progress bar.
	/// </summary>
	public float FileCombinedProgress(string name) {
		// Preload is weighted 9 to 1 against instantiation.  Example: preload 1.0 and instantiate
		// 0.5 gives (9 + 0.5) / 10 = 0.95.
		return (9 * FilePreloadProgress(name) + FileInstantiateProgress(name)) / 10;
	}

	/// <summary>
	/// Returns whether or not the file is actually in the bundle.
	/// </summary>
	public bool ContainsFile(string name) {
		string error;
		// The index has to be ready before Contents can be consulted.  Any index error is replaced
		// by this generic message.
		if (!BundleLoader.IndexIsDone(out error)) error = "Please wait for BundleIsDone!";
		// Scene bundles list scenes, not files, so a file lookup in one is reported as an error
		// rather than returning a plain false.
		if (error == null && IsSceneBundle) error = "Bundle \"" + BundleName + "\" won't contain file \"" + name + "\" because it's a scene bundle!";
		if (error != null) {
			LogErrorOnce(error);
			return false;
		}
		// Linear search over the Contents array, case-sensitive and matched on the full name
		// including the extension.
		return Contents.Contains(name);
	}

	/// <summary>
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public bool PreloadAsset(string name) {
		return PreloadFile(name + ".asset");
	}

	/// <summary>
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public bool PreloadAsset(string name, out string error) {
		return PreloadFile(name + ".asset", out error);
	}

	/// <summary>
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public bool LoadAssetAsync(string name) {
		return LoadFileAsync(name + ".asset");
	}

	/// <summary>
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public bool LoadAssetAsync(string name, out string error) {
		return LoadFileAsync(name + ".asset", out error);
	}

	/// <summary>
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public bool LoadAssetAsync(string name, out Object asset) {
		return LoadFileAsync(name + ".asset", out asset);
	}

	/// <summary>
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public bool LoadAssetAsync(string name, out Object asset, out string error) {
		return LoadFileAsync(name + ".asset", out asset, out error);
	}

	/// <summary>
	/// Recommended only for parts of the queue that must remain sequential and in order, and for the startup loading screen.
	/// Otherwise pretty much guaranteed to cause long stalls.
	/// 
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public Object LoadAssetSync(string name) {
		return LoadFileSync(name + ".asset");
	}

	/// <summary>
	/// Recommended only for parts of the queue that must remain sequential and in order, and for the startup loading screen.
	/// Otherwise pretty much guaranteed to cause long stalls.
	/// 
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public Object LoadAssetSync(string name, out string error) {
		return LoadFileSync(name + ".asset", out error);
	}

	/// <summary>
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public float AssetPreloadProgress(string name) {
		return FilePreloadProgress(name + ".asset");
	}

	/// <summary>
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public float AssetInstantiateProgress(string name) {
		return FileInstantiateProgress(name + ".asset");
	}

	/// <summary>
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public float AssetCombinedProgress(string name) {
		return FileCombinedProgress(name + ".asset");
	}

	/// <summary>
	/// A convenience for working with files where ".asset" is always suffixed to the asset name.
	/// </summary>
	public bool ContainsAsset(string name) {
		return ContainsFile(name + ".asset");
	}

	/// <summary>
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public bool PreloadPrefab(string name) {
		return PreloadFile(name + ".prefab");
	}

	/// <summary>
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public bool PreloadPrefab(string name, out string error) {
		return PreloadFile(name + ".prefab", out error);
	}

	/// <summary>
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public bool LoadPrefabAsync(string name) {
		GameObject prefab;
		return LoadPrefabAsync(name, out prefab);
	}

	/// <summary>
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public bool LoadPrefabAsync(string name, out string error) {
		GameObject prefab;
		return LoadPrefabAsync(name, out prefab, out error);
	}

	/// <summary>
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public bool LoadPrefabAsync(string name, out GameObject prefab) {
		Object fileAsset;
		bool done = LoadFileAsync(name + ".prefab", out fileAsset);
		// The load may still be in progress with a null asset.  The type mismatch is only reported
		// once an asset of another type has actually arrived.
		prefab = fileAsset as GameObject;
		if (fileAsset != null && prefab == null) LogErrorOnce("Bundle \"" + BundleName + "\": file \"" + name + ".prefab\" has type " + fileAsset.GetType().CSharpName() + ", not GameObject!");
		return done;
	}

	/// <summary>
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public bool LoadPrefabAsync(string name, out GameObject prefab, out string error) {
		Object fileAsset;
		bool done = LoadFileAsync(name + ".prefab", out fileAsset, out error);
		prefab = fileAsset as GameObject;
		// Overwrites any error from the load, because a wrongly typed asset counts as the failure
		// here.
		if (fileAsset != null && prefab == null) error = "Bundle \"" + BundleName + "\": file \"" + name + ".prefab\" has type " + fileAsset.GetType().CSharpName() + ", not GameObject!";
		return done;
	}

	/// <summary>
	/// Recommended only for parts of the queue that must remain sequential and in order, and for the startup loading screen.
	/// Otherwise pretty much guaranteed to cause long stalls.
	/// 
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public GameObject LoadPrefabSync(string name) {
		Object fileAsset = LoadFileSync(name + ".prefab");
		GameObject prefab = fileAsset as GameObject;
		if (fileAsset != null && prefab == null) LogErrorOnce("Bundle \"" + BundleName + "\": file \"" + name + ".prefab\" has type " + fileAsset.GetType().CSharpName() + ", not GameObject!");
		return prefab;
	}

	/// <summary>
	/// Recommended only for parts of the queue that must remain sequential and in order, and for the startup loading screen.
	/// Otherwise pretty much guaranteed to cause long stalls.
	/// 
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public GameObject LoadPrefabSync(string name, out string error) {
		Object fileAsset = LoadFileSync(name + ".prefab", out error);
		GameObject prefab = fileAsset as GameObject;
		if (fileAsset != null && prefab == null) error = "Bundle \"" + BundleName + "\": file \"" + name + ".prefab\" has type " + fileAsset.GetType().CSharpName() + ", not GameObject!";
		return prefab;
	}

	/// <summary>
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public float PrefabPreloadProgress(string name) {
		return FilePreloadProgress(name + ".prefab");
	}

	/// <summary>
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public float PrefabInstantiateProgress(string name) {
		return FileInstantiateProgress(name + ".prefab");
	}

	/// <summary>
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public float PrefabCombinedProgress(string name) {
		return FileCombinedProgress(name + ".prefab");
	}

	/// <summary>
	/// A convenience for working with files where ".prefab" is always suffixed to the prefab name.
	/// </summary>
	public bool ContainsPrefab(string name) {
		return ContainsFile(name + ".prefab");
	}

	/// <summary>
	/// Completes asynchronously to give you an AudioClip, then a Boolean.  In case the returned clip is null, the Boolean is
	/// false.
	/// </summary>
	public bool LoadAudioClipAsync(string name, out AudioClip clip, out bool is3D) {
		Object fileAsset;
		// Still loading: the outputs are cleared and false is returned, so the caller keeps
		// polling.
		if (!LoadFileAsync(name, out fileAsset)) {
			clip = null;
			is3D = false;
			return false;
		}
		// Finished but without an asset.  This still returns true, so callers have to check clip
		// for null.
		if (fileAsset == null) {
			clip = null;
			is3D = false;
		} else {
			string error;
			clip = FinishLoadingAudioClip(name, fileAsset, out is3D, out error);
			LogErrorOnce(error);
		}
		return true;
	}

	/// <summary>
	/// Completes asynchronously to give you an AudioClip, then a Boolean.  In case the returned clip is null, the Boolean is
	/// false.
	/// </summary>
	public bool LoadAudioClipAsync(string name, out AudioClip clip, out bool is3D, out string error) {
		Object fileAsset;
		if (!LoadFileAsync(name, out fileAsset, out error)) {
			clip = null;
			is3D = false;
			return false;
		}
		if (fileAsset == null) {
			clip = null;
			is3D = false;
		} else {
			clip = FinishLoadingAudioClip(name, fileAsset, out is3D, out error);
		}
		return true;
	}

	/// <summary>
	/// Recommended only for parts of the queue that must remain sequential and in order, and for the startup loading screen.
	/// Otherwise pretty much guaranteed to cause long stalls.
	/// </summary>
	public AudioClip LoadAudioClipSync(string name, out bool is3D) {
		Object fileAsset = LoadFileSync(name);
		if (fileAsset == null) {
			is3D = false;
			return null;
		}
		string error;
		AudioClip ret = FinishLoadingAudioClip(name, fileAsset, out is3D, out error);
		LogErrorOnce(error);
		return ret;
	}

	/// <summary>
	/// Recommended only for parts of the queue that must remain sequential and in order, and for the startup loading screen.
	/// Otherwise pretty much guaranteed to cause long stalls.
	/// </summary>
	public AudioClip LoadAudioClipSync(string name, out bool is3D, out string error) {
		Object fileAsset = LoadFileSync(name, out error);
		if (fileAsset == null) {
			is3D = false;
			return null;
		}
		return FinishLoadingAudioClip(name, fileAsset, out is3D, out error);
	}

	/// <summary>
	/// Shared tail of the audio loaders.  fileAsset must not be null, because its type goes into
	/// the error message.  is3D comes from ClipIs3D only when the cast to AudioClip succeeds.
	/// </summary>
	private AudioClip FinishLoadingAudioClip(string name, Object fileAsset, out bool is3D, out string error) {
		AudioClip clip = fileAsset as AudioClip;
		if (clip == null) {
			is3D = false;
			error = "Bundle \"" + BundleName + "\": file \"" + name + "\" has type " + fileAsset.GetType().CSharpName() + ", not AudioClip!";
			return null;
		} else {
			is3D = ClipIs3D(name, clip);
			error = null;
			return clip;
		}
	}

	public bool ContainsScene(string name) {
		string error;
		if (!BundleLoader.IndexIsDone(out error)) error = "Please wait for BundleIsDone!";
		// Mirror of ContainsFile: scenes can only be found in a scene bundle.
		if (error == null && !IsSceneBundle) error = "Bundle \"" + BundleName + "\" won't contain scene \"" + name + "\" because it's not a scene bundle!";
		if (error != null) {
			LogErrorOnce(error);
			return false;
		}
		return Contents.Contains(name);
	}

	/// <summary>
	/// Preloads a scene, then starts loading it.  Whether the scene is activated once loaded is controlled through
	/// AllowSceneActivation on the returned object.
	/// </summary>
	public SceneRequest LoadSceneAsync(string name, bool loadAdditively) {
		// Captures the caller's stack, skipping this frame, so an error found later during polling
		// can be traced back to where the request was made.
		return new SceneRequest(this, name, loadAdditively, new System.Diagnostics.StackTrace(1, true).ToString());
	}

	/// <summary>
	/// Destroys this Bundle and removes it from the loader's list, regardless of who actually uses it.
	/// </summary>
	public void UnloadLazy() {
		// Destroys first so that Relist sees a destroyed object and removes the entry instead of
		// re-adding it.
		DestroyImmediate(this);
		BundleLoader.Relist(this);
	}

	/// <summary>
	/// Represents a request to load a scene.  It first preloads the scene, then starts the actual scene load and keeps
	/// track of errors and completion.
	/// </summary>
	public class SceneRequest {
		private Bundle bundle;
		private string sceneName;
		private bool loadAdditively;
		private string originalRequestStackTrace;

		private string storedError;
		private AsyncOperation sceneLoadOperation;
		private System.Action onSceneLoadFinished;
		private bool allowSceneActivation = true;

		/// <summary>
		/// IsDone runs right away, which starts preloading.  Only a request that isn't finished
		/// immediately keeps the stack trace and is polled by BundleLoader.Update.
		/// </summary>
		internal SceneRequest(Bundle _bundle, string _sceneName, bool _loadAdditively, string _originalRequestStackTrace) {
			bundle = _bundle;
			sceneName = _sceneName;
			loadAdditively = _loadAdditively;
			if (!IsDone) {
				originalRequestStackTrace = _originalRequestStackTrace;
				BundleLoader.instance.currentSceneRequests.Add(this);
			}
		}

		/// <summary>
		/// Progress of preloading the scene.  It's 1 once the actual load has started or an error occurred.
		/// </summary>
		public float PreloadProgress {
			get {
				// Reports 1 once an error is stored or the load has started, so the preload bar
				// never falls back.
				return (storedError != null || sceneLoadOperation != null) ? 1 : bundle.ScenePreloadProgress(sceneName);
			}
		}

		/// <summary>
		/// Information about the asynchronous actual loading part of loading a scene.
		/// </summary>
		public float ActualLoadProgress {
			get {
				return storedError != null ? 1 : (sceneLoadOperation == null ? 0 : sceneLoadOperation.progress);
			}
		}

		/// <summary>
		/// The average of PreloadProgress and ActualLoadProgress.  This progress bar will always pass 50% once the actual
		/// load has started.
		/// </summary>
		public float CombinedProgress {
			get {
				// Example: preload finished (1) and the load at 0.3 gives (1 + 0.3) / 2 = 0.65.
				return (PreloadProgress + ActualLoadProgress) / 2;
			}
		}

		/// <summary>
		/// If this non-null value is provided, it means loading failed.
		/// </summary>
		public string Error {
			get {
				// Still returns storedError even when logging the warning, so a value read early
				// can be null even though the load later fails.
				if (!IsDone) Logger.Error(GameEngineLog.BUNDLING, "Please wait for SceneRequest.IsDone!");
				return storedError;
			}
		}

		/// <summary>
		/// Passed on to the scene's AsyncOperation once it exists.
		/// </summary>
		public bool AllowSceneActivation {
			get { return allowSceneActivation; }
			set {
				// Stored so it can be applied when the operation is created.  If the operation
				// already exists it is updated directly as well.
				allowSceneActivation = value;
				if (sceneLoadOperation != null) {
					sceneLoadOperation.allowSceneActivation = value;
				}
			}
		}

		/// <summary>
		/// Polling this property drives the whole request: it repeats the preload, starts the scene
		/// load once preloading is done, and runs onSceneLoadFinished.  It has to be called until
		/// it returns true.
		/// </summary>
		public bool IsDone {
			get {
				if (storedError != null) return true;
				if (sceneLoadOperation == null) {
					if (!bundle.PreloadScene(sceneName, out storedError)) return false; // need to call PreloadScene repeatedly to queue preloading
					// storedError may have been set by the previous call because of a bundle issue
					if (storedError == null) {
						// Preloading is complete and there's no bundle issue.
						// Now, actually start loading the scene.
						sceneLoadOperation = bundle.LoadScene(sceneName, loadAdditively, true, out onSceneLoadFinished, out storedError);
						// LoadScene may return null together with an error, which is handled
						// below.
						if (sceneLoadOperation != null) {
							// Loading has started, apply the settings.
							sceneLoadOperation.allowSceneActivation = allowSceneActivation;
							// The operation now follows later changes to the bundle's Priority.
							bundle.ManageSceneLoadPriority(sceneLoadOperation);
						}
					}
					// Now see if there was a problem loading the scene.
					if (storedError != null) {
						if (originalRequestStackTrace != null) {
							Logger.Error(GameEngineLog.BUNDLING, storedError + "\n" + originalRequestStackTrace);
						} else {
							Logger.Error(GameEngineLog.BUNDLING, storedError);
						}
						return true;
					}
					// Hook up onSceneLoadFinished.
					if (onSceneLoadFinished != null) {
						// The coroutine fires the callback as soon as the operation completes,
						// even if nobody polls IsDone that frame.
						BundleLoader.instance.StartCoroutine(OnSceneLoadFinishedCoroutine());
					}
				}
				if (!sceneLoadOperation.isDone) return false;
				// The delegate is cleared before it is invoked, so the coroutine and IsDone
				// together call it at most once.
				System.Action c = onSceneLoadFinished;
				if (c != null) {
					onSceneLoadFinished = null;
					c();
				}
				return true;
			}
		}

		private System.Collections.IEnumerator OnSceneLoadFinishedCoroutine() {
			yield return sceneLoadOperation;
			System.Action a = onSceneLoadFinished;
			if (a != null) {
				onSceneLoadFinished = null;
				a();
			}
		}
	}
}

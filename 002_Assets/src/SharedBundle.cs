/*
 * Downloads one asset bundle, turns the finished download into an AssetBundle, retries failed
 * downloads, and serves file, clip-bundle and scene requests from it through polling methods that
 * return false until the work is done. Each poll first checks BundleIsDone, then walks the
 * transitive dependency bundles and clip bundles that DependencyBundlesForEntry computes, and only
 * then loads the entry itself. A per-priority user count decides the greatest priority; that
 * priority is pushed to in-flight Unity requests and to dependency bundles, each of which holds
 * one user entry at this bundle's greatest priority. The static numWwws counter and
 * thoseWaitingForWww list are shared by every instance to cap concurrent downloads. Per-entry
 * pending-load counts and weak references to loaded objects let MustStayLoaded decide whether the
 * bundle can be unloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jboy;
using Logging;
using TFUMod;
using UnityEngine;
using Object=UnityEngine.Object;

public class SharedBundle : ScriptableObject
{
	/// <summary>
	/// Bundles this one has registered itself as a user of, compared by reference; each got AddUser
	/// at this bundle's greatest priority when first added, and PruneLoadedDependencyBundles
	/// rebuilds the set.
	/// </summary>
	public	HashSet<SharedBundle>		dependenciesSoFar = new HashSet<SharedBundle>(new ReferenceComparer<SharedBundle>());
	public	string						bundleName;
	/// <summary>
	/// Zero selects an uncached open in SetWww; any other value selects the cached open and becomes
	/// the URL prefix.
	/// </summary>
	private	int							version;
	private	int							crc;
	internal bool						isSceneBundle;
	internal string[]					contents;
	private	SBitArray					clipIs3D;
	private	BundledAssetDeps			deps;
	private	WWW							www;
	/// <summary>
	/// Cap on open downloads across all instances; LifetimeMonitor_OnObjectLoaded also uses it as
	/// the limit on repeated find attempts for one entry.
	/// </summary>
	private const int					MAX_WWWS = 10;
	private static int					numWwws;
	private	bool						isWaitingForWww;
	/// <summary>
	/// Immediate retries left before a failure switches to the delayed retry; ScheduleAutoRetry
	/// resets it to 3 when it schedules the delay.
	/// </summary>
	private	int							numInstantAutoRetriesLeft = NUM_INSTANT_AUTO_RETRIES;
	private const int					NUM_INSTANT_AUTO_RETRIES = 3;
	/// <summary>
	/// default(DateTime) means no delayed retry is pending; DoAutoRetry tests for exactly that
	/// value.
	/// </summary>
	private	DateTime					nextAutoRetryTime;
	private AssetBundle					bundle;
	/// <summary>
	/// Holds the latest download or load error; each retry clears it.
	/// </summary>
	private	string						permanentError;
	/// <summary>
	/// Maps priority to number of users at that priority; being sorted, its last key is the
	/// greatest priority.
	/// </summary>
	private	SortedList<int, int>		numUsersPerPriority = new SortedList<int, int>();
	private	AssetBundleRequest			clipBundleAggregateRequest;
	private	ClipBundleState[]			clipBundleStates;
	/// <summary>
	/// One clip bundle goes through three stages in order: an async load of its ClipBundle asset,
	/// reconstruction on BundleThread, then AssetBundle.CreateFromMemory; the earlier stage fields
	/// are cleared as each stage hands over.
	/// </summary>
	private class ClipBundleState
	{
		internal	AssetBundleRequest		request;
		internal	ClipBundle				clipBundleAsset;
		internal	BundleThread.Request				reconstructRequest;
		internal	AssetBundleCreateRequest		createRequest;
	}
	private	AssetBundleRequest			aggregateRequest;
	private	Dictionary<string,AssetBundleRequest>	fileRequests;
	/// <summary>
	/// Indexed by entry; set when PollLoadFile called LifetimeMonitor_OnObjectWillLoad for a new
	/// async request, so the matching decrement runs exactly once, either when PollLoadFile
	/// completes or in DiscardFinishedRequests.
	/// </summary>
	private	BitArray					fileRequestsForWhichOnObjectWillLoadWasCalled;
	/// <summary>
	/// Per-entry preload counts, allocated at contents length on first increment; entries above
	/// zero keep their dependencies registered in PruneLoadedDependencyBundles.
	/// </summary>
	private	int[]						preloadRequestCounts;
	/// <summary>
	/// Identity by default; SetWww passes the relative URL through it before opening the download.
	/// </summary>
	public static Func<string,string> bundleUrlTranslator = (a) => a;

	/// <summary>
	/// Static, so only the first failing bundle informs the failure hooks; a later success clears
	/// it and starts a five-second quiet period in nextDownloadFailureInformTime.
	/// </summary>
	static bool					haveInformedHooksOfDownloadFailure;
	static DateTime				nextDownloadFailureInformTime;

	string						bundleUrlPrefix
	{
		// For example, version 12 gives "12/".
		get { return version+"/"; }
	}
	public bool HasUsers	{ get { return numUsersPerPriority.Count > 0; } }
	/// <summary>
	/// Propagation happens only when the priority is new and above the current greatest. Example:
	/// counts {2:1}; AddUser(5) calls ApplyGreatestUserPriority(2,5) and stores {2:1,5:1}; a second
	/// AddUser(5) only makes it {2:1,5:2}. With no users the greatest is 0, so a first user at 0 or
	/// below changes nothing downstream.
	/// </summary>
	internal void AddUser(int priority)
	{
		int numEqual;
		if (!numUsersPerPriority.TryGetValue(priority,out numEqual))
		{
			int origHighPriority = GreatestUserPriority;
			if (priority > origHighPriority)
				ApplyGreatestUserPriority(origHighPriority,priority);
		}
		numUsersPerPriority[priority] = numEqual+1;
	}
	/// <summary>
	/// The priority must have been added before, or the indexer throws. Example: {2:1,5:1};
	/// RemoveUser(5) drops key 5, the greatest falls to 2, so ApplyGreatestUserPriority(5,2) runs;
	/// RemoveUser(2) instead leaves the greatest at 5 and propagates nothing.
	/// </summary>
	internal void RemoveUser(int priority)
	{
		int numEqual = numUsersPerPriority[priority]-1;
		if (numEqual > 0)
			numUsersPerPriority[priority] = numEqual;
		else
		{
			numUsersPerPriority.Remove(priority);
			int newHighPriority = GreatestUserPriority;
			if (newHighPriority < priority)
				ApplyGreatestUserPriority(priority,newHighPriority);
		}
	}
	/// <summary>
	/// While the all-clips aggregate request exists it gets the full priority and per-clip load
	/// requests get one less, so the aggregate is served first. Example: priority 3 gives the
	/// aggregate 3 and each clip request 2; at priority 0 or below the aggregate gets 1 and clip
	/// requests keep the given value. Reconstruct and create stages always get the full priority.
	/// </summary>
	void ApplyPriorityToClipBundlesHere(int priority)
	{
		int remainingHackPriority = priority;
		if (clipBundleAggregateRequest != null)
		{
			if (remainingHackPriority > 0)
			{
				clipBundleAggregateRequest.priority = priority;
				--remainingHackPriority;
			}
			else
				clipBundleAggregateRequest.priority = 1;
		}
		if (clipBundleStates != null)
			foreach (ClipBundleState state in clipBundleStates)
			{
				if (state != null)
				{
					if (state.request != null)
						state.request.priority = remainingHackPriority;
					if (state.reconstructRequest != null)
						state.reconstructRequest.priority = priority;
					if (state.createRequest != null)
						state.createRequest.priority = priority;
				}
			}
	}
	/// <summary>
	/// Same scheme as for clip bundles, applied to the all-files aggregate, per-file requests and
	/// the pending dependency loads in currentUnfinishedLoads.
	/// </summary>
	void ApplyPriorityToFilesHere(int priority)
	{
		int remainingHackPriority = priority;
		if (aggregateRequest != null)
		{
			if (remainingHackPriority > 0)
			{
				aggregateRequest.priority = priority;
				--remainingHackPriority;
			}
			else
				aggregateRequest.priority = 1;
		}
		if (fileRequests != null)
			foreach (AssetBundleRequest request in fileRequests.Values)
				request.priority = remainingHackPriority;
		if (currentUnfinishedLoads != null)
			for (int objectNumber = 0 ; objectNumber < currentUnfinishedLoads.Length ; ++objectNumber)
			{
				List<AssetBundleRequest> asyncRequests = currentUnfinishedLoads[objectNumber].asyncRequests;
				if (asyncRequests != null)
					for (int i = 0 ; i < asyncRequests.Count ; ++i)
						asyncRequests[i].priority = remainingHackPriority;
			}
	}
	/// <summary>
	/// Adding the new priority to dependencies before removing the old one keeps a dependency whose
	/// only user is this bundle from briefly having no users and running its own priority drop.
	/// </summary>
	void ApplyGreatestUserPriority(int oldGreatestUserPriority,int newGreatestUserPriority)
	{
		ApplyPriorityToClipBundlesHere(newGreatestUserPriority);
		ApplyPriorityToFilesHere(newGreatestUserPriority);
		AddUserToDependencies(newGreatestUserPriority);
		RemoveUserFromDependencies(oldGreatestUserPriority);
	}
	/// <summary>
	/// The index bundle does not register itself as a user of the index.
	/// </summary>
	void AddUserToDependencies(int priority)
	{
		if (bundleName != "_Index")
			BundleLoader.AddIndexUser(priority);

		foreach (SharedBundle sharedBundle in dependenciesSoFar)
			sharedBundle.AddUser(priority);
	}
	void RemoveUserFromDependencies(int priority)
	{
		if (bundleName != "_Index")
			BundleLoader.RemoveIndexUser(priority);

		foreach (SharedBundle sharedBundle in dependenciesSoFar)
			sharedBundle.RemoveUser(priority);
	}
	/// <summary>
	/// Keys are ascending, so the last one is the maximum; 0 when there are no users.
	/// </summary>
	public int GreatestUserPriority	{ get { return numUsersPerPriority.Count == 0 ? 0 : numUsersPerPriority.Keys[numUsersPerPriority.Count-1]; } }

	/// <summary>
	/// bundle is -1 for this bundle's own clip bundles, otherwise a bundle number; clipBundles
	/// holds ascending, duplicate-free clip bundle indices.
	/// </summary>
	struct DependencyBundleInfo
	{
		internal readonly	int			bundle;
		internal readonly	int[]		clipBundles;		// It will quite possibly be the same clip bundles in several different entries.
		internal DependencyBundleInfo(int bundle,int[] clipBundles)
		{
			this.bundle = bundle;
			this.clipBundles = clipBundles;
		}
	}
	/// <summary>
	/// Per-entry cache for DependencyBundlesForEntry, grown on demand; a computed array is never
	/// rebuilt.
	/// </summary>
	private DependencyBundleInfo[][]	dependencyBundlesForEachEntry;
	/// <summary>
	/// Builds the transitive dependency list for an entry and caches it. A dependency with bundle
	/// -1 names one of this bundle's own clip bundles; any other dependency adds that bundle with
	/// no clips, then folds in that bundle's own list for the dependent entry, renaming its -1 to
	/// its bundle number so its clips stay with it. Cache growth is entry*3/2+1, e.g. entry 10
	/// gives 16 slots.
	/// </summary>
	private DependencyBundleInfo[] DependencyBundlesForEntry(int entry)
	{
		if (dependencyBundlesForEachEntry == null)
			dependencyBundlesForEachEntry = new DependencyBundleInfo[entry*3/2 + 1][];
		else if (entry >= dependencyBundlesForEachEntry.Length)
			Array.Resize(ref dependencyBundlesForEachEntry,entry*3/2 + 1);

		DependencyBundleInfo[] dependencyBundles = dependencyBundlesForEachEntry[entry];
		if (dependencyBundles == null)
		{
			Dictionary<int,int[]> dependencyBundlesSet = new Dictionary<int,int[]>();
			foreach (BundledAssetDeps.Dep dep in deps.DepsForFile(entry))
				if (dep.bundle == -1)
				{
					int[] ownClipBundles;
					if (dependencyBundlesSet.TryGetValue(-1,out ownClipBundles))
						dependencyBundlesSet[-1] = Merge(ownClipBundles,new int[] { dep.file });
					else
						dependencyBundlesSet.Add(-1,new int[] { dep.file });
				}
				else
				{
					SharedBundle otherBundle = BundleLoader.GetSharedBundle_DoesntUpdateUsers(dep.bundle);
					// A dependency back into this same bundle adds no bundle entry; its -1 results
					// stay as own clip bundles.
					if (otherBundle != this && !dependencyBundlesSet.ContainsKey(dep.bundle))
						dependencyBundlesSet.Add(dep.bundle,EmptyArray<int>.Array);
					DependencyBundleInfo[] extraDependencyBundles = otherBundle.DependencyBundlesForEntry(dep.file);
					foreach (DependencyBundleInfo info in extraDependencyBundles)
					{
						int bundle = info.bundle;
						if (bundle == -1 && otherBundle != this)
							bundle = dep.bundle;
						int[] clipBundles;
						if (dependencyBundlesSet.TryGetValue(bundle,out clipBundles))
							dependencyBundlesSet[bundle] = Merge(clipBundles,info.clipBundles);
						else
							dependencyBundlesSet.Add(bundle,info.clipBundles);
					}
				}
			dependencyBundles = new DependencyBundleInfo[dependencyBundlesSet.Count];
			int i = 0;
			foreach (KeyValuePair<int,int[]> kvp in dependencyBundlesSet)
			{
				int bundle = kvp.Key;
				int[] clipBundles = kvp.Value;
				dependencyBundles[i++] = new DependencyBundleInfo(bundle,clipBundles);
			}
			dependencyBundlesForEachEntry[entry] = dependencyBundles;
		}
		return dependencyBundles;
	}
	/// <summary>
	/// Union of two ascending arrays with duplicates dropped. Example: a={1,4}, b={2,4,7} gives 1,
	/// then 2, then 4 once (both indices advance on the tie), then 7, i.e. {1,2,4,7}. When one side
	/// is empty the other array itself is returned, so cached arrays can be shared and must not be
	/// modified.
	/// </summary>
	private static int[] Merge(int[] a,int[] b)
	{
		// They're both in ascending order, can remove duplicates, and we can make some optimisations for really common cases.
		if (b.Length == 0)
			return a;
		if (a.Length == 0)
			return b;

		List<int> result = new List<int>(a.Length + b.Length);
		for (int ai = 0,bi = 0 ; ; )
		{
			int nextVal;
			if (ai == a.Length)
			{
				if (bi == b.Length)
					break;
				nextVal = b[bi++];
			}
			else
			{
				nextVal = a[ai];
				if (bi == b.Length)
					++ai;
				else
				{
					int nextB = b[bi];
					if (nextB < nextVal)
					{
						nextVal = nextB;
						++bi;
					}
					else
					{
						++ai;
						if (nextB == nextVal)
							++bi;
					}
				}
			}
			result.Add(nextVal);
		}
		return result.ToArray();
	}

	/// <summary>
	/// Returns true when everything the entry needs is ready or when errorText is set. Each bundle
	/// download and each clip bundle adds one unit to additionalDenominator and its 0..1 progress
	/// to value, so callers divide. Example: one dependency half downloaded with two clip bundles
	/// adds 0.5 to value and 3 to the denominator.
	/// </summary>
	private bool DependenciesAreDownloadedForEntry(int entry,ref float value,ref int additionalDenominator,out string errorText)
	{
		bool ret = BundleIsDone(out errorText);
		bool done = ret;
		// An error in this bundle's own download ends the walk at once with no progress added.
		if (errorText != null)
			return true;
		DependencyBundleInfo[] dependencyBundles = DependencyBundlesForEntry(entry);
		foreach (DependencyBundleInfo info in dependencyBundles)
		{
			if (info.bundle == -1)
			{
				// We check our own clip bundles.
				if (ret)	// Checking this is an optimisation, because polling ClipBundles is quite slow.
					foreach (int clipBundle in info.clipBundles)
					{
						float myValue;
						done &= PollLoadClipBundle(clipBundle,out myValue);
						value += myValue;
					}
				additionalDenominator += info.clipBundles.Length;
			}
			else
			{
 				SharedBundle dependency = BundleLoader.GetSharedBundle_DoesntUpdateUsers(info.bundle);
				bool isNewlySeen = dependenciesSoFar.Add(dependency);
				// A dependency seen for the first time gets one user at this bundle's greatest
				// priority, keeping the per-dependency user invariant.
				if (isNewlySeen)
					dependency.AddUser(GreatestUserPriority);
				bool isDone = dependency.BundleIsDone(out errorText);
				done &= isDone;
				if (errorText != null)
				{
					errorText = "Error loading dependency bundle \"" + dependency.bundleName + "\": " + errorText;
					return true;
				}
				value += dependency.BundleProgress;
				++additionalDenominator;
				// Clip bundles of a dependency are only polled after that dependency's download
				// finishes, as they load from its bundle.
				if (isDone)
				{
					// We check its clip bundles.
					foreach (int clipBundle in info.clipBundles)
					{
						float myValue;
						done &= dependency.PollLoadClipBundle(clipBundle,out myValue);
						value += myValue;
					}
				}
				additionalDenominator += info.clipBundles.Length;
			}
		}
		return done;
	}
	/// <summary>
	/// Advances one clip bundle a stage per call and maps progress to three bands: loading 0 to
	/// 0.3, reconstruction 0.3 to 0.7, creation 0.7 to 1. The state array grows as index*3/2+1.
	/// Requires the bundle to be downloaded.
	/// </summary>
	private bool PollLoadClipBundle(int clipBundleIndex,out float value)
	{
		if (clipBundleStates == null)
			clipBundleStates = new ClipBundleState[clipBundleIndex*3/2 + 1];
		else if (clipBundleIndex >= clipBundleStates.Length)
			Array.Resize(ref clipBundleStates,clipBundleIndex*3/2 + 1);

		ClipBundleState state = clipBundleStates[clipBundleIndex];
		if (state == null)
			clipBundleStates[clipBundleIndex] = state = new ClipBundleState();

		if (state.createRequest == null)
		{
			if (state.reconstructRequest == null)
			{
				if (state.request == null)
				{
					// Called before this clip's own request is stored, so the aggregate is only
					// requested once another clip request is already pending.
					RequestClipBundleAggregateObjectIfAppropriate();
					state.request = LoadPriority.SetPriority(bundle.LoadAsync("/#"+clipBundleIndex,typeof(ClipBundle)),GreatestUserPriority);
					BundleLoader.instance.sharedBundlesCurrentlyLoadingSomething.Add(this);
					if (clipBundleAggregateRequest == null)
						Logger.DebugConcat(GameEngineLog.BUNDLING,"Made async request in bundle \"",bundleName,"\" for clip bundle "+clipBundleIndex+".");
				}
				if (!state.request.isDone)
				{
					// Load progress p is raised by the aggregate's progress a as p + a*(1-p), then
					// scaled into the first band. Example: p=0.2, a=0.5 gives 0.6, times 0.3 gives
					// 0.18.
					value = state.request.progress;
					if (clipBundleAggregateRequest != null)
						value += clipBundleAggregateRequest.progress*(1 - value);
					value *= 0.3f;
					return false;
				}
				state.clipBundleAsset = state.request.asset as ClipBundle;
				// A missing or wrong-typed asset counts as complete with progress 1, and no bundle
				// gets created from it.
				if (state.clipBundleAsset == null)
				{
					value = 1;
					return true;
				}
				state.request = null;
				// Clearing request before queueing reconstruction stops DiscardFinishedRequests
				// and priority updates from touching the finished load.
				state.reconstructRequest = BundleThread.QueueRequest(GreatestUserPriority,state.clipBundleAsset.ReconstructIterator());
			}
			if (!state.reconstructRequest.isDone)
			{
				// Example: reconstruction progress 0.5 gives 0.3 + 0.2 = 0.5.
				value = 0.3f + (0.4f*state.reconstructRequest.progress);
				return false;
			}
			state.reconstructRequest = null;
			state.createRequest = LoadPriority.SetPriority(AssetBundle.CreateFromMemory(state.clipBundleAsset.reconstructed),GreatestUserPriority);
			// The reconstructed data has been passed to CreateFromMemory, so both references are
			// dropped here.
			state.clipBundleAsset.reconstructed = null;
			state.clipBundleAsset = null;
		}
		if (!state.createRequest.isDone)
		{
			value = 0.7f + (state.createRequest.progress*0.3f);
			return false;
		}
		value = 1;
		return true;
	}

	/// <summary>
	/// Per-entry count of loads announced by LifetimeMonitor_OnObjectWillLoad and not yet matched
	/// by an OnObjectLoaded call with OnObjectWillLoadWasCalled; any count above zero keeps the
	/// bundle loaded.
	/// </summary>
	private int[]						numCurrentLoadRequestsForEachObjectFromThisBundle;

	/// <summary>
	/// Per-entry weak references to objects loaded from the entry, so tracking them does not keep
	/// them alive.
	/// </summary>
	private List<WeakReference>[]		objectsFromThisBundle;

	/// <summary>
	/// Names one entry of one bundle, used in the visited sets of the recursive lifetime walks; the
	/// hash multiplies the bundle's hash by 8191 and adds the entry.
	/// </summary>
	private struct BundleEntryKey
	{
		public readonly	SharedBundle		sharedBundle;
		public readonly	int					entry;
		public BundleEntryKey(SharedBundle sharedBundle,int entry)
		{
			this.sharedBundle = sharedBundle;
			this.entry = entry;
		}
		public override bool Equals(object obj)
		{
			BundleEntryKey k = (BundleEntryKey)obj;
			return k.sharedBundle == sharedBundle && k.entry == entry;
		}
		public override int GetHashCode()
		{
			return sharedBundle.GetHashCode()*8191 + entry;
		}
	}
	/// <summary>
	/// Increments the pending-load count for the entry and, recursively, for every entry in another
	/// bundle it depends on; the done set stops the walk from counting an entry twice through
	/// shared or circular dependencies.
	/// </summary>
	private void	LifetimeMonitor_OnObjectWillLoad(int file,HashSet<BundleEntryKey> done)
	{
		if (!done.Add(new BundleEntryKey(this,file)))
			return;		// This object has already been processed - it has a circular/redundant dependency.

		if (numCurrentLoadRequestsForEachObjectFromThisBundle == null)
			numCurrentLoadRequestsForEachObjectFromThisBundle = new int[file*3/2 + 1];
		else if (file >= numCurrentLoadRequestsForEachObjectFromThisBundle.Length)
			Array.Resize(ref numCurrentLoadRequestsForEachObjectFromThisBundle,file*3/2 + 1);
		++numCurrentLoadRequestsForEachObjectFromThisBundle[file];

		foreach (BundledAssetDeps.Dep dep in deps.DepsForFile(file))
			if (dep.bundle != -1)
			{
				SharedBundle otherBundle = BundleLoader.GetSharedBundle_DoesntUpdateUsers(dep.bundle);
				otherBundle.LifetimeMonitor_OnObjectWillLoad(dep.file,done);
			}
	}
	/// <summary>
	/// OnObjectWillLoadWasCalled makes the walk decrement pending counts; LoadWasAborted skips
	/// fetching objects; CollectSynchronously fetches with a blocking Load.
	/// </summary>
	[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	private enum OnObjectLoadedFlags
	{
		None							= 0,
		OnObjectWillLoadWasCalled		= 1,
		LoadWasAborted					= 2,
		CollectSynchronously			= 4,
	}
	/// <summary>
	/// Async requests for dependency objects that were still loading when PollLoadFile last ran,
	/// and how many polls in a row found some unfinished.
	/// </summary>
	struct UNFINISHED_LOADS
	{
		public	List<AssetBundleRequest> asyncRequests;
		public	int numFailuresSinceLastSuccess;
	}
	private	UNFINISHED_LOADS[] currentUnfinishedLoads;
	/// <summary>
	/// Walks the entry and its cross-bundle dependencies once each, decrementing pending counts
	/// when flagged and recording weak references to the loaded objects. An async fetch that is not
	/// yet done goes into newlyUnfinishedLoads so PollLoadFile can wait and repeat the walk; at 10
	/// or more attempts an error is logged instead. The shown callers passing a null list also pass
	/// LoadWasAborted or CollectSynchronously, so the list is not touched for them.
	/// </summary>
	private void	LifetimeMonitor_OnObjectLoaded(int file,OnObjectLoadedFlags flags,HashSet<BundleEntryKey> done,List<AssetBundleRequest> newlyUnfinishedLoads,int numFindTriesSinceLoadFinished)
	{
		if (!done.Add(new BundleEntryKey(this,file)))
			return;		// This object has already been processed - it has a circular/redundant dependency.

		// Grows as file*3/2+1 and makes sure the entry has a list even when no object is fetched.
		if (objectsFromThisBundle == null)
			objectsFromThisBundle = new List<WeakReference>[file*3/2 + 1];
		else if (file >= objectsFromThisBundle.Length)
			Array.Resize(ref objectsFromThisBundle,file*3/2 + 1);
		if (objectsFromThisBundle[file] == null)
			objectsFromThisBundle[file] = new List<WeakReference>();

		if ((flags & OnObjectLoadedFlags.OnObjectWillLoadWasCalled) != 0)
			--numCurrentLoadRequestsForEachObjectFromThisBundle[file];

		// Objects are not fetched for scene bundles or for aborted loads; only counts and
		// dependencies are handled.
		if ((flags & OnObjectLoadedFlags.LoadWasAborted) == 0 && !isSceneBundle)
		{
			Object ob;
			if ((flags & OnObjectLoadedFlags.CollectSynchronously) != 0)
			{
				// On return from here, this object should be locatable by FindObjectsOfTypeAll or equivalent.
				ob = bundle.Load("/"+file,typeof(Object));
			}
			else
			{
				// Let's request the object without a second thought...
				AssetBundleRequest request = bundle.LoadAsync("/"+file,typeof(Object));

				// If we're done, let's return it...
				if (request.isDone)
					ob = request.asset;
				else
				{
					// If not done yet, let's make sure it gets located when it does become ready, and also that all assets
					// it depends on do too.
					ob = null;
					if (numFindTriesSinceLoadFinished >= MAX_WWWS)
						Logger.Error(GameEngineLog.BUNDLING,"Internal bundle system error: bundle \"",bundleName,"\" entry ",file," keeps failing to load!");
					else
						newlyUnfinishedLoads.Add(request);
				}
			}
			// ReferenceEquals tests for a real null reference rather than Unity's destroyed-object
			// equality.
			if (!ReferenceEquals(ob,null))
			{
				BundleLoader.InternalOnAssetReloaded(ob);
				// The search also drops dead references; a new weak reference is added only when
				// this object is not tracked yet.
				if (!CompactAndSearchWeakReferences(objectsFromThisBundle[file],ob))
					objectsFromThisBundle[file].Add(new WeakReference(ob));
			}
		}

		foreach (BundledAssetDeps.Dep dep in deps.DepsForFile(file))
			if (dep.bundle != -1)
			{
				SharedBundle otherBundle = BundleLoader.GetSharedBundle_DoesntUpdateUsers(dep.bundle);
				otherBundle.LifetimeMonitor_OnObjectLoaded(dep.file,flags,done,newlyUnfinishedLoads,numFindTriesSinceLoadFinished);
			}
	}
	/// <summary>
	/// Compacts the list in place, dropping references whose target was collected, and reports
	/// whether object_ is among the survivors; with object_ null it reports whether any live
	/// reference remains. Example: [dead, A, dead, B] searched for B becomes [A, B] and returns
	/// true.
	/// </summary>
	private static bool CompactAndSearchWeakReferences(List<WeakReference> weakRefs,Object object_)
	{
		int originalCount = weakRefs.Count;
		int dstIndex = 0;
		bool found = false;
		for (int i = 0 ; i < originalCount ; ++i)
		{
			WeakReference weakRef = weakRefs[i];
			object target = weakRef.Target;
			if (ReferenceEquals(target,null))
				continue;
			weakRefs[dstIndex++] = weakRef;
			// If object_ is null then the contract is just to discard null references from the weak references list, so false should be returned even if a null reference actually gets returned by .Target.
			// Otherwise we're searching for something, so ALSO find it if a null reference was returned by .Target because the backend has been destroyed.
			if (ReferenceEquals(object_,null) || ReferenceEquals(target,object_))
				found = true;
		}
		weakRefs.RemoveRange(dstIndex,originalCount-dstIndex);
		return found;
	}
	/// <summary>
	/// Rebuilds dependenciesSoFar from the entries still loaded or loading and those with positive
	/// preload counts: DependenciesAreDownloadedForEntry adds a user to each bundle it finds, then
	/// every bundle in the old set loses one, so still-needed bundles keep exactly one user from
	/// here and the rest lose theirs. Instance IDs of loaded objects found in alreadyLoadedBundles
	/// are copied to loadedBundlesWeStillNeed. Does nothing before a successful download or after
	/// an error.
	/// </summary>
	internal void PruneLoadedDependencyBundles(HashSet<int> alreadyLoadedBundles,HashSet<int> loadedBundlesWeStillNeed)
	{
		if (bundle == null || permanentError != null)
			return;
		HashSet<SharedBundle> oldSharedBundles = dependenciesSoFar;
		dependenciesSoFar = new HashSet<SharedBundle>(new ReferenceComparer<SharedBundle>());
		foreach (KeyValuePair<int,Object> kvp in GetAssetsCurrentlyLoadedOrLoading())
		{
			int i = kvp.Key;
			float ignored1 = 0;
			int ignored2 = 0;
			string gerr;
			if (!DependenciesAreDownloadedForEntry(i,ref ignored1,ref ignored2,out gerr))
				Logger.ErrorConcat(GameEngineLog.BUNDLING,"Dependencies weren't yet downloaded for already loaded/loading asset \"",bundleName,"\":\"",GetEntryName(i),"\". This should not be possible!");
			else if (gerr != null)
				Logger.ErrorConcat(GameEngineLog.BUNDLING,"Error \""+gerr+"\" occurred retrieving dependencies for already loaded/loading asset \"",bundleName,"\":\"",GetEntryName(i),"\". This should not be possible!");
			Object ob = kvp.Value;
			if (!ReferenceEquals(ob,null))
			{
				int instanceID = ob.GetInstanceID();
				if (alreadyLoadedBundles.Contains(instanceID))
					loadedBundlesWeStillNeed.Add(instanceID);
			}
		}
		if (preloadRequestCounts != null)
			for (int i = 0 ; i < preloadRequestCounts.Length ; ++i)
				if (preloadRequestCounts[i] > 0)
				{
					float ignored1 = 0;
					int ignored2 = 0;
					string gerr;
					DependenciesAreDownloadedForEntry(i,ref ignored1,ref ignored2,out gerr);
				}
		int greatestUserPriority = GreatestUserPriority;
		foreach (SharedBundle sharedBundle in oldSharedBundles)
			sharedBundle.RemoveUser(greatestUserPriority);
	}
	/// <summary>
	/// Drops finished file and clip load requests. A finished file request whose pending-load count
	/// was raised gets OnObjectLoaded with LoadWasAborted, so the count falls without fetching the
	/// object. Once an aggregate request finishes, priorities are reapplied so individual requests
	/// get the full priority instead of one less.
	/// </summary>
	internal void DiscardFinishedRequests()
	{
		if (fileRequests != null)
		{
			if (contents != null)
			{
				for (int i = 0 ; i < contents.Length ; ++i)
				{
					string item = contents[i];
					AssetBundleRequest req;
					if (fileRequests.TryGetValue(item,out req))
						if (req.isDone)
						{
							fileRequests.Remove(item);
							if (fileRequestsForWhichOnObjectWillLoadWasCalled != null && fileRequestsForWhichOnObjectWillLoadWasCalled[i])
							{
								LifetimeMonitor_OnObjectLoaded(i,OnObjectLoadedFlags.OnObjectWillLoadWasCalled|OnObjectLoadedFlags.LoadWasAborted,new HashSet<BundleEntryKey>(),null,0);
								fileRequestsForWhichOnObjectWillLoadWasCalled[i] = false;
							}
						}
				}
			}
			else
			{
				// Without contents there is no entry index, so finished names are collected first
				// and removed after the loop, as the dictionary cannot change while it is
				// enumerated.
				List<string> defunct = new List<string>();
				foreach (KeyValuePair<string,AssetBundleRequest> kvp in fileRequests)
					if (kvp.Value.isDone)
						defunct.Add(kvp.Key);
				foreach (string item in defunct)
					fileRequests.Remove(item);
			}
		}
		if (clipBundleStates != null)
			foreach (ClipBundleState state in clipBundleStates)
				if (state != null && state.request != null && state.request.isDone)
					state.request = null;
		if (clipBundleAggregateRequest != null && clipBundleAggregateRequest.isDone)
		{
			clipBundleAggregateRequest = null;
			ApplyPriorityToClipBundlesHere(GreatestUserPriority);
		}
		if (aggregateRequest != null && aggregateRequest.isDone)
		{
			aggregateRequest = null;
			ApplyPriorityToFilesHere(GreatestUserPriority);
		}
	}
	/// <summary>
	/// True while downloading or while a clip bundle is still being created. With debug logging for
	/// bundling enabled, the answer comes only from GetAssetsCurrentlyLoadedOrLoading and names the
	/// assets that keep the bundle; otherwise any pending load count or any live weak reference
	/// keeps it.
	/// </summary>
	internal bool MustStayLoaded
	{
		get
		{
			if (www != null)
				return true;
			if (clipBundleStates != null)
				foreach (ClipBundleState state in clipBundleStates)
					if (state != null && state.createRequest != null && !state.createRequest.isDone)
						return true;
			if (Logger.IsLogLevelEnabled(LogLevel.Debug,GameEngineLog.BUNDLING))
			{
				KeyValuePair<int,Object>[] loadedAndLoading = GetAssetsCurrentlyLoadedOrLoading();
				if (loadedAndLoading.Length > 0)
				{
					List<string> strings = new List<string>();
					foreach (KeyValuePair<int,Object> kvp in loadedAndLoading)
					{
						string entryName = GetEntryName(kvp.Key);
						Object value = kvp.Value;
						if (ReferenceEquals(value,null))
							strings.Add("\""+entryName+"\" (still loading)");
						else if (BundleLoader.AssetWasUnloaded(value))
							strings.Add("\""+entryName+"\" ("+value.GetType()+", explicitly unloaded but not Mono-GC'd)");
						else
							strings.Add("\""+entryName+"\" ("+value.GetType()+" \""+value+"\")");
					}
					Logger.DebugConcat(GameEngineLog.BUNDLING,"Bundle \"",bundleName,"\" is no longer explicitly loaded, but will not be unloaded because the following assets still seem to be referenced: ",string.Join("; ",strings.ToArray()));
					return true;
				}
				return false;
			}
			if (numCurrentLoadRequestsForEachObjectFromThisBundle != null)
				foreach (int i in numCurrentLoadRequestsForEachObjectFromThisBundle)
					if (i > 0)
						return true;
			if (objectsFromThisBundle != null)
				foreach (List<WeakReference> weakRefList in objectsFromThisBundle)
					if (weakRefList != null && CompactAndSearchWeakReferences(weakRefList,null))
						return true;
			return false;
		}
	}
	/// <summary>
	/// One pair per entry with pending loads (object null) and one per entry with a live tracked
	/// object (the first live one), so an entry can appear twice. Dead weak references are
	/// compacted on the way.
	/// </summary>
	public KeyValuePair<int,Object>[] GetAssetsCurrentlyLoadedOrLoading()
	{
		List<KeyValuePair<int,Object>> objectFileNumbers = new List<KeyValuePair<int,Object>>();
		int count = 0;
		if (numCurrentLoadRequestsForEachObjectFromThisBundle != null)
			count = Mathf.Max(count,numCurrentLoadRequestsForEachObjectFromThisBundle.Length);
		if (objectsFromThisBundle != null)
			count = Mathf.Max(count,objectsFromThisBundle.Length);
		for (int i = 0 ; i < count ; ++i)
		{
			if (numCurrentLoadRequestsForEachObjectFromThisBundle != null && i < numCurrentLoadRequestsForEachObjectFromThisBundle.Length && numCurrentLoadRequestsForEachObjectFromThisBundle[i] > 0)
				objectFileNumbers.Add(new KeyValuePair<int,Object>(i,null));
			if (objectsFromThisBundle != null && i < objectsFromThisBundle.Length)
			{
				List<WeakReference> weakRefs = objectsFromThisBundle[i];
				if (weakRefs != null && CompactAndSearchWeakReferences(weakRefs,null))
					foreach (WeakReference weakRef in weakRefs)
					{
						Object referencedObject = (Object)weakRef.Target;
						if (!ReferenceEquals(referencedObject,null))
						{
							objectFileNumbers.Add(new KeyValuePair<int,Object>(i,referencedObject));
							break;
						}
					}
			}
		}
		return objectFileNumbers.ToArray();
	}
	public string GetEntryName(int entry)
	{
		if (contents != null && entry < contents.Length)
			return contents[entry];
		// For example, entry 7 gives "/7", the same form used for per-entry loads.
		return "/"+entry;
	}
	/// <summary>
	/// Can run only once; a non-null bundleName marks it as initialised. Registers this bundle's
	/// user entries with the index and dependencies, then starts or queues the download.
	/// </summary>
	internal void Initialise(string bundleName,int version,int crc,bool isSceneBundle,string[] contents,SBitArray clipIs3D,BundledAssetDeps deps)
	{
		if (this.bundleName != null)
			throw new InvalidOperationException("Already initialised!");
		this.bundleName = bundleName;
		this.version = version;
		this.crc = crc;
		this.isSceneBundle = isSceneBundle;
		this.contents = contents;
		this.clipIs3D = clipIs3D;
		this.deps = deps;
		this.name = bundleName;
		AddUserToDependencies(GreatestUserPriority);
		SetWww();
	}
	/// <summary>
	/// Bundles waiting for a free download slot; DisposeWww starts the highest-priority one.
	/// </summary>
	private static List<SharedBundle> thoseWaitingForWww = new List<SharedBundle>();
	/// <summary>
	/// With a download already open it is disposed and replaced at once, keeping the count and
	/// skipping the cap, which is how retries reopen. Otherwise, at 10 open downloads the bundle
	/// queues once and returns. Example URL before translation: version 3 and name "My Bundle" give
	/// "3/My%20Bundle.unity3d".
	/// </summary>
	private	void SetWww()
	{
		if (www != null)
		{
			www.Dispose();
			www = null;
			--numWwws;
		}
		else if (numWwws >= MAX_WWWS)
		{
			if (!isWaitingForWww)
			{
				thoseWaitingForWww.Add(this);
				isWaitingForWww = true;
			}
			return;
		}
		isWaitingForWww = false;
		string url = bundleUrlPrefix+Uri.EscapeUriString(bundleName)+".unity3d";
		url = bundleUrlTranslator(url);
		if (version != 0)
			www = Hooks.OpenBundleCached(url,version,(uint)crc);
		else
			www = Hooks.OpenBundle(url);
		++numWwws;
		Logger.DebugConcat(GameEngineLog.BUNDLING,"Made WWW object for bundle \"",bundleName,"\".");
	}
	/// <summary>
	/// Frees a slot, then keeps starting the highest-priority waiter while slots remain, compacting
	/// out null entries and those no longer waiting; on equal priority the earliest in the list
	/// wins. A started waiter is no longer waiting, so the next pass drops it.
	/// </summary>
	private	void DisposeWww()
	{
		www.Dispose();
		www = null;
		--numWwws;
		while (numWwws < MAX_WWWS)
		{
			SharedBundle greaterThanTheRest = null;
			int greaterPriority = int.MinValue;
			int count = thoseWaitingForWww.Count;
			int dstIndex = 0;
			for (int i = 0 ; i < count ; ++i)
			{
				SharedBundle eh = thoseWaitingForWww[i];
				if (eh != null && eh.isWaitingForWww)
				{
					thoseWaitingForWww[dstIndex++] = eh;
					int ehPriority = eh.GreatestUserPriority;
					if (greaterThanTheRest == null || ehPriority > greaterPriority)
					{
						greaterThanTheRest = eh;
						greaterPriority = ehPriority;
					}
				}
			}
			thoseWaitingForWww.RemoveRange(dstIndex,count-dstIndex);
			if (greaterThanTheRest != null)
				greaterThanTheRest.SetWww();
			else
				break;
		}
	}
	/// <summary>
	/// Releases the download slot, unloads the bundle and the clip bundles created from it, and
	/// removes this bundle's user entries from the index and dependencies.
	/// </summary>
	void OnDestroy()
	{
		if (www != null)
			DisposeWww();
		if (bundle != null)
			bundle.Unload(true);
		if (clipBundleStates != null)
			foreach (ClipBundleState state in clipBundleStates)
				if (state != null && state.createRequest != null && state.createRequest.isDone)
					Hooks.UnloadCreatedBundle(state.createRequest,true);
		RemoveUserFromDependencies(GreatestUserPriority);
		Logger.DebugConcat(GameEngineLog.BUNDLING,"Bundle \"",bundleName,"\" has unloaded.");
	}
	/// <summary>
	/// False while queued, downloading or waiting to retry; true with errorText null on success, or
	/// true with the error.
	/// </summary>
	public bool BundleIsDone(out string errorText)
	{
		if (!RetrieveBundleOrError())
		{
			errorText = null;
			return false;
		}
		errorText = permanentError;
		return true;
	}
	/// <summary>
	/// 0 while queued for a slot and 1 once no download object exists, whether it finished or
	/// failed.
	/// </summary>
	public float BundleProgress
	{
		get
		{
			return
				isWaitingForWww					? 0 :
				www == null						? 1 :
				www.progress;
		}
	}
	/// <summary>
	/// Steps the download: waits for a pending retry and a free slot, then for completion. A
	/// download error or a result that is not an asset bundle goes to ScheduleAutoRetry and reports
	/// not done, so callers keep polling. On success the download is disposed, which may start a
	/// queued bundle.
	/// </summary>
	private	bool RetrieveBundleOrError()
	{
		if (!DoAutoRetry())
			return false;
		if (isWaitingForWww)
			return false;
		if (www == null)
		{
			// No download and no bundle outside the waiting state can only be reported as an
			// error.
			if (bundle == null && permanentError == null)
				permanentError = "WWW object went pop - Unity probably reloaded stuff.";
			return true;
		}
		if (!www.isDone)
			return false;
		permanentError = www.error;
		if (permanentError != null)
		{
			ScheduleAutoRetry();
			return false;
		}
		// Next line seems to trigger an error on occasion, for some reason, so it's now checked explicitly below.
		bundle = www.assetBundle;
		if (bundle == null)
		{
			permanentError = www.error;
			if (permanentError == null)
				permanentError = "Downloaded file did not successfully load as an asset bundle.";
			ScheduleAutoRetry();
			return false;
		}
		DisposeWww();
		Logger.DebugConcat(GameEngineLog.BUNDLING,"Bundle \"",bundleName,"\" has loaded.");
		// The first success after a reported failure tells the hooks and starts a five-second
		// quiet period before another failure may be reported.
		if (haveInformedHooksOfDownloadFailure)
		{
			try
			{
				if (BundleLoader.downloadFailureHooks != null)
					BundleLoader.downloadFailureHooks.OnSucceededAfterFailures();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			haveInformedHooksOfDownloadFailure = false;
			nextDownloadFailureInformTime = DateTime.UtcNow + TimeSpan.FromSeconds(5);
		}
		return true;
	}
	private	bool RetrieveBundleOrError(out string errorText)
	{
		// Same as the parameterless overload, also returning the current error text.
		bool ret = RetrieveBundleOrError();
		errorText = permanentError;
		return ret;
	}
	/// <summary>
	/// If Hooks.BundleRetry returns true, nothing more happens here. Otherwise up to three
	/// immediate reopens, then the counter resets, the failure hooks are informed once across all
	/// bundles, and a retry is scheduled five seconds later. Example: failures one to three reopen
	/// at once, the fourth schedules the delayed retry.
	/// </summary>
	private	void ScheduleAutoRetry()
	{
		if (Hooks.BundleRetry(this))
			return;
		if (numInstantAutoRetriesLeft > 0)
		{
			// Logs the URL of the failed download, which must happen before SetWww replaces it.
			Logger.WarningConcat(GameEngineLog.BUNDLING,"Error downloading bundle \"",bundleName,"\" but will try again ",numInstantAutoRetriesLeft," time(s): ",permanentError,Environment.NewLine,"Url: ",www.url);
			--numInstantAutoRetriesLeft;
			permanentError = null;
			SetWww();
			return;
		}
		numInstantAutoRetriesLeft = NUM_INSTANT_AUTO_RETRIES;
		TimeSpan duration = TimeSpan.FromSeconds(5);
		Logger.ErrorConcat(GameEngineLog.BUNDLING,"Error downloading bundle \"",bundleName,"\": ",permanentError,"\nUrl: ",www.url,"\n",
			"Will inform download failure hooks and retry after ",duration,".");

		if (!haveInformedHooksOfDownloadFailure && DateTime.UtcNow >= nextDownloadFailureInformTime)
		{
			try
			{
				if (BundleLoader.downloadFailureHooks != null)
					BundleLoader.downloadFailureHooks.OnFailedToDownload();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			haveInformedHooksOfDownloadFailure = true;
		}

		// Schedule a retry.
		nextAutoRetryTime = DateTime.UtcNow+duration;
	}
	/// <summary>
	/// False until the scheduled retry time; then the error is cleared, the download reopened and
	/// the schedule cleared.
	/// </summary>
	private	bool DoAutoRetry()
	{
		if (nextAutoRetryTime != default(DateTime))
		{
			if (DateTime.UtcNow < nextAutoRetryTime)
				return false;
			permanentError = null;
			SetWww();
			nextAutoRetryTime = default(DateTime);
		}
		return true;
	}

	/// <summary>
	/// Names missing from contents are ignored.
	/// </summary>
	internal void IncrementPreloadRequestCount(string name)
	{
		// Ideally we'd store a string[] hashSet, but that would defeat the purpose of this variable, which is to be thrifty in terms of memory.
		int index = Array.IndexOf(contents,name);
		if (index >= 0)
		{
			if (preloadRequestCounts == null)
				preloadRequestCounts = new int[contents.Length];
			++preloadRequestCounts[index];
		}
	}
	/// <summary>
	/// Assumes a matching increment already ran for the same name; otherwise the counts array may
	/// not exist.
	/// </summary>
	internal void DecrementPreloadRequestCount(string name)
	{
		int index = Array.IndexOf(contents,name);
		if (index >= 0)
			--preloadRequestCounts[index];
	}
	/// <summary>
	/// Scene bundles and unknown names finish at once with an error; otherwise done once every
	/// dependency bundle and clip bundle of the entry is ready.
	/// </summary>
	internal bool PollPreloadFile(string name,out string errorText)
	{
		if (isSceneBundle)
		{
			errorText = "Bundle \""+bundleName+"\": can't request file \""+name+"\" because it's a scene bundle!";
			return true;
		}
		if (!BundleIsDone(out errorText))
			return false;
		if (errorText != null)
			return true;
		int index = Array.IndexOf(contents,name);
		if (index < 0)
		{
			errorText = "Bundle \""+bundleName+"\": file \""+name+"\" not found in contents!";
			return true;
		}
		float value = 0;
		int additionalDenominatorSummand = 0;
		return DependenciesAreDownloadedForEntry(index,ref value,ref additionalDenominatorSummand,out errorText);
	}
	/// <summary>
	/// Returns false while anything is pending and true when finished, with ob or errorText set. It
	/// waits for the bundle and the entry's dependencies, then loads with a blocking Load or one
	/// cached async request per name. On completion it walks the entry's lifetime tracking; if
	/// dependency objects are still loading it stores their requests, returns false and waits on a
	/// later poll. A BundleAggregate wrapper is replaced by its first asset.
	/// </summary>
	internal bool PollLoadFile(string name,bool synchro,out Object ob,out string errorText)
	{
		ob = null;
		if (isSceneBundle)
		{
			errorText = "Bundle \""+bundleName+"\": can't request file \""+name+"\" because it's a scene bundle!";
			return true;
		}
		if (!BundleIsDone(out errorText))
			return false;
		if (errorText != null)
			return true;
		int index;
		if (contents != null)
		{
			index = Array.IndexOf(contents,name);
			if (index < 0)
			{
				errorText = "Bundle \""+bundleName+"\": file \""+name+"\" not found in contents!";
				return true;
			}
			// If the file itself is done, the dependencies might not be, however.
			float value = 0;
			int additionalDenominatorSummand = 0;
			if (!DependenciesAreDownloadedForEntry(index,ref value,ref additionalDenominatorSummand,out errorText))
				return false;
			if (errorText != null)
				return true;
		}
		else
			index = -1;
		BundleLoader.HandleRecentUnloadsInternal();
		AssetBundleRequest request = null;
		if (synchro)
		{
			// This can cause a horrible memory leak Unity-side in some cases, but otherwise it should be okay.
			ob = bundle.Load(name);
		}
		else
		{
			if (fileRequests == null)
				fileRequests = new Dictionary<string,AssetBundleRequest>();
			if (!fileRequests.TryGetValue(name,out request) || request == null)
			{
				// The pending-load count is raised only when the async request is created, and the
				// bit records that it must be lowered later.
				if (index >= 0)
				{
					LifetimeMonitor_OnObjectWillLoad(index,new HashSet<BundleEntryKey>());
					if (fileRequestsForWhichOnObjectWillLoadWasCalled == null)
						fileRequestsForWhichOnObjectWillLoadWasCalled = new BitArray(contents.Length);
					fileRequestsForWhichOnObjectWillLoadWasCalled[index] = true;
				}
				fileRequests[name] = request = LoadPriority.SetPriority(bundle.LoadAsync(name,typeof(Object)),GreatestUserPriority);
				BundleLoader.instance.sharedBundlesCurrentlyLoadingSomething.Add(this);

				if (aggregateRequest == null)
					Logger.DebugConcat(GameEngineLog.BUNDLING,"Made async request in bundle \"",bundleName,"\" for file \"",name,"\".");
			}
			if (!request.isDone)
				return false;
			ob = request.asset;
		}
		if (index >= 0)
		{
			OnObjectLoadedFlags flags = OnObjectLoadedFlags.None;
			if (synchro)
				flags |= OnObjectLoadedFlags.CollectSynchronously;
			if (fileRequestsForWhichOnObjectWillLoadWasCalled != null && fileRequestsForWhichOnObjectWillLoadWasCalled[index])
			{
				flags |= OnObjectLoadedFlags.OnObjectWillLoadWasCalled;
				fileRequestsForWhichOnObjectWillLoadWasCalled[index] = false;
			}

			int numFindTries = 0;
			if (currentUnfinishedLoads != null && index < currentUnfinishedLoads.Length)
			{
				UNFINISHED_LOADS unfinishedLoads = currentUnfinishedLoads[index];
				if (unfinishedLoads.asyncRequests != null)
				{
					// Any dependency object from an earlier attempt still loading keeps the file
					// unfinished.
					for (int i = 0 ; i < unfinishedLoads.asyncRequests.Count ; ++i)
						if (!unfinishedLoads.asyncRequests[i].isDone)
						{
							ob = null;
							return false;
						}
					currentUnfinishedLoads[index].asyncRequests = null;
				}

				numFindTries = currentUnfinishedLoads[index].numFailuresSinceLastSuccess;
			}

			// Don't load the files that this file depends on before it's loaded!
			List<AssetBundleRequest> newlyUnfinishedLoads = new List<AssetBundleRequest>();
			LifetimeMonitor_OnObjectLoaded(index,flags,new HashSet<BundleEntryKey>(),newlyUnfinishedLoads,numFindTries);
			if (newlyUnfinishedLoads.Count > 0)
			{
				// Reached only on the async path, since CollectSynchronously never adds unfinished
				// loads, so request is set; its priority is given to the dependency loads.
				int priority = request.priority;
				for (int i = 0 ; i < newlyUnfinishedLoads.Count ; ++i)
					newlyUnfinishedLoads[i].priority = priority;
				if (currentUnfinishedLoads == null)
					currentUnfinishedLoads = new UNFINISHED_LOADS[index*3/2 + 1];
				else if (index >= currentUnfinishedLoads.Length)
					Array.Resize(ref currentUnfinishedLoads,index*3/2 + 1);
				currentUnfinishedLoads[index].asyncRequests = newlyUnfinishedLoads;
				// Counts consecutive polls with unfinished dependency loads; at 10
				// LifetimeMonitor_OnObjectLoaded logs an error instead of queueing more, and a
				// clean poll resets it to 0.
				++currentUnfinishedLoads[index].numFailuresSinceLastSuccess;
				BundleLoader.instance.sharedBundlesCurrentlyLoadingSomething.Add(this);
				ob = null;
				return false;
			}
			if (currentUnfinishedLoads != null && index < currentUnfinishedLoads.Length)
				currentUnfinishedLoads[index].numFailuresSinceLastSuccess = 0;
		}
		// Unity's equality also treats a destroyed object as null here.
		if (ob == null)
		{
			if (index >= 0)
				errorText = "Bundle \""+bundleName+"\": file \""+name+"\" is in the contents but failed to load!";
			else
				errorText = "Bundle \""+bundleName+"\": couldn't load file \""+name+"\"!";
			ob = null;
		}
		else
		{
			BundleAggregate bundleAggregate = ob as BundleAggregate;
			if (!ReferenceEquals(bundleAggregate,null))
			{
				ob = null;
				if (bundleAggregate.assets == null || bundleAggregate.assets.Length == 0)
					errorText = "Bundle \""+bundleName+"\": file \""+name+"\" has an empty BundleAggregate wrapper!";
				else
				{
					ob = bundleAggregate.assets[0];
					if (ob == null)
					{
						errorText = "Bundle \""+bundleName+"\": file \""+name+"\" is in the contents but failed to load! It has a BundleAggregate wrapper though.";
						ob = null;
					}
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Reports 1 for scene bundles, errors, unknown names and files that already have a load
	/// request; 0 until the bundle is downloaded; otherwise dependency progress over its units.
	/// Example: value 1.5 over 3 units gives 0.5; zero units give 1.
	/// </summary>
	internal float FilePreloadProgress(string name)
	{
		if (isSceneBundle)
			return 1;
		string errorText;
		if (!BundleIsDone(out errorText))
			return 0;
		if (errorText != null)
			return 1;
		if (contents == null)
			return 1;
		int index = Array.IndexOf(contents,name);
		if (index < 0)
			return 1;
		AssetBundleRequest request;
		if (fileRequests == null || !fileRequests.TryGetValue(name,out request) || request == null)
		{
			float value = 0;
			int additionalDenominatorSummand = 0;
			DependenciesAreDownloadedForEntry(index,ref value,ref additionalDenominatorSummand,out errorText);
			if (errorText != null || additionalDenominatorSummand == 0)
				return 1;
			return value/additionalDenominatorSummand;
		}
		else
			return 1;
	}
	/// <summary>
	/// Combines the file request's progress p with the aggregate's progress a as p + a*(1-p).
	/// Example: no file request and a=0.4 give 0.4.
	/// </summary>
	internal float FileInstantiateProgress(string name)
	{
		if (isSceneBundle)
			return 1;
		string errorText;
		if (!BundleIsDone(out errorText))
			return 0;
		if (errorText != null)
			return 1;
		float value;
		AssetBundleRequest request;
		if (fileRequests == null || !fileRequests.TryGetValue(name,out request) || request == null)
			value = 0;
		else
			value = request.progress;
		if (aggregateRequest != null)
			value += aggregateRequest.progress*(1 - value);
		return value;
	}
	internal bool ClipIs3D(string name)
	{
		int index = Array.IndexOf(contents,name);
		// False for unknown names and for indices past the flag array.
		return index >= 0 && index < clipIs3D.Length && clipIs3D[index];
	}
	/// <summary>
	/// Only for bundles with at least two files; one request loads all of them, then priorities are
	/// reapplied so the aggregate runs one above the individual requests.
	/// </summary>
	internal void RequestAggregateObject()
	{
		if (contents.Length >= 2 && aggregateRequest == null)
		{
			aggregateRequest = bundle.LoadAsync("/*",typeof(BundleAggregate));
			Logger.DebugConcat(GameEngineLog.BUNDLING,"Made async request in bundle \"",bundleName,"\" for all ",contents.Length," files via the aggregate object.");
			ApplyPriorityToFilesHere(GreatestUserPriority);
		}
	}
	private void RequestClipBundleAggregateObjectIfAppropriate()
	{
		if (clipBundleAggregateRequest == null)
			foreach (ClipBundleState state in clipBundleStates)
				if (state != null && state.request != null && !state.request.isDone)
				{
					clipBundleAggregateRequest = bundle.LoadAsync("/#",typeof(BundleAggregate));
					Logger.DebugConcat(GameEngineLog.BUNDLING,"Made async request in bundle \"",bundleName,"\" for all ClipBundles via the aggregate object.");
					ApplyPriorityToClipBundlesHere(GreatestUserPriority);
					break;
				}
	}
	/// <summary>
	/// The scene bundle's own download counts as one unit, so the denominator starts at 1. Example:
	/// bundle progress 1, one finished dependency, and two of its clip bundles at 0.5 each give 3
	/// over 4 = 0.75.
	/// </summary>
	internal bool PollPreloadScene(string name,out string errorText,out float progress)
	{
		if (!isSceneBundle)
		{
			errorText = "Bundle \""+bundleName+"\": can't request scene \""+name+"\" because it's not a scene bundle!";
			progress = 1;
			return true;
		}
		int index = Array.IndexOf(contents,name);
		if (index < 0)
		{
			errorText = "Bundle \""+bundleName+"\" doesn't contain scene \""+name+"\"!";
			progress = 1;
			return true;
		}
		float value = BundleProgress;
		int additionalDenominatorSummand = 1;
		bool done = DependenciesAreDownloadedForEntry(index,ref value,ref additionalDenominatorSummand,out errorText);
		if (errorText != null)
		{
			progress = 1;
			return true;
		}
		progress = value/additionalDenominatorSummand;
		return done;
	}

	/// <summary>
	/// Needs a scene bundle, a known scene and a finished preload. The async path raises the
	/// pending counts after starting the load and returns a callback that lowers them and walks the
	/// dependencies; the sync path walks them before loading, with no count to lower.
	/// </summary>
	internal UnityEngine.AsyncOperation LoadScene(string name,bool additive,bool async,out Action onSceneLoaded/*executed in foreground, before any other scenes are loaded*/,out string errorText)
	{
		onSceneLoaded = null;
		if (!isSceneBundle)
		{
			errorText = "Bundle \""+bundleName+"\": can't request scene \""+name+"\" because it's not a scene bundle!";
			return null;
		}
		int index = Array.IndexOf(contents,name);
		if (index < 0)
		{
			errorText = "Bundle \""+bundleName+"\" doesn't contain scene \""+name+"\"!";
			return null;
		}
		float progress;
		if (!PollPreloadScene(name,out errorText,out progress))
			// Modern Unity releases (4.5+?) seem to do async loading decently if the assets are pre-loaded, which simplifies things!
			errorText = "Please wait for PreloadScene(\""+name+"\")!";
		if (errorText != null)
			return null;
		if (!Application.CanStreamedLevelBeLoaded(name))
		{
			errorText = "Bundle \""+bundleName+"\": scene \""+name+"\" is in the contents but hasn't become available to load!";
			return null;
		}
		if (async)
		{
			AsyncOperation ret;
			if (additive)
				ret = Application.LoadLevelAdditiveAsync(name);
			else
				ret = Application.LoadLevelAsync(name);
	   		LifetimeMonitor_OnObjectWillLoad(index,new HashSet<BundleEntryKey>());
			onSceneLoaded = () => LifetimeMonitor_OnObjectLoaded(index,OnObjectLoadedFlags.OnObjectWillLoadWasCalled|OnObjectLoadedFlags.CollectSynchronously,new HashSet<BundleEntryKey>(),null,0);
			errorText = null;
			return ret;
		}
		else
		{
			LifetimeMonitor_OnObjectLoaded(index,OnObjectLoadedFlags.CollectSynchronously,new HashSet<BundleEntryKey>(),null,0);
			if (additive)
				Application.LoadLevelAdditive(name);
			else
				Application.LoadLevel(name);
			errorText = null;
			return null;
		}
	}
	/// <summary>
	/// Polls the download, each active clip bundle and each open file request once; true only when
	/// all of them report done.
	/// </summary>
	internal bool FinishCurrentRequests()
	{
		string ignored;
		float ignored2;
		Object ignored3;
		bool done = BundleIsDone(out ignored);
		if (clipBundleStates != null)
			for (int i = 0 ; i < clipBundleStates.Length ; ++i)
			{
				ClipBundleState state = clipBundleStates[i];
				if (state != null)
				{
					if (state.request != null || state.createRequest != null)
					{
						done &= PollLoadClipBundle(i,out ignored2);
					}
				}
			}
		if (fileRequests != null)
			foreach (string name in fileRequests.Keys)
				done &= PollLoadFile(name,false,out ignored3,out ignored);
		return done;
	}
}

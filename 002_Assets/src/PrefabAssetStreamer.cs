using System;
using System.Collections.Generic;
using UnityEngine;
using Jboy;
using Logging;

/// <summary>
/// Manages loading, adding and setting up of assets on a prefab instance, without block the render thread.
/// Unlike Unity's prefab streaming, the prefab instance elements always show up immediately, without flickering.
/// The key concept is that the prefab instance may contain placeholder or dummy objects temporarily until
/// they're replaced or filled in by another bundle being loaded by this object. (Think of streaming game levels
/// where a streamed-in high LOD model pushes the temporary low LOD model out of its slot.) Using this is suggested
/// when loading and unloading the whole prefab all at once would be too outrageously wasteful.
/// 
/// Scripts determine which assets to insert using custom methods in PrefabAssetStreamerInsertions, which contains
/// functions for specific classes of various complexities. Technically, any script in the game code base can
/// include one of these custom methods at any time, but usually they are suffixed with the name of the class which
/// the react script is associated with.
/// </summary>
[AddComponentMenu("")] // Hide from "AddComponent"
public sealed class PrefabAssetStreamer : MonoBehaviour
{
    /// <summary>When the asset a [PrefabAssetPath] field names is streamed.</summary>
    public enum StreamingPolicy { Always }

    public delegate int PriorityEvaluator(int greatestLoadedSequenceId);
    public PriorityEvaluator priorityEvaluator {get; set;}
    public string bundleName; // full path (from asset folder), but no extension, that gets included in the build
    public string prefabName;
    public int[] sequenceIds;

    public const string partialPrefabBundleNameSuffixBasis = "/Generated_Split"; // see PrefabSplitter.cs for full description
    public const string partialPrefabFileNamePrefix = "GeneratedDoNotUse_";
    
    // This snapshot of the prefab's gameobjects and components with scripts instance default values (which will be filled in from the
    // bundles) is used as a template for duplicating the missing or incomplete objects as needed.
    // For multi-part prefab instances, each part needs a snapshot because the prefab instance being constructed by the later parts
    // has a complete and accurate snapshot of the prefab instance; the parts are constructed to match. 
    private PrefabAssetSplitRecurser.GameObjectState originalGameObjectState;
    
    // private data
    private Bundle currentlyLoadingBundle;
    private int nextPosInSequenceIdArrayThatIsntYetLoaded;
    private int currentlyLoadingPosInSequenceIdArray;
    private static MonoBehaviour prefabAssetStreamerUpdater;

    // Concrete host type for the shared coroutine runner.
    [AddComponentMenu("")] // Hide from "AddComponent"
    private sealed class PrefabAssetStreamerUpdaterBehaviour : MonoBehaviour {}

    /// <summary>
    /// A missing streamer counts as fully loaded, so objects without streaming always pass. With
    /// the default requiredSequenceId of 0, this is true once the part with id 0 and everything
    /// before it have been inserted.
    /// </summary>
    public static bool AssetsAreLoaded(GameObject prefabInstanceRoot, int requiredSequenceId = 0) {
        PrefabAssetStreamer paStreamer = prefabInstanceRoot.GetComponentInParents<PrefabAssetStreamer>(true);
        return paStreamer == null || paStreamer.GreatestLoadedSequenceId() >= requiredSequenceId;
    }
    /// <summary>
    /// @see AssetsAreLoaded(GameObject prefabInstanceRoot, int requiredSequenceId
    /// </summary>
    public static bool AssetsAreLoaded(Component component, int requiredSequenceId = 0) {
        // This overload calls GetComponentInParents without the true argument that the GameObject
        // overload passes, so the two may search differently.
        PrefabAssetStreamer paStreamer = component.GetComponentInParents<PrefabAssetStreamer>();
        return paStreamer == null || paStreamer.GreatestLoadedSequenceId() >= requiredSequenceId;
    }
    
    public static int GreatestLoadedSequenceId(GameObject prefabInstanceRoot) {
        PrefabAssetStreamer paStreamer = prefabInstanceRoot.GetComponentInParents<PrefabAssetStreamer>(true);
        // With no streamer, the result is int.MaxValue, so comparisons with any required id
        // succeed.
        return paStreamer == null ? int.MaxValue : paStreamer.GreatestLoadedSequenceId();
    }
    
    public static int GreatestLoadedSequenceId(Component component) {
        PrefabAssetStreamer paStreamer = component.GetComponentInParents<PrefabAssetStreamer>();
        return paStreamer == null ? int.MaxValue : paStreamer.GreatestLoadedSequenceId();
    }
    
    private int GreatestLoadedSequenceId() {
        // Parts before this position are finished, so the greatest loaded id is one below the next
        // pending id. For example, with sequenceIds {5, 0, -3} and position 1 pending, the result
        // is 4. When every part is in, the result is int.MaxValue, so any requirement passes.
        return nextPosInSequenceIdArrayThatIsntYetLoaded >= sequenceIds.Length ? int.MaxValue : sequenceIds[nextPosInSequenceIdArrayThatIsntYetLoaded]-1;
    }
    
    // value from 0 to 1
    // unlike AssetsAreLoaded, this function has no greatest loaded sequence id version because it tries to give some small amount of progress to the
    //   needed asset range even if not all of it was loaded.
    // If you want to know when it's completely done, you can just call AssetsAreLoaded(0).
    public static float AssetLoadProgress(GameObject prefabInstanceRoot, int minInclusiveSequenceId = 0, int maxInclusiveSequenceId = 0) {
        PrefabAssetStreamer paStreamer = prefabInstanceRoot.GetComponentInParents<PrefabAssetStreamer>(true);
        return paStreamer == null ? 1 : paStreamer.AssetLoadProgress(minInclusiveSequenceId, maxInclusiveSequenceId);
    }
    /// <summary>
    /// @see AssetLoadProgress(GameObject prefabInstanceRoot, int minInclusiveSequenceId, int maxInclusiveSequenceId)
    /// </summary>
    public static float AssetLoadProgress(Component component, int minInclusiveSequenceId = 0, int maxInclusiveSequenceId = 0) {
        PrefabAssetStreamer paStreamer = component.GetComponentInParents<PrefabAssetStreamer>();
        return paStreamer == null ? 1 : paStreamer.AssetLoadProgress(minInclusiveSequenceId, maxInclusiveSequenceId);
    }

    private float AssetLoadProgress(int minInclusiveSequenceId, int maxInclusiveSequenceId)
    {
        if (minInclusiveSequenceId > maxInclusiveSequenceId) // be nice
        {
            var t = minInclusiveSequenceId;
            minInclusiveSequenceId = maxInclusiveSequenceId;
            maxInclusiveSequenceId = t;
        }

        // The result is 1 once nothing at or below the max id is still pending. The array is
        // expected to be in descending order, so ids after the pending position are smaller.
        if (nextPosInSequenceIdArrayThatIsntYetLoaded >= sequenceIds.Length || sequenceIds[nextPosInSequenceIdArrayThatIsntYetLoaded] > maxInclusiveSequenceId)
            return 1.0f;
        if (currentlyLoadingBundle == null)
            return 0; // nothing loading yet

        // If the requested range lies entirely in parts that are already done, the part now
        // loading is not needed and progress reports 0.
        int nextNecessaryIdPos = currentlyLoadingPosInSequenceIdArray + 1;
        if (nextNecessaryIdPos < sequenceIds.Length && minInclusiveSequenceId >= sequenceIds[nextNecessaryIdPos])
            return 0; // We've already finished all the portions that were needed, and are now wasting time with the next portion.

        int firstNecessaryIdPos = currentlyLoadingPosInSequenceIdArray;
        // Step back to the earliest part whose id still covers the minimum, so finished parts in
        // the range count toward the total.
        while (firstNecessaryIdPos > 0 && minInclusiveSequenceId < sequenceIds[firstNecessaryIdPos])
            --firstNecessaryIdPos;

        // Count forward over the pending parts whose ids are at most the max; this bounds how many
        // parts the range needs.
        nextNecessaryIdPos = nextPosInSequenceIdArrayThatIsntYetLoaded + 1;
        while (nextNecessaryIdPos < sequenceIds.Length && sequenceIds[nextNecessaryIdPos] <= maxInclusiveSequenceId)
            ++nextNecessaryIdPos;
        // For example, with firstNecessaryIdPos 0, nextNecessaryIdPos 3 and loading at position 1,
        // the result is (1 + bundle progress) / 3.
        int totalNecessaryBundles = nextNecessaryIdPos - firstNecessaryIdPos;
        int necessaryBundlesFinished = currentlyLoadingPosInSequenceIdArray-firstNecessaryIdPos;
        // This clamp keeps the result at or below 1 even if the loading position is past the
        // range.
        if (necessaryBundlesFinished >= totalNecessaryBundles)
            necessaryBundlesFinished = totalNecessaryBundles - 1; // This shouldn't happen, but it can't be wrong, so we can still handle it safely.

        string bundlePrefabName = prefabName;
        // The progress lookup has to use the same prefixed prefab name that the coroutine loads
        // for every part except the last.
        if (currentlyLoadingPosInSequenceIdArray < sequenceIds.Length-1)
            bundlePrefabName = partialPrefabFileNamePrefix + bundlePrefabName;

        float necessaryBundle = currentlyLoadingBundle.PrefabCombinedProgress(bundlePrefabName);
        return (necessaryBundlesFinished + necessaryBundle)/totalNecessaryBundles;
    }
    
    void Awake() {
        // The snapshot is taken before any part is inserted, so it records the instance's default
        // state that RecurseIntoFullPrefab matches each part against.
        originalGameObjectState = PrefabAssetSplitRecurser.GetStrippedObjectState(transform);
        if (prefabAssetStreamerUpdater == null) {
            // need to create a MonoBehaviour  not on a prefab in the scene so Unity can be nice
            // enough to detach the PrefabAssetStreamer from the prefabs and not destroy our
            // coroutine, which is a bug: http://forum.unity3d.com/threads/137452/page-2
            GameObject updaterObject = new GameObject("PrefabAssetStreamerUpdater");    
            // A single shared host runs the coroutines of every streamer. Its GameObject is never
            // destroyed by this class, so it outlives the prefab instances.
            prefabAssetStreamerUpdater = updaterObject.AddComponent<PrefabAssetStreamerUpdaterBehaviour>();
        }
        prefabAssetStreamerUpdater.StartCoroutine(StreamAssetsInCoroutine());
    }
    
    void OnEnable() {
    }

    private int Priority
    {
        get
        {
            // An evaluator override is used only when CameraDistancePriority.VerifyRange accepts
            // it; otherwise priority falls back to camera distance.
            if (priorityEvaluator != null)
            {
                int priorityOverride = priorityEvaluator(GreatestLoadedSequenceId());

                if (LoadPriority.VerifyRange(priorityOverride))
                {
                    return priorityOverride;
                }
            }

            return LoadPriority.BasedOnDistanceFromCamera(gameObject);
        }
    }

    // Streams in the assets for the preset during scene load to make it appear faster to the user.
    // Why do we do this despite the fact that Unity does this automatically?
    //    1. Unity's prefab streaming is a black box with no events or progress indication.
    //    2. Unity's prefab streaming flickers and causes any assets in the preset with cross-references to temporarily reset until all loaded.
    //       (Such as animation components, particle effects and lights.)
    //    3. Uses a ton of memory for a short time. (And possibly longer if some incidental stream goes too long.)
    //    4. There's no Unity memory accounting available.
    private IEnumerator<object> StreamAssetsInCoroutine() {
        while (currentlyLoadingPosInSequenceIdArray < sequenceIds.Length) {
            // if not last index, format bundle name as normal with the suffix for the next SequenceId
            //   and include a prefix in the prefab name so the later bundles don't duplicate all of the asset files.
            string currentBundleName = bundleName;
            string currentPrefabName = prefabName;
            // Every part except the last comes from a split bundle named by its sequence id and
            // holds a prefixed prefab. The last part uses the plain bundle and prefab names.
            if (currentlyLoadingPosInSequenceIdArray < sequenceIds.Length-1) { // last part in subset is regular prefab (with all of the full name ugliness)
                currentBundleName = currentBundleName + partialPrefabBundleNameSuffixBasis + sequenceIds[currentlyLoadingPosInSequenceIdArray];
                currentPrefabName = partialPrefabFileNamePrefix + currentPrefabName;
            }
            currentlyLoadingBundle = BundleLoader.LoadAsync(this, currentBundleName, Priority); // BundleLoader shall deal with both redundancy and mistakes.
            GameObject prefab;
            string error;
            while (!currentlyLoadingBundle.LoadPrefabAsync(currentPrefabName, out prefab, out error)) {
                // Priority is reevaluated every frame while waiting, so a change in camera
                // distance or the evaluator reorders pending loads.
                currentlyLoadingBundle.Priority = Priority;
                yield return null;
                // OnDestroy clears currentlyLoadingBundle, and this check ends the coroutine,
                // which runs on the shared host and not on this object.
                if (currentlyLoadingBundle == null) {
                    yield break; // killed by disabling or deleting this script
                }
            }
            if (error != null) {
                string isItBad;
                if (currentlyLoadingPosInSequenceIdArray < sequenceIds.Length-1) {
                    isItBad = "(I can probably still stream the assets in using the next bundle.) ";
                } else {
                    isItBad = "This was the last bundle - some assets will be missing! ";
                }
                
                Logger.ErrorConcat<GameEngineLog>(GameEngineLog.PREFAB_ASSET_STREAMING, this, " cannot load bundle \"", currentBundleName, "\" prefab \"", currentPrefabName, "\". ",
                    isItBad, "Please use the PrefabAssetSplitter window to ensure everything is up to date and free of errors. Error message: ", error);
            }
            // The bundle is released right after the prefab is taken. Insertion below works from
            // the prefab reference, not the bundle.
            currentlyLoadingBundle.UnloadLazy(); // the prefab won't be unloaded until it's released by all objects referecing it and the bundle won't be unloaded until all of its objects are no longer referenced, so the finishing camping time doesn't result in much memory ballooning.
            currentlyLoadingBundle = null;

            // A failed non-final part inserts nothing and its ids stay pending. The next
            // successful part then covers them, because the inner loop catches up every position
            // up to the current one.
            if (prefab != null || currentlyLoadingPosInSequenceIdArray == sequenceIds.Length-1) { 
                // Each caught-up id is inserted from the same prefab in order, and the messages
                // are broadcast once per id.
                while (nextPosInSequenceIdArrayThatIsntYetLoaded <= currentlyLoadingPosInSequenceIdArray) {
                    /// Replace all required components on all gameObjects, but also add and remove gameObjects to match the prefab.
                    int sequenceId = sequenceIds[nextPosInSequenceIdArrayThatIsntYetLoaded];
                    
                    if (prefab != null) {
                        PrefabAssetSplitRecurser.RecurseIntoFullPrefab(originalGameObjectState, prefab.transform, null, delegate(Component instanceComp, Component prefabComp) {
                            InsertAssetsForComponent(instanceComp, prefabComp, sequenceId);
                        });
                    } else {
                        // This is last bundle, and it's time to start the streaming objects ON, even though it actually isn't fully loaded.
                        Logger.ErrorConcat<GameEngineLog>(GameEngineLog.PREFAB_ASSET_STREAMING, this, " failed on the final bundle and has to pretend sequenceId ", sequenceId, " was successful. Many assets will be null.");
                    }
                    ++nextPosInSequenceIdArrayThatIsntYetLoaded;
                    // OnPrefabAssetsStreamed fires only for id 0. Parts with negative ids may
                    // still follow, while the partial message fires for every id.
                    if (sequenceId == 0) {
                        // 0 is always in the list, indicating that we reached the end of the normal portion of the streaming, the part that is intuitively relied on by streamers.
                        // However, that doesn't mean that everything had been inspected/inserted, because another min sequenced post-load phase can include additional
                        // asset files and still be considered "loaded" if the minimum version of loading is needed (IE, to fire off the launch event) without waiting for
                        // everything to be loaded.
                        gameObject.BroadcastMessage("OnPrefabAssetsStreamed", SendMessageOptions.DontRequireReceiver);
                    }
                    gameObject.BroadcastMessage("OnPrefabAssetsStreamedPartial", sequenceId, SendMessageOptions.DontRequireReceiver);
                }
            }

            ++currentlyLoadingPosInSequenceIdArray;
        }
        
        // The snapshot is dropped only after all parts are inserted. Until then, every part needs
        // it.
        originalGameObjectState = null;
    }

    /// <summary>
    /// Exceptions are logged per component, so one faulty insertion does not stop the other
    /// components or the coroutine.
    /// </summary>
    private static void InsertAssetsForComponent(Component instanceCompo, Component prefabCompo, int sequenceId) {
        try {
            PrefabAssetStreamerInsertions.InsertAssetsForComponent(instanceCompo, prefabCompo, sequenceId);
        } catch (Exception ex) {
            Logger.ErrorConcat<GameEngineLog>(GameEngineLog.PREFAB_ASSET_STREAMING, "Exception inserting assets into component \"", instanceCompo, "\" from prefab \"", prefabCompo,
                "\", sequenceId " , sequenceId, ":");
            Debug.LogException(ex);
        }
    }

    void OnDestroy() {
        // Any bundle still loading is released so it is not left held. Clearing the field also
        // makes the running coroutine stop at its next check.
        if (currentlyLoadingBundle != null) {
            currentlyLoadingBundle.UnloadLazy();
            currentlyLoadingBundle = null;
        }
    }
}

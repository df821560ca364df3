using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class AudioRequire
{
    /// <summary>
    /// Started by OnEnable once a bundle name is set: loads every file of the bundle (its priority
    /// kept up to date with Priority while it loads), then takes one reference on each placeholder
    /// indexed under the bundle's name, handing it its prefab. The references are shared out over
    /// frames: all instances together spend at most MAX_TIME_TO_SPEND_INSTANTIATING_PER_FRAME a frame.
    /// The bundle logs its own errors; a prefab it could not load reaches the placeholder as null, so
    /// HasLoaded still becomes true and OnDisable releases every reference taken.
    /// </summary>
    private IEnumerator OnEnableCoroutine()
    {
        this.bundle = BundleLoader.LoadAsync(this, this.bundleName, this.Priority);
        Dictionary<string, Object> assetsByEntryName;
        while (!this.bundle.LoadAllFilesAsync(out assetsByEntryName))
        {
            this.bundle.Priority = this.Priority;
            yield return null;
        }
        List<AudioPlaceholder> placeholders;
        AudioPlaceholder.index.byBundleName.TryGetValue(this.bundleName.Replace('/', '_'), out placeholders);
        this.referencedPlaceholders = (placeholders != null) ? new List<AudioPlaceholder>(placeholders) : new List<AudioPlaceholder>();
        while (this.numReferencedPlaceholdersReferencedSoFar < this.referencedPlaceholders.Count)
        {
            if (currentFrameCount != Time.frameCount)
            {
                currentFrameCount = Time.frameCount;
                timeSpentInstantiatingThisFrame.Reset();
            }
            if (timeSpentInstantiatingThisFrame.Elapsed >= MAX_TIME_TO_SPEND_INSTANTIATING_PER_FRAME)
            {
                yield return null;
                continue;
            }
            AudioPlaceholder placeholder = this.referencedPlaceholders[this.numReferencedPlaceholdersReferencedSoFar];
            Object asset = null;
            if (assetsByEntryName != null)
            {
                assetsByEntryName.TryGetValue(placeholder.prefabName + ".prefab", out asset);
            }
            timeSpentInstantiatingThisFrame.Start();
            placeholder.AddReference(asset as GameObject);
            timeSpentInstantiatingThisFrame.Stop();
            this.numReferencedPlaceholdersReferencedSoFar++;
        }
    }
}

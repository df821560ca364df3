using UnityEngine;

/// <summary>
/// Base class for data config MonoBehaviours
/// Adds some functions to help determine when assets have loaded.
/// </summary>
public class AbstractConfigData : MonoBehaviour
{
    /// <summary>Has the specified layer of all assets we own been loaded?
    /// See PrefabAssetStreamer.AssetsAreLoaded() for more.</summary>
    public bool AssetsAreLoaded(int layer = 0)
    {
        // Checks only the assets of this component; child configs are covered by
        // AssetsAreLoadedIncludingChildDatas.
        return PrefabAssetStreamer.AssetsAreLoaded(this, layer);
    }

    /// <summary>
    /// Fetch the overall progress of all assets we own.
    /// This includes the prefabs for the child gameobjects and all their components.
    /// See PrefabAssetStreamer.AssetLoadProgess() for more on this.
    /// </summary>
    public float AssetLoadProgress(int layer, int objectsToIgnore = 0)
    {
        return PrefabAssetStreamer.AssetLoadProgress(this, layer, objectsToIgnore);
    }


    //These functions are another level deeper, covering the child configs.

    public bool AssetsAreLoadedIncludingChildDatas(int layer)
    {
        // Passing true includes inactive children, and GetComponentsInChildren also returns this
        // component itself.
        AbstractConfigData[] configs = GetComponentsInChildren<AbstractConfigData>(true);
        foreach(AbstractConfigData config in configs)
        {
            bool b = PrefabAssetStreamer.AssetsAreLoaded(config, layer); //extra var for debugging
            // Stops at the first config that is not loaded, so true means every config found is
            // loaded.
            if (!b)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the unweighted mean of each config's progress, so a config with few assets counts
    /// the same as one with many.
    /// </summary>
    public float AssetLoadProgressIncludingChildDatas(int layer, int objectsToIgnore = 0)
    {
        AbstractConfigData[] configs = GetComponentsInChildren<AbstractConfigData>(true);
        float total = 0;
        foreach (AbstractConfigData config in configs)
            total += PrefabAssetStreamer.AssetLoadProgress(config, layer, objectsToIgnore);

        // The array always holds at least this component, so configs.Length is never zero here.
        return total / configs.Length;
    }

    public void SetPriorityEvaluatorIncludingChildDatas(PrefabAssetStreamer.PriorityEvaluator evaluator)
    {
        // Configs without a PrefabAssetStreamer on the same GameObject are skipped.
        AbstractConfigData[] configs = GetComponentsInChildren<AbstractConfigData>(true);
        foreach (AbstractConfigData config in configs)
        {
            PrefabAssetStreamer pas = config.GetComponent<PrefabAssetStreamer>();
            if (pas != null)
                pas.priorityEvaluator = evaluator;
        }
    }
}

using System;

/// <summary>A string field holding the path of a prefab asset, streamed as the policy says.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class PrefabAssetPathAttribute : Attribute
{
    public PrefabAssetPathAttribute(PrefabAssetStreamer.StreamingPolicy policy)
    {
        Policy = policy;
    }

    public PrefabAssetStreamer.StreamingPolicy Policy { get; private set; }
}

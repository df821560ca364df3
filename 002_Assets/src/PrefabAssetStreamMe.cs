using System;

/// <summary>
/// [PrefabAssetStreamMe]: a field of a class type whose asset is streamed in with the prefab
/// (PrefabAssetStreamMeFields collects these fields). SequenceId is the streaming pass that loads
/// it; Option says how the asset is picked.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class PrefabAssetStreamMe : Attribute
{
    public PrefabAssetStreamMe(ushort sequenceId = 0)
    {
        SequenceId = sequenceId;
    }

    /// <summary>Takes a plain 0 as a sequence id rather than as an option.</summary>
    public PrefabAssetStreamMe(int sequenceId) : this((ushort)sequenceId)
    {
    }

    public PrefabAssetStreamMe(ECjtOption option)
    {
        Option = option;
    }

    public int SequenceId { get; private set; }

    public ECjtOption Option { get; private set; }
}

/// <summary>
/// The fields marked [StreamedAsset] of each script type (and the serialised class fields that hold
/// such fields), which PrefabAssetInserter fills from the streamed prefab.
/// </summary>
internal static class StreamedAssetFieldCache
{
    internal static readonly AttributedFieldCache<StreamedAssetAttribute> instance = new AttributedFieldCache<StreamedAssetAttribute>(false, false, null, true, null);
}

/// <summary>
/// Streaming layers of a config's assets, as AbstractConfigData.AssetsAreLoaded takes them: the
/// client's visual assets stream in layer 1 (the layer the module VFX code waits for).
/// </summary>
public static class AssetGroups
{
    public const int Client = 1;
}

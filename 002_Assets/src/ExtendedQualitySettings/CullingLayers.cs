using System;

namespace ExtendedQualitySettings
{
    /// <summary>Culling layers a quality context draws, one bit a layer.</summary>
    [Flags]
    public enum CullingLayers
    {
        Everything = -1,
    }
}

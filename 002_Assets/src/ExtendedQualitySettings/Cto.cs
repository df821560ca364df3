using System;

namespace ExtendedQualitySettings
{
    /// <summary>Culling layers a quality context draws, one bit a layer.</summary>
    [Flags]
    public enum Cto
    {
        Everything = -1,
    }
}

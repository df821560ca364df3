using System;

namespace ExtendedQualitySettings
{
    /// <summary>The post processors a quality context turns on.</summary>
    [Serializable]
    public class PostProcessors
    {
    }
}

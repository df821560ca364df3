// Stand-in for the engine (UnityEngine): QualitySettings, the quality levels and render settings; they hold their
// values and render nothing.
namespace UnityEngine
{
    public sealed class QualitySettings
    {
        static int s_Level = 5;
        static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

        public static string[] names => (string[])s_Names.Clone();
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        /// <summary>
        /// Only the stored index changes, clamped to 0 to 5, and applyExpensiveChanges is ignored;
        /// Unity also loads that level's settings into vSyncCount, shadowDistance and the rest.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
        [System.Obsolete("use GetQualityLevel / SetQualityLevel")]
        public static QualityLevel currentLevel { get => (QualityLevel)s_Level; set => s_Level = (int)value; }

        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int masterTextureLimit { get; set; }
        public static int maximumLODLevel { get; set; }
        public static float lodBias { get; set; } = 1f;
        public static int pixelLightCount { get; set; } = 4;
        public static float shadowDistance { get; set; } = 150f;
        public static int shadowCascades { get; set; } = 4;
        public static ShadowProjection shadowProjection { get; set; }
        public static bool softVegetation { get; set; } = true;
        public static int particleRaycastBudget { get; set; } = 4096;
        public static int maxQueuedFrames { get; set; } = 2;
        public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
        /// <summary>
        /// Fixed at Gamma here; Unity reports the project's colour-space setting.
        /// </summary>
        public static ColorSpace desiredColorSpace => ColorSpace.Gamma;
        public static ColorSpace activeColorSpace => ColorSpace.Gamma;
    }

    public enum QualityLevel
    {
        Fastest = 0,
        Fast = 1,
        Simple = 2,
        Good = 3,
        Beautiful = 4,
        Fantastic = 5,
    }

    public enum AnisotropicFiltering
    {
        Disable = 0,
        Enable = 1,
        ForceEnable = 2,
    }

    public enum ShadowProjection
    {
        CloseFit = 0,
        StableFit = 1,
    }

    public enum BlendWeights
    {
        OneBone = 1,
        TwoBones = 2,
        FourBones = 4,
    }

    public enum ColorSpace
    {
        Uninitialized = -1,
        Gamma = 0,
        Linear = 1,
    }
}

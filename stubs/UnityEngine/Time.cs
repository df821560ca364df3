// Stand-in for the engine (UnityEngine): Time; EngineHost.Frame advances it with the real clock.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public sealed class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastFrame;
        static float s_Time, s_DeltaTime = 0.02f, s_UnscaledDeltaTime = 0.02f, s_SmoothDeltaTime = 0.02f;
        static float s_LevelLoadTime;
        static int s_FrameCount;
        internal static bool s_InFixedStep;

        public static float time => s_Time;
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float smoothDeltaTime => s_SmoothDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// A private constant in this stub, where Unity exposes Time.maximumDeltaTime as a settable
        /// property with this default; BeginFrame caps each frame's measured real seconds at it
        /// before applying timeScale.
        /// </summary>
        const float maximumDeltaTime = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => s_FrameCount;
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        public static float timeSinceLevelLoad => s_Time - s_LevelLoadTime;

        internal static void BeginFrame()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            float dt = (float)Math.Min(now - s_LastFrame, maximumDeltaTime);
            s_LastFrame = now;
            s_UnscaledDeltaTime = dt;
            s_DeltaTime = dt * timeScale;
            s_SmoothDeltaTime += (s_DeltaTime - s_SmoothDeltaTime) * 0.2f;
            s_Time += s_DeltaTime;
            s_FrameCount++;
        }

        internal static void LevelLoaded() => s_LevelLoadTime = s_Time;

        internal static void Reset()
        {
            s_LastFrame = s_Clock.Elapsed.TotalSeconds;
            s_Time = s_LevelLoadTime = 0f;
            s_DeltaTime = s_UnscaledDeltaTime = s_SmoothDeltaTime = 0.02f;
            s_FrameCount = 0;
            s_InFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}

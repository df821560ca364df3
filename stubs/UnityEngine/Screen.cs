// Stand-in for the engine (UnityEngine): Screen, a window that holds the size and mode it was given.
namespace UnityEngine
{
    public sealed class Screen
    {
        static int s_Width = 1280, s_Height = 720;

        public static int width => s_Width;
        public static int height => s_Height;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static bool lockCursor { get; set; }
        public static bool showCursor { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = s_Width, height = s_Height, refreshRate = 60 };
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);
        /// <summary>
        /// Unlike Unity, which applies the change at the end of the frame, this stub sets the size
        /// at once and ignores preferredRefreshRate.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }
}

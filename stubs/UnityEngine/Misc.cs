// Stand-in for the engine (UnityEngine): gizmos, the profiler, the cursor, web cams, movies, text assets and the
// legacy GUIText/GUITexture and NetworkView components. They keep their values; nothing is drawn, played or
// measured beyond what .NET reports.
using System;

namespace UnityEngine
{
    /// <summary>Editor drawing: nothing is drawn in a player.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    /// <summary>The profiler is not supported in this player; the memory figures come from .NET's collector.</summary>
    public static class Profiler
    {
        public static bool supported { get { return false; } }
        public static bool enabled { get; set; }
        public static bool enableBinaryLog { get; set; }
        public static string logFile { get; set; } = "";
        public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
        public static uint GetMonoHeapSize() { return (uint)Math.Min(GC.GetGCMemoryInfo().HeapSizeBytes, uint.MaxValue); }
        public static uint GetMonoUsedSize() { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }

        /// <summary>No native memory is held for an object here.</summary>
        public static int GetRuntimeMemorySize(Object o) { return 0; }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Cursor
    {
        internal static Texture2D s_Texture;
        internal static Vector2 s_Hotspot;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { s_Texture = texture; s_Hotspot = hotspot; }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        /// <summary>No cameras are attached.</summary>
        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
    }

    /// <summary>A movie that never becomes ready or plays: there is no decoder.</summary>
    public sealed class MovieTexture : Texture
    {
        public bool isReadyToPlay { get { return false; } }
        public bool isPlaying { get { return false; } }
        public bool loop { get; set; }
        public AudioClip audioClip { get { return null; } }
        public void Play() { }
        public void Stop() { }
        public void Pause() { }
    }

    public partial class WWW
    {
        private MovieTexture m_Movie;

        /// <summary>The download as a movie: one that never becomes ready (nothing decodes it).</summary>
        public MovieTexture movie { get { return m_Movie ?? (m_Movie = new MovieTexture()); } }
    }

    public sealed class GUIText : Behaviour
    {
        public string text { get; set; } = "";
    }

    public sealed class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    /// <summary>The legacy networking's view component; the game's networking is uLink's.</summary>
    public sealed class NetworkView : Behaviour
    {
        public NetworkViewID viewID { get; set; }
    }

    /// <summary>The legacy networking's view id.</summary>
    public struct NetworkViewID { }

    /// <summary>A text or binary file among the assets.</summary>
    public class TextAsset : Object
    {
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public byte[] bytes { get; internal set; } = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { bytes = System.Text.Encoding.UTF8.GetBytes(text); }
    }
}

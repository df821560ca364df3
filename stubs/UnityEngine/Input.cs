// Stand-in for the engine (UnityEngine): Input. There is no keyboard, mouse or pad here: a key is down only while the
// host holds it (EngineHost.PressKey/ReleaseKey); nothing else is pressed, axes read 0.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> s_ChangedIn = new Dictionary<KeyCode, int>();

        /// <summary>The host holds the key down or lets it go; the next frame sees it go down or up.</summary>
        internal static void Hold(KeyCode key, bool down)
        {
            if (down ? s_Held.Add(key) : s_Held.Remove(key)) s_ChangedIn[key] = Time.frameCount + 1;
        }
        static bool ChangedThisFrame(KeyCode key) => s_ChangedIn.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKey(string name) => false;
        public static bool GetKeyDown(KeyCode key) => s_Held.Contains(key) && ChangedThisFrame(key);
        public static bool GetKeyDown(string name) => false;
        public static bool GetKeyUp(KeyCode key) => !s_Held.Contains(key) && ChangedThisFrame(key);
        public static bool GetKeyUp(string name) => false;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;

        public static Vector3 mousePosition => Vector3.zero;
        public static bool anyKey => false;
        public static bool anyKeyDown => false;
        public static string inputString => "";
        public static Vector3 acceleration => Vector3.zero;
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static Vector2 compositionCursorPos { get; set; }
    }

    public enum IMECompositionMode
    {
        Auto = 0,
        On = 1,
        Off = 2,
    }
}

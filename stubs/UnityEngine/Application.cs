// Stand-in for the engine (UnityEngine): Application: the game folder's paths (set by EngineHost.Boot), the platform,
// level loading (recorded and applied at the end of the frame), OpenURL (logged, nothing opened), Quit, and the
// log callbacks Debug calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string s_ProductName = "TFU";
        internal static string s_DataPath = Environment.CurrentDirectory.Replace('\\', '/') + "/TFU_Data";
        internal static string s_PersistentDataPath = Environment.CurrentDirectory.Replace('\\', '/') + "/PersistentData";
        internal static string s_TemporaryCachePath = Environment.CurrentDirectory.Replace('\\', '/') + "/Temp";
        internal static int s_LoadedLevel;
        internal static string s_LoadedLevelName = "";
        static readonly List<string> s_Levels = new List<string>();
        static LogCallback s_LogCallback;
        [ThreadStatic] static bool s_InLogCallback;

        public static event LogCallback logMessageReceived;

        public static string dataPath => s_DataPath;
        public static string persistentDataPath => s_PersistentDataPath;
        public static string temporaryCachePath => s_TemporaryCachePath;
        public static string streamingAssetsPath => s_DataPath + "/StreamingAssets";
        public static string version => "1.0";
        public static string unityVersion => "4.6.9f1";
        /// <summary>
        /// platform, isEditor, systemLanguage and internetReachability are fixed values here,
        /// whereas Unity reports the machine and build the game runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isWebPlayer => false;
        public static bool isLoadingLevel => EngineHost.LoadPending;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int loadedLevel => s_LoadedLevel;
        public static string loadedLevelName => s_LoadedLevelName;
        /// <summary>
        /// Counts the level names asked for so far plus one for index 0, whereas Unity counts the
        /// scenes in the build; after two distinct names have been loaded it gives 3.
        /// </summary>
        public static int levelCount => s_Levels.Count + 1;

        // There are no scene files: a level is known by its name; its index is the order it was first asked for.
        internal static int LevelIndex(string name)
        {
            int i = s_Levels.IndexOf(name);
            if (i < 0) { s_Levels.Add(name); i = s_Levels.Count - 1; }
            return i + 1;
        }
        static string LevelName(int index) => index >= 1 && index <= s_Levels.Count ? s_Levels[index - 1] : "Level" + index;

        /// <summary>
        /// Always true, even for a name never seen, whereas Unity gives false when the level is not
        /// in the build or its data has not streamed in yet.
        /// </summary>
        public static bool CanStreamedLevelBeLoaded(string levelName) => true;
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => true;
        public static void LoadLevel(string name) => EngineHost.RequestLoad(name, false);
        public static void LoadLevel(int index) => EngineHost.RequestLoad(LevelName(index), false);
        public static void LoadLevelAdditive(string name) => EngineHost.RequestLoad(name, true);
        public static void LoadLevelAdditive(int index) => EngineHost.RequestLoad(LevelName(index), true);
        public static AsyncOperation LoadLevelAsync(string levelName) => EngineHost.RequestLoad(levelName, false);
        public static AsyncOperation LoadLevelAsync(int index) => EngineHost.RequestLoad(LevelName(index), false);
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) => EngineHost.RequestLoad(levelName, true);
        public static AsyncOperation LoadLevelAdditiveAsync(int index) => EngineHost.RequestLoad(LevelName(index), true);

        public static void OpenURL(string url)
        {
            EngineHost.OpenedUrls.Add(url);
            Console.WriteLine("[engine] OpenURL " + url);
        }

        /// <summary>
        /// Empty: nothing is called, whereas Unity's web player calls the named JavaScript function
        /// of its page with the arguments.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) { }

        public static void Quit() => EngineHost.RequestQuit();

        public static void RegisterLogCallback(LogCallback handler) => s_LogCallback = handler;

        internal static void CallLogCallbacks(string condition, string stackTrace, LogType type)
        {
            if (s_InLogCallback) return;
            s_InLogCallback = true;
            try
            {
                s_LogCallback?.Invoke(condition, stackTrace, type);
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.WriteLine("[engine] a log callback threw: " + e);
            }
            finally { s_InLogCallback = false; }
        }

        internal static void Reset()
        {
            s_LoadedLevel = 0;
            s_LoadedLevelName = "";
            s_Levels.Clear();
            s_LogCallback = null;
            logMessageReceived = null;
            runInBackground = false;
            targetFrameRate = -1;
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        XBOX360 = 10,
        PS3 = 9,
        Android = 11,
        NaCl = 12,
        LinuxPlayer = 13,
        FlashPlayer = 15,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        MetroPlayerX86 = 18,
        WSAPlayerX86 = 18,
        MetroPlayerX64 = 19,
        WSAPlayerX64 = 19,
        MetroPlayerARM = 20,
        WSAPlayerARM = 20,
        WP8Player = 21,
        BlackBerryPlayer = 22,
        TizenPlayer = 23,
        PSP2 = 24,
        PS4 = 25,
        PSM = 26,
        XboxOne = 27,
        SamsungTVPlayer = 28,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = Hugarian,
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61,
    }
}

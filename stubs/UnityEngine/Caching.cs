// Stand-in for the engine (UnityEngine): Caching, the engine's download cache. Nothing is cached here (bundles are
// downloaded each time); the settings hold their values. Authorize is the engine's signed licence check: it always
// refuses.
namespace UnityEngine
{
    public sealed class Caching
    {
        public static bool enabled { get; set; } = true;
        public static bool ready => true;
        public static long spaceOccupied => 0;
        public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;
        public static long spaceFree => maximumAvailableDiskSpace - spaceOccupied;
        public static int expirationDelay { get; set; } = 150 * 24 * 60 * 60;

        public static bool IsVersionCached(string url, int version) => false;
        public static bool CleanCache() => true;

        public static bool Authorize(string name, string domain, long size, string signature) => false;
        public static bool Authorize(string name, string domain, long size, int expiration, string signature) => false;
        public static bool Authorize(string name, string domain, int size, string signature) => false;
        public static bool Authorize(string name, string domain, int size, int expiration, string signature) => false;
    }
}

// Stand-in for the engine (UnityEngine): SystemInfo, the machine's description (what the crash reports read), from
// .NET's Environment; there is no graphics device.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " 64bit" : "");
        public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture + " processor";
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Gives the memory the .NET GC may use, not the installed RAM that Unity reports; 8 GiB
        /// gives 8589934592 / 1048576 = 8192.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var sha = SHA1.Create())
                {
                    // Unlike Unity's hardware-based ID, this hashes machine and user name, so two
                    // accounts on one machine get different IDs.
                    byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }
        }

        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "None";
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsDeviceID => 0;
        public static int graphicsDeviceVendorID => 0;
        public static int graphicsMemorySize => 0;
        public static int graphicsShaderLevel => 30;
        public static int graphicsPixelFillrate => -1;
        public static int maxTextureSize => 4096;
        public static NPOTSupport npotSupport => NPOTSupport.Full;
        public static int supportedRenderTargetCount => 1;
        public static bool supportsImageEffects => false;
        public static bool supportsRenderTextures => false;
        public static bool supportsShadows => false;
        public static int supportsStencil => 0;
        public static bool supportsVertexPrograms => true;
        public static bool supports3DTextures => false;
        public static bool supportsComputeShaders => false;
        public static bool supportsInstancing => false;
        public static bool supportsVibration => false;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsLocationService => false;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => false;
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3,
    }

    public enum NPOTSupport
    {
        None = 0,
        Restricted = 1,
        Full = 2,
    }
}

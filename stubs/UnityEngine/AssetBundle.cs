// Stand-in for the engine (UnityEngine): asset bundles. A bundle keeps the bytes it was made from; the engine's
// serialized assets inside cannot be read here, so every load finds nothing (null), at once.
using System;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private byte[] m_Data;

        internal AssetBundle(byte[] data) { m_Data = data ?? new byte[0]; }

        public bool Contains(string name) { return false; }
        public Object Load(string name) { return null; }
        public Object Load(string name, Type type) { return null; }
        public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest(); }

        public void Unload(bool unloadAllLoadedObjects) { m_Data = new byte[0]; }

        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            if (binary == null) throw new ArgumentNullException("binary");
            return new AssetBundleCreateRequest(new AssetBundle(binary));
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest() { m_Done = true; m_Progress = 1f; }
        public Object asset { get { return null; } }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; m_Done = true; m_Progress = 1f; }
        public AssetBundle assetBundle { get; private set; }
    }

    public partial class WWW
    {
        private AssetBundle m_AssetBundle;

        /// <summary>The downloaded bytes as a bundle (null until done, or when the download failed).</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (m_AssetBundle == null && isDone && error == null) m_AssetBundle = new AssetBundle(bytes);
                return m_AssetBundle;
            }
        }
    }
}

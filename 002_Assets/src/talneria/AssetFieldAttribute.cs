using System;

namespace talneria
{
    /// <summary>A string field naming an asset of the given type.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class AssetFieldAttribute : Attribute
    {
        public AssetFieldAttribute(Type assetType)
        {
            AssetType = assetType;
        }

        public Type AssetType { get; private set; }
    }
}

using UnityEngine;

/// <summary>
/// Normal serialised asset file.
/// 
///  * You can't serialise the full AssetBundle class, so this is used to bridge the gap.
///  * The bundle building tools can put in whatever information they want since it doesn't have to be standardised.
/// </summary>
[System.Serializable]
public class BundleIndex : ScriptableObject {
	/// <summary>
	/// Looked up by name through BundleLoader.PrepareIndex.  A later entry with a duplicate name
	/// replaces an earlier one.
	/// </summary>
	public BundleIndexEntry[] entries;
}

[System.Serializable]
public class BundleIndexVersion : ScriptableObject {
	public int version;
	public int crc;
}

[System.Serializable]
public class BundleIndexEntry {
	public string name;
	public int version;
	public int crc;
	public bool isSceneBundle;
	public string[] contents;
	/// <summary>
	/// Looked up per clip for ClipIs3D.
	/// </summary>
	public SBitArray clipIs3D;
	public BundledAssetDeps deps;
}

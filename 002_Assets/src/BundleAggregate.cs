using UnityEngine;

/// <summary>
/// Holds a list of actual assets in a particular bundle.
/// </summary>
public class BundleAggregate : ScriptableObject {
	/// <summary>
	/// Filled by serialisation.
	/// </summary>
	public UnityEngine.Object[] assets;

	// This is checked by BundleLoader.HandleRecentUnloadsInternal to decide whether finished requests need to be discarded.
	internal static bool someUnloaded = false;

	/// <summary>
	/// Any aggregate being disabled raises the flag, which makes Update discard the finished
	/// requests of every shared bundle.
	/// </summary>
	private void OnDisable() {
		someUnloaded = true;
	}
}

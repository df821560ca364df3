using System.Diagnostics;
using Logging;
using UnityEngine;


/// <summary>
/// Add this to your component to see a debug GUI with info on the loading state of this GameObject's bundles, PrefabAssets, and AUdio assets.
/// </summary>
[AddComponentMenu("")] // Do not want this accessible via Component>Add Component menu...
internal class NetworkPlayerInstancerDebugGui : MonoBehaviour
{
	/// <summary>
	/// References are replaced on every UpdateDebugGui call; OnGUI assumes all four are set and
	/// non-null.
	/// </summary>
	private Stopwatch sw;
	private Bundle botBundle;
	private BotData botData;
	private CharacterAudioClient characterAudioClient;
	
	/// <summary>
	/// Called each loading frame; the component is destroyed when loading ends, so these never go
	/// stale.
	/// </summary>
	public void UpdateDebugGui(Stopwatch sw, Bundle botBundle, BotData botData, CharacterAudioClient characterAudioClient)
	{
		this.sw = sw;
		this.botBundle = botBundle;
		this.botData = botData;
		this.characterAudioClient = characterAudioClient;
	}
	
    /// <summary>
    /// Shows the bot bundle only, not the weapon prefab bundle, though the loading wheel counts
    /// both.
    /// </summary>
    private void OnGUI()
    {
		GUILayout.Label(
			"Bot bundle (" + botBundle.BundleName + "): " +
				botBundle.AllFilesCombinedProgress * 100 + "%");
		
		GUILayout.Label(
			"BotData assets: " +
				botData.AssetLoadProgressIncludingChildDatas(1) * 100 + "%");
				
		GUILayout.Label(
			"CharacterAudioClient.AllAudioDownloadProgress: " +
				characterAudioClient.AllAudioDownloadProgress * 100 + "%");
		
		GUILayout.Label(
			"CharacterAudioClient.AllAudioInstantiateProgress: " +
				characterAudioClient.AllAudioInstantiateProgress * 100 + "%");
		
		GUILayout.Label(
			"Time so far: " + sw.Elapsed);
    }
}

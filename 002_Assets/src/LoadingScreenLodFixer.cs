using UnityEngine;

/// <summary>
/// Runs in the editor as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class LoadingScreenLodFixer : MonoBehaviour
{
	void Update()
	{
		//force the LOD of the scene to the top level
		QualitySettings.maximumLODLevel = 0;
	}
}

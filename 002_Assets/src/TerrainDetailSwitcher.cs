/*
 * Temporarily lowers terrain detail on the first Terrain found in the scene, then restores it.
 * Switch saves the terrain's current settings and applies the configured values, and Revert writes
 * the saved values back.
 */
using UnityEngine;

public class TerrainDetailSwitcher : MonoBehaviour
{
	[Range(0,200)]
	public int heightmapPixelError = 200;
	[Range(0,2000)]
	public int basemapDistance = 2000;

	private Terrain terrain;
	private float initialHeightmapPixelError;
	private float initialbasemapDistance;

	public void Switch()
	{
		if(terrain == null)
		{
			Initialise();
		}

		if(terrain != null)
		{
			// The saved values are overwritten on every call. Two Switch calls without a Revert in
			// between leave Revert restoring the already switched settings.
			initialHeightmapPixelError = terrain.heightmapPixelError;
			initialbasemapDistance = terrain.basemapDistance;

			terrain.heightmapPixelError = heightmapPixelError;
			terrain.basemapDistance = basemapDistance;
		}
	}

	/// <summary>
	/// Does nothing until a Switch call has found a terrain.
	/// </summary>
	public void Revert()
	{
		if(terrain != null)
		{
			terrain.heightmapPixelError = initialHeightmapPixelError;
			terrain.basemapDistance = initialbasemapDistance;
		}
	}

	private void Initialise()
	{
		terrain = FindObjectOfType(typeof(Terrain)) as Terrain;
	}
}

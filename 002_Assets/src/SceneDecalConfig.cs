/*
 * Places footprint decals under a moving transform. It picks a per-surface prefab when a surface
 * lookup is given, and otherwise falls back to the global footprint. The first instance to wake
 * becomes the static instance, and later duplicates remove their own component.
 */
using TerrainSurfaceTexture = TerrainTextureHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneDecalConfig : MonoBehaviour 
{
	[Serializable]
	public class TerrainFootprintOverride
	{
		public SurfaceType m_TerrainType;
		public GameObject m_Footprint;

		public TerrainFootprintOverride (SurfaceType terrainType, GameObject footprintObj)
		{
			m_TerrainType = terrainType;
			m_Footprint = footprintObj;
		}
	}

	public static SceneDecalConfig instance;
	public GameObject m_GlobalFootprint;
	public LayerMask m_LayerMask = -1;

	[SerializeField]
	public List<TerrainFootprintOverride> m_FootprintOverrides = new List<TerrainFootprintOverride>();
	private static Vector3 m_FootLiftOffset = new Vector3(0, 2, 0);
	private static float m_GroundTolerance = 3;

	public void AddFootprint(Transform moveTransform, CurrentSurfaceType type = null)
    {
		RaycastHit hit;
		// The ray starts 2 units above the transform and runs 3 units down, so only ground within
		// 1 unit below the feet is hit.
		if (Physics.Raycast(moveTransform.position + m_FootLiftOffset, Vector3.down, out hit, m_GroundTolerance, m_LayerMask.value))
		{
			float decalRotation = moveTransform.eulerAngles.y;
			GameObject decalPrefab = m_GlobalFootprint;

            if (type != null)
            {
                Texture hitTexture;
                // Terrain hits sample the texture at the foot position through the terrain helper;
                // other hits ask the surface lookup for the object's main texture.
                if (hit.transform.gameObject.GetComponent<Terrain>() != null)
                    hitTexture = TerrainSurfaceTexture.GetMainTexture(moveTransform.position, hit.transform.GetComponent<Terrain>());
                else
                    hitTexture = type.GetMainTexture(hit.transform.gameObject);

                SurfaceType stoodOnType = type.surfaceTypes.GetSurfaceType(hitTexture);
                // The first override that lists this surface wins.
                var def = m_FootprintOverrides.FirstOrDefault(x => x.m_TerrainType == stoodOnType);
                if (def != null)
                {
                    decalPrefab = def.m_Footprint;
                }
            }

			if (decalPrefab != null)
			{
				DecalManager.AddDecal(decalPrefab, hit, decalRotation);
			}
		}
	}
	
	private void Awake ()
	{
		if (instance != null)
		{
			Destroy(this);
			return;
		}

		instance = this;
    }
}

/*
 * Holds a terrain's detail, distance, tree and shadow settings as a serializable value and moves
 * them to and from a Unity Terrain. A context can be read from a terrain with CopyTo, duplicated
 * with the copy constructor, scaled field by field with ApplyMultipliers and written back with
 * SetFrom. The Range attributes only bound values edited in the inspector, and nothing here clamps
 * to them. Centre finds the midpoint of a terrain's footprint together with the ground height
 * there.
 */
using System;
using UnityEngine;
[Serializable]
public class TerrainContext
{
    [Range(1f, 200f)]
    public float pixelError = 200f;
    [Range(0f, 2000f)]
    public float baseMapDistance = 200f;
    public bool castShadows = true;
    [Range(0f, 250f)]
    public float detailDistance = 8f;
    [Range(0f, 1f)]
    public float detailDensity = 1f;
    [Range(0f, 2000f)]
    public float treeDistance = 2000f;
    [Range(5f, 2000f)]
    public float billboardStart = 100f;
    [Range(0f, 200f)]
    public float fadeLength = 5f;
    [Range(0f, 10000f)]
    public int maxMeshTrees = 50;
    public TerrainContext()
    {
    }
    /// <summary>
    /// Field-by-field copy, so a context can be scaled without changing its source.
    /// </summary>
    public TerrainContext(TerrainContext other)
    {
        pixelError = other.pixelError;
        baseMapDistance = other.baseMapDistance;
        castShadows = other.castShadows;
        detailDistance = other.detailDistance;
        detailDensity = other.detailDensity;
        treeDistance = other.treeDistance;
        billboardStart = other.billboardStart;
        fadeLength = other.fadeLength;
        maxMeshTrees = other.maxMeshTrees;
    }
    /// <summary>
    /// castShadows is not scaled, and results are not clamped to the inspector ranges: a multiplier
    /// of 2 on a pixelError of 200 gives 400.
    /// </summary>
    public void ApplyMultipliers(TerrainContextMultipliers multipliers)
    {
        pixelError *= multipliers.pixelError;
        baseMapDistance *= multipliers.baseMapDistance;
        detailDistance *= multipliers.detailDistance;
        detailDensity *= multipliers.detailDensity;
        treeDistance *= multipliers.treeDistance;
        billboardStart *= multipliers.billboardStart;
        fadeLength *= multipliers.fadeLength;
        // The tree count is scaled as a float and then truncated, so 50 × 0.33 = 16.5 gives 16.
        maxMeshTrees = (int)((float)maxMeshTrees * multipliers.maxMeshTrees);
    }
}
[Serializable]
public class TerrainContextMultipliers
{
    /// <summary>
    /// Every multiplier defaults to 1, which leaves its field unchanged.
    /// </summary>
    public float pixelError = 1f;
    public float baseMapDistance = 1f;
    public float detailDistance = 1f;
    public float detailDensity = 1f;
    public float treeDistance = 1f;
    public float billboardStart = 1f;
    public float fadeLength = 1f;
    public float maxMeshTrees = 1f;
}
public static class TerrainExtensions
{
    public static Vector3 Centre(this Terrain terrain)
    {
        TerrainData terrainData = terrain.terrainData;
        if ((bool)terrainData)
        {
            // x and z are half the terrain size and are not added to the transform position.
            float num = terrainData.size.x / 2f;
            float num2 = terrainData.size.z / 2f;
            // The height is sampled at the terrain's centre, in world units, not heightmap samples.
            float height = terrain.SampleHeight(terrain.transform.position + new Vector3(num, 0f, num2));
            return new Vector3(num, height, num2);
        }
        // A terrain with no data gives the zero vector.
        return Vector3.zero;
    }
    public static void SetFrom(this Terrain terrain, TerrainContext context)
    {
        terrain.heightmapPixelError = context.pixelError;
        terrain.basemapDistance = context.baseMapDistance;
        terrain.castShadows = context.castShadows;
        terrain.detailObjectDistance = context.detailDistance;
        terrain.detailObjectDensity = context.detailDensity;
        terrain.treeDistance = context.treeDistance;
        terrain.treeBillboardDistance = context.billboardStart;
        terrain.treeCrossFadeLength = context.fadeLength;
        terrain.treeMaximumFullLODCount = context.maxMeshTrees;
    }
    public static void CopyTo(this Terrain terrain, TerrainContext context)
    {
        context.pixelError = terrain.heightmapPixelError;
        context.baseMapDistance = terrain.basemapDistance;
        context.castShadows = terrain.castShadows;
        context.detailDistance = terrain.detailObjectDistance;
        context.detailDensity = terrain.detailObjectDensity;
        context.treeDistance = terrain.treeDistance;
        context.billboardStart = terrain.treeBillboardDistance;
        context.fadeLength = terrain.treeCrossFadeLength;
        context.maxMeshTrees = terrain.treeMaximumFullLODCount;
    }
}

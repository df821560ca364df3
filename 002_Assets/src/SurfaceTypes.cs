/*
 * Maps textures to terrain types by texture name, using a list of name/type pairs that is copied
 * into a dictionary on first use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SurfacePair
{
    public string textureName;
    public GroundDefinition.TerrainType terrainType;

    public SurfacePair(string name, GroundDefinition.TerrainType type)
    {
        textureName = name;
        terrainType = type;
    }
}

public class SurfaceTypes : ScriptableObject
{
    public Dictionary<string, GroundDefinition.TerrainType> surfacesByTextureName;

    public List<SurfacePair> surfacePairs = new List<SurfacePair>();

    public GroundDefinition.TerrainType GetSurfaceType(Texture tex)
    {
        if (tex == null) return GroundDefinition.TerrainType.NoSurface;
        if (surfacesByTextureName == null)
        {
            surfacesByTextureName = new Dictionary<string, GroundDefinition.TerrainType>();
            // Built once from surfacePairs; later edits to the list are not seen, and for a
            // repeated name the last pair wins.
            foreach (SurfacePair p in surfacePairs)
            {
                surfacesByTextureName[p.textureName] = p.terrainType;
            }
        }
        GroundDefinition.TerrainType type;
        // Names must match exactly, including case.
        if (surfacesByTextureName.TryGetValue(tex.name, out type))
        {
            return type;
        }

        return GroundDefinition.TerrainType.NoSurface;
    }
}

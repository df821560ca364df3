using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SurfacePair
{
    public string textureName;
    public Type_SoundInfo terrainType;

    public SurfacePair(string name, Type_SoundInfo type)
    {
        textureName = name;
        terrainType = type;
    }
}

/// <summary>
/// Maps texture names to footstep surface types. The list is the serialized source, and the
/// dictionary is built from it on first use.
/// </summary>
public class SurfaceTypes : ScriptableObject
{
    public Dictionary<string, Type_SoundInfo> surfacesByTextureName;

    public List<SurfacePair> surfacePairs = new List<SurfacePair>();

    public Type_SoundInfo GetSurfaceType(Texture tex)
    {
        if (tex == null) return Type_SoundInfo.NoSurface;
        // The dictionary is built only once. Later edits to surfacePairs are not seen until it is
        // reset to null. A duplicate texture name keeps its last pair.
        if (surfacesByTextureName == null)
        {
            surfacesByTextureName = new Dictionary<string, Type_SoundInfo>();
            foreach (SurfacePair p in surfacePairs)
            {
                surfacesByTextureName[p.textureName] = p.terrainType;
            }
        }
        Type_SoundInfo type;
        // Matching uses the texture's asset name, so renaming a texture breaks its mapping.
        if (surfacesByTextureName.TryGetValue(tex.name, out type))
        {
            return type;
        }

        return Type_SoundInfo.NoSurface;
    }
}

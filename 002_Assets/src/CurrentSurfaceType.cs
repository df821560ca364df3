/*
 * Finds the ground type under an object. It casts a short ray down from the bottom of the object's
 * collider and takes the dominant texture of whatever it hits: the strongest splat layer on a
 * terrain, otherwise a renderer's main texture. That texture is mapped to a terrain type through a
 * SurfaceTypes asset. The last texture and its result are kept in fields, so the asset is
 * consulted only when the texture underfoot changes.
 */
using UnityEngine;

public class CurrentSurfaceType : MonoBehaviour
{
    /// <summary>
    /// Maximum ray length below the start point; zero or less is replaced by 0.5 on the next
    /// raycast and written back here.
    /// </summary>
    public float onGroundTolerance;
    public SurfaceTypes surfaceTypes;

    public GameObject stoodOn;
    /// <summary>
    /// Cache pair: when the next texture equals lastTexture, lastSurface is returned without a
    /// lookup, and a texture-less miss before any hit returns the field's default value.
    /// </summary>
    public Texture lastTexture;
    public GroundDefinition.TerrainType lastSurface;

    public GroundDefinition.TerrainType GetCurrentTerrainType()
    {
        // The ray starts at the collider's lowest point but at the transform's x and z, so a short
        // tolerance is enough to reach the ground below.
        float yPosOfCollisionGround = collider.bounds.min.y;
        Vector3 TypeDetectPosition = transform.position;
        TypeDetectPosition.y = yPosOfCollisionGround;
        return GetCurrentSurface(TypeDetectPosition);
    }

    public Texture GetMainTexture(GameObject go)
    {
        Texture main = null;
        // Takes the first non-null main texture among this object and its children, in the order
        // GetComponentsInChildren returns them.
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
        {
            if (r == null) continue;
            main = r.material.mainTexture;
            if (main != null) break;
        }

        if (main == null)
        {
            // this might be a reference object, so look at its parent for the materials
            if (go.transform.parent != null)
            {
                // Only a parent placed away from the origin, in world or local space, that itself
                // has a parent is searched; the recursive call scans all of the parent's children,
                // so siblings of go are included.
                if (go.transform.parent.position != Vector3.zero || go.transform.parent.localPosition != Vector3.zero)
                {
                    // this must be a reference object - let's look up and get the materials from that
                    if (go.transform.parent.parent != null)
                        main = GetMainTexture(go.transform.parent.gameObject);
                }
            }
        }

        return main;
    }

    public GroundDefinition.TerrainType GetCurrentSurface(Vector3 position)
    {
        stoodOn = GetObjectBelow(position);
        Texture newMainTexture = null;
        if (stoodOn)
        {
            // A terrain's texture is chosen as the splat layer with the highest weight at the
            // position.
            if (stoodOn.GetComponent<Terrain>())
            {
                newMainTexture = TerrainTextureHelper.GetMainTexture(position, stoodOn.GetComponent<Terrain>());
            }
            else
            {
                if (stoodOn.gameObject.renderer != null)
                {
                    newMainTexture = stoodOn.gameObject.renderer.material.mainTexture;
                }
                else
                {
                    newMainTexture = GetMainTexture(stoodOn);
                    if (newMainTexture == null) // we really missed that one
                        newMainTexture = null;
                }
            }
        }
        else
            newMainTexture = null;

        // Two null textures compare equal, so repeated misses also return the cached type.
        if (newMainTexture == lastTexture) return lastSurface;
        lastTexture = newMainTexture;
        // With no SurfaceTypes asset assigned, lastTexture still updates but lastSurface keeps its
        // previous value.
        if (surfaceTypes)
        {
            lastSurface = surfaceTypes.GetSurfaceType(lastTexture);
        }

        return lastSurface;
    }

    GameObject GetObjectBelow(Vector3 position)
    {
        if (onGroundTolerance <= 0)
        {
            Debug.Log("onGroundTolerence was not set, defaulting to 0.5f");
            onGroundTolerance = 0.5f;
        }
        RaycastHit hit;
        if (Physics.Raycast(position, -Vector3.up, out hit, onGroundTolerance))
        {
            return hit.transform.gameObject;
        }

        return null;
    }

    float GetTerrainHeightAt(Vector3 position)
    {
        Terrain t = Terrain.activeTerrain;
        TerrainData td = t.terrainData;

        Vector3 tp = t.transform.position;
        int posX = (int)(((position.x - tp.x) / td.size.x) * td.alphamapWidth);
        int posZ = (int)(((position.z - tp.z) / td.size.z) * td.alphamapHeight);
        return td.GetHeight(posX, posZ);
    }
}

static class TerrainTextureHelper
{
    static float[] GetTextureMix(Vector3 WorldPos, Terrain ter)
    {
        TerrainData terData = ter.terrainData;

        Vector3 terPosition = ter.transform.position;

        // World x/z to alphamap cell: for a terrain at x=100 with width 200 and alphamapWidth 512,
        // world x=150 gives (50/200)*512 = 128; the cast truncates.
        int mapX = (int)(((WorldPos.x - terPosition.x) / terData.size.x) * terData.alphamapWidth);
        int mapZ = (int)(((WorldPos.z - terPosition.z) / terData.size.z) * terData.alphamapHeight);

        float[,,] splatmapData = terData.GetAlphamaps(mapX, mapZ, 1, 1);

        float[] cellMix = new float[splatmapData.GetUpperBound(2) + 1];

        for (int n = 0; n < cellMix.Length; n++)
        {
            cellMix[n] = splatmapData[0, 0, n];
        }
        return cellMix;
    }

    // Reads the given terrain (the one under the position), not always the active one.
    public static Texture GetMainTexture(Vector3 position, Terrain ter)
    {
        TerrainData terData = ter.terrainData;
        float[] mix = GetTextureMix(position, ter);

        if (mix != null)
        {
            float maxMix = 0;
            int maxIndex = 0;
            // Strict > keeps the first of equal weights, and all-zero weights pick index 0;
            // weights {0.2, 0.7, 0.1} give index 1.
            for (int n = 0; n < mix.Length; n++)
            {
                if (mix[n] > maxMix)
                {
                    maxIndex = n;
                    maxMix = mix[n];
                }
            }

            // An empty prototype list or an index beyond it yields null, which SurfaceTypes maps
            // to NoSurface.
            if (terData.splatPrototypes != null && terData.splatPrototypes.Length > 0
                && terData.splatPrototypes.Length > maxIndex)
            {
                return terData.splatPrototypes[maxIndex].texture;
            }
            return null;
        }
        else
            return null;
    }
}

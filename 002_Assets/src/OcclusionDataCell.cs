/*
 * Stores one occlusion grid cell's height range, validity flag and the indices of the renderers
 * visible from it, and adds each visible renderer together with its higher-LOD siblings.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class OcclusionDataCell
{
    public float minY, maxY;
    public bool valid = false;
    public List<int> visable = new List<int>();

    public void AddVisableRenderer(OcclusionDataSection section, MeshRenderer visableRenderer)
    {
        if(visableRenderer == null)
        {
            return; //renderer might have been deleted
        }
        int idx;
        OcclusionRenderableReference orr = section.GetRenderableReference(visableRenderer, out idx);
        if (orr != null)
        {
            // Skipping known indices keeps each renderer listed once, even when several LOD chains
            // reach it.
            if (!visable.Contains(idx))
            {
                visable.Add(idx);
                string rendererName = visableRenderer.name;

                int lod;    //add all parent LOD versions of this rendererName
                // Only names ending in LOD plus one digit qualify. For RockLOD0, lod is 0 and
                // every sibling ending in LOD1 is added; that sibling's own recursive call then
                // adds the LOD2 siblings. A name like RockLOD10 fails the check.
                if (rendererName.Length >= 4 && rendererName.Substring(rendererName.Length - 4, 3).Equals("LOD") && int.TryParse(rendererName.Substring(rendererName.Length - 1), out lod))
                {
                    lod++;//incrememt the lod level
                    string findNextLod = "LOD" + lod;
                    foreach (Transform child in visableRenderer.transform.parent)   //loop over all the parent siblings
                    {
                        if (child.name.EndsWith(findNextLod))
                        {
                            MeshRenderer rendererParentLod = child.GetComponent<MeshRenderer>();
                            if (rendererParentLod != null)
                            {
                                AddVisableRenderer(section, rendererParentLod);
                                //now we have to start searching for this parents LODs
                            }
                        }

                    }
                }

            }
        }
    }

    /// <summary>
    /// Replaces the list instead of clearing it, so any other holder of the old list keeps its
    /// contents.
    /// </summary>
    public void ResetVisable()
    {
        this.visable = new List<int>();
    }
    
}

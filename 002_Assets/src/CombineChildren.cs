/*
 * At Start, merges the meshes of child renderers into fewer child objects, one per material and
 * LOD level, then disables the originals. SetLodLists supplies per-level renderer lists and
 * transition heights, and FindRendererLod uses them to sort each renderer into a level. Without
 * LOD groups, everything goes to a single level and renderers from later lists are left out.
 * Combined meshes come from MeshCombiner.Combine in this object's local space, and when LOD groups
 * are on, a LODGroup is added over the new renderers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour
{
    public bool generateTriangleStrips = true;
    public bool dontUseLODGroups = true;
    public bool m_castShadows = true;
    [SerializeField, HideInInspector]
    private int requiredLODs;
    [HideInInspector, SerializeField]
    private List<RendererList> m_LodLists;
    [SerializeField, HideInInspector]
    private List<float> m_LodDistances;

    private void CombineByMaterial()
    {
        // MeshFilters on this object and all of its descendants.
        Component[] componentsInChildren = base.GetComponentsInChildren(typeof(MeshFilter));
        // Used to move each child's vertices into this object's local space, because the combined
        // objects sit at identity under it.
        Matrix4x4 worldToLocalMatrix = base.transform.worldToLocalMatrix;
        string str = "Combining meshes under " + base.gameObject.name + "\n";
        int num = 0;
        str = str + "Required LODs " + this.requiredLODs + "\n";
        // Level count is 1 without LOD groups; otherwise it is requiredLODs clamped to at least 1,
        // e.g. 0 becomes 1.
        int length = this.requiredLODs;
        if (this.dontUseLODGroups)
        {
            length = 1;
        }
        if (length < 1)
        {
            length = 1;
        }
        // One table per level, each mapping a Material to an ArrayList of the mesh instances that
        // use it.
        Hashtable[] hashtableArray = new Hashtable[length];
        for (int i = 0; i < length; i++)
        {
            hashtableArray[i] = new Hashtable();
        }
        for (int j = 0; j < componentsInChildren.Length; j++)
        {
            MeshFilter filter = (MeshFilter) componentsInChildren[j];
            Renderer renderer = componentsInChildren[j].renderer;
            if (renderer != null)
            {
                MeshCombiner.MeshInstance instance = new MeshCombiner.MeshInstance {
                    mesh = filter.sharedMesh
                };
                int num6 = this.FindRendererLod(renderer);
                bool flag = true;
                // With LOD groups off, only level 0 renderers are combined, which also keeps num6
                // inside the single table.
                if (this.dontUseLODGroups && (num6 != 0))
                {
                    flag = false;
                }
                // Static objects are never merged here.
                if (renderer.gameObject.isStatic)
                {
                    flag = false;
                }
                if (renderer != null)
                {
                    if (flag && (renderer.enabled && (instance.mesh != null)))
                    {
                        instance.transform = worldToLocalMatrix * filter.transform.localToWorldMatrix;
                        Material[] sharedMaterials = renderer.sharedMaterials;
                        for (int k = 0; k < sharedMaterials.Length; k++)
                        {
                            // Material k draws submesh k, and extra materials reuse the last
                            // submesh, e.g. 3 materials on 2 submeshes give indices 0, 1, 1.
                            instance.subMeshIndex = Math.Min(k, instance.mesh.subMeshCount - 1);
                            if (hashtableArray[num6].ContainsKey(sharedMaterials[k]))
                            {
                                ((ArrayList) hashtableArray[num6][sharedMaterials[k]]).Add(instance);
                            }
                            else
                            {
                                ArrayList list = new ArrayList {
                                    instance
                                };
                                hashtableArray[num6].Add(sharedMaterials[k], list);
                            }
                        }
                        str = str + "  Renderer = " + renderer.name + "\n";
                    }
                    // Each child renderer found is disabled, whether or not it passed the checks
                    // above.
                    renderer.enabled = false;
                }
            }
        }
        List<RendererList> list2 = new List<RendererList>();
        for (int n = 0; n < length; n++)
        {
            list2.Add(new RendererList());
            list2[n].renderers = new List<Renderer>();
        }
        for (int m = 0; m < length; m++)
        {
            foreach (DictionaryEntry entry in hashtableArray[m])
            {
                MeshCombiner.MeshInstance[] combines = (MeshCombiner.MeshInstance[]) ((ArrayList) entry.Value).ToArray(typeof(MeshCombiner.MeshInstance));
                // Both branches build the same object; only the else branch advances the piece
                // counter num shown in the log.
                if (hashtableArray[m].Count == 1)
                {
                    // Gives names such as "Combined, Rock, Stone, lod 1"; the lod suffix appears
                    // only when there is more than one level.
                    string name = "Combined, " + base.gameObject.name;
                    if ((Material) entry.Key != null)
                    {
                        name = name + ", " + ((Material) entry.Key).name;
                    }
                    if (length > 1)
                    {
                        name = name + ", lod " + m;
                    }
                    // Parented at identity, so the combined vertices, already in this object's
                    // space, land in the right place.
                    GameObject gameObject = new GameObject(name) {
                        transform = { parent = base.transform,
                            localScale = Vector3.one,
                            localRotation = Quaternion.identity,
                            localPosition = Vector3.zero
                        },
                        layer = base.gameObject.layer
                    };
                    gameObject.AddComponent(typeof(MeshFilter));
                    gameObject.AddComponent("MeshRenderer");
                    gameObject.renderer.material = (Material) entry.Key;
                    gameObject.renderer.castShadows = this.m_castShadows;
                    MeshFilter filter2 = (MeshFilter) gameObject.GetComponent(typeof(MeshFilter));
                    // generateTriangleStrips and this object are passed straight through to
                    // MeshCombiner.Combine.
                    filter2.mesh = MeshCombiner.Combine(combines, this.generateTriangleStrips, base.gameObject);
                    list2[m].renderers.Add(gameObject.renderer);
                    str = str + "   piece " + num + " has " + filter2.mesh.triangles.Length + " polys\n";
                }
                else
                {
                    string str3 = "Combined, " + base.gameObject.name;
                    if ((Material) entry.Key != null)
                    {
                        str3 = str3 + ", " + ((Material) entry.Key).name;
                    }
                    if (length > 1)
                    {
                        str3 = str3 + ", lod " + m;
                    }
                    GameObject obj4 = new GameObject(str3) {
                        transform = { parent = base.transform,
                            localScale = Vector3.one,
                            localRotation = Quaternion.identity,
                            localPosition = Vector3.zero
                        },
                        layer = base.gameObject.layer
                    };
                    obj4.AddComponent(typeof(MeshFilter));
                    obj4.AddComponent("MeshRenderer");
                    obj4.renderer.material = (Material) entry.Key;
                    obj4.renderer.castShadows = this.m_castShadows;
                    MeshFilter filter3 = (MeshFilter) obj4.GetComponent(typeof(MeshFilter));
                    filter3.mesh = MeshCombiner.Combine(combines, this.generateTriangleStrips, base.gameObject);
                    list2[m].renderers.Add(obj4.renderer);
                    str = str + "   piece " + num + " has " + filter3.mesh.triangles.Length + " polys\n";
                    num++;
                }
            }
        }
        Debug.Log(str);
        // A LODGroup is added only when LOD groups are on, with one LOD slot per level.
        if (!this.dontUseLODGroups && (list2 != null))
        {
            LODGroup group = base.gameObject.AddComponent<LODGroup>();
            LOD[] locds = new LOD[length];
            for (int num9 = 0; num9 < length; num9++)
            {
                // Levels with no combined renderers stay as default LOD entries.
                if ((((list2[num9] != null) && (list2[num9].renderers != null)) && (list2[num9].renderers.Count > 0)))
                {
                    float num10 = 1f;
                    // The last level uses height 0, and earlier levels read m_LodDistances, which
                    // therefore needs at least length - 1 entries. For example, 3 levels with
                    // [0.6, 0.3] give 0.6, 0.3, 0.
                    if (num9 == (length - 1))
                    {
                        num10 = 0f;
                    }
                    else
                    {
                        num10 = this.m_LodDistances[num9];
                    }
                    // LOD is a struct, so these writes go straight into the array element.
                    locds[num9].renderers = list2[num9].renderers.ToArray();
                    locds[num9].screenRelativeTransitionHeight = num10;
                }
            }
            group.SetLODS(locds);
            group.RecalculateBounds();
        }
    }

    private int FindRendererLod(Renderer renderer)
    {
        // m_LodLists must be assigned before Start, or this loop throws on null.
        // Empty lists are skipped, matching how requiredLODs is counted.
        int lod = 0;
        for (int i = 0; i < this.m_LodLists.Count; i++)
        {
            if ((this.m_LodLists[i] != null) && (this.m_LodLists[i].renderers.Count > 0))
            {
                for (int j = 0; j < this.m_LodLists[i].renderers.Count; j++)
                {
                    if (this.m_LodLists[i].renderers[j] == renderer)
                    {
                        return lod;
                    }
                }
                lod++;
            }
        }
        // A renderer found in no list is treated as level 0.
        return 0;
    }

    public void SetLodLists(List<RendererList> lodLists, List<float> lodDistances)
    {
        int num = 0;
        // When the object is inactive in the hierarchy, the call is ignored and the earlier lists
        // stay.
        if (base.gameObject.activeInHierarchy)
        {
            this.m_LodLists = lodLists;
            this.requiredLODs = 0;
            if (this.m_LodLists != null)
            {
                for (int i = 0; i < this.m_LodLists.Count; i++)
                {
                    // Counts non-empty lists the same way FindRendererLod indexes them; num totals
                    // the renderers only for the log.
                    if (this.m_LodLists[i].renderers.Count > 0)
                    {
                        this.requiredLODs++;
                    }
                    num += this.m_LodLists[i].renderers.Count;
                }
            }
            this.m_LodDistances = lodDistances;
            Debug.Log(string.Concat(new object[] { "LodLists filled for ", base.name, ".  LODs required: ", this.requiredLODs, "   Total renderers=", num }));
        }
    }

    private void Start()
    {
        // Combining happens once, at Start, so SetLodLists must run before this to have any
        // effect.
        this.CombineByMaterial();
    }
}

/// <summary>
/// Serializable wrapper, so a list of renderer lists can be stored in the serialized m_LodLists
/// field.
/// </summary>
[Serializable]
public class RendererList
{
    public List<Renderer> renderers;
}

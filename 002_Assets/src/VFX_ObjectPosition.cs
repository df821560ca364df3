/*
 * Each frame copies the target Transform's world position into a vector property on this object's
 * and its child renderers' materials. Materials are gathered once in Start, and only if they have
 * the property. Because these are shared materials, every renderer using one sees the change, and
 * a material found on two renderers is listed twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class VFX_ObjectPosition : MonoBehaviour
{
    public Transform targetPosition;
    public string materialProperty;
    private List<Material> materialRefs = new List<Material>();

    // Use this for initialization
    void Start()
    {
        GetMaterialRef();
    }

    // Update is called once per frame
    void Update()
    {
        ApplyProperty();
    }

    void GetMaterialRef()
    {
        foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
        {
            Material[] materials = r.sharedMaterials;
            {
                foreach (Material m in materials)
                {
                    if (m != null)
                    {
                        if (m.HasProperty(materialProperty))
                        {
                            materialRefs.Add(m);
                        }
                    }
                }
            }
        }
    }

    void ApplyProperty()
    {
        foreach (Material m in materialRefs)
        {
            m.SetVector(materialProperty, targetPosition.position);
        }
    }
}

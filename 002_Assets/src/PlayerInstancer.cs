/*
 * Spawns a copy of m_Prefab at this object's position and rotation, places it beside this object
 * under the same parent, and optionally attaches renderer hiding on camera intersection. It then
 * hands the copy to this object's AnimationController if one exists, and only then sets it active
 * or inactive.
 */
using UnityEngine;

public class PlayerInstancer : MonoBehaviour
{
    public GameObject m_Prefab;
    public float m_Scale;
    public bool m_ActiveWhenInstanced;
    public bool m_DisableRenderOnCameraIntersect = true;

    private GameObject m_Instance;

    public GameObject GetInstance()
    {
        return m_Instance;
    }

    public void CreatePrefabInstance()
    {
        m_Instance = PrefabLinkUtils.InstantiateWithPrefabLink<GameObject>(m_Prefab, transform.position, transform.rotation);
        m_Instance.transform.parent = base.transform.parent;
        if (m_DisableRenderOnCameraIntersect)
        {
            DisableRenderOnCameraIntersect.AddToEachCurrentRendererInChildren(m_Instance);
        }
        AnimationController animCtrl = GetComponent<AnimationController>();
        if (animCtrl)
        {
            animCtrl.Init(m_Instance, false);
        }
        m_Instance.SetActive(m_ActiveWhenInstanced);
    }
}

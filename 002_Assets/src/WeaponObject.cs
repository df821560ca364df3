/*
 * Bundles a weapon's GameObject, animation handler, target and origin transforms and renderers,
 * and reads or changes their positions, visibility and layer.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponObject
{
    public GameObject m_GameObject = null;
    public WeaponAnimHandler m_AnimHandler = null;
    public Transform m_TargetA;
    public Transform m_TargetB;
    public Transform m_Origin;
    public bool m_Visible = true;
    public Renderer[] m_RendererList;

    public WeaponObject()
    {
        m_GameObject = null;
        m_AnimHandler = null;
        m_TargetA = null;
        m_TargetB = null;
        m_Visible = true;
    }

    /// <summary>
    /// Returns target A's world position, or Vector3.zero when it is unassigned, so an unset target
    /// reads the same as one at the world origin.
    /// </summary>
    public Vector3 WeaponTargetA()
    {
        if (m_TargetA != null)
        {
            return m_TargetA.position;
        }

        return Vector3.zero;
    }

    public Vector3 WeaponTargetB()
    {
        if (m_TargetB != null)
        {
            return m_TargetB.position;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Enables or disables every renderer in m_RendererList and records the result in m_Visible;
    /// the list must be assigned first.
    /// </summary>
    public void SetRenderState(bool visible)
    {
        for (int i = 0; i < m_RendererList.Length; i++)
        {
            m_RendererList[i].enabled = visible;
        }

        m_Visible = visible;
    }

    /// <summary>
    /// Only the GameObjects that own the listed renderers change layer, not their parents or other
    /// children.
    /// </summary>
    public void SetLayer(int layer)
    {
        for (int i = 0; i < m_RendererList.Length; i++)
        {
            m_RendererList[i].gameObject.layer = layer;
        }
    }
}

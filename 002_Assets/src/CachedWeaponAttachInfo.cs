using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CachedWeaponAttachInfo
{
    // Cached attach positions for the 2 weapons.
    public Transform[] m_AttachJoints;

    // Cached attached objects so we can move them as need be.
    public GameObject[] m_AssociatedMeshes;

    // Cached visibility meshes, if base robot chassis in player.
    public List<GameObject>[] m_VisibilityMeshes;

    /// <summary>
    /// Both arrays always hold two slots, indexed by weapon index 0 or 1, and the visibility lists
    /// are never null.
    /// </summary>
    public CachedWeaponAttachInfo()
    {
        m_AttachJoints = new Transform[2];
        m_AttachJoints[0] = null;
        m_AttachJoints[1] = null;

        m_AssociatedMeshes = new GameObject[2];
        m_AssociatedMeshes[0] = null;
        m_AssociatedMeshes[1] = null;

        m_VisibilityMeshes = new System.Collections.Generic.List<GameObject>[2];
        m_VisibilityMeshes[0] = new System.Collections.Generic.List<GameObject>();
        m_VisibilityMeshes[1] = new System.Collections.Generic.List<GameObject>();
    }
}

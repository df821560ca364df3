/*
 * Records a player's object, its parent object, its NetPlayerClient and the position and rotation
 * to reset it to. The passed object needs a parent transform, since m_NetUserGameObject is read
 * from it. When no NetPlayerClient is found in the parents, m_GameObject is cleared while the
 * other fields are still filled from the passed object.
 */
using System;
using UnityEngine;

[Serializable]
public class SpawnAreaPlayerInfo
{
    public GameObject m_GameObject;
    public GameObject m_NetUserGameObject;
    public NetPlayerClient m_NetPlayerClient;
    public bool m_AccessState = false;
    public Vector3 m_ResetPosition;
    public Quaternion m_ResetRotation;

    public SpawnAreaPlayerInfo(GameObject gameObject)
    {
        m_GameObject = gameObject;
        m_NetUserGameObject = gameObject.transform.parent.gameObject;
        m_NetPlayerClient = m_GameObject.GetComponentInParents<NetPlayerClient>(true);
        if(m_NetPlayerClient == null)
        {
            m_GameObject = null;
        }
        m_ResetPosition = gameObject.transform.position;
        m_ResetRotation = gameObject.transform.rotation;
        m_AccessState = false;
    }

    
}

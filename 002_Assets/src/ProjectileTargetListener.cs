/*
 * Holds projectile homing and damage-split data. ProjectileTargetData is the network form,
 * carrying a view ID, child path and homing capability, and ProjectileTargetListenerData resolves
 * it to a live GameObject. The global aliases let other files use either name.
 */
global using HomingInfo = ProjectileTargetListenerData;
global using RPCHomingInfo = ProjectileTargetData;
using UnityEngine;

public class ProjectileTargetData
{
    public uLink.NetworkViewID m_ViewID;
    public string m_ChildObjectPath;
    public float m_HomingCapability;
}

public class ProjectileTargetListenerData
{
    public GameObject m_Target;
    public float m_HomingCapability;

    public ProjectileTargetListenerData()
    {
    }

    public ProjectileTargetListenerData(ProjectileTargetData serialisedData)
    {
        uLink.NetworkView view = uLink.NetworkView.Find(serialisedData.m_ViewID);
        // If the view is not found, the target stays null and the capability stays 0.
        if (view)
        {
            Transform child = null;

            // A null or empty path does not reach Find.
            if (!string.IsNullOrEmpty(serialisedData.m_ChildObjectPath))
            {
                child = view.gameObject.transform.Find(serialisedData.m_ChildObjectPath);
            }

            // A missing or unfound child path falls back to the view's own object.
            if (child != null)
            {
                m_Target = child.gameObject;
            }
            else
            {
                m_Target = view.gameObject;
            }

            m_HomingCapability = serialisedData.m_HomingCapability;
        }
    }
}

public class ProjectileDamageSplitData
{
    public float m_Shield;
    public float m_Health;
    /// <summary>
    /// Takes health before shield.
    /// </summary>
    public ProjectileDamageSplitData(float health, float shield)
    {
        m_Health = health;
        m_Shield = shield;
    }
}

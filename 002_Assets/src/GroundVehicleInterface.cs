/*
 * Forwards weapon queries and commands to either a GroundVehicle (client) or a GroundVehicleProxy,
 * whichever was set last. SetClient and SetProxy each clear the other field, so only one target is
 * held at a time. Every method tests the client reference and falls through to the proxy when the
 * client tests false.
 */
using UnityEngine;

public class GroundVehicleInterface
{
    GroundVehicle m_GroundVehicleClient;
    GroundVehicleProxy m_GroundVehicleProxy;

    /// <summary>
    /// Clearing the proxy here is what lets every forwarding method choose the client by testing
    /// only the client field.
    /// </summary>
    public void SetClient(GroundVehicle client)
    {
        m_GroundVehicleClient = client;
        m_GroundVehicleProxy = null;
    }

    /// <summary>
    /// Nulling the client makes every later call fall through to the proxy branch.
    /// </summary>
    public void SetProxy(GroundVehicleProxy proxy)
    {
        m_GroundVehicleProxy = proxy;
        m_GroundVehicleClient = null;
    }

    public int WeaponCount()
    {
        return m_GroundVehicleClient ? m_GroundVehicleClient.WeaponCount :
                                       m_GroundVehicleProxy.WeaponCount;
    }

    public Vector3 WeaponTargetA(int index)
    {
        return m_GroundVehicleClient ?  m_GroundVehicleClient.WeaponTargetA(index) :
                                        m_GroundVehicleProxy.WeaponTargetA(index);
    }

    public Vector3 WeaponTargetB(int index)
    {
        return m_GroundVehicleClient ?  m_GroundVehicleClient.WeaponTargetB(index) :
                                        m_GroundVehicleProxy.WeaponTargetB(index);
    }

    /// <summary>
    /// Only the vehicle currently held gets the new target; the other field is null, so nothing
    /// else is touched.
    /// </summary>
    public void SetWeaponTarget(GameObject target)
    {
        if (m_GroundVehicleClient)
        {
            m_GroundVehicleClient.WeaponTarget = target;
        }
        else
        {
            m_GroundVehicleProxy.WeaponTarget = target;
        }
    }

    public void PlayVehicleWeaponFireAnim()
    {
        if (m_GroundVehicleClient)
        {
            m_GroundVehicleClient.PlayWeaponFireAnims();
        }
        else
        {
            m_GroundVehicleProxy.PlayWeaponFireAnims();
        }
    }

    public GameObject GameObjectWeapon(int index)
    {
        return m_GroundVehicleClient ?  m_GroundVehicleClient.GameObjectWeapon(index) :
                                        m_GroundVehicleProxy.GameObjectWeapon(index);
    }

    public GameObject GameObjectWeaponTargetB(int index)
    {
        return m_GroundVehicleClient ?  m_GroundVehicleClient.GameObjectWeaponTargetB(index) :
                                        m_GroundVehicleProxy.GameObjectWeaponTargetB(index);
    }
}

/*
 * Acts as a per-player hub: other code sets and reads its camera, bot data, progress state and
 * control references, and Initialise fills the client components from this GameObject. Several RPC
 * handlers forward personal combat feedback to a ProxyHUDComponent, looked up lazily on the same
 * object, passing true as the last argument. Another RPC collects hit-mark angles and damage
 * totals into two lists that stay until the Clear methods empty them. SetupUIHitMarks offsets the
 * angles by the camera's yaw.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInterface : MonoBehaviour
{
    private BotData m_BotData;
    private ThirdPersonCamera m_ThirdPersonCamera;
    private PlayerProgressState m_PlayerProgressState;
    private bool m_IsSinglePlayer;
    private PlayerControl m_PlayerControl;
    private ProxyHUDComponent proxyHUDComponent;

    public PlayerControlClient m_PlayerControlClient;
    public WeaponControlClient m_WeaponControlClient;
    public GroundVehicle m_GroundVehicleClient;

    public PlayerRotationControl m_PlayerRotationControl;

    public Faction m_Faction;

    private WeaponPrefabData m_WeaponPrefabData;

    /// <summary>
    /// Relative hit angles from AddHitMarkRPC, kept until ClearHitMarks.
    /// </summary>
    private List<float> m_HitMarks = new List<float>();

    /// <summary>
    /// Damage plus extra damage for each hit, recorded even for hidden marks, kept until
    /// ClearDamageHitMarks.
    /// </summary>
    private List<float> m_Damage = new List<float>();

    /// <summary>
    /// Default offsets, 3 for robots and 2 for vehicles, until the setters change them.
    /// </summary>
    private float m_RobotTargetYOffset = 3f;

    private float m_VehicleTargetYOffset = 2f;

    public bool IsSinglePlayer()
    {
        return m_IsSinglePlayer;
    }

    public void SetIsSinglePlayer(bool isSinglePlayer)
    {
        m_IsSinglePlayer = isSinglePlayer;
        // Mirrors the flag into InputManager so both hold the same value; writing the field
        // directly would skip that.
        InputManager.SetIsSinglePlayer(isSinglePlayer);
    }

    public float RobotTargetYOffset()
    {
        return m_RobotTargetYOffset;
    }

    public void SetRobotTargetYOffset(float offset)
    {
        m_RobotTargetYOffset = offset;
    }

    public float VehicleTargetYOffset()
    {
        return m_VehicleTargetYOffset;
    }

    public void SetVehicleTargetYOffset(float offset)
    {
        m_VehicleTargetYOffset = offset;
    }

    public PlayerControl GetPlayerControl()
    {
        return m_PlayerControl;
    }

    public void SetPlayerControl(PlayerControl playerControl)
    {
        m_PlayerControl = playerControl;
    }

    public WeaponPrefabData GetWeaponPrefabData()
    {
        return m_WeaponPrefabData;
    }

    public void SetWeaponPrefabData(WeaponPrefabData weaponPrefabData)
    {
        m_WeaponPrefabData = weaponPrefabData;
    }


    [UnityEngine.RPC]
    private void AddPersonalOnRemoteMissRPC()
    {
        // Found on the first RPC and cached. Unity's bool test also treats a destroyed component
        // as missing, so it is looked up again in that case.
        if (!(bool)proxyHUDComponent)
            proxyHUDComponent = GetComponent<ProxyHUDComponent>();

        proxyHUDComponent.SendMiss(true);
    }

    [UnityEngine.RPC]
    private void AddPersonalOnRemoteEvadeRPC()
    {
        if (!(bool)proxyHUDComponent)
            proxyHUDComponent = GetComponent<ProxyHUDComponent>();

        proxyHUDComponent.SendEvade(true);
    }

    [UnityEngine.RPC]
    private void AddPersonalOnRemoteAbsorbRPC()
    {
        if (!(bool)proxyHUDComponent)
            proxyHUDComponent = GetComponent<ProxyHUDComponent>();

        proxyHUDComponent.SendAbsorb(true);
    }

    [UnityEngine.RPC]
    private void AddPersonalOnRemoteImmuneToDamageRPC()
    {
        if (!(bool)proxyHUDComponent)
            proxyHUDComponent = GetComponent<ProxyHUDComponent>();

        proxyHUDComponent.SendImmuneToDamage(true);
    }

    [UnityEngine.RPC]
    private void AddPersonalOnRemoteImmuneToHealRPC()
    {
        if (!(bool)proxyHUDComponent)
            proxyHUDComponent = GetComponent<ProxyHUDComponent>();

        proxyHUDComponent.SendImmuneToHeal(true);
    }

    [UnityEngine.RPC]
    private void AddPersonalOnRemoteRedirectRPC(uLink.NetworkViewID sourceViewID, uLink.NetworkViewID targetViewID, ModuleEffect.DamageType damageType, float amount, float angle)
    {
        if (!(bool)proxyHUDComponent)
            proxyHUDComponent = GetComponent<ProxyHUDComponent>();

        proxyHUDComponent.SendRedirect(damageType, amount, angle, true);

    }

    [RPC]
    private void AddPersonalHitmarkRPC(ModuleEffect.DamageType damageType, float angle, float damage, bool isCritical, float extraDamage, bool isSpecial)
    {
        if (!(bool)proxyHUDComponent)
            proxyHUDComponent = GetComponent<ProxyHUDComponent>();

        proxyHUDComponent.SendHitmark(damageType, angle, damage, isCritical, extraDamage, isSpecial, true);
    }

    [RPC]
    private void AddPersonalHealmarkRPC(float amount, bool isCritical, float angle)
    {
        if (!(bool)proxyHUDComponent)
            proxyHUDComponent = GetComponent<ProxyHUDComponent>();

        proxyHUDComponent.SendHeal(amount, isCritical, angle, true);
    }

    [RPC]
    private void AddHitMarkRPC(float angle, float damage, float extraDamage, bool hideMark)
    {
        // Example: AddHitMarkRPC(30, 10, 5, true) adds 15 to m_Damage but no angle, so the two
        // lists can differ in length.
        if (!hideMark)
        {
            m_HitMarks.Add(angle);
        }
        m_Damage.Add(damage + extraDamage);
    }

    public List<float> ReturnDamageHitmarkList()
    {
        // Returns the live list itself when it is non-empty, so the caller sees later hits and
        // clears; otherwise returns a new empty list.
        if (m_Damage.Count > 0)
        {
            return m_Damage;
        }

        return new List<float>();
    }



    public List<float> SetupUIHitMarks()
    {
        List<float> list = new List<float>();
        // Without a camera, the live list of raw angles is returned; with one, a new list of
        // offset angles is built.
        if (!m_ThirdPersonCamera)
        {
            return m_HitMarks;
        }

        if (m_HitMarks.Count > 0)
        {
            foreach (float item in m_HitMarks)
            {
                // Adds the camera's yaw without wrapping: a camera at 350 and a mark at 30 gives
                // 380, not 20.
                list.Add(m_ThirdPersonCamera.transform.rotation.eulerAngles.y + item);
            }
        }

        return list;
    }


    public void ClearHitMarks()
    {
        m_HitMarks.Clear();
    }

    public void ClearDamageHitMarks()
    {
        m_Damage.Clear();
    }

    public void Initialise()
    {
        // Clears the progress state link, so SetPlayerProgressStateComponent has to be called
        // after Initialise for the progress methods to have any effect.
        m_PlayerProgressState = null;
        m_Faction = FactionProvider.GetFaction(base.gameObject, true);
        m_WeaponControlClient = GetComponent<WeaponControlClient>();
        m_PlayerControlClient = GetComponent<PlayerControlClient>();
        m_GroundVehicleClient = GameObjectExtensions.GetComponentInChildren<GroundVehicle>(base.gameObject, true);
        m_PlayerRotationControl = GetComponent<PlayerRotationControl>();
    }

    public void SetPlayerProgressStateComponent(PlayerProgressState playerProgressState)
    {
        m_PlayerProgressState = playerProgressState;
    }

    public void SetPlayerProgressState(ProgressStateFlags state)
    {
        // Without a progress component, the set and clear calls do nothing and the test returns
        // false.
        if ((bool)m_PlayerProgressState)
        {
            m_PlayerProgressState.SetState(state);
        }
    }

    public void ClearPlayerProgressState(ProgressStateFlags state)
    {
        if ((bool)m_PlayerProgressState)
        {
            m_PlayerProgressState.ClearState(state);
        }
    }

    public bool TestPlayerProgressState(ProgressStateFlags state)
    {
        if ((bool)m_PlayerProgressState)
        {
            return m_PlayerProgressState.TestState(state);
        }
        return false;
    }

    public BotData GetBotData()
    {
        return m_BotData;
    }

    public void SetBotData(BotData botData)
    {
        // Any previous bot data is destroyed first. The new one is then stored and passed by ref
        // to InstantiateAsChild, which may replace the field with the object it creates.
        ClearBotData();
        m_BotData = botData;
        InstantiateUtils.InstantiateAsChild(this, ref m_BotData);
    }

    private void ClearBotData()
    {
        if (m_BotData != null)
        {
            // Unity's Destroy takes effect later in the frame, but the field is cleared at once so
            // nothing here reuses it.
            Destroy(m_BotData);
            m_BotData = null;
        }
    }

    public ThirdPersonCamera GetThirdPersonCamera()
    {
        return m_ThirdPersonCamera;
    }

    public void SetThirdPersonCamera(ThirdPersonCamera thirdPersonCamera)
    {
        m_ThirdPersonCamera = thirdPersonCamera;
    }
}

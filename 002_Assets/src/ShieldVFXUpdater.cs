using UnityEngine;

/// This class handles dynamic detection and updating of shield VFX objects for players. It makes sure everyone sees the
/// right thing when shields are active, regardless of whether the player is a "proxy" (remote) or a "client" (local).
class ShieldVFXUpdater : MonoBehaviour
{
    GameObject m_ShieldVFX = null;
    bool m_IsProxy = false;
    ModuleController m_ModuleController = null;
    PlayerControl m_PlayerControl = null;
    PlayerControlClient m_PlayerControlClient = null;
    GameObject m_InitialShieldParent = null;
    float m_ShieldYRotation = 0;
    bool m_LastShieldActive = false;
    
    void Start()
    {
        // Expects to sit under the player object; Start fails if there is no parent or no
        // PlayerControl on it.
        m_ModuleController = transform.parent.gameObject.GetComponent<ModuleController>();
        m_PlayerControl = transform.parent.gameObject.GetComponent<PlayerControl>();
        m_PlayerControlClient = transform.parent.gameObject.GetComponent<PlayerControlClient>();
        m_InitialShieldParent = GameObjectExtensions.FindChildGameObjectByName(m_PlayerControl.GetRobotObject(), "Loc_TargetJoint", true);
        if (m_InitialShieldParent == null) m_InitialShieldParent = transform.parent.gameObject;
        // A player without a client controller is treated as remote, and its shield state comes
        // from effect tags.
        if (m_PlayerControlClient == null) m_IsProxy = true;
        m_LastShieldActive = false;
    }

    void LateUpdate()
    {
        bool shieldActive = false;
        // Check state and update the shield VFX if necessary.
        if (m_IsProxy && m_ModuleController.IsTagPresentInEffects("ShieldEffect", null, true))
        {
            shieldActive = true;
        }
        else if (!m_IsProxy && m_PlayerControlClient.CurrentShieldState() == PlayerControlClient.ShieldState.Active)
        {
            shieldActive = true;
        }

        // Check for VFX object.
        if (transform.childCount == 0)
        {
            if (m_InitialShieldParent.transform.childCount > 0)
            {
                // Look for the shield VFX on the robot.
                m_ShieldVFX = GameObjectExtensions.FindChildGameObjectByName(m_InitialShieldParent, "VFX_Chr_EnergonShield_S1Block_Active(Clone)", true);
                if (m_ShieldVFX != null)
                {
                    m_ShieldVFX.transform.parent = transform;
                    // The moved VFX takes the player's layer so it renders with the player.
                    GameObjectExtensions.SetLayerRecursivelyOnAllRenderers(gameObject, m_PlayerControl.gameObject.layer);
                }
            }
            else
            {
                m_ShieldVFX = null;
            }
        }

        // Update state of shield.
        if (shieldActive && !m_LastShieldActive)
        {
            // If it has just been put up, update the rotation.
            m_ShieldYRotation = m_ModuleController.AimY;
        }
        if (m_ShieldVFX != null)
        {
            // Keep the shield rotation in sync with the last time it popped up.
            m_ShieldVFX.transform.rotation = Quaternion.Euler(0, m_ShieldYRotation, 0);
        }

        m_LastShieldActive = shieldActive;
    }
}

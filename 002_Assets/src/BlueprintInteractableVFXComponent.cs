/*
 * Turns on one of four faction objects on a blueprint spot, an "Active" or a "Dective" one for
 * each faction. The choice depends on the local player's faction, the spot's owning faction and
 * whether the player can use the spot. SetVFXActive only records the requested state. Update
 * applies it once the BlueprintTrigger, the local network user and a known faction are all
 * available, then clears the pending flag. ShouldHideVFX(true) turns every object off and pauses
 * Update, and ShouldHideVFX(false) forces a refresh.
 */
using UnityEngine;

public class BlueprintInteractableVFXComponent : MonoBehaviour
{
    public GameObject m_autobotActive;
    public GameObject m_autobotDective;
    public GameObject m_decepticonActive;
    public GameObject m_decepticonDective;
    private BlueprintTrigger m_blueprint;

    private bool m_isActive;
    private bool m_hidden;
    private bool m_doUpdate;
    /// <summary>
    /// This starts true while m_isActive starts false, so the first Update that gets past its
    /// checks applies the active state.
    /// </summary>
    private bool m_nextActiveState = true;

    private void Start()
    {
    }

    private void SetActive(GameObject a, bool b)
    {
        if ((bool)a)
        {
            a.SetActive(b);
        }
    }

    private void Update()
    {
        if (m_hidden)
        {
            return;
        }

        // The trigger is fetched lazily, and the frame in which it is found ends without applying
        // any state.
        if (m_blueprint == null)
        {
            m_blueprint = gameObject.GetComponent<BlueprintTrigger>();
            return;
        }

        // Nothing needs doing when the requested state is already applied and no refresh has been
        // forced.
        if (m_nextActiveState == m_isActive && !m_doUpdate)
        {
            return;
        }

        NetworkUserClient ownerNetworkUser = NetworkUserSingleton.instance.OwnerNetworkUser;

        if (ownerNetworkUser == null)
        {
            return;
        }

        GameObject player = ownerNetworkUser.gameObject;

        Faction playerFaction = FactionProvider.GetFaction(player, true);

        // Returns before m_doUpdate is cleared, so the check is retried, and logged, on every
        // frame until the faction is known.
        if (playerFaction == Faction.UNKNOWN)
        {
            Logging.Logger.Info<GameLog>(GameLog.GAME_COMPONENTS, new object[]
            {
                "Invalid Player Faction, waiting...",
                this
            });
            return;
        }
        
        m_doUpdate = false;
        m_isActive = m_nextActiveState;

        if (m_blueprint.IsInUse())
        {
            // Sets m_hidden, so Update returns early from then on until ShouldHideVFX(false) is
            // called.
            ShouldHideVFX(true);
            return;
        }

        Faction buildingFaction = FactionProvider.GetFaction(m_blueprint.gameObject, true);

        // A spot owned by another faction hides the objects of both factions.
        if ((buildingFaction != Faction.UNKNOWN)
            && (buildingFaction != playerFaction))
        {
            SetActive(m_autobotActive, false);
            SetActive(m_autobotDective, false);
            SetActive(m_decepticonActive, false);
            SetActive(m_decepticonDective, false);
            return;
        }
        else if (playerFaction == Faction.AUTOBOT)
        {
            // When the spot is usable, the Active object follows m_isActive and the Dective object
            // shows the opposite; when it is not usable, the two swap roles. Example: active and
            // unusable shows Dective and hides Active.
            if (m_blueprint.CanUse(playerFaction))
            {
                SetActive(m_autobotActive, m_isActive);
                SetActive(m_autobotDective, !m_isActive);
            }
            else
            {
                SetActive(m_autobotDective, m_isActive);
                SetActive(m_autobotActive, !m_isActive);
            }
        }
        else if (playerFaction == Faction.DECEPTICON)
        {
            if (m_blueprint.CanUse(playerFaction))
            {
                SetActive(m_decepticonActive, m_isActive);
                SetActive(m_decepticonDective, !m_isActive);            
            }
            else
            {
                SetActive(m_decepticonDective, m_isActive);
                SetActive(m_decepticonActive, !m_isActive);
            }
        }
    }

    public void SetVFXActive(bool a)
    {
        m_nextActiveState = a;
        m_doUpdate = true;
    }

    public void ShouldHideVFX(bool a)
    {
        m_hidden = a;

        if (a)
        {
            SetActive(m_autobotActive, false);
            SetActive(m_decepticonActive, false);
            SetActive(m_autobotDective, false);
            SetActive(m_decepticonDective, false);
        }
        else
        {
            // Making m_isActive differ from the requested state, together with m_doUpdate, makes
            // the next Update reapply the state.
            m_isActive = !m_nextActiveState;
            m_doUpdate = true;
        }
    }
}

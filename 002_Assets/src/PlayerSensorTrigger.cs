/*
 * Box-collider sensor that counts the local player into an objective. It does anything only when
 * ClientOnly is set. A live player whose faction matches triggerGameplayFaction, or any player
 * when that is NO_FACTION, increments the objective on entry. With DoTriggerExit set, leaving the
 * box or dying resets the objective to 0. oneShot disables the component after the first count.
 */
using global::UnityEngine;
using talneria;
using ObjectiveTracker = Objectives;
using PlayerLookup = ReferenceExtensions;
using FactionMapping = FactionUtils;

[global::UnityEngine.RequireComponent(typeof(global::UnityEngine.BoxCollider))]
public class PlayerSensorTrigger : global::UnityEngine.MonoBehaviour
{
    private void OnTriggerEnter(global::UnityEngine.Collider other)
    {
        // Unity delivers trigger messages even to disabled behaviours, so this check is what makes
        // the oneShot disable take effect. OnTriggerExit has no such check and still resets.
        if (!base.enabled)
        {
            return;
        }
        if (this.ClientOnly)
        {
            if (!PlayerLookup.IsLocalPlayer(other.gameObject))
            {
                return;
            }
            global::UnityEngine.GameObject playerObject = PlayerLookup.GetPlayerObject(other.gameObject);
            if (playerObject != null)
            {
                GameplayFactionId gameplayFactionFromFaction = FactionMapping.GetGameplayFactionFromFaction(global::FactionProvider.GetFaction(playerObject, true));
                // The trigger's faction goes through Faction and back, so both sides are compared
                // in the same mapped form.
                GameplayFactionId gameplayFactionFromFaction2 = FactionMapping.GetGameplayFactionFromFaction(FactionMapping.GetFactionFromGameplayFaction(this.triggerGameplayFaction));
                // NO_FACTION on the trigger matches players of every faction.
                if (gameplayFactionFromFaction2 == gameplayFactionFromFaction || gameplayFactionFromFaction2 == GameplayFactionId.NO_FACTION)
                {
                    this.PlayerIsAlive = playerObject.GetComponent<global::HealthComponent>().IsAlive;
                    if (this.PlayerIsAlive)
                    {
                        if (this.DoTriggerExit)
                        {
                            // The death listener is added only when DoTriggerExit is set, because
                            // only the exit path removes it again.
                            playerObject.GetComponent<global::HealthComponent>().m_DeathEvent += new global::HealthComponent.DeathListener(this.OnPlayerDeath);
                        }
                        ObjectiveTracker.IncrementObjective(this.objective, 1);
                        if (this.oneShot)
                        {
                            base.enabled = false;
                        }
                    }
                }
            }
        }
    }

    private void OnTriggerExit(global::UnityEngine.Collider other)
    {
        if (this.ClientOnly && this.DoTriggerExit)
        {
            if (!PlayerLookup.IsLocalPlayer(other.gameObject))
            {
                return;
            }
            global::UnityEngine.GameObject playerObject = PlayerLookup.GetPlayerObject(other.gameObject);
            if (playerObject != null)
            {
                GameplayFactionId gameplayFactionFromFaction = FactionMapping.GetGameplayFactionFromFaction(global::FactionProvider.GetFaction(playerObject, true));
                GameplayFactionId gameplayFactionFromFaction2 = FactionMapping.GetGameplayFactionFromFaction(FactionMapping.GetFactionFromGameplayFaction(this.triggerGameplayFaction));
                if (gameplayFactionFromFaction2 == gameplayFactionFromFaction || gameplayFactionFromFaction2 == GameplayFactionId.NO_FACTION)
                {
                    // A new delegate for the same target and method compares equal, so this
                    // removes the one added on entry.
                    playerObject.GetComponent<global::HealthComponent>().m_DeathEvent -= new global::HealthComponent.DeathListener(this.OnPlayerDeath);
                    // The objective is reset to 0, not decremented, so one exit clears every
                    // earlier increment.
                    ObjectiveTracker.SetObjective(this.objective, 0);
                }
            }
        }
    }

    private void OnPlayerDeath(DeathEventInfo obj)
    {
        ObjectiveTracker.SetObjective(this.objective, 0);
    }

    [ObjectiveId]
    public int objective;

    public bool oneShot;

    public bool DoTriggerExit;

    public bool ClientOnly;

    public GameplayFactionId triggerGameplayFaction;

    private bool PlayerIsAlive;
}

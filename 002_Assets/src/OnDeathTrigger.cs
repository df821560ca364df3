/*
 * Adds one to the configured objective counter each time OnDeath is invoked on this component.
 */
using global::UnityEngine;
using talneria;
using ObjectiveTracker = Objectives;

public class OnDeathTrigger : MonoBehaviour
{
    private void OnDeath()
    {
        ObjectiveTracker.IncrementObjective(objective, 1);
    }

    [ObjectiveId]
    public int objective;
}

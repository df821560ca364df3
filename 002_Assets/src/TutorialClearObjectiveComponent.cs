/*
 * Clears the tutorial objective text and completes the step right away.
 */
using UnityEngine;

public class TutorialClearObjectiveComponent : TutorialActionComponent
{
    public override void DoActions(GameObject player, params object[] data)
    {
        UITutorialObjective.Instance.ClearObjective();
        SetComplete(player);
    }
}

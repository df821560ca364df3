/*
 * Action that tells every TutorialStateManageComponent under the sequence to stop managing and
 * clear its popups, then completes.
 */
using UnityEngine;

public class TutorialStateManageEndComponent : TutorialActionComponent
{
    public override void DoActions(GameObject a, params object[] data)
    {
        foreach (TutorialStateManageComponent tsmc in tutorialSequence.GetComponentsInChildren<TutorialStateManageComponent>())
        {
            tsmc.StopManagingState(a);
        }

        SetComplete(a);
    }
}

/*
 * Shows a kill-count objective for NPC destruction steps, and can clear it.
 */
using UnityEngine;

public class TutorialDestroyNpcsTriggerComponent : TutorialNpcTriggerComponent
{
    public TextID[] objectives;
    public bool allowEarlyCompletion;

    public void SetRemainingKills(GameObject player, params object[] data)
    {
        // data[0] must be a boxed int; 3 remaining kills shows objectives[2], and 0 or any count
        // past the array's length shows nothing.
        int remainingKills = (int)data[0];
        if (remainingKills > 0)
        {
            int index = remainingKills - 1;
            if (index >= objectives.Length) return;
            UITutorialObjective.Instance.SetObjective(LocalizedString.New(objectives[index]).GetLocalizedText());
        }
    }

    public void ClearMessage(GameObject player)
    {
        UITutorialObjective.Instance.ClearObjective();
    }
}

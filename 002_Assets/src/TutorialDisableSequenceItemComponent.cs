/*
 * Makes the target item handle the player leaving, then completes; this happens only in
 * client-only sequences.
 */
using UnityEngine;

public class TutorialDisableSequenceItemComponent : TutorialActionComponent
{
    public TutorialSequenceItem target;

    public override void DoActions(GameObject player, params object[] data)
    {
        if (ClientOnly)
        {
            target.PlayerLeft(player);
            SetComplete(player);
        }
    }
}

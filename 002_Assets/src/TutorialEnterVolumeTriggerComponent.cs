/*
 * Enter-volume trigger with an early-completion flag.
 */
using UnityEngine;

public class TutorialEnterVolumeTriggerComponent : TutorialVolumeTriggerComponent
{
    public bool allowEarlyCompletion;
}

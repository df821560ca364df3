/*
 * A trigger type that adds no behaviour to TutorialTriggerComponent.
 */
using UnityEngine;
using Logging;

public class TutorialOpenHangarTrigger : TutorialTriggerComponent
{
}

/*
 * Trigger step for critical health; it adds no members.
 */
using UnityEngine;

public class TutorialCriticalHealthTriggerComponent : TutorialTriggerComponent
{

}

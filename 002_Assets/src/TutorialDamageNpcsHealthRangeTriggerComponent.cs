/*
 * Adds fraction bounds for NPC health and shield, each an inspector slider from 0 to 1.
 */
using UnityEngine;

public class TutorialDamageNpcsHealthRangeTriggerComponent : TutorialDamageNpcsTriggerComponent
{
    [Range(0.0f, 1.0f)] public float minNpcHealth;
    [Range(0.0f, 1.0f)] public float maxNpcHealth;
    [Range(0.0f, 1.0f)] public float minNpcShield;
    [Range(0.0f, 1.0f)] public float maxNpcShield;
}

/*
 * Holds a 0-1 health cap and the ambush component it applies to.
 */
using UnityEngine;

public class TutorialSetAmbushNpcMinHealthCapComponent : TutorialActionComponent
{
    [Range(0, 1)]
    public float newHealthCap;

    public TutorialStartAmbushComponent ambushComponent;
}

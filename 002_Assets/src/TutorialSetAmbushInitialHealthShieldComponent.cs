/*
 * Holds an ambush component and new initial health and shield fractions between 0 and 1.
 */
using UnityEngine;

public class TutorialSetAmbushInitialHealthShieldComponent : TutorialActionComponent
{
    public TutorialStartAmbushComponent ambushComponent;
    [Range(0f, 1f)]
    public float newInitialHealth = 1.0f;
	[Range(0f, 1f)]
	public float newInitialShield = 1.0f;
}

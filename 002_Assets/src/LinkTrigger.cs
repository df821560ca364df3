/*
 * Extends BaseTrigger with a second objective id and a float delay that defaults to 0.
 */
using UnityEngine;
using WelreLia;

public class LinkTrigger : BaseTrigger
{
	[Objective]
	public int newObjective;
	public float delay = 0;
}

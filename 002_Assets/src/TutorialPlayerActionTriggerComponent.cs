/*
 * A trigger holding a PlayerAction value and an ignoreHistory flag, with no methods.
 */
using UnityEngine;
using Logging;

public class TutorialPlayerActionTriggerComponent : TutorialTriggerComponent
{
	public bool ignoreHistory;
	
	public PlayerAction playerActions;
}

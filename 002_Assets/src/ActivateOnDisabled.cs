/*
 * Switches the inherited object list on when OnDisabled is received.
 */
using UnityEngine;

public class ActivateOnDisabled : ActivateOn
{
	public void OnDisabled(HealthAdjustInfo pawn)
	{
		this.Activate();
	}
}

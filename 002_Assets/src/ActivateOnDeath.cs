/*
 * Switches the inherited object list on when OnDeath is received.
 */
using UnityEngine;

public class ActivateOnDeath : ActivateOn
{
	public void OnDeath(HealthAdjustInfo pawn)
	{
		this.Activate();
	}
}

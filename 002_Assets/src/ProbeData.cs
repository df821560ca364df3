/*
 * Consumable whose private constructor sets its type to Probe; adds a tier.
 */
using UnityEngine;

public class ProbeData : ConsumableData 
{
	public int probeTier;
	
	private ProbeData()
	{
		type = ConsumableData.ConsumableType.Probe;
	}
}

/*
 * Pairs the object that died with the object that killed it.
 */
using UnityEngine;

public class DeathEventInfo
{
	public DeathEventInfo(GameObject killed, GameObject killer)
	{
		this.killed = killed;
		this.killer = killer;
    }

    public GameObject killed;
	public GameObject killer;
}

global using DeathInfo = Cvm;
global using DeathEvent = Cvm;
using UnityEngine;

/// <summary>
/// Holds the killed object and its killer for a kill event.
/// </summary>
public class Cvm
{
	public Cvm(GameObject killed, GameObject killer)
	{
		this.killed = killed;
		this.killer = killer;
    }

    public GameObject killed;
	public GameObject killer;
}

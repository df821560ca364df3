/*
 * Data-only component: an NPC uid, an NPCTypes value, a patrol route and combinable bit flags.
 */
using UnityEngine;

using Logging;


public class NPCSpawnerComponent : MonoBehaviour {
	[talneria.UidSelector(typeof(WelreLia.NPC))]
	public int npc = 0;
    public NPCTypes npcType;
    public Route patrolRoute;

  

    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	public enum Flags {
		InfiniteWander = (1 << 0),
		IgnoreTargets = (1 << 1)
	}
	public Flags flags;
}

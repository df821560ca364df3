/*
 * Factions indexed from zero, with UNKNOWN at -1 and NUM_FACTIONS equal to the count, 2.
 */
using System;

[Serializable]
public enum Faction
{
	UNKNOWN = -1,
	AUTOBOT,
	DECEPTICON,
	NUM_FACTIONS,
}

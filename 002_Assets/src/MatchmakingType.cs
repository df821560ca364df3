/*
 * Matchmaking modes, where NONE is zero and so the default value.
 */
using System;

[Serializable]
public enum MatchmakingType
{
	NONE,
	SOCIAL,
	COMPETITIVE_PvP,
	COMPETITIVE_PvE,
	CHALLENGE_PvP,
}

/*
 * Bit flags for infrastructure log categories, each a separate power of two.
 */
using System;

[Serializable]
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum InfrastructureLog
{
	MATCHMAKING = 1,
	GROUPING = 2,
	SKILL_SCORE_SYSTEM = 4,
	MATCHMAKING_SERVER = 8,
	X_SERVER_MESSAGING = 16,
}

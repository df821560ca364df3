/*
 * Groups MatchmakingType values: CHALLENGE_PvP counts as competitive and PvP, COMPETITIVE_PvE as
 * competitive and PvE, and SOCIAL as neither, while NONE means cleared.
 */
using uLink;

public static class MatchmakingTypeExtensions {
	public static bool IsCleared(this MatchmakingType type) {
		return type == MatchmakingType.NONE;
	}

	public static bool IsSocial(this MatchmakingType type) {
		return type == MatchmakingType.SOCIAL;
	}

	public static bool IsCompetitive(this MatchmakingType type) {
		return type == MatchmakingType.COMPETITIVE_PvP || type == MatchmakingType.COMPETITIVE_PvE || type == MatchmakingType.CHALLENGE_PvP;
	}

	public static bool IsPvE(this MatchmakingType type) {
		return type == MatchmakingType.COMPETITIVE_PvE;
	}

	public static bool IsPvP(this MatchmakingType type) {
		return type == MatchmakingType.COMPETITIVE_PvP || type == MatchmakingType.CHALLENGE_PvP;
	}
}

/*
 * These checks depend on the numeric order of MatchmakingState: reordering its members changes
 * which states count as matchmaking or allow a new request.
 */
using uLink;

public static class MatchmakingStateExtensions {
	public static bool IsMatchmaking(this MatchmakingState state) {
		return state >= MatchmakingState.CancelingToLobby;
	}

	public static bool CanAbort(this MatchmakingState state) {
		return state != MatchmakingState.JoiningMatch;
	}

	public static bool CanMakeNewRequest(this MatchmakingState state) {
		return state <= MatchmakingState.Connected;
	}
}

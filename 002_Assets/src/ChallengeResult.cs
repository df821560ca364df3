/*
 * Result codes for sending a challenge, reachable under two more names through global aliases;
 * SUCCESS is zero and the rest number upward in declared order.
 */
global using SendChallengeInviteResponse = ChallengeResult;
global using ChallengeSendResponse = ChallengeResult;
public enum ChallengeResult {
	SUCCESS = 0,
	SERVICE_UNAVAILABLE,
	SENDER_CHALLENGE_IN_PROGRESS,
	RECEIVER_CHALLENGE_IN_PROGRESS,
	NAME_INVALID,
	IS_SELF,
	SENDER_NOT_GROUP_LEADER,
	SENDER_NOT_IN_SOCIAL_INSTANCE,
	SENDER_IN_MATCHMAKING,
	RECEIVER_NOT_GROUP_LEADER,
	RECEIVER_NOT_IN_SOCIAL_INSTANCE,
	RECEIVER_IN_MATCHMAKING,
	RECEIVER_OFFLINE,
	RECEIVER_SAME_FACTION,
}

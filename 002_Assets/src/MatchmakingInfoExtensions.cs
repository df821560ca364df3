/*
 * Extension helpers for MatchmakingInfo, plus general enum and reflection helpers. Clear and
 * CopyFrom each touch the same six fields, so a field added to MatchmakingInfo must be added to
 * both or it will be neither reset nor copied.
 */
using System;
using System.Reflection;

public static class MatchmakingInfoExtensions {
	public static void Clear(this MatchmakingInfo info) {
		info.targetMatchmakingType = MatchmakingType.NONE;
		info.targetGameMode = 0;
		info.avgWaitTimeForReqGame = 0;
		info.progressInQueue = 0;
		info.stateFlags = 0;
		info.skillScoreBoundary = 0;
	}

	public static void CopyFrom(this MatchmakingInfo info, MatchmakingInfo source) {
		info.targetMatchmakingType = source.targetMatchmakingType;
		info.targetGameMode = source.targetGameMode;
		info.avgWaitTimeForReqGame = source.avgWaitTimeForReqGame;
		info.progressInQueue = source.progressInQueue;
		info.stateFlags = source.stateFlags;
		info.skillScoreBoundary = source.skillScoreBoundary;
	}

	public static int GetProgress(this MatchmakingInfo info, MatchmakingProgressField field) {
		return Matchmaking.GetProgress(info.progressInQueue, field);
	}

	public static T ToEnum<T>(this string value) {
		// Parsing ignores case, so "tdm" and "TDM" both match a member named TDM; Enum.Parse
		// throws ArgumentException for a name that matches no member.
		return (T)Enum.Parse(typeof(T), value, true);
	}

	public static bool HasCustomAttribute<T>(this MemberInfo member) where T : Attribute {
		object[] attributes = member.GetCustomAttributes(typeof(T), false);
		return attributes.Length != 0;
	}

	public static T GetCustomAttribute<T>(this MemberInfo member) where T : Attribute {
		// Looks only at attributes declared on the member itself, since inherit is false, and
		// returns the first match or null if there is none.
		object[] attributes = member.GetCustomAttributes(typeof(T), false);
		return (attributes.Length != 0) ? ((T)attributes[0]) : null;
	}
}

using UnityEngine;
using uLink;

public class UserGameModeFilter : uLink.MonoBehaviour {

	/// <summary>
	/// A group uses the lowest tier among its members, so everyone can play at that level.
	/// </summary>
	public GameModeTier GetMatchmakingTierForPlayer() {
		// If we're in a group, we should take the lowest tier of everyone in the group
		var groupingUserClient = this.GetComponent<GroupingUserClient>();
		if (groupingUserClient.InGroup) {
			// Complete is taken as the highest tier, so any member's tier replaces it unless
			// equal.
			var lowestTier = GameModeTier.Complete;
			foreach (var member in groupingUserClient.Members) {
				var memberTier = member.Key.tier;
				if (memberTier < lowestTier) {
					lowestTier = memberTier;
				}
			}
			return lowestTier;
		} else {
			var networkState = this.GetComponent<NetworkUserClientState>();
			return networkState.Character.m_Tier;
		}
	}

}

/*
 * Starts a PvP quick match request when the local player walks into the trigger. Early returns
 * filter out other colliders, players still spawning or dead, entry within one second of spawning,
 * and users without matchmaking permission. It then sends the player's bot name with the PvP
 * rulesets through the UI connector.
 */
using WelreLia;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class GroundbridgeQuickMatch : MonoBehaviour
{
	private bool ignoreTimeCheck;

	private void OnTriggerEnter(Collider other)
	{
		if (!ReferenceExtensions.IsLocalPlayer(other.gameObject))
		{
			return;
		}
		PlayerControl component = other.gameObject.GetComponent<PlayerControl>();
		if (component == null)
		{
			return;
		}
		if (component.IsSpawning() || component.IsDead())
		{
			return;
		}
		GameObject localPlayer = PlayerControlClient.localPlayer;
		// Entering during the first second after spawn is ignored. Once ignoreTimeCheck is set by
		// a later entry or by any exit, this grace period no longer applies.
		if (!this.ignoreTimeCheck && Time.time < localPlayer.GetComponent<PlayerControlClient>().GetSpawnTime() + 1f)
		{
			return;
		}
		this.ignoreTimeCheck = true;
		GameObject localUser = IGameUI.GetLocalUser();
		if (!localUser.GetComponent<UserMatchmakingComponentClient>().VerifyPermissionsWithErrorMessage(true))
		{
			return;
		}
		PlayerControl componentInChildren = localUser.GetComponentInChildren<PlayerControl>();
		if (componentInChildren.IsSpawning())
		{
			return;
		}
		GameModeRulesetId[] pvPRulesets = MatchmakingSettings.PvPRulesets;
		if (localUser)
		{
			TUUIConnectorClient component3 = localUser.GetComponent<TUUIConnectorClient>();
			PlayerControlClient componentInChildren2 = localUser.GetComponentInChildren<PlayerControlClient>();
			if (componentInChildren2)
			{
				BotData botData = componentInChildren2.GetBotData();
				string numericName = botData.NumericName;
				// VehicleMode is off and UseMatchmaking is on, so the request matches using the
				// rulesets fetched above.
				QuickMatchData large = new QuickMatchData();
				large.BotBuildName = numericName;
				large.VehicleMode = false;
				large.GameModeRulesets = pvPRulesets;
				large.UseMatchmaking = true;
				component3.QuickMatchRequest(large);
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		this.ignoreTimeCheck = true;
	}
}

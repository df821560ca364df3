/*
 * Sends the local player to another game mode's map on entering the trigger. The mode must be
 * available, and the player must exist and not be spawning. Awake only logs a missing destination.
 */
using Logging;
using UnityEngine;

public class InnerOuterBaseTravelTrigger : uLink.MonoBehaviour
{
	public GameModeImpl destinationGameMode;

	public bool goingOutside = true;

	private void Awake()
	{
		if (this.destinationGameMode == null)
		{
			Logger.Error<GameLog>(GameLog.GAME_COMPONENTS, new object[]
			{
				"No Game Mode Specified to change map to!",
				this
			});
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (!ReferenceExtensions.IsLocalPlayer(other.gameObject))
		{
			return;
		}
		// An unassigned or unavailable mode shows a notice instead; colliders of other players
		// were already filtered out above.
		if (this.destinationGameMode == null || !RegistrySingleton<GameModeProvider>.instance.IsGameModeAvailable(this.destinationGameMode))
		{
			IGameUI.SecondaryNotification("Unable to access area at this time.", true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
			return;
		}
		GameObject localPlayer = PlayerControlClient.localPlayer;
		if (localPlayer == null)
		{
			return;
		}
		if (localPlayer.GetComponent<PlayerControl>().IsSpawning())
		{
			return;
		}
		// The destination mode is passed by its object name.
		IGameUI.GetLocalUser().GetComponent<UserTransferClient>().InnerOuterBaseTravel(this.destinationGameMode.name);
	}
}

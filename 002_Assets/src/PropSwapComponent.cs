/*
 * Turns this object off unless its faction is the defending one. If the game mode manager isn't
 * ready at Awake, the check waits for the Initialised state event. The handler is removed on
 * disable.
 */
using UnityEngine;

public class PropSwapComponent : MonoBehaviour
{
	public Faction faction;

	private void Awake()
	{
		if (!GameModeManager.IsInitialised)
		{
			GameModeManager.OnGameModeManagerStateChanged += this.OnGameModeSetup;
		}
		else
		{
			this.CheckFaction();
		}
	}

	private void OnDisable()
	{
		GameModeManager.OnGameModeManagerStateChanged -= this.OnGameModeSetup;
	}

	private void OnGameModeSetup(GameModeManagerState gameModeManagerState)
	{
		if (gameModeManagerState == GameModeManagerState.Initialised)
		{
			this.CheckFaction();
		}
	}

	private void CheckFaction()
	{
		if (FactionUtils.GetDefendingFaction() != this.faction)
		{
			// Only a mismatch deactivates the object; a matching faction leaves its active state
			// as it was.
			base.gameObject.SetActive(false);
		}
	}
}

/*
 * Stores an object's gameplay faction id and resolves it to a concrete Faction, relying on the
 * current game mode for attacker and defender roles. Awake makes sure a ConfiguredFactionProvider
 * on the same object points back at this component. The SetFaction RPC updates the id and
 * broadcasts the resolved faction as FactionChanged to the object and its children.
 */
using System;
using uLink;
using UnityEngine;

public class FactionComponent : uLink.MonoBehaviour
{
	public GameplayFactionId faction = GameplayFactionId.NO_FACTION;

	private Faction savedFaction = Faction.UNKNOWN;

	public void Awake()
	{
		// Outside play mode, every existing provider is destroyed first, so a fresh one is always
		// added below; in play mode, an existing one is reused.
		if (!Application.isPlaying)
		{
			ConfiguredFactionProvider[] components = base.gameObject.GetComponents<ConfiguredFactionProvider>();
			ConfiguredFactionProvider[] array = components;
			for (int i = 0; i < array.Length; i++)
			{
				ConfiguredFactionProvider provider = array[i];
				UnityEngine.Object.DestroyImmediate(provider);
			}
		}
		ConfiguredFactionProvider configuredFactionProvider = base.gameObject.GetComponent<ConfiguredFactionProvider>();
		if (!configuredFactionProvider)
		{
			configuredFactionProvider = base.gameObject.AddComponent<ConfiguredFactionProvider>();
		}
		configuredFactionProvider.factionComponent = this;
	}

	[UnityEngine.RPC]
	private void SetFaction(GameplayFactionId faction)
	{
		this.faction = faction;
		base.gameObject.BroadcastMessage("FactionChanged", this.GetFactionFromGameplayFaction(), SendMessageOptions.DontRequireReceiver);
	}

	public Faction GetFactionFromGameplayFaction()
	{
		GameModeManager gameModeManager = GameModeManager.Get();
		if (this.faction == GameplayFactionId.ATTACKER)
		{
			if (gameModeManager == null || gameModeManager.GameMode == null)
			{
				Logging.Logger.Warning(GameLog.GAME_COMPONENTS, "Can't set attacking faction as no GAME MODE - returning last saved faction.", base.gameObject);
			}
			else
			{
				this.savedFaction = FactionUtils.GetAttackingFaction();
			}
			// savedFaction starts as UNKNOWN and is shared by both roles. Before any game mode
			// exists, attacker and defender therefore resolve to UNKNOWN or to whichever role was
			// cached last.
			return this.savedFaction;
		}
		if (this.faction == GameplayFactionId.DEFENDER)
		{
			if (gameModeManager == null || gameModeManager.GameMode == null)
			{
				Logging.Logger.Warning(GameLog.GAME_COMPONENTS, "Can't set defending faction as no GAME MODE - returning last saved faction.", base.gameObject);
			}
			else
			{
				this.savedFaction = FactionUtils.GetDefendingFaction();
			}
			return this.savedFaction;
		}
		return FactionUtils.GetFactionFromGameplayFaction(this.faction);
	}
}

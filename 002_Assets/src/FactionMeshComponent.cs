/*
 * Shows the one child mesh that matches the object's faction and hides the others. Start applies
 * the faction at once if the game mode manager is initialised; otherwise it waits for the
 * Initialised state. FactionChanged, which is also the message name FactionComponent broadcasts,
 * switches meshes and then sends OnFactionChanged to the object's components.
 */
using System;
using UnityEngine;

public class FactionMeshComponent : MonoBehaviour
{
	public GameObject AutobotMesh;

	public GameObject DecepticonMesh;

	public GameObject NeutralMesh;

	private Faction m_currentFaction = Faction.UNKNOWN;

	private void Start()
	{
		// At least one of the three meshes must be assigned; otherwise nothing is subscribed or
		// shown.
		if (this.AutobotMesh == null && this.DecepticonMesh == null && this.NeutralMesh == null)
		{
			Logging.Logger.Error(GameLog.GAME_COMPONENTS, "Missing at least one mesh to use!", this);
			return;
		}
		if (!GameModeManager.IsInitialised)
		{
			GameModeManager.OnGameModeManagerStateChanged += new Action<GameModeManagerState>(this.OnGameModeSetup);
		}
		else
		{
			this.FactionChanged(FactionProvider.GetFaction(base.gameObject));
		}
	}

	private void OnDisable()
	{
		// In C#, removing a handler that was never added has no effect, so this runs whether or
		// not Start subscribed.
		GameModeManager.OnGameModeManagerStateChanged -= new Action<GameModeManagerState>(this.OnGameModeSetup);
	}

	private void OnGameModeSetup(GameModeManagerState state)
	{
		if (state == GameModeManagerState.Initialised)
		{
			this.FactionChanged(FactionProvider.GetFaction(base.gameObject));
		}
	}

	private void ShowMesh(GameObject a)
	{
		// A null choice falls back to NeutralMesh. If that is missing too, every assigned mesh is
		// switched off.
		if (!a)
		{
			a = this.NeutralMesh;
			if (!a)
			{
				Logging.Logger.Warning(GameLog.GAME_COMPONENTS, "No Neutral Mesh, no fall back!", this);
			}
		}
		if (this.AutobotMesh)
		{
			this.AutobotMesh.SetActive(a == this.AutobotMesh);
		}
		if (this.DecepticonMesh)
		{
			this.DecepticonMesh.SetActive(a == this.DecepticonMesh);
		}
		if (this.NeutralMesh)
		{
			this.NeutralMesh.SetActive(a == this.NeutralMesh);
		}
	}

	private void ShowAutobot()
	{
		this.ShowMesh(this.AutobotMesh);
	}

	private void ShowDecepticon()
	{
		this.ShowMesh(this.DecepticonMesh);
	}

	private void ShowNeutral()
	{
		this.ShowMesh(this.NeutralMesh);
	}

	public void FactionChanged(Faction faction)
	{
		// In edit mode a repeated faction is skipped; in play mode the meshes are reapplied on
		// every call.
		if (!Application.isPlaying && this.m_currentFaction == faction)
		{
			return;
		}
		if (faction != Faction.UNKNOWN)
		{
			if (faction != Faction.AUTOBOT)
			{
				// A faction that is none of UNKNOWN, AUTOBOT or DECEPTICON changes no mesh, but it
				// is still recorded and announced.
				if (faction == Faction.DECEPTICON)
				{
					this.ShowDecepticon();
				}
			}
			else
			{
				this.ShowAutobot();
			}
		}
		else
		{
			this.ShowNeutral();
		}
		this.m_currentFaction = faction;
		base.SendMessage("OnFactionChanged", SendMessageOptions.DontRequireReceiver);
	}
}

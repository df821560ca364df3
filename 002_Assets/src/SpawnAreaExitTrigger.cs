/*
 * Controls the barrier that keeps players inside a spawn area until the pre-game countdown ends.
 * Start reads the local bounds from a BoxCollider, switches that collider off and registers with
 * GameModeObjectsManager. AddPlayer and RemovePlayer maintain the list of tracked players. Each
 * Update swaps the barrier visual effects when the running state changes. It then re-evaluates
 * every tracked player's right to pass, which sets global layer-collision rules, and hands players
 * whose position falls inside the bounds to the manager. SetShieldColliderState toggles the
 * force-field colliders for players who currently have access.
 */
using UnityEngine;
using Logger = Logging.Logger;
using System.Collections.Generic;
using System.Linq;

public class SpawnAreaExitTrigger : MonoBehaviour
{
	/// <summary>
	/// Uninitialised is never produced by Update's comparison, so the first Update always counts as
	/// a state change and sets the visuals.
	/// </summary>
	private enum ShieldState
	{
		Uninitialised,
		Closed,
		Open
	}
	/// <summary>
	/// Colliders switched by SetShieldColliderState. Entries that are null or whose GameObject is
	/// inactive in the hierarchy are skipped.
	/// </summary>
	public BoxCollider[] m_ForceFields = null;
	private GameModePlayerStatus m_PlayerStatus;
	/// <summary>
	/// Centre and size of the BoxCollider in the trigger's local space, captured once in Start.
	/// Later changes to the collider are not seen.
	/// </summary>
	private Bounds m_Bounds;
	private List<SpawnAreaPlayerInfo> m_PlayersToProcess = new List<SpawnAreaPlayerInfo>();
	private ShieldState m_ShieldState = ShieldState.Uninitialised;

	/// <summary>
	/// Any missing or non-box collider deactivates the whole GameObject. A valid box collider is
	/// disabled after its bounds are read, so it never raises physics events; the test is done by
	/// hand in Update.
	/// </summary>
	void Start()
	{
		if (collider == null)
		{
			Logger.Error(GameLog.GAME_COMPONENTS, "GameObject must have a collider", this);
			gameObject.SetActive(false);
			return;
		}

		BoxCollider box_collider = collider as BoxCollider;
		if (box_collider == null)
		{
			Logger.Error(GameLog.GAME_COMPONENTS, "Collider must be a BoxCollider on " + gameObject.name, this);
			gameObject.SetActive(false);
			return;
		}
		m_Bounds = new Bounds(box_collider.center, box_collider.size);
		box_collider.enabled = false;

		m_PlayerStatus = GameModeManagerClient.Get().PlayerStatus;

		GameModeObjectsManager.RegisterSpawnBarrier(this);
	}

	/// <summary>
	/// The game counts as running once the manager's countdown reaches zero or goes negative.
	/// </summary>
	public bool IsGameRunning()
	{
		return (GameModeManager.Get().TimeRemainingUntilStart <= 0.0f);
	}

	/// <summary>
	/// Exit needs both conditions: the player status must not block this player's network user
	/// object, and the countdown must have finished.
	/// </summary>
	public bool CanPlayerExitSpawnArea(SpawnAreaPlayerInfo a_Player)
	{
		return (!m_PlayerStatus.IsPlayerBlocked(a_Player.m_NetUserGameObject) && (GameModeManager.Get().TimeRemainingUntilStart <= 0.0f));
	}

	void Update()
	{
		// The Closed state passes true to ChangeShieldVisualState, which runs the branch that
		// swaps the static field effects for their event versions. Open passes false, which runs
		// the branch that kills the event effects.
		ShieldState new_state = IsGameRunning() ? ShieldState.Open : ShieldState.Closed;
		if (m_ShieldState != new_state)
		{
			ChangeShieldVisualState(new_state == ShieldState.Closed);
			m_ShieldState = new_state;
		}

		// start at the end so we can remove as we go
		for (int i = (m_PlayersToProcess.Count - 1); i >= 0; --i)
		{
			// Entries whose GameObject has been destroyed are dropped before the second pass,
			// which reads their transforms.
			if (m_PlayersToProcess[i].m_GameObject == null)
			{
				RemovePlayerFromList(i);
			}
		}

		for (int i = (m_PlayersToProcess.Count - 1); i >= 0; --i)
		{
			// Access is recomputed every frame. Physics.IgnoreLayerCollision applies to whole
			// layer pairs, not to one player, so when several players are tracked, the last one
			// handled in this loop (index 0) decides the final collision setting.
			bool can_exit = CanPlayerExitSpawnArea(m_PlayersToProcess[i]);
			if (can_exit)
			{
				SetPlayerAccessState(m_PlayersToProcess[i], true);
			}
			else
			{
				SetPlayerAccessState(m_PlayersToProcess[i], false);
			}

			// This moves the world position into the trigger's local space, including rotation and
			// scale. For example, with no rotation or scale, a trigger at (10,0,0) and a player at
			// (12,1,0), the result is (2,1,0).
			Vector3 player_pos = transform.InverseTransformPoint(m_PlayersToProcess[i].m_GameObject.transform.position);
			// The local point is tested against m_Bounds, which holds the collider's centre and size
			// in the same local space.
			if (m_Bounds.Contains(player_pos))
			{
				// A player whose local position lies inside the stored bounds is reported to the
				// manager on every frame that holds true.
				GameModeObjectsManager.RemovePlayerFromSpawnArea(m_PlayersToProcess[i].m_GameObject);
			}
		}
	}

	/// <summary>
	/// Linear search from the end of the list; returns -1 when the object is not tracked.
	/// </summary>
	public int GetPlayerListIndex(GameObject a_GameObject)
	{
		for (int i = m_PlayersToProcess.Count - 1; i >= 0; --i)
		{
			if (m_PlayersToProcess[i].m_GameObject == a_GameObject)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// call before the m_GameObject has been destroyed!
	/// </summary>
	public void RemovePlayerFromList(int a_ListIndex)
	{
		// Unlike RemovePlayer, this leaves the layer-collision rules as they are.
		m_PlayersToProcess.RemoveAt(a_ListIndex);
	}

	/// <summary>
	/// call before the m_GameObject has been destroyed!
	/// </summary>
	public void RemovePlayer(GameObject a_GameObject)
	{
		// Access is revoked before removal, which re-enables barrier collisions for both factions.
		// An untracked object is ignored.
		int list_index = GetPlayerListIndex(a_GameObject);
		if (list_index != -1)
		{
			SetPlayerAccessState(m_PlayersToProcess[list_index], false);
			RemovePlayerFromList(list_index);
		}
	}
	/// <summary>
	/// call when the player has been spawned & has the m_GameObject set
	/// </summary>
	public void AddPlayer(GameObject a_GameObject)
	{
		// Any existing entry for the same object is removed first, so a player is never listed
		// twice.
		int list_index = GetPlayerListIndex(a_GameObject);
		if (list_index != -1)
		{
			RemovePlayerFromList(list_index);
		}

		SpawnAreaPlayerInfo newPlayer = new SpawnAreaPlayerInfo(a_GameObject);
		// The entry is only kept if the SpawnAreaPlayerInfo constructor resolved a GameObject.
		// Access is granted immediately when exit is allowed. Otherwise no access call is made
		// here, and the next Update sets it.
		if (newPlayer.m_GameObject != null)
		{
			m_PlayersToProcess.Add(newPlayer);

			bool can_exit = CanPlayerExitSpawnArea(newPlayer);
			if (can_exit)
			{
				SetPlayerAccessState(newPlayer, true);
			}
		}
	}

	/// <summary>
	/// Passing true makes both factions' player layers ignore their barrier layers, and false
	/// restores those collisions. The stored m_AccessState is what SetShieldColliderState checks.
	/// </summary>
	private void SetPlayerAccessState(SpawnAreaPlayerInfo a_Player, bool a_AccessAllowed)
	{
		Physics.IgnoreLayerCollision(Layers.AutobotPlayersIndex, Layers.AutobotBarrierIndex, a_AccessAllowed);
		Physics.IgnoreLayerCollision(Layers.DecepticonPlayersIndex, Layers.DecepticonBarrierIndex, a_AccessAllowed);
		a_Player.m_AccessState = a_AccessAllowed;
	}

	public void SetShieldColliderState(GameObject a_Player, bool a_Activate)
	{
		// Does nothing for untracked players, or for players without access, so the force fields
		// are only toggled once a player may pass.
		int list_index = GetPlayerListIndex(a_Player);
		if (list_index == -1)
		{
			return;
		}
		SpawnAreaPlayerInfo player = m_PlayersToProcess[list_index];
		if (!player.m_AccessState)
		{
			return;
		}
		// set the shield colliders to the correct state
		for (int i = 0; i < m_ForceFields.Length; i++)
		{
			Collider force_field = m_ForceFields[i];
			if (force_field != null && force_field.gameObject != null && force_field.gameObject.activeInHierarchy)
			{
				force_field.enabled = a_Activate;
			}
		}
	}

	private void ChangeShieldVisualState(bool a_ShieldOpen)
	{
		// The effect objects are searched for by name among the children of this trigger's parent,
		// so the trigger must sit under that parent.
		if (gameObject.transform.parent == null)
		{
			Logger.Error(GameLog.GAME_COMPONENTS, "SpawnAreaExitTrigger.ChangeShieldVisualState() couldn't find parent!");
			return;
		}
		GameObject parent = gameObject.transform.parent.gameObject;
		if (a_ShieldOpen)
		{
			// OPEN - CLOSE START
			GameObject vfx_autobot = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXForeField_BOT", false);
			GameObject vfx_decepticon = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXForeField_CON", false);
			if (vfx_autobot)
			{
				GameObject vfx_autobot_event = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXForeField_BOTEvent", true);
				if (vfx_autobot_event)
				{
					vfx_autobot.SetActive(false);
					vfx_autobot_event.SetActive(true);
					VFX_AnimationEventControl anim_event = vfx_autobot_event.GetComponentInChildren<VFX_AnimationEventControl>();
					if (anim_event)
					{
						anim_event.StartAnimation();
					}
				}
				GameObject effect_rays = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXRays_BOT", true);
				if (effect_rays)
				{
					effect_rays.SetActive(false);
				}

				effect_rays = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXRays_BOTEvent", true);
				if (effect_rays)
				{
					effect_rays.SetActive(true);
					VFX_AnimationEventControl anim_event = effect_rays.GetComponentInChildren<VFX_AnimationEventControl>();
					if (anim_event)
					{
						anim_event.StartAnimation();
					}
				}
			}
			else if (vfx_decepticon)
			{
				GameObject vfx_decepticon_event = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXForeField_CONEvent", true);
				if (vfx_decepticon_event)
				{
					vfx_decepticon.SetActive(false);
					vfx_decepticon_event.SetActive(true);
					VFX_AnimationEventControl anim_event = vfx_decepticon_event.GetComponentInChildren<VFX_AnimationEventControl>();
					if (anim_event)
					{
						anim_event.StartAnimation();
					}
				}
				GameObject effect_rays = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXRays_CON", true);
				if (effect_rays)
				{
					effect_rays.SetActive(false);
				}

				effect_rays = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXRays_CONEvent", true);
				if (effect_rays)
				{
					effect_rays.SetActive(true);
					if (effect_rays)
					{
						effect_rays.SetActive(true);
						VFX_AnimationEventControl anim_event = effect_rays.GetComponentInChildren<VFX_AnimationEventControl>();
						if (anim_event)
						{
							anim_event.StartAnimation();
						}
					}
				}
			}
			else
			{
				// Neither static field was found. The error is logged only if the event versions
				// are also absent, so having already swapped is not reported.
				vfx_autobot = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXForeField_BOTEvent", false);
				vfx_decepticon = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXForeField_CONEvent", false);
				if ((vfx_autobot == null) && (vfx_decepticon == null))
				{
					Logger.Error(GameLog.GAME_COMPONENTS, "SpawnAreaExitTrigger.ChangeShieldVisualState couldn't find Loc_VFXForeField for faction.");
				}
			}
		}
		else
		{
			// OPEN - CLOSE END
			GameObject vfx_autobot = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXForeField_BOTEvent", false);
			GameObject vfx_decepticon = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXForeField_CONEvent", false);
			if (vfx_autobot)
			{
				VisualEffect[] visual_effects = vfx_autobot.GetComponentsInChildren<VisualEffect>();
				for (int i = 0; i < visual_effects.Length; i++)
				{
					visual_effects[i].ContinueAndKill();
				}

				GameObject effect_rays = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXRays_BOTEvent", true);
				if (effect_rays)
				{
					visual_effects = effect_rays.GetComponentsInChildren<VisualEffect>();
					for (int i = 0; i < visual_effects.Length; i++)
					{
						visual_effects[i].ContinueAndKill();
					}
				}
			}
			else if (vfx_decepticon)
			{
				VisualEffect[] visual_effects = vfx_decepticon.GetComponentsInChildren<VisualEffect>();
				for (int i = 0; i < visual_effects.Length; i++)
				{
					visual_effects[i].ContinueAndKill();
				}

				GameObject effect_rays = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXRays_CONEvent", true);
				if (effect_rays)
				{
					visual_effects = effect_rays.GetComponentsInChildren<VisualEffect>();
					for (int i = 0; i < visual_effects.Length; i++)
					{
						visual_effects[i].ContinueAndKill();
					}
				}
			}
			else
			{
				// Neither event field was found. The error is logged only if the static fields are
				// also missing.
				vfx_autobot = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXForeField_BOT", false);
				vfx_decepticon = GameObjectExtensions.FindChildGameObjectByName(parent, "Loc_VFXForeField_CON", false);
				if ((vfx_autobot == null) && (vfx_decepticon == null))
				{
					Logger.Error(GameLog.GAME_COMPONENTS, "SpawnAreaExitTrigger.ChangeShieldVisualState couldn't find Loc_VFXForeField_???Event for faction.");
				}
			}
		}
	}
}

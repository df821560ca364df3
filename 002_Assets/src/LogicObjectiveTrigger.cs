/*
 * Runs the client side of a capture point. RPCs set its state, the per-faction preconditions, and
 * the start and stop of each player's capture effect. SetState makes only the effect object for
 * the current state visible and remembers the last owning faction. CanInteract allows capture only
 * when the local faction's preconditions are met, the point is Neutral or Contested, and the
 * linked shield of a parent DefenceBuildUITrigger is inactive. Capture effects are stored per
 * player object in interactionVisualEffects.
 */
using UnityEngine;
using System.Collections.Generic;
using Logging;

/* 
 * Handles what happens when you enter a capture point, such as
 * play particle effects, change state to captured etc
 * 
 * Must be attached to the actual flag object, the physical object
 */
public class LogicObjectiveTrigger : ContextTrigger
{
	[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	public enum Flags
	{
		/// <summary>
		/// Bit 0 of flags; TestFlag reports it set when the masked value is nonzero.
		/// </summary>
		ShouldFlashHudOnStateChange = 1 << 0,
	}
	
	public float interactDuration;
	public GameObject m_autobotOwnedEffect;		// can be null
	public GameObject m_decepticonOwnedEffect;	// can be null
	public GameObject m_contestedEffect;		// can be null
	public GameObject m_emptyEffect;			// can be null

	public Flags flags;

	public List<LogicCapturePoint.FactionPreconditions> preconditions;
	public List<LogicCapturePoint.FactionObjectives> outputCaptureObjectives;
	public List<LogicCapturePoint.FactionMessages> outputCaptureMessages;

	[RelativeResourceID(0)]
	public GameObject interactionVFXPrefab;
	public Transform interactionVFXAttachPoint;
	
	GameObject m_currentEffect;
	
	LogicObjectiveState m_hillState = LogicObjectiveState.Inactive;
	Faction m_previousOwner = Faction.UNKNOWN;

	Dictionary<GameObject, VisualEffect> interactionVisualEffects = new Dictionary<GameObject, VisualEffect>();
	
	/// <summary>
	/// Indexed by (int)Faction for AUTOBOT and DECEPTICON. Both start false, so CanInteract refuses
	/// every faction until SetPreconditionsMet arrives.
	/// </summary>
	bool[] preconditionsMet = new bool[2]; // look its a crappy fixed array!!!
	
	public bool ShouldFlashHudOnStateChange { get { return TestFlag( Flags.ShouldFlashHudOnStateChange ); } }
	
	public bool TestFlag( Flags flag )
	{
		return (flags & flag) != 0;
	}
	
	public override float GetInteractDuration()
	{
		return interactDuration;
	}
	
	public LogicObjectiveState GetHillState()
	{
		return m_hillState;
	}
	
	public Faction GetPreviousOwner()
	{
		return m_previousOwner;
	}

	public override bool CanInteract(GameObject interactingPlayer, out LocalizedString explainWhyNot)
	{
		// The faction is read from the network user, not from interactingPlayer.
		if (!preconditionsMet[(int)RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true)])
		{
			explainWhyNot = null;
			return false;
		}

		// Owned or Inactive points cannot be interacted with.
		if(m_hillState != LogicObjectiveState.Neutral && m_hillState != LogicObjectiveState.Contested)
		{
			explainWhyNot = null;
			return false;
		}

		var defenceBuildUiTrigger = gameObject.GetComponentInParents<DefenceBuildUITrigger>(true);
		// An active linked shield on a parent build node blocks capture.
		if (defenceBuildUiTrigger && defenceBuildUiTrigger.linkedShield && defenceBuildUiTrigger.linkedShield.activeInHierarchy)
		{
			explainWhyNot = null;
			return false;
		}

		return base.CanInteract(interactingPlayer, out explainWhyNot);
	}
	
	public override void Start()
	{
		// Forces interact-over-time on before base.Start runs.
		if(!m_isInteractOverTime)
		{
			Logging.Logger.Warning( GameLog.TRIGGERS, "LogicObjectiveTrigger must be configured as isInteractOverTime = true. Defaulting." );
			m_isInteractOverTime = true;
		}

		base.Start();

		HideAll();
	}

	void HideAll()
	{
		if (m_autobotOwnedEffect)m_autobotOwnedEffect.SetActive(false);
		if (m_decepticonOwnedEffect)m_decepticonOwnedEffect.SetActive(false);
		if (m_contestedEffect)m_contestedEffect.SetActive(false);
		if (m_emptyEffect)m_emptyEffect.SetActive(false);
	}
	
	[RPC]
	void SetState(LogicObjectiveState state)
	{
		// Repeating the current state returns at once, so the effects are not reset.
		if(m_hillState == state)
		{
			return;
		}

		m_hillState = state;
		
		switch(m_hillState)
		{
		case LogicObjectiveState.AutobotOwned:
			m_currentEffect = m_autobotOwnedEffect;
			// m_previousOwner changes only on the two owned states. Going from AutobotOwned to
			// Contested or Neutral leaves it AUTOBOT.
			m_previousOwner = Faction.AUTOBOT;
			break;
		case LogicObjectiveState.DecepticonOwned:
			m_currentEffect = m_decepticonOwnedEffect;
			m_previousOwner = Faction.DECEPTICON;
			break;
		case LogicObjectiveState.Contested:
			m_currentEffect = m_contestedEffect;
			break;
		case LogicObjectiveState.Neutral:
			m_currentEffect = m_emptyEffect;
			break;
		// Any other state, such as Inactive, shows no effect once HideAll runs.
		default:
			m_currentEffect = null;
			break;
		}

		// hide all the other states
		HideAll();

		if(m_currentEffect)
		{ // show the current state
			m_currentEffect.SetActive(true);
		}
	}
	
	[RPC]
	void SetPreconditionsMet(bool autobotMet, bool decepticonMet)
	{
        preconditionsMet[(int)Faction.AUTOBOT] = autobotMet;
        preconditionsMet[(int)Faction.DECEPTICON] = decepticonMet;
    }

	[RPC]
	void StartInteractionEffect(uLink.NetworkViewID id)
	{
		uLink.NetworkView playerView = uLink.NetworkView.Find(id);
		GameObject playerCaptureObject = playerView != null ? playerView.gameObject : null;
		
		if (playerCaptureObject == null)
		{
			Logging.Logger.Error( GameLog.TRIGGERS, "Player not found", gameObject );
		}

		VisualEffect interactionVisualEffect = VisualEffect.Play( interactionVFXPrefab, playerCaptureObject);	

		if( interactionVisualEffect == null )
		{
			Logging.Logger.Error( GameLog.TRIGGERS, "Visual effect " + interactionVFXPrefab + " not found", gameObject );
		}

		//Associate an active visual effect with this *specific* player, so we can remove it if the player stops interacting
		if( playerCaptureObject != null && interactionVisualEffect != null && !interactionVisualEffects.ContainsKey(playerCaptureObject))
		{		
			// Only the first effect per player is stored and aimed at the attach point. A second
			// start for the same player plays an effect that is not tracked.
			interactionVisualEffects.Add(playerCaptureObject, interactionVisualEffect);	

			SetEffectsTarget( interactionVisualEffect );
		}
	}
	
	[RPC]
	void StopInteractionEffect(uLink.NetworkViewID id)
	{
		uLink.NetworkView playerView = uLink.NetworkView.Find(id);
		GameObject playerCaptureObject = playerView != null ? playerView.gameObject : null;

		if (playerCaptureObject == null)
		{
			Logging.Logger.Error( GameLog.TRIGGERS, "Player not found", gameObject );
			// Stop any effects whose player object no longer exists.
			foreach (GameObject key in new List<GameObject>(interactionVisualEffects.Keys))
			{
				if (key == null)
				{
					if (interactionVisualEffects[key] != null)
					{
						interactionVisualEffects[key].Stop( false, false);
					}
					interactionVisualEffects.Remove(key);
				}
			}
			return;
		}

		// Stopping a player with no stored effect does nothing.
		if(interactionVisualEffects.ContainsKey(playerCaptureObject) == true)
		{
			interactionVisualEffects[playerCaptureObject].Stop( false, false);
			interactionVisualEffects.Remove(playerCaptureObject);
		}
	}

	void SetEffectsTarget(VisualEffect visualEffect)
	{
		visualEffect.Target = interactionVFXAttachPoint;		
	}	
}

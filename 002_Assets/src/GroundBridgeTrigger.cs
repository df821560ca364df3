/*
 * Sends the local player into PvP matchmaking when they touch or interact with the bridge. The
 * player must not be spawning or dead and must pass the permission checks; a quick match request
 * is then built from the PvP rulesets and the player's bot build name. Leaving the trigger closes
 * the UIGroundBridge scene. Update shows the tutorial instruction while this object is the
 * player's best interact target and hides it otherwise. It caches the local player and their
 * targeting component over the first frames, and popupIsShown keeps the popup from being set again
 * every frame.
 */
using System;
using UnityEngine;
using WelreLia;
using Logging;

/*
 * Class that allows the player to enter the ground bridge and be placed in a map vote...
 *
 */
public class GroundBridgeTrigger : ContextTrigger
{
	public Transform uiParent = null;
	public TutorialInstructionData tutorialInstruction = null;
	public TargetHandler targetHandler;

	private bool popupIsShown = false;
	private GameObject localPlayer = null;
	private PlayerTargeting playerTargetingComponent = null;

	public override void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == null)
		{
			Logging.Logger.Error( GameLog.TRIGGERS, "Collider has no Game Object" );
			return;
		}

		OnInteractRequest(other.gameObject);
	}
				
	public override void OnTriggerExit(Collider other)
	{
		StopInteract(other.gameObject);
	}

	public override void Interact(GameObject player)
	{
		OnInteractRequest(player);
	}

	private void OnInteractRequest(GameObject player)
	{
		if (!ReferenceExtensions.IsLocalPlayer( player ))
		{
			return;
		}

		PlayerControl playerControl = player.GetComponent<PlayerControl>();
		if (playerControl == null)
		{
			Logging.Logger.ErrorConcat( GameLog.TRIGGERS, "Failed to get playerControl on: ", player );
			return;
		}
		if (playerControl.IsSpawning() || playerControl.IsDead())
		{
			return;
		}

		// Permissions are checked both on the component above the touching player and on the one
		// found on the local user.
		UserMatchmakingComponentClient umcc = player.GetComponentInParents<UserMatchmakingComponentClient>(true);
		if (!umcc.VerifyPermissionsWithErrorMessage(true))
		{
			return;
		}
		
		GameModeRulesetId[] rulesets = MatchmakingSettings.PvPRulesets;
		GameObject pLocalUser = IGameUI.GetLocalUser();
		
		if(pLocalUser)
		{
			UserMatchmakingComponentClient userMatchmakingComponentClient = pLocalUser.GetComponent<UserMatchmakingComponentClient>();

			if (!userMatchmakingComponentClient.VerifyPermissionsWithErrorMessage(true))
			{
				return;
			}

			TUUIConnectorClient pTUUIConnectorClient = pLocalUser.GetComponent<TUUIConnectorClient>();
			PlayerControlClient pPlayerControlClient = pLocalUser.GetComponentInChildren<PlayerControlClient>();
			
			if (pPlayerControlClient)
			{
				BotData myBotData = pPlayerControlClient.GetBotData();
				// The player's bot build name goes into the request as BotBuildName; vehicle mode
				// is off and matchmaking is on.
				string botBuildName = myBotData.NumericName;

                Assets.Scripts.Game.Events.Systems.QuickMatchData request = new Assets.Scripts.Game.Events.Systems.QuickMatchData();
				request.BotBuildName = botBuildName;
				request.VehicleMode = false;
				request.GameModeRulesets = rulesets;
				request.UseMatchmaking = true;

				pTUUIConnectorClient.QuickMatchRequest(request);
			}
		}

        // Clears this object's context instruction after the request; this also runs when no local
        // user was found.
        if (UIContextInstruction.Instance != null)
        {
            UIContextInstruction.Instance.SetNewActiveInstruction(null, gameObject);
        }
	}

	public override bool InteractStop(GameObject player)
	{
		return base.InteractStop(player);
	}

	/// <summary>
	/// Returns false and changes nothing for anything other than the local player.
	/// </summary>
	private bool StopInteract(GameObject player)
	{
		if (!ReferenceExtensions.IsLocalPlayer( player ))
		{
			return false;
		}

		popupIsShown = false;
		
		TUUIRoot.TUUIEvent_CloseScene tuUIEventCloseScene = new TUUIRoot.TUUIEvent_CloseScene("UIGroundBridge", false);
		EventDispatcher.instance.DispatchEvent(tuUIEventCloseScene, true);

		return true;
	}
		
	/// <summary>
	/// If no UIContextInstruction exists, popupIsShown stays true, so a later frame tries again.
	/// </summary>
	private void HidePopup()
	{
		if (popupIsShown)
		{
			if (UIContextInstruction.Instance != null)
			{
				UIContextInstruction.Instance.SetNewActiveInstruction(null, gameObject);
				popupIsShown = false;
			}

			return;
		}
	}

	/// <summary>
	/// Each early return spends one frame on one setup step: first caching the local player, then
	/// their PlayerTargeting. Only after both are set does the target comparison run.
	/// </summary>
	void Update()
    {
		if (tutorialInstruction == null)
		{
			HidePopup();
			return;
		}
		
        if (!localPlayer)
		{
			HidePopup();

			localPlayer = PlayerControlClient.localPlayer;
		
			return;	
		}
	
		if (!playerTargetingComponent)
		{
		HidePopup();

			playerTargetingComponent = localPlayer.GetComponent<PlayerTargeting>();
			return;	
		}

		// Checks each link of the target chain for null, and uses Unity's destroyed-object test on
		// m_Object, before comparing it with this object.
		if (playerTargetingComponent.m_MostViableInteractTarget != null && playerTargetingComponent.m_MostViableInteractTarget.m_TargetableObject != null &&
			playerTargetingComponent.m_MostViableInteractTarget.m_TargetableObject.m_Object && playerTargetingComponent.m_MostViableInteractTarget.m_TargetableObject.m_Object == gameObject)
		{
			if (!popupIsShown && UIContextInstruction.Instance != null)
			{				
			    UIContextInstruction.Instance.SetNewActiveInstruction(tutorialInstruction, gameObject);
				popupIsShown = true;
			}

			return;
		}
		else
		{
			HidePopup();
		}
    }
}

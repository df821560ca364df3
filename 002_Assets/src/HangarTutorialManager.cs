using UnityEngine;
using System.Collections;

// Controls whithin script and DCS sequence progression for the Hangar tutorial
public class HangarTutorialManager : MonoBehaviour {
	// Current stage of the tutorial that the player is on
	private int m_currentStage = 0;

	// Set the tutorial to debug mode
	[SerializeField]
	private bool m_debugMode = true;

	// Cnsistent naming for DCS variables
	private string m_dataStoreCategory = "HangarTutorial";

	// Keeps track of how many stages are in the sequence
	private int m_lastStage = 10;

	private void Start()
	{
		// This script listens for click events from individual buttons that have a corresponding UI pointer
		// This is because we need to advance to the next step in the sequence everytime the player clicks on the button that's has a finger showing on it
		TUUIHangarTutorialButton.OnTutorialButtonClicked += HandleTutorialButtonClicked;

		// m_debugMode defaults to true, so the sequence starts on its own unless it is turned off
		// in the inspector.
		if(m_debugMode)
		{
			// In debug mode: force DCS attributes to be set correctly and enable first stage of the tutorial
			StartCoroutine(DebugBeginSequence());
		}
	}

	private void OnDestroy()
	{
		// The click event is static, so without this the destroyed instance would keep receiving
		// clicks.
		TUUIHangarTutorialButton.OnTutorialButtonClicked -= HandleTutorialButtonClicked;
	}

	// On click, advance tutorial to the next stage
	private void HandleTutorialButtonClicked()
	{
		AdvanceSequence();
	}

	public void BeginSequence()
	{
		// First check the faction
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		Faction faction = FactionProvider.GetFaction(user.gameObject, true);

		// Set on DCS so that each HUD knows which faction to react to
		SetProperty("IsAutobot", faction == Faction.AUTOBOT);

		// Set/start at tutorial's first Stage 
		m_currentStage = 1;

		// Set first stage's DCS attribute, Garage.HangarTutorial.Stage.1, to true so that the HUD picks up the change and shows/animates the first slide
		SetProperty("Stage." + 1, true);

		// Set Garage.HangarTutorial.isActive to true so that the UI switches and renders differently than when not doing the tutorial 
		SetProperty("IsActive", true);
	}

	/// <summary>
	/// Polls once per frame until the owner network user exists, because BeginSequence reads its
	/// faction.
	/// </summary>
	private IEnumerator DebugBeginSequence()
	{
		NetworkUserClient netUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;

		// Wait for network attributes to sync for faction to be set
		while(netUser == null)
		{
			netUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
			yield return new WaitForEndOfFrame();
		}

		BeginSequence();

		yield return null;
	}

	/// <summary>
	/// With m_lastStage set to 10, a click on stage 10 clears Stage.10, sets Stage.11 and then
	/// finishes the sequence.
	/// </summary>
	private void AdvanceSequence()
	{
		// Hide current DCS stage's instruction slide
		SetProperty("Stage." + m_currentStage, false);

		// Increment on player button click
		m_currentStage++;

		// Show that stage's slide:
		// The signal for the HUD to show the slide is that the stage's defined attribute was set to true
		SetProperty("Stage." + m_currentStage, true);

		// Reaching the end of the last stage:
		// Since now we've cycled through each stage and the current stage # has increased to the next DCS attribute,
		// it means that the current stage does not hold a value and we finished the sequence
		if(m_currentStage > m_lastStage)
		{
			SequenceFinished();
		}
	}

	private void SequenceFinished()
	{
		// On tutorial complete: finish hangar tutorial, disable exit tutorial, permanently EnableDeployButton and permanent changes to complete tutorial state

		// Disable the HUD hangar tutorial UI
		SetProperty("IsActive", false);

		// Clear off all states of the Hanagr DCS tutorial attribute to false
		HangarManagerClient.SetHangarTutorialProgress(TutorialSequence.HangarProgress.Complete);

		// Mark the Hangar tutorial as completed by the player
		TutorialSequence.SetTutorialState(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser, TutorialSequence.TutorialState.Complete, false);

		// Activate (what would have been) the deploy button and also disable the exit tutorial button by setting a DCS attribute to true
		DataContextStore.instance.SetValue<bool>("Garage.DeployActive", true);
	}

	/// <summary>
	/// Keys are prefixed with the category, so "IsActive" becomes "HangarTutorial.IsActive".
	/// </summary>
	private void SetProperty<_t>(string key, _t value)
	{
		DataContextStore.instance.SetValue<_t>(m_dataStoreCategory + "." + key, value);
	}
}

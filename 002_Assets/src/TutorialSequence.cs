/*
 * Runs a client-side tutorial. The live instance is reached through the static instance property,
 * and WaitForLoad waits for the tutorial UI, the audio bundles and the network user, and also for
 * a spawned player unless clientOnly is set. It then signals the loading screen. Once
 * LoadingScreenComplete is called, it either starts the first item locally or asks the server to
 * start through an RPC. While the tutorial runs, the class tracks locator objects attached to
 * targets, a single-owner speech lock and a static mask of enabled player controls. Tutorial state
 * is read from and written to the owner's CharacterData, and writes are mirrored to the server by
 * RPC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Logging;
using UnityEngine;

public class TutorialSequence : uLink.MonoBehaviour
{
	/// <summary>
	/// Set in Start to the newest sequence; any earlier instance is stopped and deactivated first.
	/// </summary>
	public static TutorialSequence instance { get; private set; }

	private const float SPEECH_DURATION_COEFF = 0.1f;
	/// <summary>
	/// Holder of the speech lock; null means any component may speak, as checked by CanUseSpeech.
	/// </summary>
	private MonoBehaviour m_speechBlockedBy = null;
	/// <summary>
	/// Latched true on the first F12 skip, so Update runs the skip path only once per instance.
	/// </summary>
	private bool m_skipping = false;

	public enum HangarProgress
	{
		NotInitialized,
		NotStarted,
		Intro,
		Web,
		BuilCompleted,
		HangarTutorial,
		Complete,
	}

	/// <summary>
	/// Each control is its own bit, so several can be combined in enabledPlayerControlsMask.
	/// </summary>
	[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	public enum PlayerControls
	{
		Camera = 1 << 0,
		Movement = 1 << 1,
		Transform = 1 << 2,
		Weapon1 = 1 << 3,
		Weapon2 = 1 << 4,
		Equipment = 1 << 5,
	}
	/// <summary>
	/// Union of every PlayerControls bit; the mask starts at this value and DoDestroy restores it.
	/// </summary>
	const PlayerControls allControls =
		PlayerControls.Camera |
		PlayerControls.Movement |
		PlayerControls.Transform |
		PlayerControls.Weapon1 |
		PlayerControls.Weapon2 |
		PlayerControls.Equipment;

	public enum TutorialState
	{
		NotStarted,
		InProgress,
		Complete,
	}

	[HideInInspector] public bool doneInit = false;
	[HideInInspector] public bool changingMap = false;
	/// <summary>
	/// Static, so it outlives any instance and is shared by every caller of
	/// ArePlayerControlsEnabled.
	/// </summary>
	[HideInInspector] public static PlayerControls enabledPlayerControlsMask = allControls;
	public GameObject locatorPrefab;
	public TutorialSequenceItem firstItem;
	public WelreLia.Bot defaultAutobot;
	public WelreLia.Bot defaultDecepticon;
	public bool clientOnly;
	/// <summary>
	/// Null or empty means WaitForLoad does not wait on any audio.
	/// </summary>
	public AudioRequire[] waitForAudio = null;

	/// <summary>
	/// Holds only the child items that were active when Start ran; FindSequenceItem also searches
	/// inactive ones.
	/// </summary>
	public TutorialSequenceItem[] tutorialSequenceItems { get; private set; }
	public List<TutorialSequenceItem> activeItems = new List<TutorialSequenceItem>();
	private List<GameObject> activeLocators = new List<GameObject>();

	/// <summary>
	/// Set only by LoadingScreenComplete; it gates both the second half of WaitForLoad and the F12
	/// skip.
	/// </summary>
	private bool loadingScreenComplete;
	/// <summary>
	/// Handle returned by AddChangeHandler in WaitForLoad, kept so that PlayerLeft can remove the
	/// same listener.
	/// </summary>
	private PropertySystem.PropertyChangeListener m_tutorialStateChangeHandler;

	void _Start()
	{
		StartTutorial();
	}

	public const int TOTAL_RELICS_REWARDED = 150;
	private const int PLAYER_MIN_HEALTH_CAP = 100;
	private const int TUTORIAL_BOT_COST = 150;
	private const int TUTORIAL_REAL_REALIC_REWARD = 40;

	public static int GetTutorialBotCost()
	{
		return TUTORIAL_BOT_COST;
	}

	public static int GetTutorialFullRelicReward()
	{
		// 150 + 40 = 190.
		return TOTAL_RELICS_REWARDED + TUTORIAL_REAL_REALIC_REWARD;
	}

	public static int GetTutorialRealRelicReward()
	{
		return TUTORIAL_REAL_REALIC_REWARD;
	}

	public Camera GameCamera
	{
		get
		{
			return Camera.main;
		}
	}

	public static bool ArePlayerControlsEnabled(PlayerControls controls)
	{
		// True only if every requested bit is set. Example: a mask of Camera|Movement (3) and a
		// query of Camera|Transform (5) gives 3 & 5 = 1, which is not 5, so the result is false. A
		// query with no bits is always true.
		return (enabledPlayerControlsMask & controls) == controls;
	}

	void DoDestroy()
	{
		enabledPlayerControlsMask = allControls;
	}

	/// <summary>
	/// Returns the character's raw tutorialProgress, or -1 when the owner user or its client state
	/// component is missing.
	/// </summary>
	public int GetPersistantState()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if(user)
		{
			NetworkUserClientState state = user.GetComponent<NetworkUserClientState>();
			if(state)
			{
				Logger.Info(GameLog.TUTORIAL, "GetPersistantState - internalId=" + state.Character.tutorialProgress, gameObject);
				return state.Character.tutorialProgress;
			}
		}
		Logger.Error(GameLog.TUTORIAL, "Tutorial, GetPersistantState failed to get character data", gameObject);
		return -1;
	}

	/// <summary>
	/// Get the tutorial state for the local user
	/// </summary>
	/// <returns></returns>
	public static TutorialState GetLocalUserTutorialState()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if(user == null)
		{
			UnityEngine.Debug.LogError("Couldn't find net user when getting local users tutorial state");
			// With no network user the tutorial is reported as Complete, so callers treat it as
			// finished instead of failing.
			return TutorialState.Complete;
		}
		CharacterData character = user.gameObject.GetComponent<NetworkUserClientState>().Character;
		return character.tutorialCompletion; 
	}

	/// <summary>
	/// Get the tutorial state for a given user
	/// </summary>
	/// <param name="user"></param>
	/// <returns></returns>
	public static TutorialState GetTutorialState(NetworkUserClient user)
	{
		CharacterData character = null;
		// A null user also counts as having completed the tutorial.
		if(user != null)
			character = user.gameObject.GetComponent<NetworkUserClientState>().Character;
		else
			return TutorialState.Complete;
		return character.tutorialCompletion; 
	}

	/// <summary>
	/// Set the tutorial state given a network user
	/// </summary>
	/// <param name="user"></param>
	/// <param name="tutorialState"></param>
	/// <param name="useProgress"></param>
	public static void SetTutorialState(NetworkUserClient user, TutorialState tutorialState, bool useProgress)
	{
		// The local copy changes first, so local readers see the new state at once; useProgress is
		// only passed through to the server's SetTutorialState RPC.
		CharacterData character = user.gameObject.GetComponent<NetworkUserClientState>().Character;
		character.tutorialCompletion = tutorialState;

		user.networkView.RPC("SetTutorialState", uLink.RPCMode.Server, tutorialState, useProgress);
	}

	void Awake()
	{
		// Clears any leftover tutorial instruction UI before this sequence starts.
		UITutorialInstruction tutorial = UITutorialInstruction.Instance;
		if(tutorial)
			tutorial.Reset();
	}

	void Start()
	{
		// If another instance exists
		if(instance)
		{
			// Stop the coroutinues
			instance.StopAllCoroutines();
			// The old object is deactivated, not destroyed, which stops its coroutines and updates
			// but leaves it in the scene.
			instance.gameObject.SetActive(false);
		}
		instance = this;

		// Without includeInactive, only active children are cached here.
		tutorialSequenceItems = gameObject.GetComponentsInChildren<TutorialSequenceItem>();
		_Start();
	}

	public TutorialSequenceItem FindSequenceItem(int internalId)
	{
		// Includes inactive children; returns the first item with a matching id, or logs an error
		// and returns null.
		TutorialSequenceItem[] items = gameObject.GetComponentsInChildren<TutorialSequenceItem>(true);
		foreach(TutorialSequenceItem item in items)
		{
			if(item.internalId == internalId) return item;
		}
		Logger.Error(GameLog.TUTORIAL, "Tutorial didn't find item by Id "+internalId, gameObject);
		return null;
	}


    public void AddLocator(GameObject target)
    {
        // Clearing first means this method leaves at most one tracked locator at a time.
        RemoveAllLocators();

        if (target)
        {
			// The prefab instance is parented to the target and zeroed locally, so it sits exactly
			// on the target and follows it.
			GameObject obj = (GameObject) Instantiate(locatorPrefab, Vector3.zero, Quaternion.identity);
            if (obj && target)
            {
                obj.transform.parent = target.transform;

                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;

                activeLocators.Add(obj);
            }
        }
    }

    public void RemoveLocator(GameObject target)
    {
        if (target)
        {
            // Get locator instance
            LocatorHUDComponent locator = target.GetComponentInChildren<LocatorHUDComponent>();
            if (locator)
            {

                Destroy(locator.gameObject);
                activeLocators.Remove(locator.gameObject);
            }
        }
    }

    public void RemoveAllLocators()
    {
        // Each locator is wound down through its own components rather than destroyed: its
        // animation is released from any wait, its sequence is told to despawn, the radar marker
        // component is removed and the HUD is hidden. The list is then cleared, so these objects
        // are no longer tracked here.
        foreach (GameObject locatorObj in activeLocators)
        {
            if (locatorObj != null)
            {
                VFX_AnimationEventControl animEvent = locatorObj.GetComponentInChildren<VFX_AnimationEventControl>();
                if (animEvent != null)
                {
                    animEvent.DoContinue();
                }

                VFX_AnimatorControl animControl = locatorObj.GetComponentInChildren<VFX_AnimatorControl>();
                if (animControl != null)
                {
                    animControl.DoDespawn();
                }

				RadarMarker marker = locatorObj.GetComponentInChildren<RadarMarker>();
				if(marker != null)
				{
					Destroy(marker);
				}

                LocatorHUDComponent locator = locatorObj.GetComponentInChildren<LocatorHUDComponent>();
                if (locator)
                {
                    locator.Hide();
                }

            }
        }
        activeLocators.Clear();
    }

    public GameObject CurrentWaypointTarget()
    {
        // Searches this sequence's own hierarchy, not activeLocators, and returns the object of
        // the first active locator HUD, or null.
        LocatorHUDComponent locator = GetComponentInChildren<LocatorHUDComponent>();
        if (locator)
        {
            return locator.gameObject;
        }
        return null;
    }





	public void GoToGameMode()
	{
		// Unlike RemoveAllLocators, this destroys the locator objects outright.
		changingMap = true;

		foreach (GameObject locatorObj in activeLocators)
		{
			Destroy(locatorObj);
		}
		activeLocators.Clear();
	}

	void OnDrawGizmos()
	{
		// Draws a unit yellow cube at each tracked locator in the editor Scene view.
		foreach (GameObject locatorObj in activeLocators)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawCube(locatorObj.transform.position, Vector3.one);
		}
	}

	public void FanfareClosed()
	{
		// BroadcastMessage reaches every component on each active item and on its children.
		foreach(TutorialSequenceItem item in activeItems)
		{
			item.BroadcastMessage("OnFanfareClosed");
		}
	}

	public void OnBotPurchased()
	{
		foreach(TutorialSequenceItem item in activeItems)
		{
			// The type must match exactly, so subclasses of TutorialBotPurchasedTrigger are not
			// picked. Only the first match across the active items is notified, and the error
			// below is logged only when there is none.
			foreach(TutorialTriggerComponent trigger in item.triggerComponents)
			{
				if(trigger.GetType() == typeof(TutorialBotPurchasedTrigger))
				{
					((TutorialBotPurchasedTrigger)trigger).OnBotPurchased();
					return;
				}
			}
		}
		Logger.Error(GameLog.TUTORIAL, "No TutorialBotPurchasedTrigger found!", this);
	}

	/// <summary>
	/// Opens the tutorial UI
	/// </summary>
	public static void OpenTutorialUI()
	{
		// Guards against opening the scene twice, since both StartTutorial and WaitForLoad call
		// this.
		if (!TUUIRoot.instance.IsSceneOpened("UITutorial", true))
		{
			// Open the tutorial UI scene
			EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UITutorial", TUUILayer.PopupTutorial, false), true);
		}
		else
		{
			Logger.Warning(GameLog.TUTORIAL, "Ignoring call to open tutorial UI as it is already open/opening");
		}
	}

	static void TutorialReady()
	{
		if(UITutorialLoadingScreen.Instance)
			UITutorialLoadingScreen.Instance.TutorialReady();
		else
			Logger.Error(GameLog.TUTORIAL, "No tutorial loading screen instance");
	}

	public void Skip(GameObject player)
	{
		// Active children only: each in-progress item is told the player left before coroutines
		// are stopped and the state managers are released.
		foreach(TutorialSequenceItem item in GetComponentsInChildren<TutorialSequenceItem>())
		{
			if(item.InProgress)
				item.PlayerLeft(player);
		}
		StopAllCoroutines();
		foreach(TutorialStateManageComponent component in GetComponentsInChildren<TutorialStateManageComponent>())
		{
			component.StopManagingState(player);
		}
	}

	public bool CanUseSpeech(MonoBehaviour whom)
	{
		// Open when nobody holds the lock or when the caller is the holder.
		return m_speechBlockedBy == null || m_speechBlockedBy == whom;
	}

	public void SetSpeechBlock(MonoBehaviour whom)
	{
		// Overwrites any current holder without checking.
		m_speechBlockedBy = whom;
	}

	public void ClearSpeechBlock(MonoBehaviour whom)
	{
		// Only the holder can release the lock, so a clear from another component is ignored.
		if (m_speechBlockedBy == whom)
		{
			m_speechBlockedBy = null;
		}
	}

	[RPC]
	void ReleaseAllControls()
	{
		InputManager.SetAllActionsEnabledState(InputToAction.InputContext.InGame, true, true);
	}

	void Update()
	{
		// We aren't in the process of skipping
		if(Input.GetKey(KeyCode.F12) && loadingScreenComplete && TUUIDataStore.instance.GetValue<bool>("Tutorial.AllowSkipTutorial") && !m_skipping)
		{
			// Set before anything else, so holding F12 on later frames does not repeat the skip;
			// the skip also needs the loading screen done and the Tutorial.AllowSkipTutorial flag.
			m_skipping = true;
			// This line yanks the tutorial UI away.  May want to instead just send mentors off screen instead.
			EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseLayer(TUUILayer.PopupTutorial, true), true);

			NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
			// Players who have already completed the tutorial may still skip; the case is only
			// logged.
			if(GetTutorialState(user) == TutorialState.Complete)
			{
				Logger.ErrorFormat(GameLog.TUTORIAL, "Player ({0}) who is already flagged as having completed the tutorial is trying to skip it", NetPlayerClient.LocalPlayer.playerName);
			}
			// The steps run in this order: stop the items, award both bot sets, mark the tutorial
			// complete, set the hangar progress, then make sure the hangar is open.
			Skip(PlayerControlClient.localPlayer);
			HangarManagerClient.AwardTutorialBots_A();
			HangarManagerClient.AwardTutorialBots_B();

			//Still fire the SetState RPC, but have it use the tutorial progress before marking as complete
			SetTutorialState(user, TutorialState.Complete, true);
			HangarManagerClient.SetHangarTutorialProgress(HangarProgress.HangarTutorial);

			// In some cases this wasn't running after the loading screen, have to ensure windows are closed, etc.
			if(!IGameUI.IsHangarOpen())
			{
				EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseAll(false), true);
				IGameUI.OpenHangar();
			}
		}
	}

	//
	// LOGISTICS
	//

	public void StartTutorial()
	{
		OpenTutorialUI();
		// Input is pushed into a no-input context; in-game actions are re-enabled later by
		// ReleaseAllControls or by the completion handler added in WaitForLoad.
		InputManager.PushContext(InputToAction.InputContext.NoInputWithoutPause);
		StartCoroutine(WaitForLoad());
	}

	/// <summary>
	/// Wait for all UI elements and assets to have loaded
	/// </summary>
	IEnumerator WaitForLoad()
	{
		OpenTutorialUI();

        // Wait for tutorial UI to open
        while (!TUUIRoot.instance.IsSceneOpened("UITutorial", true) || 
			UITutorialInstruction.Instance == null || UITutorialMentorPanels.Instance == null)
        {
            yield return null;
        }

		// Wait for audio bundles to be loaded
		while(!AudioBundlesLoaded())
		{
			yield return null;
		}

		// Wait for player network view
		while(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser == null)
		{
			yield return null;
		}
		
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		// Able to ready before the playerControl is ready
		if(!clientOnly)
		{
			// Only server-backed tutorials wait for the PlayerControl; the user object is
			// re-checked each frame, and if it has been destroyed the coroutine ends.
			PlayerControl playerControl = user.GetComponentInChildren<PlayerControl>();
			while(playerControl == null)
			{
				yield return null;
				if(!user.gameObject)
				{
					Logger.Error(GameLog.TUTORIAL, "NetworkUser gameObject does not exist. Aborting");
					yield break;
				}
				playerControl = user.GetComponentInChildren<PlayerControl>();
			}

			// Wait until the player spawns
			while(playerControl.IsSpawning() || !playerControl.IsVisible())
			{
				yield return null;
			}
		}

		// Send message to loading screen
		TutorialReady();
		
		// Wait for loading screen to be done
		while(!loadingScreenComplete)
		{
			yield return null;
		}

		// With clientOnly the first item runs locally; otherwise the server is asked to start
		// through ClientTutorialReady.
		if(clientOnly)
		{
			firstItem.PlayerStarted(PlayerControlClient.localPlayer);
		}
		else
		{
			// Create the server tutorial
			networkView.RPC("ClientTutorialReady", uLink.RPCMode.Server);
		}

		// When tutorialCompletion changes to Complete, all in-game input actions are re-enabled,
		// undoing the context pushed in StartTutorial.
		m_tutorialStateChangeHandler = user.GetComponent<NetworkUserClientState>().Character.AddChangeHandler("tutorialCompletion", delegate(object container, StringBuilder propertyPath, object oldValue, object newValue)
			{
				if((TutorialState)newValue == TutorialState.Complete)
				{
					InputManager.SetAllActionsEnabledState(InputToAction.InputContext.InGame, true, true);
				}
			});
	}

	[RPC]
	private void PlayerLeft()
	{
		// Removes the completion listener, looking for NetworkUserClientState on the singleton
		// object itself.
		if(RegistrySingleton<NetworkUserSingleton>.instance)
		{
			NetworkUserClientState state = RegistrySingleton<NetworkUserSingleton>.instance.GetComponent<NetworkUserClientState>();
			if(state)
			{
				state.Character.RemoveChangeHandler(m_tutorialStateChangeHandler);
			}
		}
	}

	// We can load the AudioRequires in parallel, but we wait till they've all done to proceed
	bool AudioBundlesLoaded()
	{
		// Every listed bundle must report HasLoaded; a single unloaded entry makes this false for
		// the frame.
		if(waitForAudio != null)
		{
			foreach(AudioRequire ag in waitForAudio)
			{
				if(!ag.HasLoaded)
					return false;
			}
		}
		return true;
	}

	public void LoadingScreenComplete()
	{
		loadingScreenComplete = true;
	}

	public void SendMessageToServerComponent(TutorialSequenceItem item, string componentName, string methodName, GameObject player, params object[] data)
	{
		// The arguments travel as a BinaryFormatter-serialized object array encoded in Base64, so
		// they fit one string RPC parameter, and the item is identified by its internalId. The
		// player argument is not sent.
		int internalId = item.internalId;
		
		MemoryStream stream = new MemoryStream();
		BinaryFormatter bin = new BinaryFormatter();
		bin.Serialize(stream, data);
		string base64 = Convert.ToBase64String(stream.GetBuffer());
		networkView.RPC("ForwardMessageToSequenceItemComponent", uLink.RPCMode.Server, internalId, componentName, methodName, base64);
	}

	[RPC]
	private void ForwardMessageToSequenceItemComponent(int internalId, string componentName, string methodName, string base64, uLink.NetworkMessageInfo info)
	{
		// The receiver always uses the local player, not the sender recorded in info.
		GameObject player = NetPlayerClient.LocalPlayer.gameObject;
		MemoryStream stream = new MemoryStream(Convert.FromBase64String(base64));
		BinaryFormatter bin = new BinaryFormatter();
		// The binder limits which types the payload may contain; see MessageDataBinder.
		bin.Binder = new MessageDataBinder();
		object data = bin.Deserialize(stream);
		
		TutorialSequenceItem item = FindSequenceItem(internalId);
		Logger.Debug(GameLog.TUTORIAL, string.Format("Got tutorial message : {0} : {1}.{2}", item.name, componentName, methodName));
		
		// The deserialized data is handed on as object[]; a payload of any other type becomes
		// null.
		item.ForwardMessageToComponent(componentName, methodName, player, data as object[]);
	}

	/// <summary>
	/// Allows a type only if the type itself, or the innermost element of nested arrays, is a
	/// primitive, an enum, string or object. Example: int[][] unwraps to int and passes. A type
	/// name that cannot be resolved gives null and throws, so Deserialize fails.
	/// </summary>
	private sealed class MessageDataBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName, false);
			Type element = type;
			while(element != null && element.IsArray)
				element = element.GetElementType();
			if(element == null || !(element.IsPrimitive || element.IsEnum || element == typeof(string) || element == typeof(object)))
				throw new SerializationException("Type not allowed in tutorial message: " + typeName);
			return type;
		}
	}

	[RPC]
	private void ForwardMessageToSequenceItem(int internalId, string methodName, uLink.NetworkMessageInfo info)
	{
		GameObject player = NetPlayerClient.LocalPlayer.gameObject;
		
		TutorialSequenceItem item = FindSequenceItem(internalId);
		
		// Looks up a public method by name and calls it with the local player as its single
		// argument.
		MethodInfo method = typeof(TutorialSequenceItem).GetMethod(methodName);
		if(method != null)
		{
			method.Invoke(item, new object[] { player });
		}
		else
		{
			Logger.Error(GameLog.TUTORIAL, "TutorialSequenceItem has no method called "+methodName);
		}
	}

}

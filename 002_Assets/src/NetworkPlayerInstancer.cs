/*
 * Loads a bot's asset bundles, BotData assets and audio over several frames, then builds the bot's
 * child prefabs under this object and only afterwards switches its components on. Awake disables
 * every component below this object except this script; single-player Start or the
 * InstantiatePlayer RPC then calls DoInstantiation, which finds the character data above, keeps
 * the layer in step with faction and starts the coroutine. The coroutine polls each load in turn,
 * refreshing priority and progress every frame, and in network play also waits for a first proxy
 * packet or the SetServerReady RPC before instantiating. The loading wheel is shown only when the
 * bot is neither a proxy nor single-player.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;

public class NetworkPlayerInstancer: MonoBehaviour
{
	public bool m_SinglePlayer;
	public string m_CurrentBotRef;
	public WelreLia.Bot m_DefaultAutobotNumber = GameConfiguration.DEFAULT_BOT_AUTOBOT;
	public WelreLia.Bot m_DefaultDecepticonNumber = GameConfiguration.DEFAULT_BOT_DECEPTICON;
	public string[] m_PrefabNames;
	
	private CharacterData m_CharacterData;
	private Bundle m_BotBundle;
	private bool m_IsProxy;
	private bool m_ServerIsReady;
	private bool m_ProgressIndicationShown;
	private Bundle m_WeaponPrefabBundle;
	
	private Stopwatch loadStopwatch;
	
    private void Awake()
    {
		GameObjectExtensions.SetComponentEnabledRecursively(gameObject, false);
        // Turns this script back on after the recursive disable, so that its Start still runs.
        enabled = true;
    }
	
	private void OnDestroy()
	{		
		// Ensures the loading wheel and debug GUI are not left on screen if the object is
		// destroyed mid-load.
		HideProgressIndicator();
		
		if (m_BotBundle)
		{
			m_BotBundle.UnloadLazy();
		}
	}
	
    private void Start()
    {
		// Only single-player instantiates here; in network play nothing happens until the
		// InstantiatePlayer RPC arrives.
		if(m_SinglePlayer)
		{
			DoInstantiation((int)m_DefaultAutobotNumber);
			
			GameObject mainCameraGO = null;
			
			if(Camera.main)
			{
				mainCameraGO = Camera.main.gameObject;
			}
			else
			{
				// Fallback for when Camera.main finds no enabled camera tagged MainCamera.
				mainCameraGO = GameObject.FindGameObjectWithTag("MainCamera");
			}
			
			if(mainCameraGO)
			{
				DebugCamera debugCamera = mainCameraGO.GetComponent<DebugCamera>();
				
				if(debugCamera)
				{
					// Swaps the debug camera for the third-person camera on the same object.
					debugCamera.enabled = false;
				}
				
				ThirdPersonCamera thirdPersonCamera = mainCameraGO.GetComponent<ThirdPersonCamera>();
				
				if(thirdPersonCamera)
				{
					thirdPersonCamera.enabled = true;
				}
			}
		return;
		}
    }

	/// <summary>
	/// Any faction other than these two leaves the layer unchanged.
	/// </summary>
	private void SetLayer(Faction faction)
	{
		if (faction == Faction.AUTOBOT)
		{
			GameObjectExtensions.SetLayerRecursive(gameObject, Layers.AutobotPlayersIndex);
		}
		else if (faction == Faction.DECEPTICON)
		{
			GameObjectExtensions.SetLayerRecursive(gameObject, Layers.DecepticonPlayersIndex);
		}
	}
	
	private void DoInstantiation(int botUID)
	{
		
		// A proxy state above this object marks the bot as a proxy; otherwise the client state
		// supplies the character data.
		NetworkUserProxyState ps = GameObjectExtensions.GetComponentInParents<NetworkUserProxyState>(gameObject, true);
		if (ps != null)
		{
			m_IsProxy = true;
			m_CharacterData = (ps != null) ? ps.Character : null;
			if (m_CharacterData != null)
			{
				// Resetting the count lets the coroutine wait for a fresh proxy packet before
				// building the bot.
				m_CharacterData.m_ProxyPacketCount = 0;
			}
			
			NetPlayerProxy npp = gameObject.GetComponent<NetPlayerProxy>();
			if (npp)
			{
				npp.SetPlayerSpawnedIntoMap(false);
			}
		}
		else
		{
			NetworkUserClientState cs = GameObjectExtensions.GetComponentInParents<NetworkUserClientState>(gameObject, true);
			m_CharacterData = (cs != null) ? cs.Character : null;
		}
		
		if (m_CharacterData != null)
		{
			// Re-applies the layer whenever the faction property changes later; the new value
			// arrives boxed as int and is cast to Faction.
			m_CharacterData.AddChangeHandler("faction", delegate(object s, StringBuilder path, object oldValue, object value)
			{
				int faction = (int)value;
				SetLayer((Faction)faction);
			}
							);
		}
		
		// Sets the initial layer now, since the change handler only fires on later changes.
		SetLayer(FactionProvider.GetFaction(gameObject, true));
		
		StartCoroutine(DoInstantiationCoroutine(botUID));
	}
	
	/// <summary>
	/// The locally controlled bot gets a near-maximum priority; every other bot uses a priority
	/// based on distance from the camera, raised by 5000 so that it stays above the plain distance
	/// priority.
	/// </summary>
	private int PriorityForCriticalForBotInstantiate
	{
		get
		{
			if (GetComponent<PlayerControlClient>() != null)
			{
				return int.MaxValue - 2;
			}
			else
			{
				return LoadPriority.BasedOnDistanceFromCamera(gameObject) + 5000;
			}
		}
	}
	
	/// <summary>
	/// Network entry point; the coroutine it starts later waits for the server or a proxy packet.
	/// </summary>
	[RPC]
	public void InstantiatePlayer(int botUID)
	{
		DoInstantiation(botUID);
	}
	
	private IEnumerator DoInstantiationCoroutine(int botUID)
	{
		
		string prefabPrefix;
		
		prefabPrefix  = "Players/";
		// The bot enum's name builds every path, e.g. "Players/" + name + "/Skin01" for the bot
		// bundle.
		m_CurrentBotRef = ((WelreLia.Bot)botUID).ToString();
		
		string skinNum = "Skin01";
		
		prefabPrefix += m_CurrentBotRef + "/" + skinNum;
		
		Logging.Logger.Info<GameLog>(GameLog.PLAYER, "DoInstantiationCoroutine(" + botUID + ") : prefabPrefix = " + prefabPrefix);
		
		PlayerInterface playerInterface = GetComponent<PlayerInterface>();
		
		string botDataName = "BotData/" + m_CurrentBotRef + "Data";
		BotData botData = Resources.Load(botDataName, typeof(BotData)) as BotData;
		if (botData != null)
		{
			if (playerInterface)
			{
				playerInterface.SetBotData(botData);
				playerInterface.SetIsSinglePlayer(m_SinglePlayer);
			}
			else
			{
				Logging.Logger.Error<GameLog>(GameLog.PLAYER, "NetworkPlayerInstancer.Awake() - Failed to find PlayerInterface component!");
			}
		}
		else
		{
			Logging.Logger.Error<GameLog>(GameLog.PLAYER, "NetworkPlayerInstancer.Awake() - Failed to find " + botDataName);
		}
		
		bool isSelfPlayerBot = false;
		if (GetComponent<PlayerControlClient>() != null)
		{
			isSelfPlayerBot = true;
		}
		
		CharacterAudioClient client = GetComponent<CharacterAudioClient>();
		if (client != null)
		{
			// Audio for every bot, proxy or not, is given near-maximum priority.
			client.PriorityEvaluator = new Func<int>(() => { return int.MaxValue - 2; });
			client.enabled = true;
		}
		
		string wepBundleName = "WeaponPrefabData/" + m_CurrentBotRef + "/" + skinNum;
		// Both bundles start loading here together; the loops below then wait for them one after
		// the other.
		m_WeaponPrefabBundle = BundleLoader.LoadAsync(this, wepBundleName, PriorityForCriticalForBotInstantiate);
		
		m_BotBundle = BundleLoader.LoadAsync(this, prefabPrefix, PriorityForCriticalForBotInstantiate);
		
		Logging.Logger.Info<GameLog>(GameLog.PLAYER, "DoInstantiationCoroutine(" + botUID + ") : m_BotBundle.Priority = " + m_BotBundle.Priority);
		
		// botData is passed by ref, so every later call uses whatever object this leaves in it.
		InternalConfigUtils.InstantiateAsChild<BotData>(this, ref botData);
		
		botData.SetPriorityEvaluatorIncludingChildDatas
		(	delegate (int greatestLoadedSequenceId)
			{
				// Before any sequence has loaded, or for the self bot, the critical priority
				// applies; afterwards other bots fall back to distance alone.
				if (greatestLoadedSequenceId < 0 || isSelfPlayerBot)
				{
					return PriorityForCriticalForBotInstantiate;
				}
				else
				{
					return LoadPriority.BasedOnDistanceFromCamera(gameObject);
				}
			}
		);
		
		while (!m_BotBundle.LoadAllFilesAsync())
		{
			// Priority is reassigned every frame because the distance-based value changes as the
			// camera moves.
			m_BotBundle.Priority = PriorityForCriticalForBotInstantiate;
			UpdateProgressIndicator(botData, client);
			yield return null;
		}
		
		Logging.Logger.Info<GameLog>(GameLog.PLAYER, "DoInstantiationCoroutine(" + botUID + ") : m_BotBundle.LoadAllFilesAsync finished.");
		
		while (!m_WeaponPrefabBundle.LoadAllFilesAsync())
		{
			m_WeaponPrefabBundle.Priority = PriorityForCriticalForBotInstantiate;
			UpdateProgressIndicator(botData, client);
			yield return null;
		}
		
		Logging.Logger.Info<GameLog>(GameLog.PLAYER, "DoInstantiationCoroutine(" + botUID + ") : m_WeaponPrefabBundle.LoadAllFilesAsync finished.");
		
		while (!botData.AssetsAreLoadedIncludingChildDatas(isSelfPlayerBot ? 1 : 0))
		{
			UpdateProgressIndicator(botData, client);
			yield return null;
		}
		
		
		Logging.Logger.Info<GameLog>(GameLog.PLAYER, "DoInstantiationCoroutine(" + botUID + ") : botData.AssetsAreLoaded");
		
		if (client)
		{
			while (!client.AllAudioHasLoaded)
			{
				UpdateProgressIndicator(botData, client);
				yield return null;
			}
			
			// Radio preloading is enabled only for a non-proxy bot.
			if(!m_IsProxy)
			{
				client.EnableBotRadioPreloading();
			}
		}
		
		Logging.Logger.Info<GameLog>(GameLog.PLAYER, "DoInstantiationCoroutine(" + botUID + ") : characterAudioClient.AllAudioHasLoaded.");
		
		// Progress UI is hidden before the network wait, which may last several frames.
		HideProgressIndicator();
		
		if(!m_SinglePlayer)
		{
			if (m_IsProxy)
			{
				// Waits for the first proxy packet since the reset in DoInstantiation.
				while (m_CharacterData.m_ProxyPacketCount == 0)
				{
					yield return null;
				}
			}
			else
			{
				// Set by the SetServerReady RPC.
				while (!m_ServerIsReady)
				{
					yield return null;
				}
			}
		}
		
		//-------------------------------------
		// Add the weapon prefab data
		//-------------------------------------
		
		string fxName = m_CurrentBotRef + "_WeaponPrefabs";
		
		// The weapon prefab data is optional; if the bundle lacks it, nothing is set.
		if(m_WeaponPrefabBundle.ContainsAsset(fxName))
		{
			WeaponPrefabData wepPrefabData = m_WeaponPrefabBundle.LoadAssetSync(fxName) as WeaponPrefabData;
			playerInterface.SetWeaponPrefabData(wepPrefabData);
		}
		
		//-------------------------------------
		// Instantiating all the children (head, torso...)
		//-------------------------------------
		
		foreach(string prefabName in m_PrefabNames)
		{
			string prefabFullPath = prefabPrefix + prefabName;
			
			GameObject prefabInstance = null;
			
			// Try to see if the asset is contained in the prefab-bundle, which will use its memory efficiently.
			// If not contained, then use traditional Resources.Load.
			string prefabsFullName = m_CurrentBotRef + prefabName;
			// The bundle lookup key is bot name + prefab name, while the Resources path is the
			// full prefix + prefab name.
			if(m_BotBundle.ContainsPrefab(prefabsFullName))
			{
				prefabInstance = m_BotBundle.LoadPrefabSync(prefabsFullName);
			}
			else
			{
				prefabInstance = Resources.Load(prefabFullPath) as GameObject;
			}
			
			if(prefabInstance)
			{
				// Each part is cloned at this object's pose and parented here.
				GameObject clone = Instantiate(prefabInstance, transform.position, transform.rotation) as GameObject;
				clone.transform.parent = transform;
				
				PlayerInstancer instancer = clone.GetComponent<PlayerInstancer>();
				if(instancer)
				{
					instancer.CreatePrefabInstance();
				}
				else
				{
					Debug.LogError("NetworkPlayerInstancer.Start() - PlayerInstancer not found!!");
				}
				
				// Activated only after its instancer has created its prefab instance.
				clone.SetActive(true);
			}
			else
			{
				Debug.LogError("NetworkPlayerInstancer.Start() - Failed to find and instance " + prefabFullPath);
			}
		}
		
		//-------------------------------------
		// Initialise the SelfPrefab so it can start any effects, etc.
		//-------------------------------------
		
		if(playerInterface != null)
		{
			// Runs before components are enabled below.
			playerInterface.Initialise();
		}
		
		// Enable all this bot's components
		GameObjectExtensions.SetComponentEnabledRecursively(gameObject, true);
		
		// Position the player at the single player spawn location...
		if (m_SinglePlayer)
		{
			// Assumes a FactionProvider on this object.
			SpawnTransform spawnTransform = PlayerSpawnManagerClient.GetSpawnLocationSinglePlayer(GetComponent<FactionProvider>().GetFaction());
			
			gameObject.transform.position = spawnTransform.position;
			gameObject.transform.rotation = spawnTransform.rotation;
			
			// In single player mode, vehicle audio must not be triggered when the local player spawns,
			// so the vehicle audio object is deactivated.
			VehicleAudio va = GameObjectExtensions.GetComponentInChildren<VehicleAudio>(this.gameObject, true); // true == also inactive
			if(va != null)
			{
				if(va.gameObject)
				{
					// Deactivating the object and disabling its components keeps vehicle audio
					// silent at spawn.
					va.gameObject.SetActive(false);
					GameObjectExtensions.SetComponentEnabledRecursively(va.gameObject, false);
				}
			}
		}
	}
	
	[RPC]
	private void SetServerReady()
	{
		// Releases the non-proxy wait in the coroutine.
		m_ServerIsReady = true;
	}
	
	private void UpdateProgressIndicator(BotData botData, CharacterAudioClient characterAudioClient)
	{
		// Proxy and single-player bots show no loading UI or timing.
		if (m_IsProxy || m_SinglePlayer)
		{
			return;
		}
		
		// The stopwatch starts on the first progress update, timing the load from there.
		if(loadStopwatch == null)
		{
			Logging.Logger.Info<GameLog>(GameLog.PLAYER, "Beginning to load self bot bundle, BotData assets, and bot audio...");
			
			loadStopwatch = new Stopwatch();
			loadStopwatch.Start();
		}
		
		if (!m_SinglePlayer)
		{
			// Four progress values are summed and scaled by 25; e.g. 1 + 1 + 0.5 + 0 = 2.5, giving
			// 62 after the int cast. A missing audio client counts as 1.
			int percentEstimate = (int)
			(
				(m_WeaponPrefabBundle.AllFilesCombinedProgress +
				m_BotBundle.AllFilesCombinedProgress +
				botData.AssetLoadProgressIncludingChildDatas(1) +
				(characterAudioClient != null ? characterAudioClient.AllAudioCombinedProgress : 1))
				* 25
			);
			
			IGameUI.ShowLoadingWheel(true, percentEstimate);
			m_ProgressIndicationShown = true;
		}
		
		// The debug overlay is shown only while info logging is enabled for player logs.
		if(Logging.Logger.IsLogLevelEnabled<GameLog>(Logging.LogLevel.INFO, GameLog.PLAYER))
		{
			UpdateDebugGui(botData, characterAudioClient);
		}
		else
		{
			HideDebugGui();
		}
	}
	
	private void HideProgressIndicator()
	{
		if (m_IsProxy || m_SinglePlayer)
		{
			return;
		}
		
		if(m_ProgressIndicationShown)
		{
			m_ProgressIndicationShown = false;
			
			if(IGameUI.IsFadeShown())
			{
				// Fade is shown (so we'll need to flip the switch once to
				// restore the loading indicator to use the normal 0-100% range);
				IGameUI.ShowLoadingWheel(true, -1);
			}
			else
			{
				IGameUI.ShowLoadingWheel(false, 0);
			}
		}

		HideDebugGui();
		
		if(loadStopwatch != null)
		{
			// Logs the total load time and clears the stopwatch, so that any later load starts
			// timing again.
			Logging.Logger.InfoConcat<GameLog>(GameLog.PLAYER, "Time taken to load self bot bundle, BotData assets, and bot audio: ", loadStopwatch.Elapsed);
			loadStopwatch = null;
		}
	}
	
	private void UpdateDebugGui(BotData botData, CharacterAudioClient characterAudioClient)
	{
		NetworkPlayerInstancerDebugGui debugGui = GetComponent<NetworkPlayerInstancerDebugGui>();
		if (debugGui == null)
		{
			// Added on first use and removed by HideDebugGui.
			debugGui = gameObject.AddComponent<NetworkPlayerInstancerDebugGui>();
		}
		
		debugGui.UpdateDebugGui(loadStopwatch, m_BotBundle, botData, characterAudioClient);
	}
	
	private void HideDebugGui()
	{
		NetworkPlayerInstancerDebugGui debugGui = GetComponent<NetworkPlayerInstancerDebugGui>();
		if (debugGui != null)
		{
			Destroy(debugGui);
		}
	}
}

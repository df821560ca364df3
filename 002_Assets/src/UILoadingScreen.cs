/*
 * Drives a loading screen by publishing values under "LoadingScreen.*" keys in TUUIDataStore for
 * the UI to bind to. On enable it resets progress, shows a first tip, decides whether the animated
 * bot variant is used, sets the faction flags or spawns the preset bot, and subscribes to
 * ClientApplication's destination and progress events. On disable it removes those subscriptions
 * and destroys the bot. Update rotates tips on a timer. Static setters such as SetLoadingScreenBot
 * and SetSelectedFaction store state that OnEnable reads, so they take effect only if called
 * before the screen is enabled.
 */
using System;
using UnityEngine;
using LocalizationTable = TextLookup;

public class UILoadingScreen : MonoBehaviour
{
	/// <summary>
	/// Tips cycled by SetNextLoadingTip. The first three entries are paired by index with
	/// actionIndexes and keyIndexes to build key-binding text, so their order must match those
	/// arrays.
	/// </summary>
	public static TextID[] LoadingTips = new TextID[]
	{
		TextID.TipBotAbilityTooltips,
		TextID.TipConditionsData,
		TextID.TipLockOnMeleeRanged,
		TextID.TipLockOnMissiles,
		TextID.TipPlasmaDamage,
		TextID.TipPhysicalDamage,
		TextID.TipElectricalDamage,
		TextID.TipSpecialAttackChargeLvl1,
		TextID.TipSpecialAttackChargeLvl2,
		TextID.TipChargeUpWeapons,
		TextID.TipRapidWeapons
	};
	/// <summary>
	/// Entry i goes with LoadingTips[i] for i below 3. Inserting tips ahead of those positions
	/// shifts the pairing.
	/// </summary>
	public static InputToAction.ActionIndex[] actionIndexes = new InputToAction.ActionIndex[]
	{
		InputToAction.ActionIndex.EquipmentToolTips,
		InputToAction.ActionIndex.BuffPanel,
		InputToAction.ActionIndex.LockOn
	};
	/// <summary>
	/// Three default-valued slots, one per entry in actionIndexes, passed with them to
	/// GetKeybindingsDynamicText.
	/// </summary>
	public static InputToAction.BindingKeySlot[] keyIndexes = new InputToAction.BindingKeySlot[3];
	public static string m_botPrefabName = null;
	/// <summary>
	/// Set by SetLoadingScreenBot and kept static so it survives until the next OnEnable. A
	/// non-null prefab turns on the animated screen, triggers a bot spawn and enables per-bot tips.
	/// </summary>
	public static GameObject m_botPrefab = null;
	public static BotRigType m_BotRig = BotRigType.RigA;
	public static bool m_bAnimatedLoadingScreen = false;
	/// <summary>
	/// Read through IsLoadingScreenShown. It is true from OnEnable until OnDisable.
	/// </summary>
	private static bool m_bLoadingScreenShown = false;
	/// <summary>
	/// These three fields are static, so the tip position and its timer carry over from one showing
	/// of the screen to the next.
	/// </summary>
	private static int TipIndex = 0;
	private static float TipTimer = 0f;
	private static int BotTipIndex = 0;
	private static Faction m_SelectedFaction = Faction.UNKNOWN;
	public Camera m_botCamera;
	public GameObject m_SpawnedBot;
	public GameObject m_BotPositionerA;
	public GameObject m_BotPositionerB;
	public GameObject m_BotPositionerC;
	/// <summary>
	/// Previous and current destination game modes. LoadLevelDestinationChanged updates them and
	/// OverrideAnimatedLoadingScreen compares them. Both start at Hangar.
	/// </summary>
	private static WelreLia.GameModeId m_CurrentGameModeID = WelreLia.GameModeId.Hangar;
	private static WelreLia.GameModeId m_LastGameModeID = WelreLia.GameModeId.Hangar;
	public static TintData m_tintData = null;
	/// <summary>
	/// Seconds each tip stays on screen before Update advances to the next one.
	/// </summary>
	public float TipDisplayTime = 8f;

	private void OnEnable()
	{
		// Random.Range on ints excludes the upper bound, so with 11 tips this yields 0 to 9.
		// SetNextLoadingTip increments before showing, so the first tip shown is index 1 to 10.
		TipIndex = UnityEngine.Random.Range(0, LoadingTips.Length - 1);
		// Shows 0 and "0%" until the first progress event arrives.
		LoadLevelProgressChanged(0f);
		SetNextLoadingTip();
		m_bLoadingScreenShown = true;
		// Animated mode starts on whenever a bot prefab was preset. OverrideAnimatedLoadingScreen
		// can only turn it off, so it must run before the value is published.
		m_bAnimatedLoadingScreen = m_botPrefab != null;
		OverrideAnimatedLoadingScreen();
		TUUIDataStore.instance.SetValue<bool>("LoadingScreen.AnimatedLoadingScreen", m_bAnimatedLoadingScreen);
		if (!m_bAnimatedLoadingScreen)
		{
			// The client's faction is used first. SetSelectedFaction's value is only a fallback
			// when the client reports UNKNOWN.
			Faction faction = IGameUI.GetFactionClient(null);
			if (faction == Faction.UNKNOWN)
			{
				faction = m_SelectedFaction;
			}
			SetLoadingScreenFaction(faction);
		}
		// The bot is spawned whenever a prefab is set, even if the override turned animation off.
		if (m_botPrefab != null)
		{
			SpawnBot();
		}
		// Subscribed only while enabled. OnDisable removes both handlers, so the two places must
		// stay paired.
		ClientApplication.instance.OnLoadingNewGameMode += LoadLevelDestinationChanged;
		ClientApplication.instance.OnLoadingProgress += LoadLevelProgressChanged;
		// Every GameObject in the scene receives OnScreenHasContent. DontRequireReceiver lets
		// objects without that method pass silently.
		GameObject[] objects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		for (int i = 0; i < objects.Length; i++)
		{
			objects[i].BroadcastMessage("OnScreenHasContent", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnDisable()
	{
		m_bLoadingScreenShown = false;
		if (m_SpawnedBot != null)
		{
			// Destroying the instance here means the next enable or SpawnBot starts without a
			// leftover bot.
			Destroy(m_SpawnedBot.gameObject);
			m_SpawnedBot = null;
		}
		ClientApplication.instance.OnLoadingNewGameMode -= LoadLevelDestinationChanged;
		ClientApplication.instance.OnLoadingProgress -= LoadLevelProgressChanged;
		// The parent UI layer is disabled on the following frame rather than immediately.
		TUUIRoot.instance.DisableLayerNextFrame(transform.parent);
	}

	public static bool IsLoadingScreenShown() { return m_bLoadingScreenShown; }

	private void Update()
	{
		// Counts the current tip's remaining time down each frame. SetNextLoadingTip refills it.
		TipTimer -= Time.deltaTime;
		if (TipTimer <= 0f)
		{
			SetNextLoadingTip();
		}
	}

	private void SetNextLoadingTip()
	{
		TipIndex++;
		if (TipIndex > LoadingTips.Length - 1)
		{
			TipIndex = 0;
		}
		// Indices 0 to 2 are key-binding tips, built from the action and key slot at the same
		// index.
		if (TipIndex < 3)
		{
			TUUIDataStore.instance.SetValue<string>("LoadingScreen.LoadingTip", LocalizedString.GetKeybindingsDynamicText(LoadingTips[TipIndex], actionIndexes[TipIndex], keyIndexes[TipIndex]));
		}
		else
		{
			TUUIDataStore.instance.SetValue<string>("LoadingScreen.LoadingTip", TextManager.Text(LoadingTips[TipIndex]));
		}
		TipTimer = TipDisplayTime;
		// Cycles 0 to 4, giving key suffixes Tip1 to Tip5. For example, prefab name "X" with
		// BotTipIndex 2 looks up "XTip3".
		BotTipIndex++;
		if (BotTipIndex > 4)
		{
			BotTipIndex = 0;
		}
		if (m_botPrefab != null)
		{
			string botTip = LocalizationTable.Localize(m_botPrefabName + "Tip" + (BotTipIndex + 1).ToString());
			// A bot-specific tip replaces the general tip just written, but only when the lookup
			// returns a string.
			if (botTip != null)
			{
				TUUIDataStore.instance.SetValue<string>("LoadingScreen.LoadingTip", botTip);
			}
		}
	}

	private void LoadLevelProgressChanged(float progress)
	{
		TUUIDataStore.instance.SetValue<float>("LoadingScreen.Progress", progress);
		// The cast truncates, so 0.456 gives 45, published as "45%".
		int percentage = (int)(progress * 100f);
		TUUIDataStore.instance.SetValue<string>("LoadingScreen.ProgressPercentage", percentage.ToString() + "%");
	}

	public static void SetSelectedFaction(Faction faction)
	{
		m_SelectedFaction = faction;
	}

	public static void SetLoadingScreenFaction(Faction faction)
	{
		// Exactly one of the three flags ends true. Any faction other than the two named ones sets
		// UnknownFaction.
		bool isDecepticon = faction == Faction.DECEPTICON;
		TUUIDataStore.instance.SetValue<bool>("LoadingScreen.IsDecepticon", isDecepticon);
		bool isAutobot = faction == Faction.AUTOBOT;
		TUUIDataStore.instance.SetValue<bool>("LoadingScreen.IsAutobot", isAutobot);
		bool isUnknown = !isDecepticon && !isAutobot;
		TUUIDataStore.instance.SetValue<bool>("LoadingScreen.UnknownFaction", isUnknown);
	}

	/// <summary>
	/// Stores the bot for the next OnEnable, but publishes the faction flags and bot name at once.
	/// </summary>
	public static void SetLoadingScreenBot(string _botPrefabName, GameObject _botPrefab, BotRigType _botRig, Faction _faction, string _botName, TintData tint)
	{
		m_botPrefab = _botPrefab;
		m_BotRig = _botRig;
		m_botPrefabName = _botPrefabName;
		m_tintData = tint;
		SetLoadingScreenFaction(_faction);
		TUUIDataStore.instance.SetValue<string>("LoadingScreen.BotName", _botName);
	}

	private void LoadLevelDestinationChanged(IGameMode gameMode)
	{
		// A null game mode leaves both IDs and the zone name unchanged.
		if (gameMode != null)
		{
			// Current is shifted into last before the update, so OverrideAnimatedLoadingScreen
			// sees the from/to pair of the latest transition.
			m_LastGameModeID = m_CurrentGameModeID;
			m_CurrentGameModeID = gameMode.GameModeId;
			string zoneName = TextManager.Text(gameMode.map.mapNameTextId);
			TUUIDataStore.instance.SetValue<string>("LoadingScreen.ZoneName", zoneName);
		}
	}

	public void SpawnBot()
	{
		// Any earlier instance is destroyed first, so the field tracks a single spawned bot.
		if (m_SpawnedBot != null)
		{
			Destroy(m_SpawnedBot.gameObject);
			m_SpawnedBot = null;
		}
		m_SpawnedBot = Instantiate(m_botPrefab) as GameObject;
		UIBotNew bot = null;
		if (m_SpawnedBot != null)
		{
			m_SpawnedBot.name = "_SpawnedBot";
			bot = m_SpawnedBot.GetComponent<UIBotNew>();
		}
		if (bot != null)
		{
			bot.Initialise(0, false, false);
			bot.ForcePlayAnim("Generic_LoadingScreenIdle", 0f);
			// RigA and any other rig value use positioner A. Only RigB and RigC pick their own
			// positioners.
			GameObject positioner = m_BotPositionerA;
			if (m_BotRig == BotRigType.RigB)
			{
				positioner = m_BotPositionerB;
			}
			if (m_BotRig == BotRigType.RigC)
			{
				positioner = m_BotPositionerC;
			}
			AssignBotToCamera(positioner, m_SpawnedBot.transform, m_botCamera);
			// Tint is applied only when SetLoadingScreenBot supplied non-null tint data.
			if (m_tintData != null)
			{
				bot.SetTint(m_tintData.GetColourA(), m_tintData.GetColourB());
			}
		}
	}

	private void AssignBotToCamera(GameObject positioner, Transform botTransform, Camera botCamera)
	{
		// Without a camera, the bot is left unparented at its spawned transform.
		if (botCamera != null)
		{
			GameObjectExtensions.SetLayerRecursive(botTransform.gameObject, positioner.gameObject.layer);
			// Parenting and then zeroing local position and setting unit scale places the bot
			// exactly on the positioner.
			botTransform.parent = positioner.transform;
			botTransform.localPosition = new Vector3(0f, 0f, 0f);
			botTransform.Rotate(0f, 0f, 0f);
			botTransform.localScale = Vector3.one;
			// The positioner, bot and camera hierarchies all end on the GUI3D layer.
			GameObjectExtensions.SetLayerRecursive(positioner.gameObject, Layers.GUI3DIndex);
			GameObjectExtensions.SetLayerRecursive(botTransform.gameObject, Layers.GUI3DIndex);
			GameObjectExtensions.SetLayerRecursive(botCamera.gameObject, Layers.GUI3DIndex);
		}
	}

	private void OverrideAnimatedLoadingScreen()
	{
		// This only clears the animated flag. It never sets it.
		bool disableAnimation = false;
		// The static screen is used for three cases: hangar to hangar, hangar to either inner
		// base, and a faction's inner base to its free-roam exterior or back.
		if (m_LastGameModeID == WelreLia.GameModeId.Hangar)
		{
			if (m_CurrentGameModeID == WelreLia.GameModeId.Hangar)
			{
				disableAnimation = true;
			}
			if (m_CurrentGameModeID == WelreLia.GameModeId.Autobot_Interior_InnerBase)
			{
				disableAnimation = true;
			}
			if (m_CurrentGameModeID == WelreLia.GameModeId.Decepticon_Interior_InnerBase)
			{
				disableAnimation = true;
			}
		}
		if (m_LastGameModeID == WelreLia.GameModeId.Autobot_Interior_InnerBase && m_CurrentGameModeID == WelreLia.GameModeId.Autobot_Exterior_FreeRoam)
		{
			disableAnimation = true;
		}
		if (m_LastGameModeID == WelreLia.GameModeId.Autobot_Exterior_FreeRoam && m_CurrentGameModeID == WelreLia.GameModeId.Autobot_Interior_InnerBase)
		{
			disableAnimation = true;
		}
		if (m_LastGameModeID == WelreLia.GameModeId.Decepticon_Interior_InnerBase && m_CurrentGameModeID == WelreLia.GameModeId.Decepticon_Exterior_FreeRoam)
		{
			disableAnimation = true;
		}
		if (m_LastGameModeID == WelreLia.GameModeId.Decepticon_Exterior_FreeRoam && m_CurrentGameModeID == WelreLia.GameModeId.Decepticon_Interior_InnerBase)
		{
			disableAnimation = true;
		}
		if (disableAnimation)
		{
			m_bAnimatedLoadingScreen = false;
		}
	}
}

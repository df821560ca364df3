/*
 * A Unity component, created once on a persistent host object, that adds the mod's other client
 * components and then drives per-frame ticks, hotkeys and a throttled match check. Update runs the
 * shared ticks in a fixed order, then handles the F9 diagnostics dump, the configurable hangar
 * toggle, the F8 manual unblock, a few early attempts to raise the game's log level, and finally
 * OnceASecond. OnceASecond waits until the server link says whether the match is server-run, then
 * refreshes the scorebar, closes the waiting screen, opens spawn barriers and forces a local
 * start, each behind a config flag. Static fields keep per-level caches and counters that reset
 * when the loaded level name changes, and most game internals are reached through reflection with
 * AnyInstance or Call.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace TFUMod
{
    // Client-side host object: it creates the other client components, runs
    // the once-a-second match checks and handles the F6 (hangar menu), F8
    // (close the waiting screen, open spawn barriers) and F9 (diagnostics) keys.
    public class ClientTools : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Binding flags used for every reflection lookup here, so non-public instance members of
        /// game types are found as well as public ones.
        /// </summary>
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// These three enum values are written as casts of their underlying integers and are
        /// referred to by these names everywhere below.
        /// </summary>
        private const InputToAction.InputContext PlayContext = (InputToAction.InputContext)1;
        private const Faction DecepticonFaction = (Faction)1;
        private const Logging.LogLevel VerboseLevel = (Logging.LogLevel)3;

        /// <summary>
        /// The single live component; Create checks it to stay idempotent and Run needs it to host
        /// coroutines.
        /// </summary>
        private static ClientTools instance;
        /// <summary>
        /// Time.time when OnceASecond next runs; it starts at 0, so the first Update runs the
        /// check.
        /// </summary>
        private float nextCheck;
        /// <summary>
        /// Set once AbilityDiagnostics finds a player, which stops the automatic dump; F9 still
        /// works afterwards.
        /// </summary>
        private bool diagDone;
        /// <summary>
        /// Static and never reset, so the "hangar key is off" message is logged at most once per
        /// session.
        /// </summary>
        private static bool hangarKeyTold;
        private static TUUIScorebarTDM scorebar;
        private static string scorebarLevel;
        /// <summary>
        /// Counts scorebar searches on the current level so that FindObjectOfType is not repeated
        /// forever on maps without one.
        /// </summary>
        private static int scorebarLooks;
        private static bool playingSet;
        /// <summary>
        /// Shared by RefreshScorebar and StartMatchLocally, so only the first three errors from
        /// both together are logged.
        /// </summary>
        private static int matchErrors;
        private static float nextBarrierScan;
        private static string barrierLevel;
        private static int emptyBarrierScans;
        private float nextLogLevel = 5f;
        private float diagAt = 30f;
        /// <summary>
        /// None means the configured key has not been parsed yet.
        /// </summary>
        private static KeyCode hangarKey = KeyCode.None;
        /// <summary>
        /// int.MinValue acts as a sentinel, so the first read of the kill limits always counts as a
        /// change.
        /// </summary>
        private static int lastMaxA = int.MinValue;
        private static int lastMaxD = int.MinValue;

        /// <summary>
        /// Starts the routine on the host component; before Create has run, the routine is silently
        /// dropped.
        /// </summary>
        internal static void Run(IEnumerator routine)
        {
            if (instance != null)
                instance.StartCoroutine(routine);
        }

        private void OnApplicationQuit()
        {
            CrashReports.Quit();
        }

        /// <summary>
        /// Looks the name up first as a parameterless method, then as a field, then as a property,
        /// and returns the first match's value. Array fields are flattened to a string, for example
        /// int[] {1, 2} becomes "[1 2 ]". A null object gives "(null)", no match gives "(no
        /// member)", and an exception becomes "(err message)", using the inner exception's message
        /// when there is one, so callers can log the result without guarding.
        /// </summary>
        internal static object Call(object o, string name)
        {
            if (o == null) return "(null)";
            try
            {
                Type type = o.GetType();
                MethodInfo method = type.GetMethod(name, AnyInstance, null, Type.EmptyTypes, null);
                if (method != null) return method.Invoke(o, null);
                FieldInfo field = type.GetField(name, AnyInstance);
                if (field != null)
                {
                    object value = field.GetValue(o);
                    Array array = value as Array;
                    if (array != null)
                    {
                        StringBuilder sb = new StringBuilder("[");
                        foreach (object item in array)
                            sb.Append(item).Append(' ');
                        return sb.Append(']').ToString();
                    }
                    return value;
                }
                PropertyInfo property = type.GetProperty(name, AnyInstance);
                if (property != null) return property.GetValue(o, null);
                return "(no member)";
            }
            catch (Exception e) { return "(err " + (e.InnerException ?? e).Message + ")"; }
        }

        /// <summary>
        /// Returns false when no PlayerControlClient exists yet, which lets Update retry later;
        /// otherwise it logs a single multi-line entry.
        /// </summary>
        private static bool AbilityDiagnostics()
        {
            PlayerControlClient player = (PlayerControlClient)UnityEngine.Object.FindObjectOfType(typeof(PlayerControlClient));
            if (player == null) return false;
            StringBuilder sb = new StringBuilder("ABILITY CHECK:");
            foreach (string name in new string[] { "EquipmentRestrictedByTier", "SpecialRestrictedByTier", "WaitingToStartGame", "GetInSpawnArea", "IsTransforming", "HasPressedTransform", "GetEquipmentDisabled", "GetBlockedFromPlay", "m_BlockWeaponEquipmentInput", "m_EquipmentCooldownStartTime", "IsDead", "IsRobot" })
                sb.Append("\n   ").Append(name).Append(" = ").Append(Call(player, name));
            // If the field is missing, Call returns a sentinel string, and the two lookups below
            // then report "(no member)" instead of throwing.
            object combatEffect = Call(player, "m_CombatEffect");
            sb.Append("\n   CombatEffect.EquipmentUseBlocked = ").Append(Call(combatEffect, "EquipmentUseBlocked"));
            sb.Append("\n   CombatEffect.InSpawnArea = ").Append(Call(combatEffect, "InSpawnArea"));
            // The as-cast turns a sentinel string into null, so Character.m_Tier is then logged as
            // "(null)".
            NetworkUserClientState state = Call(player, "m_NetworkUserClientState") as NetworkUserClientState;
            object character = state != null ? state.Character : null;
            sb.Append("\n   Character.m_Tier = ").Append(Call(character, "m_Tier"));
            object manager = null;
            // A failing Get leaves manager null. Call(null, "GameMode") then returns "(null)", and
            // looking up Tier on that string gives "(no member)".
            try { manager = GameModeManager.Get(); } catch { }
            sb.Append("\n   GameMode.Tier = ").Append(Call(Call(manager, "GameMode"), "Tier"));
            object modeClient = Call(player, "m_GameModeManagerClient");
            sb.Append("\n   GMC.IsStartingMatch = ").Append(Call(modeClient, "IsStartingMatch"))
              .Append(", IsWaitingForPlayers = ").Append(Call(modeClient, "IsWaitingForPlayers"))
              .Append(", TimeRemainingUntilStart = ").Append(Call(modeClient, "TimeRemainingUntilStart"))
              .Append(", IsRunning = ").Append(Call(modeClient, "IsRunning"));
            Log.Info(sb.ToString());
            return true;
        }

        /// <summary>
        /// Any exception is treated as the hangar being closed.
        /// </summary>
        private static bool SafeIsHangarOpen()
        {
            try { return IGameUI.IsHangarOpen(); }
            catch { return false; }
        }

        /// <summary>
        /// The map list is split on commas, trimmed and compared without case, and "*" allows every
        /// map. For example, level "autobot_interior" matches the default entry "Autobot_Interior".
        /// </summary>
        private static bool HangarKeyAllowed()
        {
            string level = Application.loadedLevelName ?? "";
            foreach (string entry in Config.Get("HangarKeyMaps", "Autobot_Interior, Decepticon_Interior, Decepticon_Exterior, Autobot_Exterior_Tutorial, Autobot_Exterior").Split(','))
            {
                string map = entry.Trim();
                if (map == "*" || string.Equals(map, level, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            if (!hangarKeyTold)
            {
                hangarKeyTold = true;
                Log.Info("Hangar key is off on " + level + " (bots can be changed in the bases and free roam)");
            }
            return false;
        }

        /// <summary>
        /// The key is parsed once, without case; a value that is not a KeyCode name falls back to
        /// F6.
        /// </summary>
        private static KeyCode HangarKey()
        {
            if (hangarKey == KeyCode.None)
            {
                try { hangarKey = (KeyCode)Enum.Parse(typeof(KeyCode), Config.Get("HangarMenuKey", "F6"), true); }
                catch { hangarKey = KeyCode.F6; }
            }
            return hangarKey;
        }

        /// <summary>
        /// Does nothing when a host already exists. Unity runs Awake during AddComponent, so the
        /// components start in the order they are added here, on a host that survives level loads.
        /// </summary>
        public static void Create()
        {
            if (instance != null) return;
            GameObject host = new GameObject("TFUClientTools");
            DontDestroyOnLoad(host);
            instance = host.AddComponent<ClientTools>();
            host.AddComponent<EnergonFxWatcher>();
            host.AddComponent<GarageSpots>();
            ClientUpdate.Begin(host);
            host.AddComponent<ServerSettings>();
            host.AddComponent<GameModeExtrasWatcher>();
            host.AddComponent<MapFixups>();
            host.AddComponent<CoordsOverlay>();
            host.AddComponent<VideoSettings>();
            host.AddComponent<Teleport>();
            host.AddComponent<MissionMarkers>();
            host.AddComponent<MemoryCleanup>();
            ProxySupport.RegisterCodecs();
        }

        /// <summary>
        /// The ticks run first in a fixed order, and the key handling and timed work follow.
        /// </summary>
        private void Update()
        {
            HitchWatch.Frame();
            HitchWatch.Timed("ProxyTransformFix", new Action(ProxyTransformFix.Tick));
            ProxyTransformFix.DriveFrozen();
            HitchWatch.Timed("ChatModIcon", new Action(ChatModIcon.Tick));
            HitchWatch.Timed("GameWindow", new Action(GameWindow.Tick));
            FreezeWatch.Beat();
            HitchWatch.Timed("StaleHandlers", new Action(StaleHandlers.Tick));
            HitchWatch.Timed("CameraPoints", new Action(CameraPoints.Tick));
            HitchWatch.Timed("SharedDeposits", new Action(SharedDeposits.Tick));
            CrashReports.Tick();

            bool diagKey = Input.GetKeyDown(KeyCode.F9);
            // F9 dumps at any time. Without F9, the dump is tried from 30 s on and retried every
            // 15 s until a player exists, for example at 30.1 s with no player the next try is at
            // 45.1 s. A successful F9 dump also ends the automatic tries.
            if (diagKey || !diagDone && Time.time > diagAt)
            {
                if (!diagKey) diagAt = Time.time + 15f;
                if (AbilityDiagnostics()) diagDone = true;
            }

            // On maps not in the list the key can still close an already open hangar. The ||
            // short-circuits, so the hangar state is only queried when the map is not allowed.
            if (Input.GetKeyDown(HangarKey()) && (HangarKeyAllowed() || SafeIsHangarOpen()))
            {
                try
                {
                    if (IGameUI.IsHangarOpen())
                    {
                        IGameUI.CloseHangar();
                        // Input is put back in the play context after closing; opening leaves the
                        // context to the hangar UI.
                        InputManager.SetContext(PlayContext);
                        Log.Info("Hangar menu closed");
                    }
                    else
                    {
                        IGameUI.OpenHangar();
                        Log.Info("Hangar menu opened (Barracks = bot selection)");
                    }
                }
                catch (Exception e) { Log.Error("hangar menu", e); }
            }

            // CoordsOverlay's default log key is also F8, so outside server matches one press does
            // both.
            if (Input.GetKeyDown(KeyCode.F8) && !ClientLink.ServerMatch)
            {
                CloseWaitingScreen(true);
                OpenSpawnBarriers(true);
            }

            // Runs at 5, 25, 45, 65, 85 and 105 s, six attempts, because nextLogLevel reaches 125
            // and stops the condition. An exception sets it to 999 and ends the attempts.
            if (Time.time >= nextLogLevel && nextLogLevel < 120f)
            {
                nextLogLevel += 20f;
                if (Config.GetBool("VerboseGameLog", true))
                {
                    try
                    {
                        Logging.Logger.TrySetGlobalLevel(typeof(GameLog), VerboseLevel);
                        Logging.Logger.TrySetGlobalLevel(typeof(GameEngineLog), VerboseLevel);
                    }
                    catch (Exception e)
                    {
                        Log.Error("log level", e);
                        nextLogLevel = 999f;
                    }
                }
            }

            if (Time.time >= nextCheck)
            {
                // The next run is scheduled before the timed call, so an exception in it cannot
                // make it run every frame.
                nextCheck = Time.time + 1f;
                HitchWatch.Timed("ClientTools 1s check", new Action(OnceASecond));
            }
        }

        /// <summary>
        /// ClientLink.Attach is called every second. While ServerMatchKnown is false, nothing is
        /// done until ServerMatchWaitSeconds (default 10) have passed since AttachedAt.
        /// </summary>
        private void OnceASecond()
        {
            ClientLink.Attach();
            if (!ClientLink.ServerMatchKnown && Time.time - ClientLink.AttachedAt < Config.GetFloat("ServerMatchWaitSeconds", 10f))
                return;
            bool serverMatch = ClientLink.ServerMatch;
            // Local games count as started at once; server matches wait for MatchStarted.
            bool started = !serverMatch || ClientLink.MatchStarted();
            if (serverMatch)
                RefreshScorebar();
            // The waiting screen is left open when the server runs its own ready-up.
            if (Config.GetBool("AutoCloseMatchWaitScreen", true) && started && !ClientLink.ServerReadyUp)
                CloseWaitingScreen(false);
            if (Config.GetBool("OpenSpawnBarriers", true) && started)
                OpenSpawnBarriers(false);
            if (Config.GetBool("StartMatchImmediately", true) && !serverMatch)
                StartMatchLocally();
        }

        /// <summary>
        /// The cache is reset on each level change. The scorebar is searched for at most 31 times
        /// per level, because scorebarLooks goes 0..30 before the &gt; 30 test returns.
        /// </summary>
        private static void RefreshScorebar()
        {
            try
            {
                string level = Application.loadedLevelName ?? "";
                if (level != scorebarLevel)
                {
                    scorebarLevel = level;
                    scorebar = null;
                    scorebarLooks = 0;
                    lastMaxA = lastMaxD = int.MinValue;
                }
                if (scorebar == null)
                {
                    if (scorebarLooks++ > 30) return;
                    scorebar = (TUUIScorebarTDM)UnityEngine.Object.FindObjectOfType(typeof(TUUIScorebarTDM));
                    if (scorebar == null) return;
                }
                int maxA = IGameUI.GetAutobotKillsMax();
                int maxD = IGameUI.GetDecepticonKillsMax();
                // The non-public Start is re-invoked only when a kill limit changes and at least
                // one limit is positive. The limits are stored before the zero test, so a 0/0
                // reading is not acted on again.
                if (maxA == lastMaxA && maxD == lastMaxD) return;
                lastMaxA = maxA;
                lastMaxD = maxD;
                if (maxA <= 0 && maxD <= 0) return;
                MethodInfo start = typeof(TUUIScorebarTDM).GetMethod("Start", AnyInstance);
                if (start != null)
                    start.Invoke(scorebar, null);
            }
            catch (Exception e)
            {
                if (matchErrors++ < 3) Log.Error("scorebar", e);
            }
        }

        /// <summary>
        /// Each timer's positive m_startDelayLeft is read as a double and set to 0. The local
        /// player is then either added to their faction's list or, once listed, given that
        /// faction's player state, through reflection.
        /// </summary>
        private static void StartMatchLocally()
        {
            try
            {
                FieldInfo delayField = typeof(GameModeRuleTimer).GetField("m_startDelayLeft", AnyInstance);
                foreach (UnityEngine.Object timer in UnityEngine.Object.FindObjectsOfType(typeof(GameModeRuleTimer)))
                {
                    if (delayField != null && (double)delayField.GetValue(timer) > 0d)
                    {
                        delayField.SetValue(timer, 0d);
                        Log.Info("Match countdown skipped (start delay set to 0)");
                    }
                }
                GameModePlayerStatus status = (GameModePlayerStatus)UnityEngine.Object.FindObjectOfType(typeof(GameModePlayerStatus));
                NetworkUserClient user = (NetworkUserClient)UnityEngine.Object.FindObjectOfType(typeof(NetworkUserClient));
                if (status == null || user == null) return;
                uLink.NetworkView view = uLink.NetworkView.Get(user);
                NetworkUserClientState state = user.GetComponent<NetworkUserClientState>();
                if (view == null || state == null || state.Character == null) return;
                bool decepticon = state.Character.faction == DecepticonFaction;
                bool listed = status.IsPlayerInLists(view.viewID);
                string methodName = listed
                    ? (decepticon ? "DecepticonPlayerState" : "AutobotPlayerState")
                    : (decepticon ? "AddToDecepticons" : "AddToAutobots");
                MethodInfo method = typeof(GameModePlayerStatus).GetMethod(methodName, AnyInstance);
                if (method == null) return;
                // After an Add call, playingSet stays false. On the next second the player is
                // listed, so the state method runs once and playingSet becomes true, and no
                // further calls follow.
                if (!listed || !playingSet)
                {
                    method.Invoke(status, new object[] { view.viewID, 24u, 0f });
                    if (!listed)
                        Log.Info("Added you to the " + (decepticon ? "Decepticon" : "Autobot") + " team list as playing");
                    playingSet = listed;
                }
            }
            catch (Exception e)
            {
                if (matchErrors++ < 3) Log.Error("StartMatchLocally", e);
            }
        }

        /// <summary>
        /// Manual calls skip the scan timer and leave the back-off unchanged.
        /// </summary>
        private static void OpenSpawnBarriers(bool manual)
        {
            try
            {
                string level = Application.loadedLevelName ?? "";
                // A new level clears the back-off, so the first automatic call there scans at
                // once.
                if (level != barrierLevel)
                {
                    barrierLevel = level;
                    nextBarrierScan = 0f;
                    emptyBarrierScans = 0;
                }
                if (!manual && Time.time < nextBarrierScan) return;
                UnityEngine.Object[] triggers = UnityEngine.Object.FindObjectsOfType(typeof(SpawnAreaExitTrigger));
                int opened = 0;
                foreach (SpawnAreaExitTrigger trigger in triggers)
                {
                    // Triggers that are already disabled are skipped and are not counted in
                    // opened.
                    if (!trigger.enabled) continue;
                    trigger.enabled = false;
                    MethodInfo visual = typeof(SpawnAreaExitTrigger).GetMethod("ChangeShieldVisualState", AnyInstance);
                    if (visual != null)
                        visual.Invoke(trigger, new object[] { false });
                    if (trigger.m_ForceFields != null)
                    {
                        foreach (BoxCollider field in trigger.m_ForceFields)
                            if (field != null) field.enabled = false;
                    }
                    opened++;
                }
                // The layer-collision ignores are applied on every call, even when no trigger was
                // found.
                Physics.IgnoreLayerCollision(Layers.AutobotPlayersIndex, Layers.AutobotBarrierIndex, true);
                Physics.IgnoreLayerCollision(Layers.DecepticonPlayersIndex, Layers.DecepticonBarrierIndex, true);
                // Empty automatic scans back off: the first and second wait 10 s, the third and
                // later ones 120 s. After a scan that opened something, nextBarrierScan is
                // unchanged, so the next second scans again.
                if (opened == 0 && !manual)
                    nextBarrierScan = Time.time + (++emptyBarrierScans < 3 ? 10f : 120f);
                // Old-style walls are only processed when something opened or on F8.
                int walls = opened > 0 || manual ? SpawnBarriers.OpenOldWalls() : 0;
                if (opened > 0 || manual)
                    Log.Info("Opened " + opened + " spawn barrier(s)" + (walls > 0 ? " and " + walls + " old-style shield wall(s)" : "") + (manual ? " (F8)" : ""));
            }
            catch (Exception e) { Log.Error("OpenSpawnBarriers", e); }
        }

        private static void CloseWaitingScreen(bool manual)
        {
            try
            {
                TUUIRoot root = TUUIRoot.instance;
                // When the waiting scene is not open, F8 still restores the play input context.
                if (root == null || !root.IsSceneOpened("UIPlayerWaiting", true))
                {
                    if (manual) InputManager.SetContext(PlayContext);
                    return;
                }
                // The scene is closed through an event, and play input is set afterwards.
                EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPlayerWaiting", false), true);
                InputManager.SetContext(PlayContext);
                Log.Info("Closed the match waiting screen" + (manual ? " (F8)" : " (auto)"));
            }
            catch (Exception e) { Log.Error("CloseWaitingScreen", e); }
        }
    }
}

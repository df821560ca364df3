/*
 * Runs on the locally owned bot and reports its state to the server over uLink RPCs: equipment
 * module ids, cooldowns, passives, combat stats, free tints, ability specs, the weapon's ready
 * state and the view ids of the match objects. Attach adds the component once. After that, each
 * frame of Update samples the weapon and watches for respawns. Once a second it sends the clock,
 * does the one-shot sends, and then rechecks details through SendDetails for 90 seconds. Server
 * RPCs set public static flags (ServerMatch, ServerReadyUp, Flying), and LateUpdate reads Flying
 * to steer vertical speed. Game data is mostly read through reflection, with the lookups cached in
 * static fields after the first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

namespace TFUMod
{
    // Sits on the local player's own bot and keeps the server informed: ability modules,
    // cooldowns, passives, combat stats, free resprays, the weapon state and the view ids of
    // the match objects. It also takes the server's RPCs for the match flags, the mining bar,
    // the scoreboard and flying, and switches the damage sound effects off when the bot spawns.
    public class ClientLink : MonoBehaviour
    {
        /// <summary>
        /// Set after ModulesCsv first returns a value and that batch has gone out. Nothing on this
        /// instance clears it again, so the modules are sent once per component.
        /// </summary>
        private bool sentModules;
        /// <summary>
        /// Stays false, and SceneViews is retried every second, until at least one match object
        /// with a positive view id is found.
        /// </summary>
        private bool sentViews;
        /// <summary>
        /// Time.time gate for the once-per-second part of Update.
        /// </summary>
        private float next;
        /// <summary>
        /// Static and shared by all instances. Each catch increments it and logs only while it is
        /// below that catch's cap (3 or 6), so a failure that repeats every frame logs just a few
        /// times.
        /// </summary>
        private static int errors;

        // -- match flags from the server --
        public static bool ServerMatch;     // server runs the match: countdown, clock, standings
        /// <summary>
        /// Tells "the server said no match" apart from "not heard yet". Attach clears it and
        /// TFUServerMatch sets it.
        /// </summary>
        public static bool ServerMatchKnown; // we've heard from the server at all
        /// <summary>
        /// Static, set by Attach. The instance field attachedAt is separate: it marks when the
        /// modules were sent and drives the recheck window.
        /// </summary>
        public static float AttachedAt;     // when the link was added to this bot

        /// <summary>
        /// Cached match timer. It stays cached until the loaded level name differs from timerLevel.
        /// </summary>
        private static GameModeRuleTimer timer;
        private static string timerLevel;
        /// <summary>
        /// Time.time before which MatchStarted does not search the scene again for a missing timer.
        /// </summary>
        private static float nextTimerLook;

        // Whether the level's match timer has run out its start delay. The timer is looked up
        // again at most every 15 seconds; without one the match counts as started.
        public static bool MatchStarted()
        {
            // A null level name is treated as empty, so the comparison below never sees null.
            string lv = Application.loadedLevelName ?? "";
            // Setting nextTimerLook to 0 on a level change lets the search below run at once in
            // the new level.
            if (lv != timerLevel) { timerLevel = lv; timer = null; nextTimerLook = 0; }
            // Searches only while no timer is cached. For example, a failed search at t=3 means
            // the next one happens at t=18 or later. Once found, the timer is reused until the
            // level changes.
            if (timer == null && Time.time >= nextTimerLook)
            {
                nextTimerLook = Time.time + 15;
                timer = (GameModeRuleTimer)FindObjectOfType(typeof(GameModeRuleTimer));
            }
            // True both when no timer exists and when its remaining start delay is zero or
            // negative.
            return timer == null || timer.GetStartDelayLeft() <= 0;
        }

        // -- damage sound effects, switched off on spawn and respawn --
        private bool wasDead;
        /// <summary>
        /// Limits CheckRespawn to one real check per 0.25 seconds.
        /// </summary>
        private float nextDeadCheck;
        /// <summary>
        /// The AudioManager.PostEvent overload found by ResetDamageAudio. While it is still null,
        /// the method search is repeated on every call.
        /// </summary>
        private static System.Reflection.MethodInfo postEvent;
        /// <summary>
        /// Caps the info log line to the first three resets.
        /// </summary>
        private static int audioResets;

        // ---------- weapon state ----------
        // The last ready state of the current weapon is sent to the server at every
        // armed->waiting edge, aged by the time since it was read.
        private WeaponControlClient wcc;
        /// <summary>
        /// Previous frame's waiting flag. TrackWeapon compares against it to catch the
        /// armed-&gt;waiting edge.
        /// </summary>
        private bool wWasWaiting;
        /// <summary>
        /// True while the w* fields hold a snapshot that has not been sent. Cleared after sending
        /// and when there is no current weapon.
        /// </summary>
        private bool wHave;
        /// <summary>
        /// Index, fire type and state of the sampled weapon. The state's meaning depends on the
        /// fire type.
        /// </summary>
        private int wIdx, wFire, wState;
        /// <summary>
        /// Ammo or heat value, seconds since the last attack at sampling time, and the weapon's
        /// reload time.
        /// </summary>
        private float wValue, wAge, wReload;
        /// <summary>
        /// Time.time of the snapshot. At send time the age is increased by how long ago this was.
        /// </summary>
        private float wAt;

        /// <summary>
        /// Compared with WeaponData.m_FireType after it is converted to int.
        /// </summary>
        private const int FireBullet = 0, FireEnergon = 1, FirePulse = 2;
        /// <summary>
        /// Heat state at or above which TrackWeapon sends the starting heat factor.
        /// </summary>
        private const int HeatStateOverheated = 2;

        /// <summary>
        /// Reflection handles into the weapon classes. They are looked up once per process, and any
        /// of them may stay null if the game has no such member.
        /// </summary>
        private static System.Reflection.FieldInfo wAmmo, wAmmoState, wHeatState, wChargeState,
            wHeat, wHeatStart, wLastAttack, wWaiting, wData, wDataFire, wDataReload;
        private static System.Reflection.PropertyInfo wIndex;
        /// <summary>
        /// Set before the lookups run, so a lookup that throws is not tried again.
        /// </summary>
        private static bool wFieldsLooked;

        // The match objects whose view ids the server is told.
        private static readonly string[] MatchObjects = { "GameModeRuleTimer", "GameModePlayerStatus", "GameModeManagerClient", "GameModeRuleTickets" };

        // Adds the link to the local player's own bot, once, and resets the server's flags.
        public static void Attach()
        {
            // Any failure here is logged (at most three times across the class) and the bot stays
            // without a link; a later Attach call can try again.
            try
            {
                GameObject local = null;
                // Reading localPlayer has its own try, so an exception there just leaves local
                // null.
                try { local = PlayerControlClient.localPlayer; } catch { }
                PlayerControlClient pc = local != null ? local.GetComponent<PlayerControlClient>() : null;
                if (pc != null)
                {
                    uLink.NetworkView nv = uLink.NetworkView.Get(pc);
                    // Only a view owned by this client qualifies, and only when no ClientLink is
                    // present yet, so repeated Attach calls on the same bot add nothing.
                    if (nv != null && nv.isMine && pc.GetComponent<ClientLink>() == null)
                    {
                        // Adding the component makes Unity call its Start and, each frame, its
                        // Update and LateUpdate.
                        pc.gameObject.AddComponent<ClientLink>();
                        // The server flags from an earlier bot or match are cleared until the
                        // server sends them again for this one.
                        ServerMatch = false;
                        ServerMatchKnown = false;
                        ServerReadyUp = false;
                        AttachedAt = Time.time;
                        // Players collide with their team's barriers.
                        Physics.IgnoreLayerCollision(Layers.AutobotPlayersIndex, Layers.AutobotBarrierIndex, false);
                        // The same barrier collision setting as above, for the Decepticon layers.
                        Physics.IgnoreLayerCollision(Layers.DecepticonPlayersIndex, Layers.DecepticonBarrierIndex, false);
                        // Runs only in this branch, so once for each bot that receives a link.
                        AfterDeploy();

                        // Called after the deploy cleanup, once per attachment.
                        HangarTerminal.ClientSetup();
                    }
                }
            }
            catch (Exception e) { if (errors++ < 3) Log.Error("ClientLink.Attach", e); }
        }

        // Closes the hangar and the garage scenes still open from the deploy flow, and ends
        // the deploy.
        private static void AfterDeploy()
        {
            try
            {
                // The hangar is closed only if it is open.
                if (IGameUI.IsHangarOpen()) IGameUI.CloseHangar();
                // Each of the two scenes is closed through a dispatched close event, and only if
                // TUUIRoot reports it as opened.
                foreach (string sc in new[] { "UIGarage", "UIBackground" })
                    if (TUUIRoot.instance != null && TUUIRoot.instance.IsSceneOpened(sc, true))
                        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(sc, false), true);

                // The local user object carries the UserTransferClient whose deploy is ended. With
                // no user or no component, the deploy is left as is.
                GameObject me = IGameUI.GetLocalUser();
                UserTransferClient utc = me != null ? me.GetComponent<UserTransferClient>() : null;
                if (utc != null) utc.EndDeploying();
            }
            catch (Exception e) { if (errors++ < 3) Log.Error("after deploy", e); }
        }

        /// <summary>
        /// Start runs once per new bot, including a bot created after a reconnect or redeploy.
        /// </summary>
        private void Start()
        {
            ResetDamageAudio("new bot");
            // Flying from a previous bot does not carry over. The server has to send TFUFly again.
            Flying = false;
        }

        /// <summary>
        /// Watches the bot's dead flag and resets the damage sound effects on the dead-&gt;alive
        /// edge.
        /// </summary>
        private void CheckRespawn()
        {
            if (Time.time < nextDeadCheck) return;
            nextDeadCheck = Time.time + 0.25f;
            PlayerControlClient pc = GetComponent<PlayerControlClient>();
            if (pc == null) return;
            // IsDead is called through ClientTools.Call. Any result that is not a bool counts as
            // alive.
            object d = ClientTools.Call(pc, "IsDead");
            bool dead = d is bool && (bool)d;
            // Only the falling edge triggers a reset. Staying alive or staying dead does nothing.
            if (wasDead && !dead) ResetDamageAudio("respawned");
            wasDead = dead;
        }

        // Posts the audio events that switch off the low-health bit crusher and the
        // health low-pass filter.
        public static void ResetDamageAudio(string why)
        {
            try
            {
                // Looks for a public static PostEvent with three parameters: a string first and a
                // GameObject third. The middle parameter's type is taken as found.
                if (postEvent == null)
                    foreach (MethodInfo m in typeof(AudioManager).GetMethods(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (m.Name != "PostEvent") continue;
                        ParameterInfo[] p = m.GetParameters();
                        if (p.Length == 3 && p[0].ParameterType == typeof(string) && p[2].ParameterType == typeof(GameObject))
                        { postEvent = m; break; }
                    }
                // Without a matching overload nothing is posted, and the next call searches again.
                if (postEvent == null) return;
                Type ot = postEvent.GetParameters()[1].ParameterType;
                // The options argument is the default instance of a value type. For a reference
                // type it is null.
                object options = ot.IsValueType ? Activator.CreateInstance(ot) : null;
                GameObject where = null;
                // The events are posted on the local player object, or with a null GameObject if
                // that cannot be read.
                try { where = PlayerControlClient.localPlayer; } catch { }
                // Both events are posted in this order on every call.
                foreach (string ev in new[] { "DSP/BitCrusher/DeathDeactivate", "DSP/FilterLowpass/Health75Up" })
                    postEvent.Invoke(null, new object[] { ev, options, where });
                if (audioResets++ < 3) Log.Info("Damage sound effects switched off (" + why + ")");
            }
            catch (Exception e) { if (errors++ < 6) Log.Error("damage audio reset", e); }
        }

        /// <summary>
        /// Keeps the latest ready state of the current weapon while it is armed, and sends it once
        /// when the weapon starts waiting to restore its state.
        /// </summary>
        private void TrackWeapon()
        {
            try
            {
                // The client weapon component is searched on this object and then its children.
                // Once found, it is cached for the life of the component.
                if (wcc == null) wcc = GetComponent<WeaponControlClient>() ?? GetComponentInChildren<WeaponControlClient>();
                if (wcc == null) return;
                if (!wFieldsLooked)
                {
                    wFieldsLooked = true;
                    Type gw = typeof(WeaponControlClient);
                    // Every field is searched with both public and non-public visibility.
                    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
                    wAmmo = gw.GetField("m_AmmoInClip", Any);
                    wAmmoState = gw.GetField("m_AmmoState", Any);
                    wHeatState = gw.GetField("m_OverheatState", Any);
                    wChargeState = gw.GetField("m_ChargeState", Any);
                    wHeat = gw.GetField("m_CurrentOverheatChargeFactor", Any);
                    wHeatStart = gw.GetField("m_StartingOverheatChargeFactor", Any);
                    wLastAttack = gw.GetField("m_LastAttackTime", Any);
                    wWaiting = gw.GetField("m_WaitingForRestoreWeaponState", Any);
                    // Current weapon data and index are declared on WeaponControl but read from
                    // wcc, so wcc has to be a WeaponControl.
                    wData = typeof(WeaponControl).GetField("m_CurrentWeaponData", Any);
                    wIndex = typeof(WeaponControl).GetProperty("m_CurrentWeaponIndex", Any);
                    wDataFire = typeof(WeaponData).GetField("m_FireType", Any);
                    wDataReload = typeof(WeaponData).GetField("m_ReloadTime", Any);
                }
                // These five are required. If any is missing, tracking stops here every frame and
                // nothing is ever sent.
                if (wWaiting == null || wIndex == null || wData == null || wDataFire == null || wLastAttack == null) return;
                // The game's flag for waiting to restore the weapon state.
                bool waiting = (bool)wWaiting.GetValue(wcc);
                // The armed->waiting edge: send the last ready state.
                if (waiting && !wWasWaiting && wHave)
                {
                    // Example: a snapshot taken at t=10.00 with an age of 1.5, sent at t=10.02,
                    // goes out with an age of 1.52.
                    uLink.NetworkView nv = uLink.NetworkView.Get(this);
                    if (nv != null)
                        nv.RPC("TFUWeaponState", uLink.RPCMode.Server,
                            wIdx, wFire, wState, wValue, (wAge + (Time.time - wAt)), wReload);
                    // The snapshot is used once. A new one is only taken after the weapon is armed
                    // again.
                    wHave = false;
                }
                wWasWaiting = waiting;
                // Nothing is sampled while waiting, so the value sent on the edge is the last one
                // from before waiting began.
                if (waiting) return;
                int idx = (int)wIndex.GetValue(wcc, null);
                object d = wData.GetValue(wcc);
                // A negative index or missing weapon data drops any held snapshot.
                if (idx < 0 || d == null) { wHave = false; return; }
                // The fire type is converted to an int so it can be compared with the constants
                // above.
                int fire = Convert.ToInt32(wDataFire.GetValue(d));
                // Unknown fire types, and missing fields, send state 0 and value 0.
                int state = 0;
                float value = 0;
                // Bullet weapons send the ammo state and the rounds left in the clip.
                if (fire == FireBullet && wAmmoState != null && wAmmo != null)
                { state = Convert.ToInt32(wAmmoState.GetValue(wcc)); value = Convert.ToSingle(wAmmo.GetValue(wcc)); }
                // From the overheated state on, the starting heat factor is sent instead of the current one.
                else if (fire == FireEnergon && wHeatState != null && wHeat != null)
                { state = Convert.ToInt32(wHeatState.GetValue(wcc)); value = Convert.ToSingle((state >= HeatStateOverheated && wHeatStart != null ? wHeatStart : wHeat).GetValue(wcc)); }
                else if (fire == FirePulse && wChargeState != null)
                { state = Convert.ToInt32(wChargeState.GetValue(wcc)); }
                // All snapshot fields are replaced together each armed frame, so the snapshot is
                // always from a single frame.
                wIdx = idx; wFire = fire; wState = state; wValue = value;
                // Seconds between the last attack and this sample. For example, a last attack at
                // t=7.2 sampled at t=9.0 gives 1.8.
                wAge = Time.time - (float)wLastAttack.GetValue(wcc);
                wReload = wDataReload != null ? Convert.ToSingle(wDataReload.GetValue(d)) : 0;
                wAt = Time.time;
                // Marks the snapshot as ready for the next armed->waiting edge.
                wHave = true;
            }
            catch (Exception e) { if (errors++ < 3) Log.Error("weapon state", e); }
        }

        /// <summary>
        /// Weapon tracking and the respawn check run every frame. Everything after the gate runs at
        /// most once a second.
        /// </summary>
        private void Update()
        {
            TrackWeapon();
            CheckRespawn();
            if (Time.time < next) return;
            next = Time.time + 1f;
            try
            {
                uLink.NetworkView nv = uLink.NetworkView.Get(this);
                // Requires a network view and a client connection. Otherwise the second passes
                // with nothing sent.
                if (nv == null || !uLink.Network.isClient) return;
                // The clock uses unscaled real time. Because it sits inside the one-second gate,
                // it goes out roughly every 2 to 3 seconds.
                if (Time.realtimeSinceStartup >= nextClock)
                {
                    nextClock = Time.realtimeSinceStartup + 2f;
                    nv.RPC("TFUClock", uLink.RPCMode.Server, Time.realtimeSinceStartup);
                }

                // -- ability module ids, once our own BotData exists with its equipment --
                if (!sentModules)
                {
                    // Null until the bot's data and equipment exist, so this is retried each
                    // second until they do.
                    string csv = ModulesCsv();
                    if (csv != null)
                    {
                        nv.RPC("TFUEquipmentModules", uLink.RPCMode.Server, csv);
                        // Cooldowns and passives go out in the same second as the modules, and
                        // only if they produce a value. They are not retried later, because
                        // sentModules is set either way.
                        string cds = CooldownsCsv();
                        if (cds != null) nv.RPC("TFUEquipmentCooldowns", uLink.RPCMode.Server, cds);
                        string pas = PassivesCsv();
                        if (pas != null)
                        {
                            nv.RPC("TFUPassiveModules", uLink.RPCMode.Server, pas);
                            Log.Info("Told server our passives (robot,vehicle,shared): " + pas);
                        }
                        sentModules = true;
                        Log.Info("Told server our ability modules: " + csv);
                        // For 90 seconds after this the details are checked again every
                        // 3 seconds and resent when they change.
                        attachedAt = Time.time;
                        // Cleared so that the free tints are looked up again along with this first
                        // batch of details.
                        sentFreeTints = false;
                        // first=true sends all changed details and rules out the ability dump on
                        // this call.
                        SendDetails(nv, true);
                    }
                }
                else if (Time.time - attachedAt < 90f && Time.time >= nextRecheck)
                {
                    nextRecheck = Time.time + 3f;
                    // A recheck sends only what changed since the last send, plus the free tints
                    // if they still have not gone out.
                    SendDetails(nv, false);
                }

                if (!sentViews)
                {
                    // An empty result means none of the match objects with a view id exist yet, so
                    // the scan runs again next second.
                    string views = SceneViews();
                    if (views.Length > 0)
                    {
                        nv.RPC("TFUSceneViews", uLink.RPCMode.Server, views);
                        sentViews = true;
                        Log.Info("Told server the match object view ids: " + views);
                    }
                }
            }
            catch (Exception e) { if (errors++ < 6) Log.Error("ClientLink", e); }
        }

        /// <summary>
        /// realtimeSinceStartup value before which no new clock RPC is sent.
        /// </summary>
        private float nextClock;
        /// <summary>
        /// The game's Locomotion type and its methods, found once by LateUpdate.
        /// </summary>
        private static Type tLoco;
        private static MethodInfo mSetYVel, mGravity;
        /// <summary>
        /// Set before the lookup so a failed lookup is not repeated each frame.
        /// </summary>
        private static bool lookedFly;
        /// <summary>
        /// Static, so it holds across instances. TFUFly sets it and Start clears it.
        /// </summary>
        public static bool Flying;
        /// <summary>
        /// True while neither fly key is held and holdY holds the height being kept.
        /// </summary>
        private bool holding;
        private float holdY;

        // ---------- the match picture, all on the server ----------
        // Whether the server runs the ready-up screen.
        public static bool ServerReadyUp;

        // The scoreboard line is logged once.
        private static bool statsLogged;

        // While flying, Space goes up, Left Ctrl goes down, and without either the bot holds
        // its height.
        private void LateUpdate()
        {
            // Nothing happens here unless the server has turned flying on.
            if (!Flying) return;
            try
            {
                if (!lookedFly)
                {
                    lookedFly = true;
                    // Locomotion is looked up by name in the same assembly as PlayerControl.
                    tLoco = typeof(PlayerControl).Assembly.GetType("Locomotion");
                    if (tLoco != null) mSetYVel = tLoco.GetMethod("SetCurrentYVelocity", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    mGravity = typeof(BotData).GetMethod("get_Gravity", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (mSetYVel == null) Log.Info("Flying: the game's Locomotion.SetCurrentYVelocity was not found - can't fly");
                }
                // Without SetCurrentYVelocity flying does nothing. The message above is logged
                // once.
                if (mSetYVel == null) return;
                // The Locomotion component is searched again every frame on this object or its
                // children.
                Component loco = GetComponentInChildren(tLoco);
                if (loco == null) return;
                // Configured speed, defaulting to 12, and never below 1.
                float speed = Mathf.Max(1f, Config.GetFloat("FlySpeed", 12f));
                KeyCode up = KeyCode.Space;
                KeyCode down = KeyCode.LeftControl;
                float y = base.transform.position.y;
                float vy;
                // Pressing either key drops the held height, so releasing the keys captures a new
                // one.
                if (Input.GetKey(up)) { vy = speed; holding = false; }
                else if (Input.GetKey(down)) { vy = -speed; holding = false; }
                else
                {
                    // The height is captured on the first frame without a key.
                    if (!holding) { holding = true; holdY = y; }
                    // Moves back toward the held height at 8 times the error, capped at speed.
                    // Example with speed 12 and holdY 50: at y=49.5, vy=4; at y=48, the raw 16 is
                    // capped to 12.
                    vy = Mathf.Clamp((holdY - y) * 8f, -speed, speed);
                }
                // The vertical velocity is set again every LateUpdate for as long as Flying is on.
                mSetYVel.Invoke(loco, new object[] { vy });
            }
            catch (Exception e) { if (errors++ < 6) Log.Error("fly", e); }
        }

        /// <summary>
        /// Server RPC with the mining objective's current progress, passed on to the UI as an
        /// UpdateMiningObjectiveMessage through the event dispatcher.
        /// </summary>
        [UnityEngine.RPC]
        private void TFUMiningProgress(int current)
        {
            try
            {
                UpdateMiningObjectiveMessage p = new UpdateMiningObjectiveMessage(); p.current = current;
                EventDispatcher.instance.DispatchEvent(p, true);
            }
            catch (Exception e) { if (errors++ < 6) Log.Error("mining bar", e); }
        }

        // Entries are separated by '|', their fields by ',':
        // who,viewID,name,kills,deaths,assists,score,dmgH,dmgS,healH,healS,dmgTaken,healTaken,points,sec,present
        // who: 1 goes to the Decepticon list, anything else to the Autobot list.
        [UnityEngine.RPC]
        private void TFUStats(string data)
        {
            // Rebuilds both scoreboard team lists from the server's string, replacing whatever the
            // stats component held before.
            try
            {
                GameModeManager gm = GameModeManager.Get();
                GameModePlayerStatsManager psm = gm != null ? gm.PlayerStatsManager : null;
                StatsDataComponent sdc = psm != null ? psm.GetStatsDataComponent() : null;
                // With no game mode manager, stats manager or stats component, the update is
                // dropped.
                if (sdc == null) return;
                List<StatsData> autobots = new List<StatsData>();
                List<StatsData> decepticons = new List<StatsData>();
                // The field is looked up by name because it is public and may be unset on a new
                // StatsData.
                FieldInfo botsUsed = typeof(StatsData).GetField("m_BotsUsed");
                // Null data is treated as empty, which yields one empty entry that the length
                // check skips.
                foreach (string entry in (data ?? "").Split('|'))
                {
                    string[] f = entry.Split(',');
                    // Entries with fewer than 16 fields are skipped. Fields past the sixteenth are
                    // ignored.
                    if (f.Length < 16) continue;
                    StatsData s = new StatsData();
                    s.m_ViewID = I(f[1]);
                    s.m_Name = f[2];
                    // The same value fills both the total and the player-only counter. Assists
                    // below work the same way.
                    s.m_Kills = s.m_PlayerKills = I(f[3]);
                    s.m_Deaths = I(f[4]);
                    s.m_Assists = s.m_PlayerAssists = I(f[5]);
                    s.m_Score = I(f[6]);
                    s.m_PlayerDamageToHealth = I(f[7]);
                    s.m_PlayerDamageToShields = I(f[8]);
                    s.m_PlayerHealingToHealth = I(f[9]);
                    s.m_PlayerHealingToShields = I(f[10]);
                    s.m_DamageTakenTotal = I(f[11]);
                    s.m_HealingTakenTotal = I(f[12]);
                    s.m_PointsCaptured = I(f[13]);
                    s.m_TimeInControlPoint = I(f[14]);
                    // Only the exact text "1" counts as present. The same value also sets in-game.
                    s.m_UserPresent = s.m_InGame = f[15] == "1";
                    // Every entry gets commander level "1".
                    s.m_CommanderLevel = "1";
                    // A null m_BotsUsed array is replaced by an empty array of its element type.
                    if (botsUsed != null && botsUsed.GetValue(s) == null && botsUsed.FieldType.IsArray)
                        botsUsed.SetValue(s, Array.CreateInstance(botsUsed.FieldType.GetElementType(), 0));
                    (f[0] == "1" ? decepticons : autobots).Add(s);
                }
                // Entries appear in each list in the order they came from the server.
                sdc.m_AutobotStatsData = autobots.ToArray();
                sdc.m_DecepticonStatsData = decepticons.ToArray();
                // Only the first successful update is logged, for the life of the process.
                if (!statsLogged)
                {
                    statsLogged = true;
                    Log.Info("Match stats from the server: " + autobots.Count + " Autobot(s), "
                        + decepticons.Count + " Decepticon(s) on the scoreboard");
                }
            }
            catch (Exception e) { if (errors++ < 6) Log.Error("match stats", e); }
        }

        /// <summary>
        /// Server RPC that turns flying on or off.
        /// </summary>
        [UnityEngine.RPC]
        private void TFUFly(bool on)
        {
            Flying = on;
            // Clearing holding makes LateUpdate capture the current height on the next frame
            // without a key.
            holding = false;
            Log.Info(on ? "Flying on (hold Space to go up, Left Ctrl to go down)" : "Flying off");
        }

        [UnityEngine.RPC]
        private void TFUReadyUp(bool on)
        {
            // Static and shared. Attach resets it to false.
            ServerReadyUp = on;
            if (on) Log.Info("Server runs the ready-up screen - leaving it open until the server lets us into the fight");
        }

        [UnityEngine.RPC]
        private void TFUServerMatch(bool on)
        {
            // ServerMatch is set first, then ServerMatchKnown, and both stay until the next
            // Attach.
            ServerMatch = on;
            ServerMatchKnown = true;
            Log.Info(on
                ? "Server runs the match (countdown, clock, team lists) - local match workarounds off"
                : "Server has no match logic - using local match workarounds");
        }

        // Combat stats and ability specs are sent when they change, the free resprays once;
        // the ability dump is logged once, more than 10 seconds after the modules were sent.
        private void SendDetails(uLink.NetworkView nv, bool first)
        {
            // lastCombat starts as null, so the first call always sends.
            string combat = CombatStats();
            if (combat != lastCombat)
            {
                lastCombat = combat;
                nv.RPC("TFUCombatStats", uLink.RPCMode.Server, combat);
                Log.Info("Told server our health and weapon damage: " + combat);
            }
            // The free tints go out once. An empty result is retried on each recheck while the
            // 90-second window lasts.
            if (!sentFreeTints)
            {
                string ft = FreeTints();
                if (ft.Length > 0)
                {
                    nv.RPC("TFUFreeTints", uLink.RPCMode.Server, ft);
                    sentFreeTints = true;
                    Log.Info("Told server the free resprays (" + (ft.Split(',')).Length + ")");
                }
            }
            // lastSpawns starts as null, so the first call sends even an empty spec string.
            string specs = SpawnSpecs();
            if (specs != lastSpawns)
            {
                lastSpawns = specs;
                nv.RPC("TFUEquipmentSpawns", uLink.RPCMode.Server, specs);
                Log.Info((first ? "Told" : "Updated") + " server what our abilities do: "
                    + (specs.Length > 0 ? specs : "(nothing)"));
            }
            // The dump needs a recheck call, not the first call. Example: modules sent at t=20,
            // rechecks at 23, 26, 29 and 32, and the t=32 recheck is the first past 10 seconds, so
            // it dumps.
            if (!dumped && !first && Time.time - attachedAt > 10f)
            {
                dumped = true;
                DumpAbilities();
            }
        }

        // The uids of the free tints in the game's item database, comma separated.
        private static string FreeTints()
        {
            // Tries every static GetItemsInSection that takes a single parameter, building the
            // generic ones for TintData.
            StringBuilder sb = new StringBuilder();
            try
            {
                foreach (MethodInfo m in typeof(GameItemDatabase).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                {
                    if (m.Name != "GetItemsInSection" || m.GetParameters().Length != 1) continue;
                    MethodInfo call = m.IsGenericMethodDefinition ? m.MakeGenericMethod(typeof(TintData)) : m;
                    // The section is passed as the type WelreLia.Tint. A result that is not
                    // enumerable moves on to the next overload.
                    System.Collections.IEnumerable items = call.Invoke(null, new object[] { typeof(WelreLia.Tint) }) as System.Collections.IEnumerable;
                    if (items == null) continue;
                    foreach (object o in items)
                    {
                        TintData tint = o as TintData;
                        // Only entries that are TintData with m_bFreeTint set are listed.
                        if (tint == null || !tint.m_bFreeTint) continue;
                        if (sb.Length > 0) sb.Append(',');
                        sb.Append(tint.m_uid);
                    }
                    // The first overload that yields any free tint ends the search.
                    if (sb.Length > 0) break;
                }
            }
            catch (Exception e) { Log.Error("free resprays", e); }
            // Empty when nothing was found or a lookup threw, in which case SendDetails tries
            // again later.
            return sb.ToString();
        }

        /// <summary>
        /// Reflection handle for the cooldown field, looked up once when the class is first used.
        /// </summary>
        private static readonly FieldInfo fCooldown = typeof(EquipmentData).GetField("cooldownDuration", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

        // The cooldown of each equipment slot, comma separated.
        private string CooldownsCsv()
        {
            PlayerControlClient pc = GetComponent<PlayerControlClient>();
            PlayerInterface pi = GetComponent<PlayerInterface>();
            // The bot data comes from PlayerInterface when that component exists, and from
            // PlayerControlClient otherwise.
            BotData bd = pi != null ? pi.GetBotData() : pc.GetBotData();
            // Null, not empty, when there is no equipment, so Update keeps waiting for the module
            // batch.
            if (bd == null || bd.m_EquipmentData == null || bd.m_EquipmentData.Length == 0) return null;
            StringBuilder sb = new StringBuilder();
            // One entry per slot, with 0 for an empty slot or an unreadable cooldown.
            for (int i = 0; i < bd.m_EquipmentData.Length; i++)
            {
                if (i > 0) sb.Append(',');
                EquipmentData eq = bd.m_EquipmentData[i];
                float v = 0;
                if (eq != null && fCooldown != null)
                {
                    try { v = Convert.ToSingle(fCooldown.GetValue(eq)); } catch { }
                }
                // Up to three decimals, invariant culture, trailing zeros dropped: 12.5 gives
                // "12.5", 8 gives "8" and 1.23456 gives "1.235".
                sb.Append(v.ToString("0.###", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Module uid per equipment slot, comma separated, with 0 for a slot without a module, for
        /// example "101,0,205". Null means no equipment yet.
        /// </summary>
        private string ModulesCsv()
        {
            PlayerControlClient pc = GetComponent<PlayerControlClient>();
            PlayerInterface pi = GetComponent<PlayerInterface>();
            BotData bd = pi != null ? pi.GetBotData() : pc.GetBotData();
            if (bd == null || bd.m_EquipmentData == null || bd.m_EquipmentData.Length == 0) return null;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bd.m_EquipmentData.Length; i++)
            {
                if (i > 0) sb.Append(',');
                EquipmentData eq = bd.m_EquipmentData[i];
                sb.Append(eq != null && eq.module != null ? eq.module.m_uid : 0);
            }
            return sb.ToString();
        }

        // The module ids of the robot, vehicle and shared passives.
        private string PassivesCsv()
        {
            try
            {
                PlayerControlClient pc = GetComponent<PlayerControlClient>();
                PlayerInterface pi = GetComponent<PlayerInterface>();
                BotData bd = pi != null ? pi.GetBotData() : pc.GetBotData();
                if (bd == null) return null;
                StringBuilder sb = new StringBuilder();
                // Always three entries, in this order, with 0 for any missing passive.
                string[] fields = { "m_RobotPassiveData", "m_VehiclePassiveData", "m_SharedPassiveData" };
                for (int i = 0; i < fields.Length; i++)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append(PassiveUid(bd, fields[i]));
                }
                return sb.ToString();
            }
            catch (Exception e) { Log.Error("passives", e); return null; }
        }

        // The module id of one passive field of the bot, 0 if there is none.
        private static int PassiveUid(BotData bd, string field)
        {
            // The field is read by name, so a missing field counts as no passive.
            FieldInfo fi = typeof(BotData).GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            object p = fi != null ? fi.GetValue(bd) : null;
            // A destroyed or missing Unity object converts to false and counts as no passive.
            if (p == null || (p is UnityEngine.Object && !(bool)(UnityEngine.Object)p)) return 0;
            // The module field is looked up on the passive's runtime type.
            FieldInfo mf = p.GetType().GetField("module", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            ModuleData m = mf != null ? mf.GetValue(p) as ModuleData : null;
            return m != null ? m.m_uid : 0;
        }

        /// <summary>
        /// Heal totals for one ability. The *0 amounts are instant, the *t amounts are per tick, P
        /// is a health percentage, Interval is the shortest tick, Duration the longest lifetime and
        /// Radius the widest area.
        /// </summary>
        private class HealInfo
        {
            public float H0, S0, P0, Ht, St, Pt, Interval, Duration, Radius;
            /// <summary>
            /// True only when the six amounts add up to more than zero.
            /// </summary>
            public bool Any { get { return H0 + S0 + P0 + Ht + St + Pt > 0; } }
        }

        /// <summary>
        /// Adds up heal outputs across a module and the modules it adds, down to depth 4. The seen
        /// list of uids stops any module from being counted twice within one call.
        /// </summary>
        private static void CollectHeal(ModuleData m, HealInfo hi, int depth, List<int> seen, float tick, float duration)
        {
            if (m == null || depth > 4 || seen.Contains(m.m_uid)) return;
            seen.Add(m.m_uid);
            foreach (ModuleEffectGroup g in m.m_ModuleEffects)
            {
                if (g == null || g.m_Effects == null) continue;
                foreach (ModuleEffect e in g.m_Effects)
                {
                    if (e == null) continue;
                    // Only the first value of the duration array is used. No array counts as 0.
                    float eDur = e.m_Duration != null ? e.m_Duration[0] : 0;
                    // An effect without its own tick and duration inherits the enclosing ones.
                    float eTick = (eDur > 0 && e.m_TickRate > 0) ? e.m_TickRate : tick;
                    // Example: an effect with no duration of its own inside a Module_Add whose
                    // duration is 6 counts as lasting 6.
                    float eDurAvail = eDur > 0 ? eDur : duration;
                    // Radius keeps the largest area radius of any area effect met on the walk,
                    // heal or not.
                    if (e.m_Affector == ModuleEffect.Affector.Area && e.m_AreaCategoryData != null)
                        hi.Radius = Mathf.Max(hi.Radius, e.m_AreaCategoryData.m_Radius);
                    if (e.m_EffectName == ModuleEffect.EffectName.Module_Add
                        && e.m_ModuleCategoryData != null)
                        CollectHeal(ModuleManager.GetModule(e.m_ModuleCategoryData.m_ModuleGuid), hi, depth + 1, seen, eTick, eDurAvail);
                    else if (e.m_EffectName == ModuleEffect.EffectName.EntitySpawn_SpawnEntity
                        && e.m_EntitySpawnCategoryData != null)
                        continue;  // spawned entities are collected from their own module
                    else if (e.m_EffectName == ModuleEffect.EffectName.Output_Heal
                        || e.m_EffectName == ModuleEffect.EffectName.Output_ShieldHeal)
                    {
                        if (e.m_OutputCategoryData == null) continue;
                        float hh = e.m_OutputCategoryData.m_HealthAmount[0];
                        float ss = e.m_OutputCategoryData.m_ShieldAmount[0];
                        float pp = e.m_OutputCategoryData.m_HealthPercentage[0];
                        // A shield heal without a shield amount moves its health amount to shield.
                        // For example, health 50 and shield 0 becomes shield 50 and health 0.
                        if (e.m_EffectName == ModuleEffect.EffectName.Output_ShieldHeal && ss <= 0) { ss = hh; hh = 0; }
                        // Counts as over-time only when both tick and duration are positive.
                        // Example: tick 0.5 and duration 4 add to the *t sums, set Interval to at
                        // most 0.5 and Duration to at least 4. Otherwise the amounts count as
                        // instant.
                        if (eTick > 0 && eDurAvail > 0) { hi.Ht += hh; hi.St += ss; hi.Pt += pp;
                            hi.Interval = hi.Interval > 0 ? Mathf.Min(hi.Interval, eTick) : eTick; hi.Duration = Mathf.Max(hi.Duration, eDurAvail); }
                        else { hi.H0 += hh; hi.S0 += ss; hi.P0 += pp; }
                    }
                }
            }
        }

        /// <summary>
        /// Appends one record of the form slot:heal:attach:module followed by the nine HealInfo
        /// values in field order, all separated by ':'.
        /// </summary>
        private static void AppendHeal(StringBuilder sb, int slot, string attach, int module, HealInfo hi)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            // '|' goes between records. The builder may already hold Walk's records for this and
            // earlier slots.
            if (sb.Length > 0) sb.Append('|');
            // The slot index is 0-based here, unlike the 1-based numbers in the ability dump.
            sb.Append(slot).Append(":heal:").Append(attach).Append(':').Append(module);
            foreach (float v in new[] { hi.H0, hi.S0, hi.P0, hi.Ht, hi.St, hi.Pt, hi.Interval, hi.Duration, hi.Radius })
                sb.Append(':').Append(v.ToString(inv));
        }

        // ---------- deep ability dump (diagnosis) ----------
        private float attachedAt;
        /// <summary>
        /// Time.time of the next allowed recheck within the 90-second window.
        /// </summary>
        private float nextRecheck;
        /// <summary>
        /// The last strings sent for combat stats and spawn specs. They start as null so the first
        /// comparison always differs.
        /// </summary>
        private string lastCombat;
        private string lastSpawns;
        private bool sentFreeTints;
        /// <summary>
        /// Bot names whose weapon modules were already logged. Static, so once per name for the
        /// life of the process.
        /// </summary>
        private static System.Collections.Generic.HashSet<string> weaponsLogged =
            new System.Collections.Generic.HashSet<string>();
        private bool dumped;
        /// <summary>
        /// Logs every equipped module's effect tree, with the slot numbered from 1 and its
        /// cooldown, as one log entry.
        /// </summary>
        private void DumpAbilities()
        {
            try
            {
                PlayerInterface pi = GetComponent<PlayerInterface>();
                BotData bd = pi != null ? pi.GetBotData() : GetComponent<PlayerControlClient>().GetBotData();
                if (bd == null || bd.m_EquipmentData == null) return;
                StringBuilder sb = new StringBuilder("ABILITY DATA for " + bd.name + ":");
                for (int i = 0; i < bd.m_EquipmentData.Length; i++)
                {
                    if (bd.m_EquipmentData[i] == null || bd.m_EquipmentData[i].module == null) continue;
                    sb.Append("\n slot ").Append(i + 1).Append(" cooldown ").Append(bd.m_EquipmentData[i].cooldownDuration);
                    // Each slot gets a fresh seen list, so a module shared by two slots is dumped
                    // under both.
                    Dump(bd.m_EquipmentData[i].module, sb, 1, new List<int>());
                }
                Log.Info(sb.ToString());
            }
            catch (Exception e) { Log.Error("ability dump", e); }
        }
        /// <summary>
        /// Appends one indented line per module and effect, three spaces per level. It stops past
        /// depth 5, at a uid already dumped, or once the text is over 60000 characters.
        /// </summary>
        private static void Dump(ModuleData m, StringBuilder sb, int depth, List<int> seen)
        {
            if (m == null || depth > 5 || seen.Contains(m.m_uid) || sb.Length > 60000) return;
            seen.Add(m.m_uid);
            string pad = new string(' ', depth * 3);
            sb.Append("\n").Append(pad).Append("module ").Append(m.name).Append(" (").Append(m.m_uid).Append(")");
            for (int gi = 0; gi < m.m_ModuleEffects.Count; gi++)
            {
                ModuleEffectGroup g = m.m_ModuleEffects[gi];
                if (g == null || g.m_Effects == null) continue;
                foreach (ModuleEffect e in g.m_Effects)
                {
                    if (e == null) continue;
                    sb.Append("\n").Append(pad).Append("  [").Append(gi).Append("] ").Append(e.m_EffectName)
                        .Append(" trig=").Append(e.m_Trigger).Append(" aff=").Append(e.m_Affector)
                        .Append(" dur=").Append(e.m_Duration != null ? e.m_Duration[0] : 0)
                        .Append(" tick=").Append(e.m_TickRate);
                    if (e.m_AreaCategoryData != null && e.m_Affector == ModuleEffect.Affector.Area)
                        sb.Append(" radius=").Append(e.m_AreaCategoryData.m_Radius)
                          .Append(" targets=").Append(e.m_AreaCategoryData.m_TargetSelection);
                    if (e.m_OutputCategoryData != null)
                    {
                        ModuleEffect.OutputCategory o = e.m_OutputCategoryData;
                        // Output amounts are shown only when at least one of the three first
                        // values is non-zero.
                        if (o.m_HealthAmount[0] != 0 || o.m_ShieldAmount[0] != 0 || o.m_HealthPercentage[0] != 0)
                            sb.Append(" health=").Append(o.m_HealthAmount[0]).Append(" shield=").Append(o.m_ShieldAmount[0]).Append(" pct=").Append(o.m_HealthPercentage[0]);
                    }
                    // Added modules and the module attached to spawned entities or projectiles are
                    // dumped one level deeper.
                    if (e.m_EffectName == ModuleEffect.EffectName.Module_Add)
                    {
                        if (e.m_ModuleCategoryData != null) Dump(ModuleManager.GetModule(e.m_ModuleCategoryData.m_ModuleGuid), sb, depth + 1, seen);
                    }
                    else if (e.m_EffectName == ModuleEffect.EffectName.EntitySpawn_Projectile || e.m_EffectName == ModuleEffect.EffectName.EntitySpawn_SpawnEntity)
                    {
                        if (e.m_EntitySpawnCategoryData != null)
                        {
                            ModuleEffect.EntitySpawnCategory es = e.m_EntitySpawnCategoryData;
                            // "(not loaded)" stands for a spawn whose client prefab reference is
                            // null.
                            sb.Append(" prefab=").Append(es.m_ClientEntityPrefab != null ? es.m_ClientEntityPrefab.name : "(not loaded)");
                            Dump(ModuleManager.GetModule(es.m_ModuleGuidToAdd), sb, depth + 1, seen);
                        }
                    }
                }
            }
        }

        // What each equipment slot does: teleports, spawns and heals, '|' separated.
        private string SpawnSpecs()
        {
            // Builds the '|' separated ability records: Walk's teleport, projectile and entity
            // records for each slot, then that slot's heal records.
            PlayerInterface pi = GetComponent<PlayerInterface>();
            BotData bd = pi != null ? pi.GetBotData() : GetComponent<PlayerControlClient>().GetBotData();
            StringBuilder sb = new StringBuilder();
            // An empty string when there is no bot data, which SendDetails still sends once as a
            // change from null.
            if (bd == null || bd.m_EquipmentData == null) return "";
            for (int i = 0; i < bd.m_EquipmentData.Length; i++)
            {
                EquipmentData eq = bd.m_EquipmentData[i];
                if (eq == null || eq.module == null) continue;
                List<int> seen = new List<int>();
                List<int> entities = new List<int>();
                // Walk also fills entities with the uids of modules spawned as entities from this
                // slot.
                Walk(eq.module, i, 0, seen, sb, entities);
                // The heals of the ability itself and of each entity it spawns.
                HealInfo own = new HealInfo();
                // The walk starts with no enclosing tick or duration, so only effects with their
                // own timing count as over-time.
                CollectHeal(eq.module, own, 0, new List<int>(), 0, 0);
                if (own.Any) AppendHeal(sb, i, "self", eq.module.m_uid, own);
                // Each spawned entity's module gets its own heal record, marked "entity", with its
                // uid.
                foreach (int em in entities)
                {
                    HealInfo em2 = new HealInfo();
                    CollectHeal(ModuleManager.GetModule(em), em2, 0, new List<int>(), 0, 0);
                    if (em2.Any) AppendHeal(sb, i, "entity", em, em2);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Writes teleport and spawn records for one module and the modules it adds, down to depth
        /// 3. The seen list keeps a module from being written twice for the slot.
        /// </summary>
        private static void Walk(ModuleData m, int slot, int depth, List<int> seen, StringBuilder sb, List<int> entities)
        {
            if (m == null || depth > 3 || seen.Contains(m.m_uid)) return;
            seen.Add(m.m_uid);
            for (int gi = 0; gi < m.m_ModuleEffects.Count; gi++)
            {
                ModuleEffectGroup g = m.m_ModuleEffects[gi];
                if (g == null || g.m_Effects == null) continue;
                for (int ei = 0; ei < g.m_Effects.Count; ei++)
                {
                    ModuleEffect e = g.m_Effects[ei];
                    if (e == null) continue;
                    if (e.m_EffectName == ModuleEffect.EffectName.Module_Add)
                    {
                        // The outcome's effects live on another module; walk into it.
                        if (e.m_ModuleCategoryData != null)
                            Walk(ModuleManager.GetModule(e.m_ModuleCategoryData.m_ModuleGuid), slot, depth + 1, seen, sb, entities);
                    }
                    else if (e.m_EffectName == ModuleEffect.EffectName.Movement_Teleport && e.m_MovementCategoryData != null)
                    {
                        // Record:
                        // slot:teleport:tag:type:x:y:z:stopMomentum:trigger:duration:affector:targetSelection:areaRadius:proximityRadius.
                        ModuleEffect.MovementCategory mv = e.m_MovementCategoryData;
                        CultureInfo inv = CultureInfo.InvariantCulture;
                        if (sb.Length > 0) sb.Append('|');
                        // ':' and '|' are stripped from the tag so it cannot split the record or
                        // the list.
                        sb.Append(slot).Append(":teleport:").Append((mv.m_TeleportToTag ?? "").Replace(":", "").Replace("|", ""))
                          .Append(':').Append((int)mv.m_TeleportType)
                          .Append(':').Append(mv.m_TeleportTargetOrOffset.x.ToString(inv))
                          .Append(':').Append(mv.m_TeleportTargetOrOffset.y.ToString(inv))
                          .Append(':').Append(mv.m_TeleportTargetOrOffset.z.ToString(inv))
                          .Append(':').Append(mv.m_TeleportStopMomentum ? 1 : 0)
                          .Append(':').Append(e.m_Trigger)
                          .Append(':').Append((e.m_Duration != null ? e.m_Duration[0] : 0).ToString(inv))
                          .Append(':').Append((int)e.m_Affector)
                          .Append(':').Append(e.m_AreaCategoryData != null ? (int)e.m_AreaCategoryData.m_TargetSelection : 0)
                          .Append(':').Append((e.m_AreaCategoryData != null ? e.m_AreaCategoryData.m_Radius : 0).ToString(inv))
                          .Append(':').Append((e.m_ProximityData != null ? e.m_ProximityData.m_Radius : 0).ToString(inv));
                    }
                    else if (e.m_EffectName == ModuleEffect.EffectName.EntitySpawn_Projectile
                        || e.m_EffectName == ModuleEffect.EffectName.EntitySpawn_SpawnEntity)
                    {
                        // Only SpawnEntity counts as an entity. Projectiles get a record but no
                        // heal lookup.
                        bool mine = e.m_EffectName == ModuleEffect.EffectName.EntitySpawn_SpawnEntity;
                        if (e.m_EntitySpawnCategoryData != null)
                        {
                            ModuleEffect.EntitySpawnCategory s = e.m_EntitySpawnCategoryData;
                            string prefab = s.m_ClientEntityPrefab != null ? s.m_ClientEntityPrefab.name : "";
                            // The module on the spawned object: the spawn's own module, or this
                            // module's uid when that is 0.
                            int of = s.m_ModuleGuidToAdd != 0 ? s.m_ModuleGuidToAdd : m.m_uid;
                            if (mine && !entities.Contains(of)) entities.Add(of);
                            // Without a duration of its own, the spawned module's longest
                            // effect is taken as its lifetime.
                            float dur = e.m_Duration != null ? e.m_Duration[0] : 0;
                            // The fallback duration is 0 when the module cannot be found or none
                            // of its effects has a duration.
                            if (dur <= 0) dur = LongestEffect(ModuleManager.GetModule(of));
                            // The first spawn count, rounded, and never below 1: 2.6 gives 3, and
                            // 0 or no array gives 1.
                            int n = Mathf.Max(1, Mathf.RoundToInt(s.m_NumberToSpawn != null ? s.m_NumberToSpawn[0] : 1));
                            if (sb.Length > 0) sb.Append('|');
                            CultureInfo inv = CultureInfo.InvariantCulture;
                            // Record:
                            // slot:kind:prefab:module:sourceModule:group:effect:count:x:y:z:offsetType:radius:type:duration:maxAmount:trigger:tag.
                            // The prefab is empty when not loaded.
                            sb.Append(slot).Append(':').Append(mine ? "entity" : "projectile").Append(':').Append(prefab)
                              .Append(':').Append(of).Append(':').Append(m.m_uid).Append(':').Append(gi).Append(':').Append(ei)
                              .Append(':').Append(n)
                              .Append(':').Append(s.m_Offset.x.ToString(inv))
                              .Append(':').Append(s.m_Offset.y.ToString(inv))
                              .Append(':').Append(s.m_Offset.z.ToString(inv))
                              .Append(':').Append((int)s.m_OffsetType)
                              .Append(':').Append(s.m_Radius.ToString(inv))
                              .Append(':').Append((int)s.m_Type)
                              .Append(':').Append(dur.ToString(inv))
                              .Append(':').Append(s.m_MaxAmount)
                              .Append(':').Append(e.m_Trigger)
                              .Append(':').Append((s.m_TeleportToTag ?? "").Replace(":", "").Replace("|", ""));
                        }
                    }
                }
            }
        }

        // The weapon's overheat or charge time, 0 if unknown.
        private static float ChargeTime(WeaponData w)
        {
            // A missing field counts as 0f, and a value that will not convert returns 0.
            try { return w != null ? Convert.ToSingle(Field(w, "m_OverheatOrChargeTime") ?? 0f) : 0; }
            catch { return 0; }
        }

        /// <summary>
        /// Appends each module's name and effect names, adding "(health/shield)" for effects with
        /// output data.
        /// </summary>
        private static void Describe(StringBuilder sb, string what, ModuleData[] mods)
        {
            if (mods == null) return;
            foreach (ModuleData m in mods)
            {
                if (m == null) continue;
                sb.Append("\n    " + what + " " + m.name + ":");
                // Modules without an effect list still get their name line.
                if (m.m_ModuleEffects == null) continue;
                foreach (ModuleEffectGroup g in m.m_ModuleEffects)
                {
                    if (g == null || g.m_Effects == null) continue;
                    foreach (ModuleEffect e in g.m_Effects)
                    {
                        if (e == null) continue;
                        sb.Append(" " + e.m_EffectName.ToString());
                        try
                        {
                            ModuleEffect.OutputCategory oc = e.m_OutputCategoryData;
                            // Any exception reading these values is swallowed, so the line just
                            // stops at the effect name.
                            if (oc != null) sb.Append("(" + oc.m_HealthAmount[0] + "/" + oc.m_ShieldAmount[0] + ")");
                        }
                        catch { }
                    }
                }
            }
        }

        // Logs the primary and special modules of each weapon, once per bot.
        private static void LogWeaponModules(BotData bd)
        {
            try
            {
                // Add returns false for a name already logged, which ends the call.
                if (!weaponsLogged.Add(bd.name)) return;
                StringBuilder sb = new StringBuilder("WEAPON MODULES for " + bd.name + ":");
                int w = 0;
                // Weapon numbers start at 1 and count null entries too, so they match the weapon's
                // place in the array.
                foreach (WeaponData wd in bd.m_WeaponData)
                {
                    w++;
                    if (wd == null) continue;
                    sb.Append("\n  weapon " + w + " " + wd.name + " fire " + wd.m_FireType);
                    Describe(sb, "primary", wd.m_PrimaryModuleData);
                    // Special modules are read through Field because they are reached by name.
                    Describe(sb, "special", Field(wd, "m_SpecialModuleData") as ModuleData[]);
                }
                Log.Info(sb.ToString());
            }
            catch (Exception e) { Log.Error("weapon modules", e); }
        }

        // Sums a module's health and shield heal amounts; shield heals count entirely as shield.
        private static void Heals(ModuleData m, ref float health, ref float shield)
        {
            // Adds to the caller's totals rather than resetting them, so a call per module builds
            // one sum.
            if (m == null || m.m_ModuleEffects == null) return;
            foreach (ModuleEffectGroup g in m.m_ModuleEffects)
            {
                if (g == null || g.m_Effects == null) continue;
                foreach (ModuleEffect e in g.m_Effects)
                {
                    if (e == null || e.m_OutputCategoryData == null) continue;
                    ModuleEffect.OutputCategory oc = e.m_OutputCategoryData;
                    try
                    {
                        // A plain heal splits its health and shield amounts into the matching
                        // totals.
                        if (e.m_EffectName == ModuleEffect.EffectName.Output_Heal)
                        {
                            if (oc.m_HealthAmount != null) health += oc.m_HealthAmount[0];
                            if (oc.m_ShieldAmount != null) shield += oc.m_ShieldAmount[0];
                        }
                        else if (e.m_EffectName == ModuleEffect.EffectName.Output_ShieldHeal)
                        {
                            if (oc.m_ShieldAmount != null) shield += oc.m_ShieldAmount[0];
                            // The health amount of a shield heal is added to shield as well. For
                            // example, health 40 and shield 10 adds 50 to shield.
                            if (oc.m_HealthAmount != null) shield += oc.m_HealthAmount[0];
                        }
                    }
                    catch { }
                }
            }
        }

        // CSV: max health;max shield, then per weapon after a '|': health damage, shield damage,
        // range, damage type, IRC gain, the four special values, charge time, and the health and
        // shield heals of the primary and of the special modules.
        private string CombatStats()
        {
            // Output example: "1500;750|120,60,80,2,-1,0,0,0,0,1.5,0,0,0,0", with one '|' section
            // per weapon, numbers in invariant culture.
            CultureInfo inv = CultureInfo.InvariantCulture;
            // The stat interface is searched on this object and then its children. Without it,
            // health and shield stay 0.
            SimpleBotStatInterface si = GetComponent<SimpleBotStatInterface>() ?? GetComponentInChildren<SimpleBotStatInterface>();
            float hp = 0, sh = 0;
            try
            {
                if (si != null)
                {
                    hp = si.CalculateMaxHealth();
                    sh = si.CalculateMaxShield();
                }
            }
            catch (Exception e) { Log.Error("max health", e); }
            StringBuilder sb = new StringBuilder();
            // Health and shield are separated by ';', while weapon fields use ','. The server has
            // to split on both.
            sb.Append(hp.ToString(inv)).Append(';').Append(sh.ToString(inv));
            PlayerInterface pi = GetComponent<PlayerInterface>();
            BotData bd = pi != null ? pi.GetBotData() : GetComponent<PlayerControlClient>().GetBotData();
            if (bd != null && bd.m_WeaponData != null)
                LogWeaponModules(bd);
            if (bd != null && bd.m_WeaponData != null)
            {
                foreach (WeaponData w in bd.m_WeaponData)
                {
                    float hp2 = 0, sh2 = 0;
                    int dtype = 0;
                    // Damage and damage type come from the first primary module only. A weapon
                    // without one reports 0 damage and type 0.
                    ModuleData pm = w != null && w.m_PrimaryModuleData != null && w.m_PrimaryModuleData.Length > 0 ? w.m_PrimaryModuleData[0] : null;
                    if (pm != null)
                    {
                        dtype = (int)pm.m_DamageType;
                        // Adds up the first health and shield amounts of every damage and
                        // shield-loss effect in that module.
                        foreach (ModuleEffectGroup g in pm.m_ModuleEffects)
                        {
                            if (g == null || g.m_Effects == null) continue;
                            foreach (ModuleEffect e in g.m_Effects)
                                if (e != null && e.m_OutputCategoryData != null
                                    && (e.m_EffectName == ModuleEffect.EffectName.Output_Damage
                                        || e.m_EffectName == ModuleEffect.EffectName.Output_ShieldLoss))
                                {
                                    hp2 += e.m_OutputCategoryData.m_HealthAmount[0];
                                    sh2 += e.m_OutputCategoryData.m_ShieldAmount[0];
                                }
                        }
                        // Without damage effects, fall back to the module's base damage.
                        if (hp2 <= 0 && sh2 <= 0) { hp2 = pm.m_BaseHealthDamage; sh2 = pm.m_BaseShieldDamage; }
                    }
                    // A missing weapon or targeting data gives range 0.
                    float rng = w != null && w.m_TargetingData != null ? w.m_TargetingData.m_TargetingRange : 0;
                    // Gain stays -1 when the primary module or its IRC field is missing.
                    float gain = -1, slow = 0, shot = 0, stun = 0, soak = 0;
                    try
                    {
                        if (pm != null) gain = Convert.ToSingle(Field(pm, "m_IRCGain") ?? -1f);
                        ModuleData[] smp = w != null ? Field(w, "m_SpecialModuleData") as ModuleData[] : null;
                        ModuleData sm = smp != null && smp.Length > 0 ? smp[0] : null;
                        // The special values come only from the first special module's health and
                        // shield damage tables.
                        ModuleSpecialsValues sh_ = sm != null ? Field(sm, "m_SpecialHealthDamage") as ModuleSpecialsValues : null;
                        ModuleSpecialsValues ss_ = sm != null ? Field(sm, "m_SpecialShieldDamage") as ModuleSpecialsValues : null;
                        // slow and stun come from the health table, shot and soak from the shield
                        // table. They are written in the order slow, shot, stun, soak.
                        if (sh_ != null && ss_ != null) { slow = sh_[0]; stun = sh_[1]; shot = ss_[0]; soak = ss_[1]; }
                    }
                    catch (Exception e) { Log.Error("special stats", e); }
                    // A null weapon still gets a section of zeros, with gain -1.
                    sb.Append('|').Append(hp2.ToString(inv)).Append(',').Append(sh2.ToString(inv))
                      .Append(',').Append(rng.ToString(inv)).Append(',').Append(dtype)
                      .Append(',').Append(gain.ToString(inv))
                      .Append(',').Append(slow.ToString(inv)).Append(',').Append(shot.ToString(inv))
                      .Append(',').Append(stun.ToString(inv)).Append(',').Append(soak.ToString(inv))
                      .Append(',').Append(ChargeTime(w).ToString(inv));
                    // heals of the primary and of the special modules
                    float hh = 0, hs = 0, sh2h = 0, ss2 = 0;
                    // The heal totals cover all primary modules and all special modules, not just
                    // the first of each.
                    try
                    {
                        if (w != null && w.m_PrimaryModuleData != null)
                            foreach (ModuleData cm in w.m_PrimaryModuleData) Heals(cm, ref hh, ref hs);
                        ModuleData[] sp = w != null ? Field(w, "m_SpecialModuleData") as ModuleData[] : null;
                        if (sp != null) foreach (ModuleData cm in sp) Heals(cm, ref sh2h, ref ss2);
                    }
                    catch (Exception e) { Log.Error("heal stats", e); }
                    sb.Append(',').Append(hh.ToString(inv)).Append(',').Append(hs.ToString(inv))
                      .Append(',').Append(sh2h.ToString(inv)).Append(',').Append(ss2.ToString(inv));
                }
            }
            return sb.ToString();
        }

        // Reads a field by name, searching the base types too.
        private static object Field(object o, string name)
        {
            // Walks from the runtime type up through its base types with DeclaredOnly, so a
            // private field declared on a base type is still found.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(o);
            }
            // Null both when the field does not exist and when its value is null.
            return null;
        }

        // The longest effect duration in a module's own effect list.
        private static float LongestEffect(ModuleData m)
        {
            // Only the module's own effects count. Added modules are not followed, and a null
            // module gives 0.
            float d = 0;
            if (m == null) return d;
            foreach (ModuleEffectGroup g in m.m_ModuleEffects)
            {
                if (g == null || g.m_Effects == null) continue;
                foreach (ModuleEffect e in g.m_Effects)
                    if (e != null && e.m_Duration != null && e.m_Duration[0] > d) d = e.m_Duration[0];
            }
            return d;
        }

        // name=viewID pairs of the match objects found in the scene, ';' separated.
        private static string SceneViews()
        {
            // Example result: "GameModeRuleTimer=12;GameModeManagerClient=7" when only those two
            // are found.
            StringBuilder sb = new StringBuilder();
            foreach (string name in MatchObjects)
            {
                // Each name is resolved in Assembly-CSharp. A name that does not resolve is
                // skipped.
                Type t = Type.GetType(name + ", Assembly-CSharp");
                Component c = t == null ? null : FindObjectOfType(t) as Component;
                if (c == null) continue;
                uLink.NetworkView nv = null;
                // The first network view found on the object or any parent is used.
                for (Transform tr = c.transform; tr != null && nv == null; tr = tr.parent) nv = uLink.NetworkView.Get(tr.gameObject);
                if (nv == null) continue;
                int id;
                // Objects whose view id is zero or negative are left out, so the scan is tried
                // again next second.
                if (nv.viewID.id <= 0) continue;
                id = nv.viewID.id;
                if (sb.Length > 0) sb.Append(';');
                sb.Append(name).Append('=').Append(id);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Parses an int, giving 0 for null, empty or non-numeric text.
        /// </summary>
        private static int I(string s)
        {
            int r; return int.TryParse(s, out r) ? r : 0;
        }
    }
}

/*
 * Makes other players' proxy characters on a client finish robot/vehicle transformations that
 * stall, and keeps their animations from freezing, by calling the game's non-public members
 * through reflection. Tick runs at most every 0.25 s: it resolves the reflection handles once
 * through Look, keeps a list of CharacterControlProxy objects from periodic scene scans plus
 * objects reported by a hooked spawn event, and then checks each proxy for animation culling,
 * frozen animations, a form mismatch or an ongoing transformation. A transformation that lasts
 * longer than the configured limit is forced to its end by Finish, and transform clips that stop
 * advancing are jumped to their end by Unstick. DriveFrozen runs separately and advances the
 * animations that CheckFrozen put in the shared driving list; Trace and Diagnose only write logs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace TFUMod
{
    // Fix: other players' rigs that stay stuck mid-transformation (client only).
    public static class ProxyTransformFix
    {
        /// <summary>
        /// NONPUB matches public as well as non-public instance members, so a lookup succeeds
        /// whichever access the game gives the member.
        /// </summary>
        private const BindingFlags NONPUB = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Proxy instance id to the Time.time at which Tick first saw it transforming; an entry
        /// goes when the proxy stops transforming, is finished, or is not seen transforming in a
        /// pass.
        /// </summary>
        private static readonly Dictionary<int, float> transformingSince = new Dictionary<int, float>();
        /// <summary>
        /// Instance ids whose Animation components already got AlwaysAnimate culling; cleared once
        /// it holds more than 500 ids.
        /// </summary>
        private static readonly HashSet<int> animFixed = new HashSet<int>();
        /// <summary>
        /// Instance id to the number of form checks that found the shown form different from the
        /// networked one, with no agreeing check in between.
        /// </summary>
        private static readonly Dictionary<int, int> wrongForm = new Dictionary<int, int>();
        /// <summary>
        /// Earliest Time.time at which Tick does work again; ProxyAppeared sets it to 0 so a new
        /// proxy is picked up on the next call.
        /// </summary>
        private static float nextCheck;
        /// <summary>
        /// Caps the frozen-animation log lines: CheckFrozen stops logging at 30 and DriveFrozen's
        /// error log at 40, both reading this one counter.
        /// </summary>
        private static int frozenLogs;

        /// <summary>
        /// Runs its body once (hookTried) and subscribes ProxyAppeared to the spawn event on
        /// NetPlayerProxy. The add accessor is invoked with no target object, so the event has to
        /// be static. On success hooked stretches Tick's full scene scan from every 5 s to every 60
        /// s; if the event is missing or binding throws, hooked stays false and the 5 s scans find
        /// all proxies.
        /// </summary>
        private static void HookNewProxies()
        {
            if (hookTried) return;
            hookTried = true;
            try
            {
                EventInfo evt = typeof(NetPlayerProxy).GetEvent("OnNetProxyClientInstantiated", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                MethodInfo add = evt != null ? evt.GetAddMethod(true) : null;
                if (add == null) { Log.Info("Proxy list: no 'bot appeared' event - searching the map every 5 s"); return; }
                // CreateDelegate needs ProxyAppeared's signature to match the event's handler
                // type; a mismatch throws and lands in the catch below.
                Delegate d = Delegate.CreateDelegate(evt.EventHandlerType, typeof(ProxyTransformFix).GetMethod("ProxyAppeared", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static));
                add.Invoke(null, new object[] { d });
                hooked = true;
            }
            catch (Exception ex) { Log.Error("proxy event", ex); }
        }

        /// <summary>
        /// Queues a newly spawned object for Tick, which looks for a CharacterControlProxy in it
        /// and its children. The queue holds at most 200 objects and ignores more; zeroing
        /// nextCheck lets the very next Tick handle it instead of waiting out the 0.25 s gap.
        /// </summary>
        private static void ProxyAppeared(GameObject go)
        {
            if (go != null && arrived.Count < 200) { arrived.Add(go); nextCheck = 0; }
        }

        /// <summary>
        /// Reflection handles filled once by Look; mSetToVehicle, mVehicleObject, mRobotObject and
        /// mToggleCar may stay null and are checked before use.
        /// </summary>
        private static MethodInfo mSwapRigs, mRigIndex, mIsTransforming, mSetTransforming, mSetToVehicle, mVehicleObject, mRobotObject, mToggleCar, mCompleteToVehicle;
        private static FieldInfo fProxyState, fNetState;
        /// <summary>
        /// mCharacter is resolved lazily in CheckForm from the runtime type of the first network
        /// state object it reads.
        /// </summary>
        private static MethodInfo mUpdateState, mCharacter;
        /// <summary>
        /// Caps the "form caught up" log at 50 lines.
        /// </summary>
        private static int catchUps;
        private static MethodInfo mIsVehicleForm;
        /// <summary>
        /// looked makes Look run only once; broken, set there, stops all of Tick's work when a
        /// required member is missing.
        /// </summary>
        private static bool looked, broken;
        /// <summary>
        /// Counts both logged check errors (first 5) and finished transformations (first 50); both
        /// limits read this same counter.
        /// </summary>
        private static int fixes;
        /// <summary>
        /// Resolves the reflection handles used by Tick, Finish and CheckForm and decides which
        /// features can run. TogglePhysicsCar is looked up on CharacterControlProxy first and on
        /// PlayerControl as fallback. IsInVehicleForm is searched on the declared type of
        /// m_PlayerState, so it can only be found when that field exists. Nothing is retried: a
        /// miss here holds for as long as these static fields live.
        /// </summary>
        private static void Look()
        {
            looked = true;
            Type t = typeof(PlayerControl);
            mSwapRigs = t.GetMethod("SwapRigs", NONPUB, null, Type.EmptyTypes, null);
            mRigIndex = t.GetMethod("RigIndex", NONPUB, null, Type.EmptyTypes, null);
            mIsTransforming = t.GetMethod("IsTransforming", NONPUB, null, Type.EmptyTypes, null);
            mSetTransforming = t.GetMethod("SetIsTransforming", NONPUB, null, new Type[] { typeof(bool) }, null);
            mSetToVehicle = t.GetMethod("SetIsTransformingToVehicle", NONPUB, null, new Type[] { typeof(bool) }, null);
            mVehicleObject = t.GetMethod("GetVehicleObject", NONPUB, null, Type.EmptyTypes, null);
            mRobotObject = t.GetMethod("GetRobotObject", NONPUB, null, Type.EmptyTypes, null);
            mToggleCar = typeof(CharacterControlProxy).GetMethod("TogglePhysicsCar", NONPUB, null, Type.EmptyTypes, null) ?? t.GetMethod("TogglePhysicsCar", NONPUB, null, Type.EmptyTypes, null);
            mCompleteToVehicle = typeof(CharacterControlProxy).GetMethod("CompleteTransformationToVehicle", NONPUB, null, Type.EmptyTypes, null);
            fProxyState = typeof(CharacterControlProxy).GetField("m_PlayerState", NONPUB);
            fNetState = typeof(CharacterControlProxy).GetField("m_NetworkUserProxyState", NONPUB);
            mUpdateState = typeof(CharacterControlProxy).GetMethod("UpdateCharacterState", NONPUB, null, Type.EmptyTypes, null);
            // fNetState and mUpdateState only feed CheckForm, so their absence disables that check
            // without setting broken.
            if (fNetState == null || mUpdateState == null) Log.Info("Proxy form check: this game build is missing something it needs - only the stuck-transform fix runs");
            if (fProxyState != null) mIsVehicleForm = fProxyState.FieldType.GetMethod("IsInVehicleForm", NONPUB, null, Type.EmptyTypes, null);
            // Only these members are required; a missing optional one just skips its step in
            // Finish.
            broken = mSwapRigs == null || mRigIndex == null || mIsTransforming == null || mSetTransforming == null || mCompleteToVehicle == null || fProxyState == null || mIsVehicleForm == null;
            if (broken) Log.Info("Stuck-transform fix: this game build is missing something it needs - off");
        }

        /// <summary>
        /// Main client pass, gated by server role, the 0.25 s interval and FixStuckTransforms
        /// (default on). A proxy counts as stuck once IsTransforming has stayed true for stuckAfter
        /// seconds across passes; Finish then forces the end state.
        /// </summary>
        public static void Tick()
        {
            if (Config.IsServer || Time.time < nextCheck || !Config.GetBool("FixStuckTransforms", true)) return;
            nextCheck = Time.time + 0.25f;
            if (!looked) Look();
            if (broken) return;
            // TransformStuckSeconds is floored at 2 s: a setting of 1 becomes 2, the default 5
            // stays 5. With passes 0.25 s apart, Finish fires on the first pass at or after that
            // many seconds since the proxy was first seen transforming.
            float stuckAfter = Mathf.Max(2f, Config.GetFloat("TransformStuckSeconds", 5f));
            // Ids seen transforming in this pass; after the loop every timer whose id is not in
            // here is dropped, so a proxy must be seen transforming on each pass to keep its
            // timer.
            List<int> alive = new List<int>();
            HookNewProxies();
            // A level change or an expired scan timer triggers a full scene scan that replaces the
            // list; the timer is 60 s with the spawn event hooked and 5 s without.
            string level = Application.loadedLevelName ?? "";
            if (level != proxiesLevel || Time.time >= nextProxyScan)
            {
                proxiesLevel = level;
                nextProxyScan = Time.time + (hooked ? 60f : 5f);
                proxies.Clear();
                foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(CharacterControlProxy))) proxies.Add((CharacterControlProxy)o);
            }
            // Objects reported by ProxyAppeared are merged in between scans; Contains keeps a
            // proxy that a scan already found from being listed twice.
            if (arrived.Count > 0)
            {
                foreach (GameObject go in arrived)
                {
                    if (go == null) continue;
                    CharacterControlProxy p = go.GetComponentInChildren<CharacterControlProxy>();
                    if (p != null && !proxies.Contains(p)) proxies.Add(p);
                }
                arrived.Clear();
            }
            // Unity's overloaded == makes destroyed components compare equal to null, so this
            // drops proxies destroyed since they were listed.
            proxies.RemoveAll(delegate(CharacterControlProxy x) { return x == null; });
            foreach (CharacterControlProxy p in proxies)
            {
                if (p == null) continue;
                try
                {
                    int id = p.GetInstanceID();
                    // animFixed.Add returns false for an id already handled, so culling is changed
                    // once per proxy while ForceAlwaysAnimate is on.
                    if (Config.GetBool("ForceAlwaysAnimate", false) && animFixed.Add(id)) AlwaysAnimate(p);
                    if (Config.GetBool("DriveFrozenAnimations", false) || Config.GetBool("WatchFrozenAnimations", false)) CheckFrozen(p, id);
                    // A proxy that is not transforming loses its timer and gets the form check
                    // instead, so CheckForm and the stuck logic never both run for one proxy in a
                    // pass.
                    if (!(bool)mIsTransforming.Invoke(p, null)) { transformingSince.Remove(id); CheckForm(p, id); continue; }
                    Unstick(p, id);
                    alive.Add(id);
                    float since;
                    // The first pass that sees this proxy transforming only starts its timer;
                    // while fewer than TransformTraces (default 4) traces have started it also
                    // launches a Trace coroutine, and traces is never decreased.
                    if (!transformingSince.TryGetValue(id, out since)) { transformingSince[id] = Time.time; if (traces < Config.GetInt("TransformTraces", 4)) { traces++; ClientTools.Run(Trace(p)); } continue; }
                    if (Time.time - since < stuckAfter) continue;
                    // The timer entry goes before Finish, so a proxy still transforming afterwards
                    // is timed from scratch instead of being finished again on the next pass.
                    transformingSince.Remove(id);
                    Finish(p);
                }
                catch (Exception ex) { if (fixes++ < 5) Log.Error("stuck-transform check", ex); }
            }
            // Keys are copied into a new list because removing from the dictionary while
            // enumerating its key collection would throw.
            foreach (int id in new List<int>(transformingSince.Keys))
                if (!alive.Contains(id)) transformingSince.Remove(id);
            // Bounds the size of animFixed; after clearing, proxies get AlwaysAnimate applied
            // again, which sets the same culling type once more.
            if (animFixed.Count > 500) animFixed.Clear();
        }

        /// <summary>
        /// Sets every Animation under the proxy, including ones on inactive objects, to keep
        /// animating even when its renderers are not visible.
        /// </summary>
        private static void AlwaysAnimate(CharacterControlProxy p)
        {
            foreach (UnityEngine.Animation a in p.GetComponentsInChildren<UnityEngine.Animation>(true))
                if (a != null) a.cullingType = AnimationCullingType.AlwaysAnimate;
        }

        /// <summary>
        /// Compares the form the proxy shows with the form in its networked character data and,
        /// after two disagreeing checks with no agreeing one between them, calls the proxy's
        /// UpdateCharacterState. Example: check 1 finds a mismatch and stores 1; check 2, still
        /// mismatched, raises it to 2, clears the entry and calls the update. A single agreeing
        /// check resets the count.
        /// </summary>
        private static void CheckForm(CharacterControlProxy p, int id)
        {
            if (fNetState == null || mUpdateState == null) return;
            object net = fNetState.GetValue(p);
            if (net == null) return;
            if (mCharacter == null) mCharacter = net.GetType().GetMethod("get_Character", NONPUB, null, Type.EmptyTypes, null);
            CharacterData data = mCharacter != null ? mCharacter.Invoke(net, null) as CharacterData : null;
            if (data == null || data.m_PlayerControlState == null) return;
            // The networked state is read as vehicle form when bit value 16 of m_PlayerState is
            // clear, robot form when it is set.
            bool vehicle = (data.m_PlayerControlState.m_PlayerState & 16u) == 0u;
            bool shown = (bool)mIsVehicleForm.Invoke(fProxyState.GetValue(p), null);
            if (vehicle == shown) { wrongForm.Remove(id); return; }
            int count;
            wrongForm.TryGetValue(id, out count);
            if (++count < 2) { wrongForm[id] = count; return; }
            wrongForm.Remove(id);
            mUpdateState.Invoke(p, null);
            if (catchUps++ < 50) Log.Info("Form caught up on " + p.name + " (now " + (vehicle ? "vehicle" : "robot") + ")");
        }

        private static Dictionary<UnityEngine.Animation, AnimWatch> animWatch = new Dictionary<UnityEngine.Animation, AnimWatch>();
        private class AnimWatch { public float Time; public float At; public int Stuck; public bool Toggled; public bool Driving; }
        private static List<UnityEngine.Animation> driving = new List<UnityEngine.Animation>();
        private static Dictionary<int, UnityEngine.Animation[]> animsOf = new Dictionary<int, UnityEngine.Animation[]>();
        private static Dictionary<int, float> animsAt = new Dictionary<int, float>();
        /// <summary>
        /// Watches each enabled, active Animation under the proxy for a playing clip whose time
        /// stops changing. A clip counts as frozen when its time is the same on two looks at least
        /// 0.2 s apart, which with 0.25 s passes means two passes in a row. In watch-only mode a
        /// frozen component is logged once; in drive mode it is first restarted by toggling
        /// enabled, and if still frozen 0.2 s later it is handed to DriveFrozen for good.
        /// </summary>
        private static void CheckFrozen(CharacterControlProxy p, int id)
        {
            bool drive = Config.GetBool("DriveFrozenAnimations", false);
            UnityEngine.Animation[] anims;
            float scanned;
            // The component list per proxy is cached and refreshed after 5 s, so Animations added
            // later are noticed within that time without a child search on every pass.
            if (!animsOf.TryGetValue(id, out anims) || !animsAt.TryGetValue(id, out scanned) || Time.time - scanned > 5f)
            {
                anims = p.GetComponentsInChildren<UnityEngine.Animation>(true);
                animsOf[id] = anims;
                animsAt[id] = Time.time;
            }
            foreach (UnityEngine.Animation a in anims)
            {
                if (a == null || !a.enabled || !a.gameObject.activeInHierarchy) continue;
                AnimWatch w;
                // A new watch starts with Time = -1, meaning no sample yet, so its first look only
                // records a time.
                if (!animWatch.TryGetValue(a, out w)) { w = new AnimWatch { Time = -1f, At = Time.time }; animWatch[a] = w; }
                if (w.Driving) continue;
                AnimationState st = null;
                // Picks the first state that is enabled, weighted, moving, has a real length, is
                // not a clamped clip already at its end and is reported as playing; finished
                // one-shot clips stand still by design and must not count as frozen.
                foreach (AnimationState s in a)
                {
                    if (!s.enabled || s.weight <= 0f || Mathf.Abs(s.speed) < 0.01f || s.length <= 0.001f) continue;
                    if ((s.wrapMode == WrapMode.ClampForever || s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Clamp) && s.time >= s.length) continue;
                    if (a.IsPlaying(s.name)) { st = s; break; }
                }
                // Nothing playing resets the watch, so a later clip is timed from scratch.
                if (st == null) { w.Time = -1f; w.Stuck = 0; continue; }
                // A first sample or any change in time of more than 0.0001 s restarts the 0.2 s
                // window at this pass.
                if (w.Time < 0f || Mathf.Abs(st.time - w.Time) > 0.0001f) { w.Time = st.time; w.At = Time.time; w.Stuck = 0; continue; }
                if (Time.time - w.At < 0.2f) continue;
                // Watch-only mode uses Toggled as a logged-once flag; because it stays set,
                // turning DriveFrozenAnimations on later skips the restart step and moves this
                // component straight to driving.
                if (!drive) { if (!w.Toggled) { if (frozenLogs++ < 30) Log.Info("Animation " + a.name + " on " + p.name + " is frozen (" + st.name + " stuck at " + st.time.ToString("0.00") + "s) - not touched (DriveFrozenAnimations = false)"); } w.Toggled = true; continue; }
                if (!w.Toggled)
                {
                    w.Toggled = true;
                    // Disabling and re-enabling the component is the restart attempt; At is reset
                    // so the next frozen verdict needs another 0.2 s without progress.
                    a.enabled = false; a.enabled = true; w.At = Time.time;
                    if (frozenLogs++ < 30) Log.Info("Animation " + a.name + " on " + p.name + " is frozen (" + st.name + " stuck at " + st.time.ToString("0.00") + "s) - restarting the component");
                    continue;
                }
                // Once Driving, the component is skipped by this method and stays in the driving
                // list until it is destroyed or DriveFrozen fails on it.
                w.Driving = true;
                driving.Add(a);
                if (frozenLogs++ < 30) Log.Info("Animation " + a.name + " on " + p.name + " still frozen - the mod plays it from now on");
            }
            // Destroyed Animation keys compare equal to null through Unity's ==, so only those are
            // pruned, and only once the dictionary holds more than 400 entries.
            if (animWatch.Count > 400)
            {
                List<UnityEngine.Animation> gone = new List<UnityEngine.Animation>();
                foreach (KeyValuePair<UnityEngine.Animation, AnimWatch> kv in animWatch) if (kv.Key == null) gone.Add(kv.Key);
                foreach (UnityEngine.Animation a in gone) animWatch.Remove(a);
            }
        }

        /// <summary>
        /// Moves every handed-over Animation forward by this frame's Time.deltaTime and samples the
        /// pose, for components whose own playback froze. Iterating from the end lets RemoveAt drop
        /// destroyed or failing entries without skipping the next one. Disabled or inactive
        /// components stay listed but are left alone until they come back.
        /// </summary>
        public static void DriveFrozen()
        {
            if (driving.Count == 0) return;
            float dt = Time.deltaTime;
            for (int i = driving.Count - 1; i >= 0; i--)
            {
                UnityEngine.Animation a = driving[i];
                if (a == null) { driving.RemoveAt(i); continue; }
                if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
                try
                {
                    bool any = false;
                    foreach (AnimationState s in a)
                    {
                        if (!s.enabled || s.weight <= 0f || s.length <= 0.001f) continue;
                        // Each enabled, weighted state advances by deltaTime times its speed. Loop
                        // wraps into the clip length: length 1, time 0.98, dt 0.033 gives 1.013,
                        // stored as 0.013. PingPong wraps over twice the length, and every other
                        // wrap mode is capped at the length, so a one-shot clip holds its last
                        // frame.
                        float t = s.time + dt * s.speed;
                        if (s.wrapMode == WrapMode.Loop) t = Mathf.Repeat(t, s.length);
                        else if (s.wrapMode == WrapMode.PingPong) t = Mathf.Repeat(t, s.length * 2f);
                        else if (t > s.length) t = s.length;
                        s.time = t;
                        any = true;
                    }
                    // Sample applies the states' current times to the objects at once; it runs
                    // only when at least one state was advanced.
                    if (any) a.Sample();
                }
                catch (Exception ex) { if (frozenLogs++ < 40) Log.Error("drive frozen animation", ex); driving.RemoveAt(i); }
            }
        }


        /// <summary>
        /// Proxies Tick walks each pass, rebuilt by full scans and extended from arrived.
        /// </summary>
        private static List<CharacterControlProxy> proxies = new List<CharacterControlProxy>();
        /// <summary>
        /// Level name at the last full scan; a different loaded level forces a rescan.
        /// </summary>
        private static string proxiesLevel;
        /// <summary>
        /// Time.time after which the next full scan is due.
        /// </summary>
        private static float nextProxyScan;
        /// <summary>
        /// Spawned objects queued by ProxyAppeared until Tick looks for proxies in them.
        /// </summary>
        private static List<GameObject> arrived = new List<GameObject>();
        /// <summary>
        /// hookTried makes HookNewProxies try once; hooked records whether the event subscription
        /// succeeded.
        /// </summary>
        private static bool hooked, hookTried;

        /// <summary>
        /// Fields on AnimationController and PlayerControl, resolved lazily by whichever of
        /// Unstick, Trace or Diagnose runs first.
        /// </summary>
        private static FieldInfo fAnimation, fControllers, fPlayerObjects;
        /// <summary>
        /// Layer-0 animation names that Unstick treats as transformation clips; anything else
        /// playing on layer 0 is left alone.
        /// </summary>
        private static readonly string[] TransformAnims = new string[] { "RobotR2V", "VehicleR2Va", "VehicleV2R", "RobotV2Ra" };
        /// <summary>
        /// Last normalized time seen for a clip, and the Time.time since which it has not changed.
        /// </summary>
        private class ClipWatch { public float T; public float Since; }
        /// <summary>
        /// Keyed by proxy id, controller index and animation name, so each rig's clip is watched on
        /// its own.
        /// </summary>
        private static Dictionary<string, ClipWatch> clipWatch = new Dictionary<string, ClipWatch>();
        /// <summary>
        /// Clip names already logged by Unstick, so each clip is reported once.
        /// </summary>
        private static HashSet<string> clipLogged = new HashSet<string>();
        private static int unstuck;
        /// <summary>
        /// Proxies with a running Trace; Unstick leaves them alone so the trace records unaltered
        /// playback.
        /// </summary>
        private static HashSet<int> tracing = new HashSet<int>();
        /// <summary>
        /// Traces started so far, compared with TransformTraces in Tick.
        /// </summary>
        private static int traces;
        /// <summary>
        /// Caps Diagnose at 12 log entries.
        /// </summary>
        private static int diags;
        /// <summary>
        /// With FixFrozenTransformClips on, looks at each active rig's layer-0 animation and, when
        /// it is a transformation clip whose normalized time has not moved, sets it to its end so
        /// the transformation can go on. It runs on every pass a proxy is transforming, and its
        /// wait of 0.4 s or 1.5 s is shorter than Finish's minimum of 2 s. Controller and rig
        /// arrays are paired by index; a controller without an active rig at its index is skipped.
        /// </summary>
        private static void Unstick(CharacterControlProxy p, int id)
        {
            if (!Config.GetBool("FixFrozenTransformClips", false) || tracing.Contains(id)) return;
            string st = default(string);
            if (fAnimation == null) fAnimation = typeof(AnimationController).GetField("m_Animation", NONPUB);
            if (fControllers == null) fControllers = typeof(PlayerControl).GetField("m_AnimationController", NONPUB);
            if (fPlayerObjects == null) fPlayerObjects = typeof(PlayerControl).GetField("m_PlayerObject", NONPUB);
            Array ctlrs = fControllers != null ? fControllers.GetValue(p) as Array : null;
            Array rigs = fPlayerObjects != null ? fPlayerObjects.GetValue(p) as Array : null;
            if (ctlrs == null || fAnimation == null) return;
            for (int i = 0; i < ctlrs.Length; i++)
            {
                AnimationController c = ctlrs.GetValue(i) as AnimationController;
                GameObject rig = rigs != null && i < rigs.Length ? rigs.GetValue(i) as GameObject : null;
                if (c == null || rig == null || !rig.activeSelf) continue;
                if (!c.GetAnimPlayingOnLayer(0, out st) || Array.IndexOf(TransformAnims, st) < 0) continue;
                UnityEngine.Animation a = fAnimation.GetValue(c) as UnityEngine.Animation;
                string cn = c.GetClipName(st);
                AnimationState s = (a != null && cn != null) ? a[cn] : null;
                // Clips past 99% are left to finish on their own and are not watched.
                if (s == null || s.normalizedTime > 0.99f) continue;
                string key = id + ":" + i + ":" + st;
                ClipWatch w;
                // First sighting records the time, and a clip of 0.05 s or less is jumped to its
                // end at once. A moved clip restarts its wait. An unmoved clip is jumped once it
                // has stood still for 0.4 s, or 1.5 s with DriveFrozenAnimations on; with 0.25 s
                // passes, a clip first seen at time T is jumped at about T+0.5 or T+1.5.
                if (!clipWatch.TryGetValue(key, out w)) { clipWatch[key] = new ClipWatch { T = s.normalizedTime, Since = Time.time }; if (s.length > 0.05f) continue; }
                else if (Mathf.Abs(s.normalizedTime - w.T) > 0.001f) { w.T = s.normalizedTime; w.Since = Time.time; continue; }
                else if (Time.time - w.Since < (Config.GetBool("DriveFrozenAnimations", false) ? 1.5f : 0.4f) && s.length > 0.05f) continue;
                s.normalizedTime = 1f;
                clipWatch.Remove(key);
                unstuck++;
                // On the first-sighting path w is still null from TryGetValue, so the logged
                // percentage is 0.
                if (clipLogged.Add(cn)) Log.Info("Transform: clip " + cn + " (" + st + ") doesn't play on other players' copies (length " + s.length.ToString("0.00") + "s, stuck at " + Mathf.RoundToInt(w != null ? w.T * 100f : 0f) + "%) - skipping to its end so the transform carries on");
            }
            // The whole watch table is dropped past 200 entries, which restarts every clip's wait.
            if (clipWatch.Count > 200) clipWatch.Clear();
        }

        /// <summary>
        /// Coroutine that records a one-off snapshot of a proxy's Animation components and rigs,
        /// then samples its transform state every 0.1 s for 2.5 s and writes everything as one log
        /// entry at the end. While it runs the proxy is in tracing, which keeps Unstick off it.
        /// </summary>
        private static IEnumerator Trace(CharacterControlProxy p)
        {
            string st = default(string);
            int who = p.GetInstanceID(); tracing.Add(who);
            StringBuilder sb = new StringBuilder("Transform trace for " + p.name + " (frame " + Time.frameCount + "):");
            try
            {
                if (fAnimation == null) fAnimation = typeof(AnimationController).GetField("m_Animation", NONPUB);
                if (fControllers == null) fControllers = typeof(PlayerControl).GetField("m_AnimationController", NONPUB);
                if (fPlayerObjects == null) fPlayerObjects = typeof(PlayerControl).GetField("m_PlayerObject", NONPUB);
                Array rigs = fPlayerObjects != null ? fPlayerObjects.GetValue(p) as Array : null;
                Array ctlrs = fControllers != null ? fControllers.GetValue(p) as Array : null;
                foreach (UnityEngine.Animation a in p.GetComponentsInChildren<UnityEngine.Animation>(true))
                {
                    string path = a.name;
                    // Builds the component's path relative to the proxy by walking parents up to,
                    // but not including, the proxy's own transform.
                    for (Transform t = a.transform.parent; t != null && t != p.transform; t = t.parent) path = t.name + "/" + path;
                    int under = -1;
                    // under is the index of the rig this component sits on or below, -1 when none;
                    // owner below is the index of the controller whose m_Animation is this
                    // component, the last match winning.
                    for (int i = 0; rigs != null && i < rigs.Length; i++)
                    {
                        GameObject rig = rigs.GetValue(i) as GameObject;
                        if (rig != null && (a.transform == rig.transform || a.transform.IsChildOf(rig.transform))) { under = i; break; }
                    }
                    int owner = -1;
                    for (int i = 0; ctlrs != null && i < ctlrs.Length; i++)
                    {
                        AnimationController c = ctlrs.GetValue(i) as AnimationController;
                        if (c != null && fAnimation != null && fAnimation.GetValue(c) == a) owner = i;
                    }
                    int n = 0;
                    string playing = "";
                    foreach (AnimationState s in a)
                    {
                        n++;
                        // Lists each playing state as name@time; n counts all states, playing or
                        // not.
                        if (a.IsPlaying(s.name)) playing += " " + s.name + "@" + s.time.ToString("0.00");
                    }
                    sb.Append("\n   Animation " + path + (a.gameObject.activeInHierarchy ? "" : " (inactive)") + (a.enabled ? "" : " (off)") + " under rig " + under + ", driven by controller " + owner + ", cull " + a.cullingType + ", " + n + " clips" + (playing.Length > 0 ? ", playing" + playing : ""));
                }
                for (int i = 0; rigs != null && i < rigs.Length; i++)
                {
                    GameObject rig = rigs.GetValue(i) as GameObject;
                    string path = rig == null ? "-" : rig.name;
                    for (Transform t = rig != null ? rig.transform.parent : null; t != null && t != p.transform; t = t.parent) path = t.name + "/" + path;
                    sb.Append("\n   rig " + i + " object: " + path + (rig != null && !rig.activeInHierarchy ? " (inactive)" : ""));
                }
            }
            catch (Exception e) { sb.Append(" (animation list failed: " + e.Message + ")"); }
            float since = Time.time;
            float at = 0f;
            string last = null;
            // p != null uses Unity's ==, so destroying the proxy ends sampling early; yield return
            // null resumes next frame, and the 0.1 s gate limits how often a line is added.
            while (Time.time - since < 2.5f && p != null)
            {
                if (Time.time >= at)
                {
                    at = Time.time + 0.1f;
                    StringBuilder now = new StringBuilder();
                    try
                    {
                        Array ctlrs = fControllers != null ? fControllers.GetValue(p) as Array : null;
                        Array rigs = fPlayerObjects != null ? fPlayerObjects.GetValue(p) as Array : null;
                        now.Append("tr=" + ((bool)mIsTransforming.Invoke(p, null) ? 1 : 0) + " rig=" + mRigIndex.Invoke(p, null));
                        for (int i = 0; ctlrs != null && i < ctlrs.Length; i++)
                        {
                            AnimationController c = ctlrs.GetValue(i) as AnimationController;
                            GameObject rig = rigs != null && i < rigs.Length ? rigs.GetValue(i) as GameObject : null;
                            if (rig == null || !rig.activeSelf || c == null || !c.GetAnimPlayingOnLayer(0, out st)) continue;
                            UnityEngine.Animation a = fAnimation != null ? fAnimation.GetValue(c) as UnityEngine.Animation : null;
                            string cn = c.GetClipName(st);
                            AnimationState s = (a != null && cn != null) ? a[cn] : null;
                            now.Append(" [" + i + " " + st);
                            if (s != null) now.Append(" t=" + s.time.ToString("0.000") + "/" + s.length.ToString("0.00") + " en=" + (s.enabled ? 1 : 0) + " sp=" + s.speed + " anim:" + (a.gameObject == rig ? "rig" : a.gameObject.name) + (a.gameObject.activeInHierarchy ? "" : "(INACTIVE)") + (a.enabled ? "" : "(OFF)") + " playing=" + (a.IsPlaying(cn) ? 1 : 0));
                            now.Append("]");
                        }
                    }
                    catch (Exception e) { now.Append(" error " + e.Message); }
                    string nowStr = now.ToString();
                    // Each line carries seconds since start and frame number; a line equal to the
                    // previous one is written as (same).
                    sb.Append("\n   +" + (Time.time - since).ToString("0.00") + "s f" + Time.frameCount + " " + (nowStr == last ? "(same)" : nowStr));
                    last = nowStr;
                }
                yield return null;
            }
            tracing.Remove(who);
            Log.Info(sb.ToString());
        }

        /// <summary>
        /// Logs, for at most 12 calls in all, the rig index, the shown form and, per rig, its
        /// active state, layer-0 animation and clip details. Finish calls it before changing
        /// anything, so the entry shows the stuck state.
        /// </summary>
        private static void Diagnose(CharacterControlProxy p)
        {
            if (diags++ >= 12) return;
            string st = default(string);
            try
            {
                if (fAnimation == null) fAnimation = typeof(AnimationController).GetField("m_Animation", NONPUB);
                if (fControllers == null) fControllers = typeof(PlayerControl).GetField("m_AnimationController", NONPUB);
                if (fPlayerObjects == null) fPlayerObjects = typeof(PlayerControl).GetField("m_PlayerObject", NONPUB);
                Array ctlrs = fControllers != null ? fControllers.GetValue(p) as Array : null;
                Array rigs = fPlayerObjects != null ? fPlayerObjects.GetValue(p) as Array : null;
                StringBuilder sb = new StringBuilder("Transform diagnosis for " + p.name + ": rig " + mRigIndex.Invoke(p, null) + ", shown as " + ((bool)mIsVehicleForm.Invoke(fProxyState.GetValue(p), null) ? "vehicle" : "robot"));
                for (int i = 0; ctlrs != null && i < ctlrs.Length; i++)
                {
                    AnimationController c = ctlrs.GetValue(i) as AnimationController;
                    GameObject rig = rigs != null && i < rigs.Length ? rigs.GetValue(i) as GameObject : null;
                    sb.Append(" | rig " + i + (rig == null ? " (none)" : (rig.activeSelf ? " active" : " inactive")));
                    if (c == null) { sb.Append(", no controller"); continue; }
                    if (!c.GetAnimPlayingOnLayer(0, out st)) { sb.Append(", layer 0: nothing"); continue; }
                    sb.Append(", layer 0: " + st + " finished=" + c.IsAnimFinishedOnLayer(0));
                    UnityEngine.Animation a = fAnimation != null ? fAnimation.GetValue(c) as UnityEngine.Animation : null;
                    string cn = c.GetClipName(st);
                    AnimationState s = (a != null && cn != null) ? a[cn] : null;
                    if (a == null) { sb.Append(", no Animation"); continue; }
                    if (s == null) { sb.Append(", clip '" + cn + "' missing"); continue; }
                    sb.Append(", clip " + cn + " t=" + s.normalizedTime.ToString("0.00") + " wrap=" + s.wrapMode + " enabled=" + s.enabled + " speed=" + s.speed + " weight=" + s.weight.ToString("0.00") + " playing=" + a.isPlaying + " animOn=" + a.enabled + " cull=" + a.cullingType);
                }
                Log.Info(sb.ToString());
            }
            catch (Exception e) { Log.Error("transform diagnosis", e); }
        }

        /// <summary>
        /// Forces a stuck transformation to end in the form the proxy state already shows, through
        /// the game's own methods. For vehicle form it makes rig 1 current, runs TogglePhysicsCar
        /// when found and completes the vehicle transformation; for robot form it returns to rig 0,
        /// hides the vehicle object, shows the robot object and clears the transforming flag. The
        /// to-vehicle flag is cleared in both cases when its setter exists.
        /// </summary>
        private static void Finish(CharacterControlProxy p)
        {
            Diagnose(p);
            bool vehicle = (bool)mIsVehicleForm.Invoke(fProxyState.GetValue(p), null);
            int rig = (int)mRigIndex.Invoke(p, null);
            if (vehicle)
            {
                // The index is read again after SwapRigs rather than assumed, so the next test
                // sees what the swap produced.
                if (rig == 0) { mSwapRigs.Invoke(p, null); rig = (int)mRigIndex.Invoke(p, null); }
                if (rig == 1 && mToggleCar != null)
                {
                    // DestroyImmediate removes the Rigidbody within this call rather than at the
                    // end of the frame, so it is already gone when TogglePhysicsCar runs.
                    Rigidbody rb = p.GetComponent<Rigidbody>();
                    if (rb != null) UnityEngine.Object.DestroyImmediate(rb);
                    mToggleCar.Invoke(p, null);
                }
                mCompleteToVehicle.Invoke(p, null);
            }
            else
            {
                if (rig != 0) mSwapRigs.Invoke(p, null);
                GameObject vo = mVehicleObject != null ? mVehicleObject.Invoke(p, null) as GameObject : null;
                if (vo != null) vo.SetActive(false);
                GameObject ro = mRobotObject != null ? mRobotObject.Invoke(p, null) as GameObject : null;
                if (ro != null && !ro.activeSelf) ro.SetActive(true);
                mSetTransforming.Invoke(p, new object[] { false });
            }
            if (mSetToVehicle != null) mSetToVehicle.Invoke(p, new object[] { false });
            if (fixes++ < 50) Log.Info("Stuck transform fixed on " + p.name + " (finished into " + (vehicle ? "vehicle" : "robot") + " form)");
        }
    }
}

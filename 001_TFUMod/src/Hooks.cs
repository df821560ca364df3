/*
 * Static hook bodies that the game calls in place of, or ahead of, its own methods, together with
 * the one-time setup that loads the config. Most return a bool. False lets the game's own code go
 * on, as the ClientLoaderAwake and OptionsSent comments state; true means the hook has handled the
 * call. Handles to private game members are looked up by reflection on first use and kept in
 * static fields, and a failed lookup usually ends in false. BundleRetry's per-name failure counts
 * also decide whether OpenScene skips a screen, and the hitch report reads the count of hidden
 * missing-script warnings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

namespace TFUMod
{
    /// <summary>Hook bodies (called from the injected IL), patching, and installation.</summary>
    public static class Hooks
    {
        /// <summary>
        /// Makes the config load and the startup log line in ClientLoaderAwake happen only on its
        /// first call.
        /// </summary>
        private static bool initialised;

        /// <summary>
        /// Reflection handles cached after their first lookup. While one is null, the hook that
        /// needs it ends in false.
        /// </summary>
        private static MethodInfo mLocalSystemMessage;
        private static MethodInfo mStateCharacter;
        private static FieldInfo fStateAccount;
        private static FieldInfo fAccountOptions;
        private static FieldInfo fChatComponent;

        /// <summary>
        /// Number of missing-script warnings dropped so far; HitchWatch puts it into its report.
        /// </summary>
        public static int MissingScriptWarnings;

        private const string MissingScript = "The referenced script on this Behaviour is missing!";

        /// <summary>
        /// Every logged line passes through here first. Unity's "The referenced script on this
        /// Behaviour is missing!" is dropped (and counted) unless HideMissingScriptWarnings is
        /// off; any other message prints as usual.
        /// </summary>
        public static bool LogMessage(object handler, string message, string stack, LogType type)
        {
            // Crash counting and weapon diagnostics see every message, including the ones dropped
            // below.
            CrashReports.Counted(message, type);
            WeaponDiag.Seen(message, stack, type);
            // Only an exact match with the known text goes on; every other message returns false
            // and prints as usual.
            if (message != MissingScript || message == null
                || message.Length != MissingScript.Length) { return false; }
            // The setting is read the first time a matching message arrives.
            if (!hideMissingLooked) { hideMissingLooked = true; hideMissing = Config.GetBool("HideMissingScriptWarnings", true); }
            if (!hideMissing) { return false; }
            MissingScriptWarnings++;
            // True drops this line from the log.
            return true;
        }

        private static bool hideMissing, hideMissingLooked;

        /// <summary>
        /// True when the local character is still muted: a notice with the time left is shown
        /// above the chat instead of sending the message.
        /// </summary>
        public static bool ChatMuted(Component chat)
        {
            // Any failure in here ends in false, which lets the message be sent.
            try
            {
                GameObject player = IGameUI.GetLocalUser();
                if (player == null) { return false; }
                NetworkUserClientState state = player.GetComponent<NetworkUserClientState>();
                if (state == null) { return false; }
                if (mStateCharacter == null)
                {
                    // The getter is looked up on the runtime type of the first state seen, then
                    // reused for later calls.
                    mStateCharacter = state.GetType().GetMethod("get_Character", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
                }
                CharacterData me = mStateCharacter == null ? null : mStateCharacter.Invoke(state, null) as CharacterData;
                if (me == null) { return false; }
                // mutedUntil is compared with UtcNow; once that time has passed, the character
                // counts as unmuted.
                TimeSpan mute = me.mutedUntil - DateTime.UtcNow;
                if (mute <= TimeSpan.Zero) { return false; }
                // Rounds up, so 30.2 minutes left gives 31.
                int minutes = (int)Math.Ceiling(mute.TotalMinutes);   // Math.Ceiling returns a double
                // Examples: 1 gives "1 more minute"; 31 gives "31 more minutes"; 150 gives "about
                // 2 hours 30 minutes"; 180 gives "about 3 hours". From 120 minutes on, the hours
                // form is used.
                string left = minutes < 120
                    ? (minutes == 1 ? "1 more minute" : minutes + " more minutes")
                    : minutes / 60 + " hours" + (minutes % 60 > 0 ? " " + (minutes % 60) + " minutes" : "");
                if (minutes >= 120) { left = "about " + left; }
                string note = "You are muted for " + left + ".";

                // print it above the chatbox like the game's own notices, without sending anything
                if (fChatComponent == null) { fChatComponent = chat.GetType().GetField("chatComponent", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance); }
                object target = fChatComponent == null ? null : fChatComponent.GetValue(chat);
                if (target != null)
                {
                    if (mLocalSystemMessage == null)
                    {
                        foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                        {
                            // Takes the first method with that name and three parameters.
                            if (m.Name == "LocalSystemMessage" && m.GetParameters().Length == 3) { mLocalSystemMessage = m; break; }
                        }
                    }
                    if (mLocalSystemMessage != null)
                    {
                        Type extra = mLocalSystemMessage.GetParameters()[2].ParameterType;
                        // A value-type third parameter can't take null, so it gets a default
                        // instance; a reference type gets null.
                        mLocalSystemMessage.Invoke(target, new object[] { note, null, extra.IsValueType ? Activator.CreateInstance(extra) : null });
                        // True is returned only after the notice has printed. If the chat
                        // component or the method isn't found, the code falls through to false.
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        public static bool OptionsSent(object options)
        {
            // The options are saved on every send.
            SavedSettings.Save(options);
            return false;   // the game still sends them as well
        }

        public static bool SyncAccount(object state, byte[] data)
        {
            // With saved settings off, or missing input, the game handles the sync itself.
            if (!SavedSettings.On || state == null || data == null) { return false; }
            object account;
            try
            {
                if (fStateAccount == null) { fStateAccount = state.GetType().GetField("account", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance); }
                account = fStateAccount == null ? null : fStateAccount.GetValue(state);
                if (account == null) { return false; }
                // Fills the account object with the received bytes.
                PropertySystem.PropertySerializer.Deserialize(new uLink.BitStream(data, false), (PropertySystem.IPropertyHolder)account);
            }
            catch (Exception ex) { Log.Error("sync account", ex); return false; }

            try
            {
                if (fAccountOptions == null) { fAccountOptions = account.GetType().GetField("m_Options", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance); }
                // Runs after the deserialize, so the restored options are the values left on the
                // account.
                if (fAccountOptions != null) { SavedSettings.Restore(fAccountOptions.GetValue(account)); }
            }
            catch (Exception ex) { Log.Error("restore settings", ex); }
            // Returns true even if restoring failed, because the account was already filled.
            return true;
        }

        // --- nameplate founder check: skip it when the plate lacks the parts it reads ---
        private static FieldInfo fNpProxy;
        private static FieldInfo fNpFounder;
        private static FieldInfo fNpMod;
        private static FieldInfo fNpState;
        private static MethodInfo mNpCharacter;
        private static bool npLooked;
        /// <summary>
        /// Holds each kind of missing part that has been logged, so each is reported only once per
        /// session.
        /// </summary>
        private static readonly HashSet<string> npTold = new HashSet<string>();

        private static bool Missing(object o)
        {
            // The cast makes Unity's overloaded equality apply, so a destroyed Unity object counts
            // as missing as well as a true null.
            return o == null || (o is UnityEngine.Object && (UnityEngine.Object)o == null);
        }

        public static bool NameplateFounder(Component plate)
        {
            try
            {
                // The fields are looked up once, on the runtime type of the first plate seen.
                if (!npLooked)
                {
                    npLooked = true;
                    BindingFlags f = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                    Type plateType = plate.GetType();
                    fNpProxy = plateType.GetField("netPlayerProxy", f);
                    fNpFounder = plateType.GetField("founderIcon", f);
                    fNpMod = plateType.GetField("modIcon", f);
                    fNpState = plateType.GetField("networkUserStateComponent", f);
                    // The proxy state type is found by name in the game's assembly; if it isn't
                    // there, the character is never read.
                    Type proxyState = typeof(PlayerControl).Assembly.GetType("NetworkUserProxyState");
                    if (proxyState != null) { mNpCharacter = proxyState.GetMethod("get_Character", f); }
                }
                // If any field is absent, the game runs its own check.
                if (fNpProxy == null || fNpFounder == null || fNpMod == null || fNpState == null) { return false; }
                object proxy = fNpProxy.GetValue(plate);
                object founder = fNpFounder.GetValue(plate);
                object mod = fNpMod.GetValue(plate);
                object state = fNpState.GetValue(plate);
                object character = !Missing(state) && mNpCharacter != null ? mNpCharacter.Invoke(state, null) : null;
                // The first missing part wins. The character only counts as missing when a state
                // exists but returns no character.
                string lacking = Missing(proxy) ? "player"
                    : Missing(founder) ? "founder badge"
                    : Missing(mod) ? "moderator icon"
                    : !Missing(state) && character == null ? "character" : null;
                // With every part present, the game's own check runs.
                if (lacking == null) { return false; }
                if (npTold.Add(lacking))
                {
                    Log.Info("Nameplate: no " + lacking + " on a nameplate - skipping the game's founder check for it (it threw every frame)");
                }
                Component modIcon = mod as Component;
                CharacterData data = character as CharacterData;
                // Does the moderator-icon part itself: the icon shows only for admins, and only
                // when both the icon and the character exist.
                if (modIcon != null && data != null) { modIcon.gameObject.SetActive(data.isAdmin); }
                return true;
            }
            catch { return true; }
        }

        public static bool MockLobbyAwake(MockLobbyService lobby)
        {
            try
            {
                // Handshake retries go up to 30.
                uLink.Network.config.handshakeRetriesMaxCount = 30;
                bool enc = Config.GetBool("NetworkEncryption", false);
                // Encryption is off by default; when turned on, the fixed public key below is set.
                if (enc)
                {
                    uLink.Network.publicKey = new uLink.PublicKey(
                        "<RSAKeyValue><Modulus>zW5IMpZLiZtSgkwwzq86CMDzeppyGdH9686QyFo5kbPu1kK7Oc7FaYQ16SuNLiwAVGxV8G2saGQP9IyF838ovowlSIqb3qAShd9aalhCHX+6huxQEe34Nzyd1KX2K/9Plo9yEh7Xt9MwoJ2px3AmDv6GjGPq1lcBizXdmhH+Z4M=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
                }
                Log.Info("MockLobbyService active (no lobby server, direct to game server, " + (enc ? "encrypted" : "no encryption") + ")");
            }
            catch (Exception ex) { Log.Error("MockLobbyAwake", ex); }
            // Returns true even after an error.
            return true;
        }

        public static string GameServerAddress()
        {
            // With no remote ServerAddress configured, fall back to ClientConfig's LobbyHost
            // when that names a remote host.
            string addr = Config.Get("ServerAddress", "").Trim();
            // An empty value, or one starting with "127." or "localhost", counts as local and
            // sends the lookup to LobbyHost.
            if (addr.Length == 0 || addr.StartsWith("127.") || addr.StartsWith("localhost", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    ClientConfig cc = ClientConfig.Instance;
                    string host = cc == null ? "" : (cc.LobbyHost ?? "").Trim();
                    if (host.Length > 0 && !host.StartsWith("127.") && !host.StartsWith("localhost", StringComparison.OrdinalIgnoreCase))
                    {
                        // A host with no colon gets ":" plus ServerPort (default 7001) added.
                        return host.IndexOf(':') >= 0 ? host : host + ":" + Config.GetInt("ServerPort", 7001);
                    }
                }
                catch { }
            }
            // With nothing configured and no remote LobbyHost, the loopback default in the code is
            // used.
            if (addr.Length == 0) { addr = "127.0.0.1:7001"; }
            return addr.IndexOf(':') >= 0 ? addr : addr + ":" + Config.GetInt("ServerPort", 7001);
        }

        public static bool ShowLoginScreen(ClientApplication app)
        {
            // AutoLogin comes before both login screens.
            if (Config.GetBool("AutoLogin", false))
            {
                AutoLogin.Begin(app);
                return true;
            }
            // Enabled by default. The server address goes into PlayerPrefs under serverIP and the
            // login watcher starts before the game's screen opens; false lets that screen show.
            if (Config.GetBool("OriginalLoginScreen", true))
            {
                string addr = GameServerAddress();
                try
                {
                    PlayerPrefs.SetString("serverIP", addr);
                    PlayerPrefs.Save();
                }
                catch { }
                Log.Info("Showing the game's own login screen - server " + addr);
                LoginWatcher.Begin();
                if (ClientLoader.Instance != null && ClientLoader.Instance.clientParameters != null)
                {
                    // The faction is reset to UNKNOWN before the game's own screen opens.
                    ClientLoader.Instance.clientParameters.selectedFaction = Faction.UNKNOWN;
                }
                return false;
            }
            // Otherwise the mod's own panel replaces the game's screen.
            LoginPanel.Show(app);
            return true;
        }

        /// <summary>
        /// Failure counts per content file name for this session. OpenScene looks scene names up in
        /// the same table.
        /// </summary>
        private static readonly Dictionary<string, int> bundleFailures = new Dictionary<string, int>();

        public static bool MoveMapInteract(MoveMapTrigger door)
        {
            try
            {
                // m_gameMode is looked up on every call; it isn't cached.
                FieldInfo fGameMode = typeof(MoveMapTrigger).GetField("m_gameMode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                UnityEngine.Object target = fGameMode == null ? null : fGameMode.GetValue(door) as UnityEngine.Object;
                // A door with no target is left to the game.
                if (target == null) { return false; }
                GameObject local = IGameUI.GetLocalUser();
                UserTransferClient transfer = local == null ? null : local.GetComponent<UserTransferClient>();
                if (transfer == null)
                {
                    Log.Info("Map door " + door.name + ": no local user yet");
                    return false;
                }
                Log.Info("Map door " + door.name + " -> " + target.name);
                // The target's name is passed as the single entry of the string array.
                transfer.ChangeMap("", false, new string[] { target.name }, false, false);
                return true;
            }
            catch (Exception ex) { Log.Error("map door", ex); }
            return false;
        }

        public static bool OptionsExitMap(UIOptionsMenu menu)
        {
            try
            {
                Log.Info("Options: Exit map -> back to base");
                // Calls the menu's own GoToBaseMap. If that method isn't found, the game's handler
                // runs instead.
                MethodInfo goBase = typeof(UIOptionsMenu).GetMethod("GoToBaseMap", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (goBase == null) { return false; }
                goBase.Invoke(menu, null);
                return true;
            }
            catch (Exception ex) { Log.Error("options exit map", ex); }
            return false;
        }

        public static bool OptionsLogout(UIOptionsMenu menu)
        {
            try
            {
                Log.Info("Options: Logout");
                GameObject local = IGameUI.GetLocalUser();
                uLink.NetworkView lv = local == null ? null : uLink.NetworkView.Get(local);
                // Tells the server before the local logout. With no network view, this step is
                // skipped.
                if (lv != null) { lv.RPC("PlayerQuitFromOptions", uLink.RPCMode.Server); }
                // Each of these steps has its own guard, so a failure here doesn't stop the logout
                // below.
                try { EventDispatcher.instance.DispatchEvent(new LogoutEvent(), true); } catch { }
                try { IGameUI.ClosePauseMenu(); } catch { }
                ClientApplication.instance.Logout();
                return true;
            }
            catch (Exception ex) { Log.Error("options logout", ex); }
            return false;
        }

        public static bool CreateAccountClicked(UILogin login)
        {
            // The mod's sign-up panel replaces the game's account creation.
            try { SignUpPanel.Show(); return true; }
            catch (Exception ex) { Log.Error("create account", ex); }
            return false;
        }

        public static bool LobbyLogin(MockLobbyService lobby, LoginDetails details, ClientSystemInfo unused, Action<LoginSuccessData> onSuccess, Action<LoginResult> onFailure)
        {
            try
            {
                // A missing lobby or missing details leaves the login to the game.
                if (lobby == null || details == null) { return false; }
                // The mod's login runs as a coroutine on the lobby object, and the game's
                // callbacks are handed on to it.
                lobby.StartCoroutine(AccountClient.Login(lobby, details, onSuccess, onFailure));
                return true;
            }
            catch (Exception ex) { Log.Error("account login", ex); return false; }
        }

        public static bool BundleRetry(object bundle)
        {
            try
            {
                BindingFlags f = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                Type type = bundle.GetType();
                FieldInfo nameField = type.GetField("bundleName", f);
                string name = nameField == null ? null : nameField.GetValue(bundle) as string;
                // Bundles whose name can't be read are all counted under "?".
                name = name ?? "?";
                FieldInfo errorField = type.GetField("permanentError", f);
                string error = errorField == null ? null : errorField.GetValue(bundle) as string;
                // Every failure is passed to DownloadCache before it is counted.
                DownloadCache.Failed(name, error);
                int count;
                bundleFailures.TryGetValue(name, out count);
                bundleFailures[name] = ++count;
                // At least one attempt is allowed. With the default of 5, failures 1 to 4 return
                // false so the game tries again; the fifth logs once; later ones return true
                // without logging.
                int maxAttempts = Math.Max(1, Config.GetInt("BundleMaxAttempts", 5));
                if (count < maxAttempts) { return false; }
                error = errorField == null ? null : errorField.GetValue(bundle) as string;
                if (count == maxAttempts)
                {
                    Log.Info("Content file '" + name + "' failed " + count + " times (" + (error ?? "?") + ") - not asking for it again this session");
                }
                // free the old WWW right away
                MethodInfo dispose = type.GetMethod("DisposeWww", f, null, Type.EmptyTypes, null);
                if (dispose != null) { dispose.Invoke(bundle, null); }
                // An existing error text is kept; a message is written only when there is none.
                if (errorField != null && error == null)
                {
                    errorField.SetValue(bundle, "gave up after " + count + " tries");
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("content download retry", ex);
            }
            return false;
        }

        // --- disabled screens (window list), one hook ---
        public static bool OpenScene(object root, object openEvent)
        {
            // A screen listed in DisabledScreens shows a notice instead of opening.
            try
            {
                // sceneName is read by reflection from the event's runtime type.
                PropertyInfo sceneProperty = openEvent.GetType().GetProperty("sceneName");
                string scene = sceneProperty == null ? null : sceneProperty.GetValue(openEvent, null) as string;
                if (string.IsNullOrEmpty(scene)) { return false; }
                // DisabledScreens is a comma list matched without regard to case; the empty
                // default disables no screen.
                foreach (string part in Config.Get("DisabledScreens", "").Split(','))
                {
                    string name = part.Trim();
                    if (name.Length == 0 || !string.Equals(name, scene, StringComparison.OrdinalIgnoreCase)) { continue; }
                    Log.Info("Screen " + scene + " is turned off (DisabledScreens)");
                    // Only the store and laboratory screens get their own label.
                    string label = scene.Equals("UIShop", StringComparison.OrdinalIgnoreCase) ? "The Store"
                        : (scene.Equals("UILaboratory", StringComparison.OrdinalIgnoreCase) ? "Engineering" : "This screen");
                    NoticePanel.Show("NOT AVAILABLE YET", label + " isn't available on this server yet.");
                    return true;
                }
                // a screen whose content file failed to download too often is skipped
                int fails;
                // The table is keyed by content file name, so only a screen whose file has the
                // same name is skipped here.
                if (bundleFailures.TryGetValue(scene, out fails) && fails >= Math.Max(1, Config.GetInt("BundleMaxAttempts", 5)))
                {
                    Log.Info("Screen " + scene + " skipped (it failed to download earlier)");
                    // Returns true without showing any notice.
                    return true;
                }
            }
            catch (Exception ex) { Log.Error("open screen", ex); }
            return false;
        }

        public static bool DownloadFailureBar(object loader)
        {
            // Hidden by default; ShowDownloadFailureBar=true shows it.
            return !Config.GetBool("ShowDownloadFailureBar", false);
        }

        public static bool ClientLoaderAwake(ClientLoader loader)
        {
            // The config loads before anything else reads it.
            if (!initialised)
            {
                initialised = true;
                try
                {
                    Config.Load();
                    Application.runInBackground = true;
                    Log.Info("=== TFUMod loaded (" + (Config.IsServer ? "SERVER" : "client") + " mode, " + (IntPtr.Size == 8 ? "64" : "32") + "-bit) ===");
                }
                catch (Exception ex) { UnityEngine.Debug.LogError("[TFUMod] init failed: " + ex); }
            }
            // The client setup below runs on every call, not only the first; both branches return
            // false.
            if (!Config.IsServer)
            {
                CompanyName.MoveSettings();
                VideoSettings.ApplyAtStart();
                ClientTools.Create();
                return false;   // let the game run ClientLoader.Awake
            }
            return false;
        }

        public static void OpenURL(string url)
        {
            try
            {
                // Lowercased, so the match against the blocked list ignores case; the list is
                // matched as plain substrings.
                string lower = (url ?? "").ToLowerInvariant();
                foreach (string part in Config.Get("BlockedLinks", "jagex.com,transformersuniverse.com").Split(','))
                {
                    string block = part.Trim().ToLowerInvariant();
                    if (block.Length > 0 && lower.Contains(block))
                    {
                        Log.Info("Link not opened (old Jagex / TFU website): " + url);
                        return;
                    }
                }
                Log.Info("Opening link: " + url);
            }
            catch { return; }
            Application.OpenURL(url);
        }

        public static UnityEngine.WWW OpenBundleCached(string url, int version, uint crc)
        {
            // Plain pass-through to DownloadCache, which decides how the file is fetched.
            return DownloadCache.OpenCached(url, version, crc);
        }

        public static UnityEngine.WWW OpenBundle(string url)
        {
            return DownloadCache.Open(url);
        }

        public static bool CacheAuthorize(string name, string domain, long size, int expiration, string signature)
        {
            // DownloadCache decides whether the cache request is allowed.
            return DownloadCache.Authorize(name, domain, size, expiration, signature);
        }

        // The request's assetBundle may be missing (or throw when read); only a bundle that
        // really loaded is unloaded, the rest is noted in the log a few times.
        public static void UnloadCreatedBundle(AssetBundleCreateRequest request, bool unloadAllLoadedObjects)
        {
            AssetBundle ab = null;
            // Reading assetBundle can throw; that case is treated like a missing bundle.
            try { ab = request == null ? null : request.assetBundle; }
            catch { }
            if (ab != null) { ab.Unload(unloadAllLoadedObjects); return; }
            // Only the first three empty bundles are logged; the counter keeps rising after that.
            if (++emptyClipBundles <= 3)
            {
                Log.Info("Unloading a content file: one of its sound parts never loaded - nothing to unload there");
            }
        }
        private static int emptyClipBundles;
    }
}

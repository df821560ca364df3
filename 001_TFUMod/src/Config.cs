/*
 * Reads the mod's key=value settings and answers typed lookups on them. Load writes the built-in
 * defaults to tfu_mod.ini when that file is missing and parses it. It then collects -tfu:Key=Value
 * command-line arguments and, on a client only, the saved server settings file. Rebuild merges
 * these three layers into one case-insensitive table: the command line wins over the server
 * settings, which win over the ini. ApplyServerSettings later swaps in a new server layer,
 * rebuilds and saves it. IsServer must be set before Load, and Load must run before any lookup
 * that should see the files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace TFUMod {
    // Settings from tfu_mod.ini next to the game executable (created with defaults on first run).
    public static class Config {
        /// <summary>
        /// The merged table that every Get reads; it stays null until Load runs, so lookups before
        /// then return their defaults.
        /// </summary>
        static Dictionary<string, string> values;

        // True when this copy runs as a server.
        public static bool IsServer = false;

        // Game server settings saved in the game folder; client copies use
        // them on top of their own.
        public const string ServerSettingsFile = "tfu_server_settings.txt";

        /// <summary>
        /// The three source layers kept apart so that one layer, usually the server's, can be
        /// replaced and the table rebuilt without rereading the others; serverValues stays null on
        /// a server or when no saved file exists.
        /// </summary>
        static Dictionary<string, string> iniValues, cmdValues, serverValues = null;

        /// <summary>
        /// Written out verbatim only when tfu_mod.ini does not exist, and never merged into an
        /// existing file, so a key missing from an older file falls back to the default given at
        /// each Get call.
        /// </summary>
        const string DefaultIni =
@"; Transformers Universe local mod settings
; Lines starting with ; are comments.

[client]
; where the client connects (the local game server started by run_server.bat)
ServerAddress = 127.0.0.1:7001
; any name - there is no account system yet
UserName = Player
Password =
; AUTOBOT or DECEPTICON
Faction = AUTOBOT
; true = skip the login panel and log in automatically with UserName / Faction above.
; false = a login screen (any name and password work)
AutoLogin = false
; true = the game's own login and faction screens (October 2014 copies, re-linked to this client's
; content by the content server); false = the mod's simple login panel instead
OriginalLoginScreen = true
; player copies: check the content server for a newer version of the game files at start-up
AutoUpdate = true
; game servers: updates per second (keeps CPU use down, most of all when headless)
ServerFrameRate = 30
; treat the Garage tutorial pop-ups and the starter bots' tutorial videos as already seen
SkipHangarTutorials = true
; more game servers (map doors / Exit map send players there): <game mode>=<port>, ...
ExtraServers = Decepticon_Exterior_FreeRoam=7006
; keep downloaded game content in tfu_cache (next to tuclient.exe) and load it from there next time
DownloadCache = true
; load content through Unity's own cache like the original game (unpacked once to disk, only what's
; in use is kept in memory - false = whole files in memory, the old way that ran out of memory).
; UnityCacheGB: how much disk Unity's cache may use (in AppData\LocalLow)
UnityCache = true
UnityCacheGB = 12
; the hangar terminal in the base interior (press interact there to open the Garage)
HangarTerminal = true
; Select mode -> PvE Crisis sends players to the Crisis server (the Energon Quest), started by
; start_all.bat / run_crisis_server.bat on this port. 0 = off. PvPServerPort: same for PvP
; (run_pvp_server.bat, both factions together).
CrisisServerPort = 7002
CrisisGameMode = EQ_Prototype_03_EnergonQuest_AutobotPlayers
; Decepticons: their own base server and Crisis server (start_all.bat starts all four)
AutobotBasePort = 7001
; 7003 = the Decepticon base (Decepticon_Interior, re-linked by tools\relink\mapfix.py); 7001 = share the Autobot base
DecepticonBasePort = 7003
CrisisServerPortDecepticon = 7004
CrisisGameModeDecepticon = EQ_Prototype_03_EnergonQuest_DecepticonPlayers
PvPServerPort = 7005
; PvP server (run_pvp_server.bat sets PvPMatch=true there): match length and kills to win
PvPMinutes = 30
PvPKillLimit = 20
; PvP map: Arena_Pullen_PowerPlant_TDM, Arena_Pullen_PowerPlant_KOTH, Arena_Pullen_PowerPlant_CTF ... (must match run_pvp_server.bat)
PvPGameMode = Arena_Pullen_PowerPlant_TDM
; keep the bot you had when moving between the base and the Crisis server
KeepBotBetweenServers = true
; seconds to wait before retrying after a failed connection
RetrySeconds = 5
; screen size used every time the game starts (empty = keep last used)
Resolution = 1920x1080
Fullscreen = true
; close the waiting-for-players match screen automatically (F8 closes it by hand)
AutoCloseMatchWaitScreen = true
; open the red force fields around team spawns (normally they open when a match starts)
OpenSpawnBarriers = true
; skip the pre-match countdown and mark yourself as playing (needed for abilities)
StartMatchImmediately = true
; key that opens the game's hangar menu (Barracks = the Garage bot selection screen)
HangarMenuKey = F6

[server]
ServerPort = 7001
MaxPlayers = 32
; game mode sent to clients when they connect (see the game's GameModeTable)
; hangar: Autobot_Interior_InnerBase / Decepticon_Interior_InnerBase
; maps we have: Arena_Pullen_PowerPlant_TDM, EQ_Prototype_03_EnergonQuest_AutobotPlayers
GameMode = Autobot_Interior_InnerBase
; bot everyone gets. Autobots: A001 A002 A006 A007 A009 A011 A014 A022 A025 A026 A036 A043 A045
; Decepticons: A013 A023 A024 A028 A033 A034 A035 A044 A048
Bot = A001
; bots nobody can pick (shown with a lock in the Garage), e.g. ones that crash or aren't finished.
; Ids or names, comma separated: LockedBots = A004, Derail. Takes effect on the next login.
LockedBots =
; Decepticon bots (A013 A023 A028 A044 A048) switch you to the Decepticon side automatically
FactionFollowsBot = true
; player tier: One, Two, Three or Complete (abilities need Three+)
PlayerTier = Complete
; where the bot appears - leave empty to use the map's own spawn point
SpawnPosition =
SpawnRotationY =
; run the match on the server: countdown, match clock and team lists (abilities unlock and the
; spawn barriers open when the countdown ends)
ServerMatch = true
MatchCountdownSeconds = 10
MatchMinutes = 15
; objects that abilities create (mines, repellers, fields...): on/off, how long they last when the
; ability data gives no time, the upper limit, and how far in front thrown ones land (metres)
AbilityObjects = true
AbilityObjectDefaultSeconds = 20
AbilityObjectMaxSeconds = 120
ThrownObjectDistance = 6
; an object another ability teleports to (Outsider's receiver) stays until you place a new one or
; your bot is gone, instead of timing out
TeleportTargetsStay = true
; free-roam maps where the loading view is replaced until your bot is out (part of the map name)
LoadingCameraMaps = Exterior
; bot passives: every car's Vehicle Armor (less damage taken in vehicle form), robot passives
; (Macro's Retaliation...); ModuleStackLimit = most copies of one stacking buff at once
Passives = true
ModuleStackLimit = 20
; ability areas you walk into (Macro's Camouflage Shield dome): true = the area moves with the bot
AbilityZonesFollowCaster = false
; server window: size, and how big its text/buttons are drawn (1 = original)
ServerWindowWidth = 1300
ServerWindowHeight = 730
ServerGuiScale = 1.6
; health and damage (worked out by the server). Empty BotMaxHealth/Shields = the bot's own values.
Damage = true
FriendlyFire = false
DamageMultiplier = 1
RespawnSeconds = 8
BotMaxHealth =
BotMaxShields =
ShieldRechargeDelay = 5
ShieldRechargePerSecond = 0.25
HealthRegenPerSecond = 0
; quick repair back at your base (your spawn room / around your side's spawn points);
; percent of health and shields per second, paused for BaseHealDelay seconds after you're hit
BaseHeal = true
BaseHealPercentPerSecond = 25
BaseHealDelay = 2
BaseHealRadius = 20
; ... and none while an enemy (player or NPC) is this close
BaseHealEnemyRadius = 40
; speed hacks: the server compares the player's game clock with its own (SpeedCheck.cs);
; SpeedHackAction = log (tell admins only), kick, or ban (kick + IP ban for SpeedHackBanHours, 0 = for good)
SpeedHackCheck = true
SpeedHackRatio = 1.3
SpeedHackAction = kick
SpeedHackBanHours = 0
; abilities can't be used again before 85% of their cooldown has passed (by the server's clock)
AbilityCooldownCheck = true
AbilityCooldownTolerance = 0.85
; NPC updates by distance: 10/s within NpcSyncNear metres of your bot, 3/s within NpcSyncFar, else every 2 s
NpcSyncByDistance = true
NpcSyncNear = 60
NpcSyncFar = 150
; encrypt the game connection (NetSecurity.cs): the content server makes a key in this folder
; (tfu_network_key.xml - keep it private) and players' games fetch the public half at login.
; NetworkEncryptionRequired = true refuses unencrypted players (only once everyone has the update)
NetworkEncryption = false
NetworkEncryptionRequired = false
; the server loads the map too (walls block shots, objects sit on the ground, needed for enemies)
ServerLoadsMap = true
; Terrorcons: damage multiplier, seconds a wreck stays, spawn distance for the test buttons.
; Per type (grunt, screamer, hulk, boss, miniboss, trooper): Npc_grunt_Health, Npc_grunt_Shields, Npc_grunt_Damage,
; Npc_grunt_Range, Npc_grunt_Speed (the game files don't hold the real numbers - Jagex's server had them)
NpcDamageMultiplier = 1
NpcCorpseSeconds = 6
NpcSpawnDistance = 20
; quests (Energon Quest maps): run the map's quest, Terrorcon health in quests (the waves were made
; for 4 players), shared lives (empty or 0 = off, a number, or game = the game mode's 15 - every
; death of anyone costs one, none left = quest failed), the game mode's time limit, mining speed
QuestLogic = true
QuestNpcHealthMultiplier = 0.5
QuestLives =
QuestUsesGameModeTime = true
MiningSpeed = 1
; mining probes: walk into a mining site and press the interact key. MiningAutoProbe = true instead
; places one automatically after standing within MiningProbeRange for 2 seconds
MiningAutoProbe = false
MiningProbeRange = 12
MiningInteractRange = 25
MiningRevealRange = 25
; energon: Terrorcons drop it (Energon_grunt / _screamer / _hulk / _miniboss / _boss = amount),
; walk over it to pick it up, mining fills your store too, hold interact at a deposit point to hand it in
NpcEnergonDrops = true
EnergonPickupRange = 7
; energon drops: pieces per kill, height above the ground, scatter; client looks (pop up, fly to you)
EnergonDropPieces = 3
EnergonHeight = 1.2
EnergonSpread = 7
; how high drops pop up, and how fast they fly to you (speed up per second)
EnergonPopHeight = 9
EnergonFlyAcceleration = 60
EnergonEffects = true
; energon scanner (key 7): range it reveals mining sites in, seconds active / cooldown
ScannerRange = 150
ScannerSeconds = 5
ScannerCooldown = 5
; special meter (next to the ammo, level 1 = 100, level 2 = 300): each weapon fills it by its own
; game value per hit and its special does the game's level 1 / level 2 damage. SpecialMeterRate
; speeds filling up or down; the other two are only used if a weapon's data is missing.
SpecialMeterRate = 1
SpecialMeterPerHit = 10
SpecialDamageMultiplier = 2
SpecialLevel2Multiplier = 3.5
; chat: false = the main chat tab only reaches your own side (the all-sides tab always reaches everyone)
ChatAcrossFactions = true
; seconds in the queue after picking a mode before moving to the other server
QueueSeconds = 11
; build pads (Energon Quest): turret / medbay cost (energon you carry), build time, turret damage
TurretCost = 75
MedbayBuildCost = 75
DeviceBuildSeconds = 20
TurretDamage = 40
TurretFireSeconds = 0.5
TurretRange = 100
MedbayCost = 50
EnergonPickupSeconds = 30
EnergonCapacity = 1000
MiningGivesEnergon = true
";
        /// <summary>
        /// Checked on every read rather than cached, by scanning the process arguments for
        /// -batchmode in any letter case.
        /// </summary>
        public static bool Headless {
            get {
                foreach (string a in Environment.GetCommandLineArgs()) {
                    if (string.Equals(a, "-batchmode", StringComparison.OrdinalIgnoreCase)) {
                        return true;
                    }
                }
                return false;
            }
        }

        // Folder next to the game executable
        public static string GameFolder {
            get {
                // In a Unity standalone player, dataPath is the <exe>_Data folder, so its parent
                // is the folder holding the executable, where all of the mod's files live.
                return Directory.GetParent(Application.dataPath).FullName;
            }
        }

        public static void Load() {
            values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string path = Path.Combine(GameFolder, "tfu_mod.ini");
            // File errors while creating or reading the ini are not caught here and reach the
            // caller of Load.
            if (!File.Exists(path)) {
                File.WriteAllText(path, DefaultIni);
            }
            foreach (string raw in File.ReadAllLines(path)) {
                string line = raw.Trim();
                // Section headers are skipped rather than tracked, so [client] and [server] keys
                // share one namespace; if a key appears twice, the later line wins through the
                // indexer assignment.
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#") || line.StartsWith("[")) {
                    continue;
                }
                int eq = line.IndexOf('=');
                // A line with no '=' gives -1 and one starting with '=' gives 0, so both are
                // dropped because they have no key; an empty value such as "Password =" is stored
                // as "" and later treated by Get as unset.
                if (eq <= 0) {
                    continue;
                }
                values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }

            // -tfu:Key=Value on the command line overrides every settings file
            iniValues = new Dictionary<string, string>(values, StringComparer.OrdinalIgnoreCase);
            // For "-tfu:InstanceName=2", '=' sits at index 17, so the key is Substring(5, 12),
            // "InstanceName", and the value is "2"; eq2 > 5 rejects "-tfu:=x" and arguments with
            // no '=' at all.
            cmdValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string a in Environment.GetCommandLineArgs()) {
                if (!a.StartsWith("-tfu:", StringComparison.OrdinalIgnoreCase)) continue;
                int eq2 = a.IndexOf('=');
                if (eq2 > 5) cmdValues[a.Substring(5, eq2 - 5).Trim()] = a.Substring(eq2 + 1).Trim();
            }
            // a client's saved server settings (not on a server: on the server, its own
            // settings are the whole truth)
            if (!IsServer) try {
                string sp = Path.Combine(GameFolder, ServerSettingsFile);
                if (File.Exists(sp)) {
                    serverValues = ParseIni(File.ReadAllText(sp));
                }
            } catch { }
            // Replaces the plain ini table built above with the merged table, so values only holds
            // ini-only content until this call.
            Rebuild();
        }

        /// <summary>
        /// Uses the same line rules as Load but splits text in memory on '\n'; Trim removes a
        /// trailing '\r', so CRLF text parses the same way. Null or empty text gives an empty
        /// table.
        /// </summary>
        static Dictionary<string, string> ParseIni(string text) {
            Dictionary<string, string> d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(text)) return d;
            foreach (string raw in text.Split('\n')) {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#") || line.StartsWith("[")) continue;
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                d[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return d;
        }

        /// <summary>
        /// Builds a fresh dictionary and assigns it in one step. For example, MatchMinutes=15 in
        /// the ini, 20 in the server layer and -tfu:MatchMinutes=5 on the command line gives 5;
        /// without the argument it gives 20.
        /// </summary>
        static void Rebuild() {
            Dictionary<string, string> d = new Dictionary<string, string>(iniValues ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
            if (serverValues != null) foreach (KeyValuePair<string, string> kv in serverValues) d[kv.Key] = kv.Value;
            if (cmdValues != null) foreach (KeyValuePair<string, string> kv in cmdValues) d[kv.Key] = kv.Value;
            values = d;
        }

        // Takes the server's settings text, applies it on top of the player's own settings,
        // saves it to tfu_server_settings.txt and returns what changed.
        public static List<string> ApplyServerSettings(string text) {
            // On a server, or for null text, the result is an empty list and nothing is changed or
            // saved.
            List<string> changes = new List<string>();
            if (IsServer || text == null) return changes;
            Dictionary<string, string> fresh = ParseIni(text);
            Dictionary<string, string> old = serverValues ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Changes are measured against the previous server layer only, not against the
            // effective values. A key that equals the player's own ini value is still listed, and
            // one still overridden by the command line is listed even though it has no effect.
            foreach (KeyValuePair<string, string> kv in fresh) {
                string prev;
                if (!old.TryGetValue(kv.Key, out prev) || prev != kv.Value) changes.Add(kv.Key + "=" + kv.Value);
            }
            // Example: old {A=1, B=2} and text "A=1\nC=4" give ["C=4", "B (back to the player's
            // own)"]; the lookups are case-insensitive because both tables come from ParseIni.
            foreach (KeyValuePair<string, string> kv in old) {
                if (!fresh.ContainsKey(kv.Key)) changes.Add(kv.Key + " (back to the player's own)");
            }
            // Applied in memory before the save, so a failed write still leaves the new settings
            // active for this session; the raw text is saved so that the next Load on this client
            // reads the same layer.
            serverValues = fresh;
            Rebuild();
            try {
                File.WriteAllText(Path.Combine(GameFolder, ServerSettingsFile), text);
            } catch { }
            return changes;
        }

        // Suffix added to the server's log file name
        // (-tfu:InstanceName=2). Lets several servers of the same type run on one computer.
        public static string Instance {
            // Characters that are invalid in file names become '_', so "2" gives "_2" and the
            // server log becomes tfu_server_2.log; an unset or empty name gives "" and the plain
            // tfu_server.log.
            get {
                string s = Get("InstanceName", "");
                foreach (char c in Path.GetInvalidFileNameChars()) s = s.Replace(c, '_');
                return s.Length > 0 ? "_" + s : "";
            }
        }

        public static string Get(string key, string def) {
            string v;
            // An empty stored value counts as unset, so keys left blank in the ini, such as
            // BotMaxHealth, fall back to def.
            if (values != null && values.TryGetValue(key, out v) && v.Length > 0) {
                return v;
            }
            return def;
        }

        public static int GetInt(string key, int def) {
            int v;
            // An empty string fails to parse, so both missing and unparsable values return def.
            return int.TryParse(Get(key, ""), out v) ? v : def;
        }

        public static float GetFloat(string key, float def) {
            float v;
            // The invariant culture makes "0.25" parse as a quarter on machines whose locale uses
            // a comma as the decimal mark; NumberStyles.Float also accepts exponents such as
            // "1e2".
            return float.TryParse(Get(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : def;
        }

        public static bool GetBool(string key, bool def) {
            // Matching is case-insensitive through ToLowerInvariant, so "Yes" and "TRUE" count as
            // true, while anything outside the six words, such as "on", returns def.
            string s = Get(key, "").ToLowerInvariant();
            if (s == "1" || s == "true" || s == "yes") return true;
            if (s == "0" || s == "false" || s == "no") return false;
            return def;
        }
    }
}

/*
 * Declares the program's fixed identifiers as int-backed enums, one per category (defense-mode
 * states, game modes and their rulesets, maps, stats indexes, levelling actions, loot, medals,
 * music, NPCs), with no methods or state. Each enum draws its values from its own numeric band,
 * and no two bands overlap, so a raw integer maps to at most one member of the whole set. Within a
 * band the values climb by one in declaration order, with occasional skipped numbers. No member in
 * any enum has the value 0, so a default or unassigned enum field never equals a named member, not
 * even one called None.
 */
namespace WelreLia {
  /// <summary>
  /// Members are identified by their integer, not their position, so a member can be added or
  /// reordered without shifting any other value. The values rise from 816185345 to 816185507 in
  /// declaration order, so Enum.GetValues returns them in the same order they are written here.
  /// </summary>
  public enum Defense {
    /// <summary>
    /// Each later member is one greater than the previous, except where a skipped number is noted
    /// below. Casting any int to Defense compiles and never throws, even for a number with no name;
    /// code that switches over these members needs a default branch for that case.
    /// </summary>
    Defense_Cannon_Autobot_Charge = 816185345,
    Defense_Cannon_Decepticon_Charge = 816185346,
    Defense_Lane01_AutobotCaptured = 816185347,
    Defense_Lane01_DecepticonCaptured = 816185348,
    Defense_CapturePoint_Lane01_A_Neutral = 816185349,
    Defense_StartGameMode = 816185350,
    Defense_Cannon_Autobot_Reset = 816185351,
    Defense_Cannon_Decepticon_Reset = 816185352,
    Defense_Cannon_Autobot_Stop = 816185353,
    Defense_Cannon_Decepticon_Stop = 816185354,
    Defense_Cannon_Autobot_Fire = 816185355,
    Defense_Cannon_Decepticon_Fire = 816185356,
    Defense_Shield_Autobot_Health = 816185357,
    Defense_Shield_Decepticon_Health = 816185358,
    Defense_Shield_Autobot_Fail = 816185359,
    Defense_Shield_Decepticon_Fail = 816185360,
    Defense_ClockTick = 816185361,
    Defense_CapturePoint_Autobot_Total = 816185362,
    Defense_CapturePoint_Decepticon_Total = 816185363,
    Defense_Cannon_Autobot_ChargeModifier = 816185364,
    Defense_Cannon_Decepticon_ChargeModifier = 816185365,
    Defense_Lane02_AutobotCaptured = 816185366,
    Defense_Lane02_DecepticonCaptured = 816185367,
    Defense_Lane03_AutobotCaptured = 816185368,
    Defense_Lane03_DecepticonCaptured = 816185369,
    /// <summary>
    /// The CapturePoint entries come as Captured/AutoBuild pairs on consecutive values. For
    /// example, CapturePointA_Lane01 is 816185370 and 816185371, and each later pair adds two, up
    /// to CapturePointC_Lane03 at 816185386 and 816185387. Note that the lanes are interleaved: A
    /// and B for all three lanes come before any C.
    /// </summary>
    Defense_CapturePointA_Lane01_Captured = 816185370,
    Defense_CapturePointA_Lane01_AutoBuild = 816185371,
    Defense_CapturePointB_Lane01_Captured = 816185372,
    Defense_CapturePointB_Lane01_AutoBuild = 816185373,
    Defense_CapturePointA_Lane02_Captured = 816185374,
    Defense_CapturePointA_Lane02_AutoBuild = 816185375,
    Defense_CapturePointB_Lane02_Captured = 816185376,
    Defense_CapturePointB_Lane02_AutoBuild = 816185377,
    Defense_CapturePointA_Lane03_Captured = 816185378,
    Defense_CapturePointA_Lane03_AutoBuild = 816185379,
    Defense_CapturePointB_Lane03_Captured = 816185380,
    Defense_CapturePointB_Lane03_AutoBuild = 816185381,
    Defense_CapturePointC_Lane01_Captured = 816185382,
    Defense_CapturePointC_Lane01_AutoBuild = 816185383,
    Defense_CapturePointC_Lane02_Captured = 816185384,
    Defense_CapturePointC_Lane02_AutoBuild = 816185385,
    Defense_CapturePointC_Lane03_Captured = 816185386,
    Defense_CapturePointC_Lane03_AutoBuild = 816185387,
    Defense_GameDelayTimer = 816185388,
    /// <summary>
    /// Point B has separate _Auto and _Decep members per lane where A and C have one, so each lane
    /// uses four consecutive values here. For example, Lane01 uses 816185389 through 816185392.
    /// </summary>
    Defense_CapturePointA_Lane01_ShieldingOff = 816185389,
    Defense_CapturePointB_Lane01_ShieldingOff_Auto = 816185390,
    Defense_CapturePointB_Lane01_ShieldingOff_Decep = 816185391,
    Defense_CapturePointC_Lane01_ShieldingOff = 816185392,
    Defense_CapturePointA_Lane02_ShieldingOff = 816185393,
    Defense_CapturePointB_Lane02_ShieldingOff_Auto = 816185394,
    Defense_CapturePointB_Lane02_ShieldingOff_Decep = 816185395,
    Defense_CapturePointC_Lane02_ShieldingOff = 816185396,
    Defense_CapturePointA_Lane03_ShieldingOff = 816185397,
    Defense_CapturePointB_Lane03_ShieldingOff_Auto = 816185398,
    Defense_CapturePointB_Lane03_ShieldingOff_Decep = 816185399,
    Defense_CapturePointC_Lane03_ShieldingOff = 816185400,
    /// <summary>
    /// The number in the name is not the member's value: (int)Defense.Defense_Value_OneHundred is
    /// 816185401. Code that needs the quantity one hundred cannot get it by casting this member.
    /// </summary>
    Defense_Value_OneHundred = 816185401,
    /// <summary>
    /// From here most members are spelled with a Defence_ prefix, while the members above and the
    /// CapturePoint…CannonDestroyed, PowerSources and …_Completed groups further down use Defense_.
    /// Both spellings live in the same enum, so lookups by name, such as Enum.Parse or reading a
    /// name from data, must use each name exactly as written.
    /// </summary>
    Defence_Cannon_Autobot_Health = 816185402,
    Defence_Cannon_Autobot_MaxHealth = 816185403,
    Defence_Cannon_Autobot_Shield = 816185404,
    Defence_Cannon_Autobot_MaxShield = 816185405,
    Defence_Cannon_Decepticon_Health = 816185406,
    Defence_Cannon_Decepticon_MaxHealth = 816185407,
    Defence_Cannon_Decepticon_Shield = 816185408,
    Defence_Cannon_Decepticon_MaxShield = 816185409,
    /// <summary>
    /// No member has the value 816185411. Unlike the surrounding groups, the Total/Bar members do
    /// not run in Autobot/Decepticon pairs on adjacent numbers.
    /// </summary>
    Defence_Cannon_Autobot_Total = 816185410,
    Defence_Cannon_Autobot_Bar = 816185412,
    Defence_Cannon_Decepticon_Total = 816185413,
    /// <summary>
    /// 816185414 is also unnamed, so Decepticon_Bar (816185415) is two above Decepticon_Total. Do
    /// not compute one of these members from another by adding a fixed offset.
    /// </summary>
    Defence_Cannon_Decepticon_Bar = 816185415,
    Defence_Cannon_Autobot_Bar_Numerator = 816185416,
    Defence_Cannon_Autobot_Bar_Denominator = 816185417,
    Defence_Cannon_Decepticon_Bar_Numerator = 816185418,
    Defence_Cannon_Decepticon_Bar_Denominator = 816185419,
    /// <summary>
    /// The values 816185420 and 816185421 are unnamed. The DomeShield block starts at 816185422,
    /// and from here to the end of the enum every value is used.
    /// </summary>
    Defence_DomeShield_Autobot_MaxShield = 816185422,
    Defence_DomeShield_Autobot_Shield = 816185423,
    Defence_DomeShield_Decepticon_MaxShield = 816185424,
    Defence_DomeShield_Decepticon_Shield = 816185425,
    Defence_DomeShield_Autobot_Bar_Numerator = 816185426,
    Defence_DomeShield_Autobot_Bar_Denominator = 816185427,
    Defence_DomeShield_Decepticon_Bar_Numerator = 816185428,
    Defence_DomeShield_Decepticon_Bar_Denominator = 816185429,
    Defence_DomeShield_Autobot_Total = 816185430,
    Defence_DomeShield_Decepticon_Total = 816185431,
    Defence_DomeShield_Autobot_Bar = 816185432,
    Defence_DomeShield_Decepticon_Bar = 816185433,
    Defence_DomeShield_Autobot_Health = 816185434,
    Defence_DomeShield_Autobot_MaxHealth = 816185435,
    Defence_DomeShield_Decepticon_Health = 816185436,
    Defence_DomeShield_Decepticon_MaxHealth = 816185437,
    Defence_GroundBridge_Autobot_Invun = 816185438,
    Defence_GroundBridge_Decepticon_Invun = 816185439,
    /// <summary>
    /// As with Value_OneHundred, the 50 and 10 are part of the names only. These four members hold
    /// 816185440 through 816185443.
    /// </summary>
    Defence_DomeShield_Autobot_50 = 816185440,
    Defence_DomeShield_Decepticon_50 = 816185441,
    Defence_DomeShield_Autobot_10 = 816185442,
    Defence_DomeShield_Decepticon_10 = 816185443,
    /// <summary>
    /// Each side has three Lane01 teleporter members followed, after the other side's three, by a
    /// NoTele member. For example, the Autobot side is 816185444–816185446 plus 816185450.
    /// </summary>
    Defence_Teleporter_Autobot_Lane01_Autobot = 816185444,
    Defence_Teleporter_Autobot_Lane01_Neutral = 816185445,
    Defence_Teleporter_Autobot_Lane01_Decep = 816185446,
    Defence_Teleporter_Decepticon_Lane01_Autobot = 816185447,
    Defence_Teleporter_Decepticon_Lane01_Neutral = 816185448,
    Defence_Teleporter_Decepticon_Lane01_Decep = 816185449,
    Defence_Teleporter_Autobot_Lane01_NoTele = 816185450,
    Defence_Teleporter_Decepticon_Lane01_NoTele = 816185451,
    /// <summary>
    /// Bomb and Upgrade each have five per-side members in the order Spawned, Carried, Destroyed,
    /// Delivered, Spawn. Autobot comes first, then Decepticon, so each side's block is five apart:
    /// Bomb_Autobot_Spawned is 816185452 and Bomb_Decepticon_Spawned is 816185457.
    /// </summary>
    Defence_Bomb_Autobot_Spawned = 816185452,
    Defence_Bomb_Autobot_Carried = 816185453,
    Defence_Bomb_Autobot_Destroyed = 816185454,
    Defence_Bomb_Autobot_Delivered = 816185455,
    Defence_Bomb_Autobot_Spawn = 816185456,
    Defence_Bomb_Decepticon_Spawned = 816185457,
    Defence_Bomb_Decepticon_Carried = 816185458,
    Defence_Bomb_Decepticon_Destroyed = 816185459,
    Defence_Bomb_Decepticon_Delivered = 816185460,
    Defence_Bomb_Decepticon_Spawn = 816185461,
    Defence_Upgrade_Autobot_Spawned = 816185462,
    Defence_Upgrade_Autobot_Carried = 816185463,
    Defence_Upgrade_Autobot_Destroyed = 816185464,
    Defence_Upgrade_Autobot_Delivered = 816185465,
    Defence_Upgrade_Autobot_Spawn = 816185466,
    Defence_Upgrade_Decepticon_Spawned = 816185467,
    Defence_Upgrade_Decepticon_Carried = 816185468,
    Defence_Upgrade_Decepticon_Destroyed = 816185469,
    Defence_Upgrade_Decepticon_Delivered = 816185470,
    Defence_Upgrade_Decepticon_Spawn = 816185471,
    Defence_Upgrade_Autobot_TimerRespawn = 816185472,
    Defence_Upgrade_Decepticon_TimerRespawn = 816185473,
    Defence_Bomb_Autobot_TimerRespawn = 816185474,
    Defence_Bomb_Decepticon_TimerRespawn = 816185475,
    Defence_Upgrade_Autobot_TimerRespawnModified = 816185476,
    Defence_Upgrade_Decepticon_TimerRespawnModified = 816185477,
    Defence_Upgrade_Autobot_TimerRespawnTotal = 816185478,
    Defence_Upgrade_Decepticon_TimerRespawnTotal = 816185479,
    /// <summary>
    /// The per-lane Spawned members for bombs are separate values from the side-wide Bomb_*_Spawned
    /// members above. The two kinds are not interchangeable when compared.
    /// </summary>
    Defence_Bomb_Autobot_Spawned_Lane01 = 816185480,
    Defence_Bomb_Autobot_Spawned_Lane02 = 816185481,
    Defence_Bomb_Autobot_Spawned_Lane03 = 816185482,
    Defence_Bomb_Decepticon_Spawned_Lane01 = 816185483,
    Defence_Bomb_Decepticon_Spawned_Lane02 = 816185484,
    Defence_Bomb_Decepticon_Spawned_Lane03 = 816185485,
    Defense_CapturePointA_Lane01_CannonDestroyed = 816185486,
    Defense_CapturePointB_Lane01_CannonDestroyed = 816185487,
    Defense_CapturePointC_Lane01_CannonDestroyed = 816185488,
    Defense_CapturePointA_Lane02_CannonDestroyed = 816185489,
    Defense_CapturePointB_Lane02_CannonDestroyed = 816185490,
    Defense_CapturePointC_Lane02_CannonDestroyed = 816185491,
    Defense_CapturePointA_Lane03_CannonDestroyed = 816185492,
    Defense_CapturePointB_Lane03_CannonDestroyed = 816185493,
    Defense_CapturePointC_Lane03_CannonDestroyed = 816185494,
    Defense_PowerSources_Autobot = 816185495,
    Defense_PowerSources_Decepticon = 816185496,
    Defense_CapturePointB_Lane01_Autobot_Completed = 816185497,
    Defense_CapturePointB_Lane01_Decep_Completed = 816185498,
    Defense_CapturePointB_Lane02_Autobot_Completed = 816185499,
    Defense_CapturePointB_Lane02_Decep_Completed = 816185500,
    Defense_CapturePointB_Lane03_Autobot_Completed = 816185501,
    Defense_CapturePointB_Lane03_Decep_Completed = 816185502,
    /// <summary>
    /// The enum's last members (up to 816185507) come after the per-lane groups rather than beside
    /// the bomb members they relate to by name. Any new member should take the next unused integer
    /// so that no existing value changes.
    /// </summary>
    Defence_RedEnergon = 816185503,
    Defence_HQAutobot_Destroyed = 816185504,
    Defence_HQDecepticon_Destroyed = 816185505,
    Defence_Bomb_Autobot_Dropped = 816185506,
    Defence_Bomb_Decepticon_Dropped = 816185507,

  };
  /// <summary>
  /// This enum has a single member. Its None has the value 813957121, not 0, so
  /// default(EnergonShieldId) does not equal EnergonShieldId.None, and a zero-initialised field
  /// must not be read as None.
  /// </summary>
  public enum EnergonShieldId {
    None = 813957121,

  };
  /// <summary>
  /// Two members on consecutive values, 824705025 and 824705026. The band is separate from every
  /// other enum, so these values never collide with a Defense or GameModeId number.
  /// </summary>
  public enum Event {
    ApplyKnockback = 824705025,
    DropPodImpact = 824705026,
  };
  /// <summary>
  /// Values run from 823787521 to 823787641 and rise in declaration order. Each name matches a
  /// MapId or GameModeRulesetId member by text only; the enums are distinct types, so converting
  /// between them takes an explicit mapping, not a cast.
  /// </summary>
  public enum GameModeId {
    Arena_CityCentre_TDM = 823787521,
    Arena_CrashSite_TDM = 823787522,
    Arena_CrashSite_TDM_Tier1 = 823787523,
    Arena_CrashSite_TDM_Tier2 = 823787524,
    Arena_CrashSiteV2_TDM = 823787525,
    Arena_CrashSiteV2_TDM_Tier1 = 823787526,
    Arena_CrashSiteV2_TDM_Tier2 = 823787527,
    Arena_DrummondGorge_KOTH = 823787528,
    Arena_DrummondGorge_TDM = 823787529,
    Arena_JunkYard_TDM = 823787530,
    Arena_LosPerdidos_TDM = 823787531,
    /// <summary>
    /// The band skips numbers around here: 823787532, 823787534, 823787536–823787544 and
    /// 823787546–823787552 have no member. Casting one of those integers to GameModeId yields an
    /// unnamed value.
    /// </summary>
    Arena_Pullen_PowerPlant_KOTH = 823787533,
    Arena_Pullen_PowerPlant_TDM = 823787535,
    Arena_Pullen_PowerPlant_TDM_Tier1 = 823787545,
    Arena_Pullen_PowerPlant_TDM_Tier2 = 823787553,
    Arena_Riptide_TDM = 823787555,
    Arena_Santa_Veiva = 823787557,
    Arena_Santa_Veiva_Tier1 = 823787558,
    Arena_Santa_Veiva_Tier2 = 823787559,
    Arena_Storm_KOTH = 823787560,
    Arena_Storm_TDM = 823787561,
    Arena_UrbanDecay_FreeRoam = 823787562,
    Arena_UrbanDecay_KOTH = 823787563,
    Autobot_Exterior_FreeRoam = 823787564,
    Autobot_Exterior_Redux_FreeRoam = 823787565,
    Autobot_Exterior_Tutorial_Tutorial = 823787566,
    Autobot_Interior_InnerBase = 823787567,
    Autobot_Interior_Tutorial = 823787568,
    Autobot_InteriorV02_InnerBase = 823787569,
    Autobot_Mission_Tutorial_Tutorial = 823787570,
    CTF_Prototype_01_CTF = 823787571,
    Decepticon_Exterior_FreeRoam = 823787572,
    Decepticon_Exterior_Tutorial = 823787573,
    Decepticon_Interior_InnerBase = 823787574,
    Decepticon_Interior_InnerBase_Test = 823787575,
    Decepticon_Interior_Tutorial = 823787576,
    DEFV2_Prototype_01_B_DefenseV2 = 823787577,
    DEFV2_Prototype_02_DefenseV2 = 823787578,
    DEFV2_Prototype_03_DefenseV2 = 823787579,
    Dv2_3Lanes = 823787580,
    Dv2_Forest = 823787581,
    Dv2_HydroDam = 823787582,
    Dv2_OilRefinery = 823787583,
    Dv2_PowerPlant = 823787584,
    Dv2_PullenPowerPlant = 823787585,
    Dv2_SantaVeiya = 823787586,
    Dv2_UrbanDecay = 823787587,
    EQ_Prototype_01_EnergonQuest_AutobotPlayers = 823787588,
    EQ_Prototype_01_EnergonQuest_DecepticonPlayers = 823787589,
    EQ_Prototype_01_TDM = 823787590,
    EQ_Prototype_02_EnergonQuest_AutobotPlayers = 823787591,
    EQ_Prototype_02_EnergonQuest_DecepticonPlayers = 823787592,
    EQ_Prototype_02_TDM = 823787593,
    EQ_Prototype_03_EnergonQuest_AutobotPlayers = 823787594,
    EQ_Prototype_03_EnergonQuest_DecepticonPlayers = 823787595,
    ForestCircuit_Racing = 823787596,
    FREEROAM_PublicMissions_Test = 823787597,
    FW_DrakesIsland_TDM = 823787598,
    FW_Hydrodam_FreeRoam = 823787599,
    FW_Hydrodam_TDM = 823787600,
    FW_MaliceCity_TDM = 823787601,
    FW_ShermanDam_Defense = 823787602,
    Hangar = 823787603,
    KOTH_Prototype_01 = 823787604,
    MOBA_Prototype_01_Defense = 823787605,
    MOBA_Prototype_02_Defense = 823787606,
    MOBA_Prototype_04_Defense = 823787607,
    MOBA_Prototype_05_Defense = 823787608,
    MOBA_Prototype_06_Defense = 823787609,
    Test_AI_FreeRoam = 823787610,
    Test_Tutorial_CON = 823787611,
    Test_Vehicle_Handling_FreeRoam = 823787612,
    Test_Vehicle_Handling_FreeRoam_02 = 823787613,
    /// <summary>
    /// 823787614 is unnamed. From here on, the members are not grouped by prefix the way the
    /// alphabetical run above is, so finding a mode means searching by name rather than by
    /// position.
    /// </summary>
    Arena_CityCentre_KOTH = 823787615,
    EQ_Prototype_04_EnergonQuest_DecepticonPlayers = 823787616,
    DEFV2_Prototype_03_KOTH = 823787617,
    Arena_Storm_KOTH_Domination = 823787618,
    ValentinTest = 823787619,
    ValentinTestKOTH = 823787620,
    ValentinTestEnergonQuest = 823787621,
    Arena_Pullen_PowerPlant_CTF = 823787622,
    LightingTest_TDM = 823787623,
    Arena_LosPerdidos_CTF = 823787624,
    Arena_LosPerdidos_KOTH = 823787625,
    Arena_Santa_Vega_V2 = 823787626,
    Arena_LosPerdidos_V2 = 823787627,
    TAS_Prototype_01_TAS = 823787628,
    Autobot_VRTraining_Freeroam = 823787629,
    Decepticon_VRTraining_Freeroam = 823787630,
    Arena_Santa_Vega_CTF = 823787631,
    Arena_Santa_Vega_KOTH = 823787632,
    Arena_PowerStation_TDM = 823787633,
    Arena_PowerStation_CTF = 823787634,
    Arena_PowerStation_KOTH = 823787635,
    TAS_Prototype_02_TDM = 823787636,
    TAS_Prototype_02_KOTH = 823787637,
    TAS_Prototype_02_TAS = 823787638,
    Arena_CrashSiteV3_TDM = 823787639,
    Arena_Highrise_TDM = 823787640,
    /// <summary>
    /// The missing space before = does not affect the declaration; this is the highest GameModeId
    /// value.
    /// </summary>
    Arena_Pullen_PowerPlant_TDM_V2= 823787641,
  };
  /// <summary>
  /// 822476807 and 822476812 have no member, so TDM is 822476808 and DefenseV2 is 822476813. Member
  /// names overlap with ItemUnlockRequirementGameWin (Defense, EnergonQuest), but the values
  /// differ, so the two cannot be compared as integers.
  /// </summary>
  public enum GameModeRulesetId {
    Defense = 822476801,
    EnergonQuest = 822476802,
    FreeRoam = 822476803,
    InnerBase = 822476804,
    KOTH = 822476805,
    Racing = 822476806,
    TDM = 822476808,
    Tutorial = 822476809,
    UI = 822476810,
    CTF = 822476811,
    DefenseV2 = 822476813,
    Incursion = 822476814,
    TakeAndSteal = 822476815,
    VRTraining = 822476816,
  };
  /// <summary>
  /// A one-member enum; its value 820641793 is the only number in its band.
  /// </summary>
  public enum IndexAccountStats {
    StatsAccountTimeInfo = 820641793,
  };
  /// <summary>
  /// Twenty members on consecutive values, 820903937 to 820903956. A member's index within the list
  /// can therefore be recovered as the value minus 820903937; for example, StatsBotKillCount gives
  /// 13.
  /// </summary>
  public enum IndexBotStats {
    StatsBotGameScore = 820903937,
    StatsBotInGameTime = 820903938,
    StatsBotTimesPlayed = 820903939,
    StatsBotMisc = 820903940,
    StatsBotItemCreation = 820903941,
    StatsBotItemDestruction = 820903942,
    StatsBotGameModeKillCount = 820903943,
    StatsBotGameModeAssistCount = 820903944,
    StatsBotRaid = 820903945,
    StatsBotDamageReceived = 820903946,
    StatsBotDamageDone = 820903947,
    StatsBotHealing = 820903948,
    StatsBotKillStreak = 820903949,
    StatsBotKillCount = 820903950,
    StatsBotDeathCount = 820903951,
    StatsBotItemUse = 820903952,
    StatsBotWeaponDamage = 820903953,
    StatsBotWeaponKillCount = 820903954,
    StatsBotGameModeDeathCount = 820903955,
    StatsBotWeaponAssistCount = 820903956,
  };
  /// <summary>
  /// Thirteen consecutive values, 820772865 to 820772877, with no gaps. The band lies just below
  /// IndexBotStats, and the two never overlap.
  /// </summary>
  public enum IndexCommanderStats {
    StatsCommanderGameScore = 820772865,
    StatsCommanderInGameTime = 820772866,
    StatsCommanderRelicsAcquired = 820772867,
    StatsCommanderEnergon = 820772868,
    StatsCommanderPublicMissions = 820772869,
    StatsCommanderItemCreation = 820772870,
    StatsCommanderItemDestruction = 820772871,
    StatsCommanderGameArena = 820772872,
    StatsCommanderGameCTF = 820772873,
    StatsCommanderGameKOTH = 820772874,
    StatsCommanderGameTDM = 820772875,
    StatsCommanderGameDefence = 820772876,
    StatsCommanderGameEnergonQuest = 820772877,
  };
  /// <summary>
  /// Names match GameModeRulesetId members, but the values are 815661057 and 815661058. A ruleset
  /// value cast to this type yields no named member.
  /// </summary>
  public enum ItemUnlockRequirementGameWin {
    Defense = 815661057,
    EnergonQuest = 815661058,
  };
  /// <summary>
  /// None is the first and lowest value, 811073537, not 0. 811073539 has no member, so Module is
  /// two above BotTint.
  /// </summary>
  public enum LevellingActionIdBot {
    None = 811073537,
    BotTint = 811073538,
    Module = 811073540,
    PowerCore = 811073541,
  };
  /// <summary>
  /// After UnlockPowerCoreSlot (811204611), the values 811204612–811204615 are unnamed, so
  /// UnlockPowerCoreType is 811204616. As in the other enums, None is a non-zero value.
  /// </summary>
  public enum LevellingActionIdCommander {
    None = 811204609,
    StatPoint = 811204610,
    UnlockPowerCoreSlot = 811204611,
    UnlockPowerCoreType = 811204616,
    EnergonShield = 811204617,
    RelicAward = 811204618,
  };
  /// <summary>
  /// Three consecutive values starting at 811597825, with None first. A zero-initialised
  /// LevellingAssetType matches none of them.
  /// </summary>
  public enum LevellingAssetType {
    None = 811597825,
    Bot = 811597826,
    Commander = 811597827,
  };
  /// <summary>
  /// Two consecutive values; these are the lowest numbers in the whole set of enums.
  /// </summary>
  public enum LocalisationLanguage {
    English = 806617089,
    French = 806617090,
  };
  /// <summary>
  /// Forty-eight members on consecutive values, 823394305 to 823394352. The PowerCores block runs
  /// through four rarities times four colours, with the colour order Blue, Green, Magenta, Orange
  /// repeated for each rarity, so LegendaryOrange (823394351) is fifteen above CommonBlue.
  /// </summary>
  public enum LootDropItem {
    LootDropModel_FieldGenerator = 823394305,
    LootDropModel_Canister = 823394306,
    LootDropModel_IntelAnalysis = 823394307,
    LootDropModel_MomentumKit = 823394308,
    LootDropModel_RepairPlus = 823394309,
    LootDropModel_Energon = 823394310,
    LootDropModel_CircuitrySequencer = 823394311,
    LootDropModel_CircuitScrambler = 823394312,
    LootDropModel_CohesionSequencer = 823394313,
    LootDropModel_DischargeFuse = 823394314,
    LootDropModel_ElectronField = 823394315,
    LootDropModel_ElectronRerouter = 823394316,
    LootDropModel_EnergonCharger = 823394317,
    LootDropModel_FissionRerouter = 823394318,
    LootDropModel_ForgeRerouter = 823394319,
    LootDropModel_FusionSequencer = 823394320,
    LootDropModel_MagneticRerouter = 823394321,
    LootDropModel_MitigationImplant = 823394322,
    LootDropModel_ModulationImplant = 823394323,
    LootDropModel_NaniteVent = 823394324,
    LootDropModel_PositronicImplant = 823394325,
    LootDropModel_PowerPlantSequencer = 823394326,
    LootDropModel_RepairPak = 823394327,
    LootDropModel_RheaniumBarrier = 823394328,
    LootDropModel_ServoConversion = 823394329,
    LootDropModel_SparkBarrier = 823394330,
    LootDropModel_SparkCoilPatch = 823394331,
    LootDropModel_StabilizingResistor = 823394332,
    LootDropModel_PositronicPatch = 823394333,
    LootDropModel_RepairPatch = 823394334,
    LootDropModel_CablingBarrier = 823394335,
    LootDropModel_PowerCores_CommonBlue = 823394336,
    LootDropModel_PowerCores_CommonGreen = 823394337,
    LootDropModel_PowerCores_CommonMagenta = 823394338,
    LootDropModel_PowerCores_CommonOrange = 823394339,
    LootDropModel_PowerCores_UncommonBlue = 823394340,
    LootDropModel_PowerCores_UncommonGreen = 823394341,
    LootDropModel_PowerCores_UncommonMagenta = 823394342,
    LootDropModel_PowerCores_UncommonOrange = 823394343,
    LootDropModel_PowerCores_RareBlue = 823394344,
    LootDropModel_PowerCores_RareGreen = 823394345,
    LootDropModel_PowerCores_RareMagenta = 823394346,
    LootDropModel_PowerCores_RareOrange = 823394347,
    LootDropModel_PowerCores_LegendaryBlue = 823394348,
    LootDropModel_PowerCores_LegendaryGreen = 823394349,
    LootDropModel_PowerCores_LegendaryMagenta = 823394350,
    LootDropModel_PowerCores_LegendaryOrange = 823394351,
    LootDropModel_RedEnergon = 823394352,
  };
  /// <summary>
  /// Values start at 823263235, and 823263255 is unnamed, so LootDropTable_TAS_AutoTrooper is
  /// 823263256. Each Trickle_ member sits directly after its matching non-Trickle member.
  /// </summary>
  public enum LootDropTable {
    LootDropTable_StandardGrunt = 823263235,
    LootDropTable_StandardHulk = 823263236,
    LootDropTable_StandardScreamer = 823263237,
    LootDropTable_TerrorconKing = 823263238,
    LootDropTable_Trickle_TerrorconKing = 823263239,
    LootDropTable_Scythe = 823263240,
    LootDropTable_Trickle_Scythe = 823263241,
    LootDropTable_Titan = 823263242,
    LootDropTable_Trickle_Titan = 823263243,
    LootDropTable_TutorialGrunt = 823263244,
    LootDropTable_TutorialScreamer = 823263245,
    LootDropTable_TutorialHulk = 823263246,
    LootDropTable_Autotrooper = 823263247,
    LootDropTable_Vehicon = 823263248,
    LootDropTable_PvP = 823263249,
    LootDropTable_TAS_Titan = 823263250,
    LootDropTable_Trickle_TAS_Titan = 823263251,
    LootDropTable_TAS_StandardGrunt = 823263252,
    LootDropTable_TAS_StandardScreamer = 823263253,
    LootDropTable_TAS_StandardHulk = 823263254,
    LootDropTable_TAS_AutoTrooper = 823263256,
    LootDropTable_TAS_Vehicon = 823263257,
  };
  /// <summary>
  /// The band is 821690369 to 821690442 with many skipped numbers. For example, 821690380 and
  /// 821690386 are unnamed, so the members cannot be treated as a dense index range.
  /// </summary>
  public enum MapId {
    Arena_CityCentre = 821690369,
    Arena_CrashSite = 821690370,
    Arena_CrashSite_V2 = 821690371,
    Arena_DrummondGorge = 821690372,
    Arena_JunkYard = 821690373,
    Arena_LosPerdidos = 821690374,
    Arena_Pullen_PowerPlant = 821690375,
    Arena_RipTide = 821690376,
    Arena_Storm = 821690377,
    Arena_UrbanDecay = 821690378,
    Autobot_Exterior_Redux = 821690379,
    Autobot_Exterior_Tutorial = 821690381,
    Autobot_Interior = 821690382,
    Autobot_Interior_Tutorial = 821690383,
    Autobot_InteriorV02 = 821690384,
    Autobot_Mission_Tutorial = 821690385,
    CTF_Prototype_01 = 821690387,
    Decepticon_Exterior = 821690388,
    Decepticon_Interior = 821690390,
    Decepticon_Interior_Test = 821690391,
    Decepticon_Interior_Tutorial = 821690394,
    DEFV2_Prototype_01 = 821690395,
    DEFV2_Prototype_01_B = 821690396,
    DEFV2_Prototype_02 = 821690397,
    DEFV2_Prototype_03 = 821690400,
    DEFV2_Prototype_04 = 821690404,
    DEFV2_Prototype_05 = 821690405,
    DEFV2_Prototype_06 = 821690408,
    DEFV2_Prototype_07 = 821690409,
    DEFV2_SantaVeiya = 821690410,
    EQ_Prototype_01 = 821690411,
    EQ_Prototype_02 = 821690412,
    EQ_Prototype_03 = 821690413,
    FW_DrakesIsland = 821690414,
    FW_Hydrodam = 821690415,
    FW_MaliceCity = 821690416,
    FW_ShermanDam = 821690417,
    Hangar = 821690418,
    KOTH_Prototype_01 = 821690419,
    MOBA_Prototype_01 = 821690421,
    MOBA_Prototype_01_B = 821690423,
    MOBA_Prototype_02 = 821690424,
    MOBA_Prototype_03 = 821690425,
    MOBA_Prototype_04 = 821690426,
    MOBA_Prototype_05 = 821690427,
    MOBA_Prototype_06 = 821690428,
    Racing_ForestCircuit = 821690429,
    Test_AI = 821690430,
    Test_Tutorial_CON = 821690431,
    Test_Vehicle_Handling = 821690432,
    Test_Vehicle_Handling_02 = 821690433,
    /// <summary>
    /// These last members are out of alphabetical order but still ascend in value, so the
    /// declaration order and the value order stay the same.
    /// </summary>
    Arena_Santa_Veiva = 821690434,
    EQ_Prototype_04 = 821690437,
    Arena_Santa_Vega_V2 = 821690438,
    Arena_CrashSite_V3 = 821690440,
    Arena_Highrise = 821690441,
    Arena_Pullen_PowerPlant_V2 = 821690442,
  };
  /// <summary>
  /// Thirty-eight consecutive values, 823001089 to 823001126. Each per-mode MVP, MVP_2, MVP_3
  /// triple sits on three adjacent numbers; for example, TDM_MVP is 823001093 through TDM_MVP_3 at
  /// 823001095.
  /// </summary>
  public enum Medal {
    All_KillingBlows = 823001089,
    All_AssistsParticipation = 823001090,
    All_DamagePlayers = 823001091,
    All_HealingPlayers = 823001092,
    TDM_MVP = 823001093,
    TDM_MVP_2 = 823001094,
    TDM_MVP_3 = 823001095,
    CTF_MVP = 823001096,
    CTF_MVP_2 = 823001097,
    CTF_MVP_3 = 823001098,
    CTF_FlagsCaptured = 823001099,
    Defence_MVP = 823001100,
    Defence_MVP_2 = 823001101,
    Defence_MVP_3 = 823001102,
    Defence_PointsCaptured = 823001103,
    KotH_MVP = 823001104,
    KotH_MVP_2 = 823001105,
    KotH_MVP_3 = 823001106,
    KotH_CaptureScoreOneLife = 823001107,
    KotH_CaptureScore = 823001108,
    All_DamageNPCs = 823001109,
    All_DamagePlayersWithVehicleWeapons = 823001110,
    All_DamagePlayersInVehicleForm = 823001111,
    All_DamagePlayersWithSpecialAttacks = 823001112,
    All_ConsumablesUsed = 823001113,
    All_EquipmentUsed = 823001114,
    All_ImmobiliseDuration = 823001115,
    All_SlowDuration = 823001116,
    All_KnockbackDistance = 823001117,
    All_CloakedDuration = 823001118,
    All_DamagePlayersShields = 823001119,
    All_DamagePlayersHealth = 823001120,
    All_HealingPlayersShields = 823001121,
    All_HealingPlayersHealth = 823001122,
    All_DebuffPlayers = 823001123,
    All_BuffPlayers = 823001124,
    All_DamageTakenOneLife = 823001125,
    All_KnockdownDuration = 823001126,
  };
  /// <summary>
  /// Forty-two consecutive values, 814350337 to 814350378. None is not the first member but
  /// 814350354, between Defence_Start and InteractiveIntroOutro, so neither 0 nor the lowest value
  /// means no music.
  /// </summary>
  public enum Music {
    Random = 814350337,
    Decepticon_Exterior = 814350338,
    Decepticon_Interior = 814350339,
    Autobot_Exterior = 814350340,
    Autobot_Interior = 814350341,
    Hydrodam = 814350342,
    Combat_01 = 814350343,
    Combat_02 = 814350344,
    Combat_03 = 814350345,
    Combat_04 = 814350346,
    Combat_05 = 814350347,
    Combat_06 = 814350348,
    Combat_07 = 814350349,
    /// <summary>
    /// There is no Combat_08, yet the values stay consecutive: Combat_07 is 814350349 and Combat_09
    /// is 814350350.
    /// </summary>
    Combat_09 = 814350350,
    Combat_10 = 814350351,
    Defence_EndGame = 814350352,
    Defence_Start = 814350353,
    None = 814350354,
    InteractiveIntroOutro = 814350355,
    KOTH_Game_Start = 814350356,
    /// <summary>
    /// Interactive_Combat2 is declared before Interactive_Combat1, so its value (814350357) is
    /// lower. The number in a name does not give the member's order.
    /// </summary>
    Interactive_Combat2 = 814350357,
    Interactive_Combat1 = 814350358,
    Interactive_Combat3 = 814350359,
    Interactive_Combat4 = 814350360,
    Interactive_Combat5 = 814350361,
    Interactive_Combat6 = 814350362,
    Interactive_Combat7 = 814350363,
    Interactive_Combat8 = 814350364,
    Interactive_Combat9 = 814350365,
    Interactive_Combat10 = 814350366,
    Interactive_Objective1 = 814350367,
    Interactive_Objective2 = 814350368,
    Interactive_Objective3 = 814350369,
    Interactive_Objective4 = 814350370,
    Interactive_Objective5 = 814350371,
    Interactive_Objective6 = 814350372,
    Interactive_Objective7 = 814350373,
    Interactive_Objective8 = 814350374,
    Interactive_Objective9 = 814350375,
    /// <summary>
    /// This member's name is spelled Interacitve_, unlike the other nine Objective members.
    /// Name-based lookups must use that exact spelling to find value 814350376.
    /// </summary>
    Interacitve_Objective10 = 814350376,
    Autobot_VRTraining = 814350377,
    Decepticon_VRTraining = 814350378,
  };
  /// <summary>
  /// The values 815792130, 815792135, 815792138–815792142, 815792149 and 815792151 are unnamed, so
  /// Hulk01 is two above Grunt01. The band ends at 815792173 with TAS_Vehicon.
  /// </summary>
  public enum NPC {
    Grunt01 = 815792129,
    Hulk01 = 815792131,
    King = 815792132,
    EQ_boss1 = 815792133,
    EQ_boss2 = 815792134,
    EQ_miniboss1 = 815792136,
    EQ_miniboss2 = 815792137,
    King_minion1 = 815792143,
    TUT_grunt1 = 815792144,
    TUT_grunt2 = 815792145,
    TUT_screamer1 = 815792146,
    AutoTrooper_Default = 815792147,
    Vehicon_Default = 815792148,
    PM_screamer1 = 815792150,
    TUT_grunt3 = 815792152,
    PM_King_No_Minions = 815792153,
    PM_screamerScream = 815792154,
    TUT_hulk1 = 815792155,
    Vehicon_Infantry = 815792156,
    Vehicon_Soldier = 815792157,
    Vehicon_Scorcher = 815792158,
    Vehicon_Demolisher = 815792159,
    AutoTrooper_Infantry = 815792160,
    AutoTrooper_Soldier = 815792161,
    AutoTrooper_Scorcher = 815792162,
    AutoTrooper_Demolisher = 815792163,
    AutoTrooper_Captain = 815792164,
    Vehicon_Captain = 815792165,
    AutoTrooper_Rocketeer = 815792166,
    Vehicon_Rocketeer = 815792167,
    TAS_Boss = 815792168,
    TAS_Grunt = 815792169,
    TAS_Screamer = 815792170,
    TAS_Hulk = 815792171,
    /// <summary>
    /// The extra space before = has no effect; TAS_AutoTrooper holds 815792172.
    /// </summary>
    TAS_AutoTrooper  = 815792172,
    TAS_Vehicon = 815792173,
  };
}

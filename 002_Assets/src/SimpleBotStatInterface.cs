/*
 * Supplies a bot's combat stats to other components, each read as a base value times a multiplier
 * that the server sets per stat over RPC. _Start looks up a ProgressionManagerClient and a
 * NetworkUserClientState in the parent chain; while that progression source is valid, each
 * property reads its stat live, taking the unmodified benefit when StatRestrictedByTier says so
 * and the modified one otherwise. Without a source, in single player, or once a stat lookup fails,
 * the m_Default fields are returned instead. Those fields are filled from progression by _Start
 * and RefreshAllStats, or directly by the DefaultBotStats RPC. CalculateMaxHealth and
 * CalculateMaxShield scale Spark and Charge by fixed factors.
 */
using System.Linq;
using UnityEngine;


/// <summary>
/// Unity calls Start, FixedUpdate, OnEnable and OnDisable on this component, and they forward to
/// the private helpers further down.
/// </summary>
public class SimpleBotStatInterface : uLink.MonoBehaviour 
{
	/// <summary>
	/// The stat types are used to identify which stat type we are looking for. Mainly used in the ValueToStatPoints
	/// to get the correct multiplier value when calulating the bot stats correctly.
	/// </summary>
	public enum StatTypes
	{
		Spark,
		Charge,
		Regeneration,
		Resistance,
		Electrical,
		Physical,
		Plasma,
		Healing,
		RobotSpeed,
		VehicleBoost,
		Critical,
	}

	/// <summary>
	/// Multipliers applied on top of each base stat. All of them start at 1, which leaves the stat
	/// unchanged, and each is replaced only by its matching RPC below; for example,
	/// SparkModifier(0.8) turns a Spark of 14 into 11.2.
	/// </summary>
	private float m_SparkModifier = 1.0f;
	private float m_ChargeModifier = 1.0f;
	private float m_RegenerationModifier = 1.0f;
	private float m_ResistanceModifier = 1.0f;
	private float m_ElectricalModifier = 1.0f;
	private float m_PhysicalModifier = 1.0f;
	private float m_PlasmaModifier = 1.0f;
	private float m_HealingModifier = 1.0f;
	private float m_RobotSpeedModifier = 1.0f;
	/// <summary>
	/// No property in this class applies this value. It is only read through
	/// GetVehicleBoostModifier and announced to other components by the VehicleBoostModifier RPC.
	/// </summary>
	private float m_VehicleBoostModifier = 1.0f;
	private float m_CriticalModifier = 1.0f;

	/// <summary>
	/// Our bot stats interface that contains the player stats.
	/// </summary>
	private ProgressionManagerClient m_BotStats;

	/// <summary>
	/// Our NetworkUserClientState that we referred to to get bot stats when in Progression. 
	/// Used for determining whether stats need to be reduced to min/max for current ModeTier.
	/// </summary>
	private NetworkUserClientState m_NetworkUserClientState;

	/// <summary>
	/// Set in _Start only for a Player-tagged object that has a NetPlayerProxy but no
	/// ProgressionManagerClient. While it is true, the properties log no error when they fall back
	/// to defaults.
	/// </summary>
	private bool m_IsProxy = false;

	/// <summary>
	/// Fixed conversion factors: max health is Spark × 50 and max shield is Charge × 39. With no
	/// modifiers, the default Spark of 14 gives 700 health and the default Charge of 21 gives 819
	/// shield.
	/// </summary>
	private const float m_SparkToHealth = 50.0f;
	private const float m_ChargeToShield = 39.0f;

	/// <summary>
	/// Default stat values to be used when we are playing a non online mode like story mode.
	/// Normal online mode will use this and if we do not have a valid m_BotStats interface.
	/// </summary>
	public float m_DefaultSpark = 14.0f;
	public float m_DefaultCharge = 21.0f;
	public float m_DefaultRegeneration = 10.0f;
	public float m_DefaultResistance = 13.0f;
	public float m_DefaultElectrical = 18.0f;
	public float m_DefaultPhysical = 18.0f;
	public float m_DefaultPlasma = 0.0f;
	public float m_DefaultHealing = 15.0f;
	/// <summary>
	/// Stored as the raw stat value. RobotSpeed and DefaultRobotSpeed halve it when they read it,
	/// so the default of 26 comes out as 13.
	/// </summary>
	public float m_DefaultRobotSpeed = 26.0f;

	/// <summary>
	/// Compared with the id the server sends in DefaultBotStats. While this is still Default, the
	/// server's id replaces it.
	/// </summary>
	public WelreLia.BotStatBaseCollectionId m_BaseCollectionIdToUse = WelreLia.BotStatBaseCollectionId.Default;

	/// <summary>
	/// When true and a valid progression source is found, _Start logs the unmodified benefit, total
	/// points and value modifier of every stat.
	/// </summary>
	public bool m_DumpStatsOnStart = false;

	public float m_DefaultCritical = 0.0f;
	
	/// <summary>
	/// True only for objects tagged Player outside single player. It gates the error logs in the
	/// properties, and it is cleared whenever the progression source is dropped.
	/// </summary>
	private bool m_IsPlayer = false;

	/// <summary>
	/// Exposed only through IsConstantRegen; nothing in this class changes it at runtime.
	/// </summary>
	public bool m_constantRegenRate = false;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void _Start ()
	{
		m_IsProxy = false;
		var ifc = this.GetComponentInParents<PlayerInterface>();
		// Single player skips progression entirely. With m_BotStats null, every property returns
		// its m_Default value, and with m_IsPlayer false none of them log an error.
		if(ifc && ifc.IsSinglePlayer())
		{
			m_IsPlayer = false;
			m_BotStats = null;
			return; 
		}

		// The tag only decides whether missing stats are reported. It does not change which values
		// the properties return.
		if(tag == "Player")
			m_IsPlayer = true;

		// Both lookups walk up the parent chain. If NetworkUserClientState is not found,
		// StatRestrictedByTier treats every stat as unrestricted.
		m_BotStats = GameObjectExtensions.GetComponentInParents<ProgressionManagerClient>(gameObject, true);
		m_NetworkUserClientState = GameObjectExtensions.GetComponentInParents<NetworkUserClientState>(gameObject, true);

		if (null == m_BotStats)
		{
			// For a Player-tagged object with a NetPlayerClient, a missing progression source is
			// logged as an error. A Player-tagged object with a NetPlayerProxy is flagged instead,
			// so later reads stay quiet.
			if(m_IsPlayer && this.GetComponent<NetPlayerClient>() != null)
				Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient _Start failed to get ProgressionManagerClient on:", this);
			if(m_IsPlayer && this.GetComponent<NetPlayerProxy>() != null)
				m_IsProxy = true;
		}
		else
		{
			// Spark is the only stat checked here, and it decides for the whole source: if it is
			// missing, m_BotStats is cleared and every property falls back to defaults.
			if (m_BotStats.GetBotStat(WelreLia.BotStatId.Spark) == null)
			{
				Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient _Start got m_BotStats but they're garbage.  Turning off system for gameObject: " + gameObject);

				// @NOTE : make sure we're not reading defaults anywhere!
				m_BotStats = null;
				// Clearing m_IsPlayer as well stops the properties from logging an error on every
				// later read.
				m_IsPlayer = false;
			}
			else
			{
				// Copies the current progression values into the defaults, using the same tier
				// rule as the properties. The m_Default fields then match what the properties
				// return now, and they still hold these values if m_BotStats is cleared later.
				if( StatRestrictedByTier() )
				{
					m_DefaultSpark = m_BotStats.GetBotStat(WelreLia.BotStatId.Spark).StatUnmodifiedBenefit;
					m_DefaultCharge = m_BotStats.GetBotStat(WelreLia.BotStatId.Charge).StatUnmodifiedBenefit;
					m_DefaultRegeneration = m_BotStats.GetBotStat(WelreLia.BotStatId.Regeneration).StatUnmodifiedBenefit;
					m_DefaultResistance = m_BotStats.GetBotStat(WelreLia.BotStatId.Resistance).StatUnmodifiedBenefit;
					m_DefaultElectrical = m_BotStats.GetBotStat(WelreLia.BotStatId.Electrical).StatUnmodifiedBenefit;
					m_DefaultPhysical = m_BotStats.GetBotStat(WelreLia.BotStatId.Physical).StatUnmodifiedBenefit;
					m_DefaultPlasma = m_BotStats.GetBotStat(WelreLia.BotStatId.Plasma).StatUnmodifiedBenefit;
					m_DefaultHealing = m_BotStats.GetBotStat(WelreLia.BotStatId.Healing).StatUnmodifiedBenefit;
                    m_DefaultRobotSpeed = m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed).StatUnmodifiedBenefit;
					m_DefaultCritical = m_BotStats.GetBotStat(WelreLia.BotStatId.Critical).StatUnmodifiedBenefit;
				}
				else
				{
					m_DefaultSpark = m_BotStats.GetBotStat(WelreLia.BotStatId.Spark).StatModifiedBenefit;
					m_DefaultCharge = m_BotStats.GetBotStat(WelreLia.BotStatId.Charge).StatModifiedBenefit;
					m_DefaultRegeneration = m_BotStats.GetBotStat(WelreLia.BotStatId.Regeneration).StatModifiedBenefit;
					m_DefaultResistance = m_BotStats.GetBotStat(WelreLia.BotStatId.Resistance).StatModifiedBenefit;
					m_DefaultElectrical = m_BotStats.GetBotStat(WelreLia.BotStatId.Electrical).StatModifiedBenefit;
					m_DefaultPhysical = m_BotStats.GetBotStat(WelreLia.BotStatId.Physical).StatModifiedBenefit;
					m_DefaultPlasma = m_BotStats.GetBotStat(WelreLia.BotStatId.Plasma).StatModifiedBenefit;
					m_DefaultHealing = m_BotStats.GetBotStat(WelreLia.BotStatId.Healing).StatModifiedBenefit;
                    m_DefaultRobotSpeed = m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed).StatModifiedBenefit;
					m_DefaultCritical = m_BotStats.GetBotStat(WelreLia.BotStatId.Critical).StatModifiedBenefit;
				}

				// Diagnostic output only, written once at start when m_DumpStatsOnStart is set.
				if(m_BotStats && m_DumpStatsOnStart)
				{
					Logging.Logger.Info(GameLog.GAME_COMPONENTS, "Spark: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Spark).StatUnmodifiedBenefit.ToString() + " AssignedPoints: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Spark).TotalPoints.ToString() + " StatModifier: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Spark).StatValueModifier);
					Logging.Logger.Info(GameLog.GAME_COMPONENTS, "Charge: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Charge).StatUnmodifiedBenefit.ToString() + " AssignedPoints: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Charge).TotalPoints.ToString() + " StatModifier: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Charge).StatValueModifier);
					Logging.Logger.Info(GameLog.GAME_COMPONENTS, "Regeneration: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Regeneration).StatUnmodifiedBenefit.ToString() + " AssignedPoints: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Regeneration).TotalPoints.ToString() + " StatModifier: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Regeneration).StatValueModifier);
					Logging.Logger.Info(GameLog.GAME_COMPONENTS, "Resistance: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Resistance).StatUnmodifiedBenefit.ToString() + " AssignedPoints: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Resistance).TotalPoints.ToString() + " StatModifier: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Resistance).StatValueModifier);
					Logging.Logger.Info(GameLog.GAME_COMPONENTS, "Electrical: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Electrical).StatUnmodifiedBenefit.ToString() + " AssignedPoints: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Electrical).TotalPoints.ToString() + " StatModifier: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Electrical).StatValueModifier);
					Logging.Logger.Info(GameLog.GAME_COMPONENTS, "Physical: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Physical).StatUnmodifiedBenefit.ToString() + " AssignedPoints: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Physical).TotalPoints.ToString() + " StatModifier: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Physical).StatValueModifier);
					Logging.Logger.Info(GameLog.GAME_COMPONENTS, "Plasma: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Plasma).StatUnmodifiedBenefit.ToString() + " AssignedPoints: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Plasma).TotalPoints.ToString() + " StatModifier: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Plasma).StatValueModifier);
					Logging.Logger.Info(GameLog.GAME_COMPONENTS, "Healing: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Healing).StatUnmodifiedBenefit.ToString() + " AssignedPoints: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Healing).TotalPoints.ToString() + " StatModifier: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Healing).StatValueModifier);
					Logging.Logger.Info(GameLog.GAME_COMPONENTS, "RobotSpeed: " + m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed).StatUnmodifiedBenefit.ToString() + " AssignedPoints: " + m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed).TotalPoints.ToString() + " StatModifier: " + m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed).StatValueModifier);
					Logging.Logger.Info(GameLog.GAME_COMPONENTS, "Critical: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Critical).StatUnmodifiedBenefit.ToString() + " AssignedPoints: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Critical).TotalPoints.ToString() + " StatModifier: " + m_BotStats.GetBotStat(WelreLia.BotStatId.Critical).StatValueModifier);
				}
			}
		}
	}

	/// <summary>
	/// Fixeds the update.
	/// </summary>
	private void _FixedUpdate ()
	{
	}

	/// <summary>
	/// Returns false, so modified benefits are used, when there is no NetworkUserClientState, or
	/// when both the current game mode and the character are at least EModeTier.TierTwoMinimum.
	/// Otherwise it returns true and the unmodified benefit is read. For example, a tier-two
	/// character in a lower-tier mode gets true.
	/// </summary>
	private bool StatRestrictedByTier()
	{
		// System does not have access to proper NetworkUserClientState. Default is unrestricted - return false.
		if (null == m_NetworkUserClientState)
			return false;
	
		// Both tiers must reach the minimum; if either one is below it, stats are restricted.
		if( GameModeManager.Get().GameMode.Tier >= EModeTier.TierTwoMinimum && m_NetworkUserClientState.Character.m_Tier >= EModeTier.TierTwoMinimum )
			return false;

		return true;
	}
		
	/// <summary>
	/// Gets player spark value or returns default value if we do not have valid spark stat.
	/// </summary>
	/// <value>The spark.</value>
	public float Spark
	{
		// The stat is read from progression on every access rather than cached, and the tier check
		// is repeated each time. Progression changes and tier changes therefore show up on the
		// next read.
		get
		{
			if(null != m_BotStats)
			{
				// m_BotStats is shared, so a missing stat here drops the progression source for
				// every property, not only for Spark. From then on, all of them return defaults.
				if (m_BotStats.GetBotStat(WelreLia.BotStatId.Spark) == null)
				{
					m_BotStats = null;
					m_IsPlayer = false;
					return m_DefaultSpark * m_SparkModifier;
				}
				if( StatRestrictedByTier() )
				{
					return m_BotStats.GetBotStat(WelreLia.BotStatId.Spark).StatUnmodifiedBenefit * m_SparkModifier;
				}
				else
				{
					return m_BotStats.GetBotStat(WelreLia.BotStatId.Spark).StatModifiedBenefit * m_SparkModifier;
				}

			}

			// Reached when there never was a progression source or it has been dropped. Only a
			// non-proxy player logs, and it logs on every read.
			if(m_IsPlayer && !m_IsProxy)
			{	Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient Spark m_BotStats is null, using default value"); }

			// Fallback path: for example, m_DefaultSpark 14 with a SparkModifier of 0.5 returns 7.
			return m_DefaultSpark * m_SparkModifier;
		}
	}

	/// <summary>
	/// Gets player charge value or returns default value if we do not have valid charge stat.
	/// </summary>
	/// <value>The charge.</value>
	public float Charge
	{
        // Follows the same pattern as Spark: a live progression read with the tier choice, times
        // the modifier, and a default fallback. CalculateMaxShield builds on this value.
        get
        {
            if (null != m_BotStats)
            {
                // As with Spark, a missing Charge stat clears m_BotStats for all the other stats
                // too.
                if (m_BotStats.GetBotStat(WelreLia.BotStatId.Charge) == null)
				{
					m_BotStats = null;
					m_IsPlayer = false;
                    return m_DefaultCharge * m_ChargeModifier;
				}
                if (StatRestrictedByTier())
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Charge).StatUnmodifiedBenefit * m_ChargeModifier;
                }
                else
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Charge).StatModifiedBenefit * m_ChargeModifier;
                }
            }

            if(m_IsPlayer && !m_IsProxy)
			{	Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient Charge m_BotStats is null, using default value"); }

            return m_DefaultCharge * m_ChargeModifier;
        }
	}

	/// <summary>
	/// Gets player regeneration value or returns default value if we do not have valid regeneration stat.
	/// </summary>
	/// <value>The regeneration.</value>
	public float Regeneration
	{
        get
        {
            if (null != m_BotStats)
            {
                if (m_BotStats.GetBotStat(WelreLia.BotStatId.Regeneration) == null)
				{
					m_BotStats = null;
					m_IsPlayer = false;
                    return m_DefaultRegeneration * m_RegenerationModifier;
				}
                if (StatRestrictedByTier())
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Regeneration).StatUnmodifiedBenefit * m_RegenerationModifier;
                }
                else
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Regeneration).StatModifiedBenefit * m_RegenerationModifier;
                }
            }

            if(m_IsPlayer && !m_IsProxy)
			{	Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient Regeneration m_BotStats is null, using default value"); }

            // Fallback example: the default 10 times the initial m_RegenerationModifier of 1 gives
            // 10, until a RegenerationModifier RPC changes the multiplier.
            return m_DefaultRegeneration * m_RegenerationModifier;
        }
	}
		
	/// <summary>
	/// Gets player resistance value or returns default value if we do not have valid resistance stat.
	/// </summary>
	/// <value>The resistance.</value>
	public float Resistance
	{
        get
        {
            if (null != m_BotStats)
            {
                if (m_BotStats.GetBotStat(WelreLia.BotStatId.Resistance) == null)
				{
					m_BotStats = null;
					m_IsPlayer = false;
                    return m_DefaultResistance * m_ResistanceModifier;
				}
                if (StatRestrictedByTier())
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Resistance).StatUnmodifiedBenefit * m_ResistanceModifier;
                }
                else
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Resistance).StatModifiedBenefit * m_ResistanceModifier;
                }
            }

            if(m_IsPlayer && !m_IsProxy)
			{	Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient Resistance m_BotStats is null, using default value"); }

            // Fallback example: 13 × 1 = 13 until a ResistanceModifier RPC arrives;
            // ResistanceModifier(1.5) would make it 19.5.
            return m_DefaultResistance * m_ResistanceModifier;
        }
	}
	

	/// <summary>
	/// Gets player electrical value or returns default value if we do not have valid electrical stat.
	/// </summary>
	/// <value>The electrical.</value>
	public float Electrical
	{
        get
        {
            if (null != m_BotStats)
            {
                if (m_BotStats.GetBotStat(WelreLia.BotStatId.Electrical) == null)
				{
					m_BotStats = null;
					m_IsPlayer = false;
                    return m_DefaultElectrical * m_ElectricalModifier;
				}
                if (StatRestrictedByTier())
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Electrical).StatUnmodifiedBenefit * m_ElectricalModifier;
                }
                else
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Electrical).StatModifiedBenefit * m_ElectricalModifier;
                }
            }

            if(m_IsPlayer && !m_IsProxy)
			{	Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient Electrical m_BotStats is null, using default value"); }

            // Fallback example: the default 18 times ElectricalModifier; ElectricalModifier(0.5)
            // gives 9.
            return m_DefaultElectrical * m_ElectricalModifier;
        }
	}
	

	/// <summary>
	/// Gets player physical value or returns default value if we do not have valid physical stat.
	/// </summary>
	/// <value>The physical.</value>
	public float Physical
	{
        get 
        {
            if (null != m_BotStats)
            {
                if (m_BotStats.GetBotStat(WelreLia.BotStatId.Physical) == null)
				{
					m_BotStats = null;
					m_IsPlayer = false;
                    return m_DefaultPhysical * m_PhysicalModifier;
				}
                if (StatRestrictedByTier())
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Physical).StatUnmodifiedBenefit * m_PhysicalModifier;
                }
                else
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Physical).StatModifiedBenefit * m_PhysicalModifier;
                }
            }

            if(m_IsPlayer && !m_IsProxy)
			{	Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient Physical m_BotStats is null, using default value"); }

            // Fallback example: the default 18 times PhysicalModifier; PhysicalModifier(2) gives
            // 36.
            return m_DefaultPhysical * m_PhysicalModifier;
        }
	}
	
	/// <summary>
	/// Gets player plasma value or returns default value if we do not have valid plasma stat.
	/// </summary>
	/// <value>The plasma.</value>
	public float Plasma
	{
        get
        {
            if (null != m_BotStats)
            {
                if (m_BotStats.GetBotStat(WelreLia.BotStatId.Plasma) == null)
				{
					m_BotStats = null;
					m_IsPlayer = false;
                    return m_DefaultPlasma * m_PlasmaModifier;
				}
                if (StatRestrictedByTier())
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Plasma).StatUnmodifiedBenefit * m_PlasmaModifier;
                }
                else
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Plasma).StatModifiedBenefit * m_PlasmaModifier;
                }
            }

            if (m_IsPlayer && !m_IsProxy)
            { Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient Plasma m_BotStats is null, using default value"); }

            // With the default of 0, Plasma reads 0 whatever its modifier is, until progression or
            // DefaultBotStats supplies a value.
            return m_DefaultPlasma * m_PlasmaModifier;
        }
	}
	
	/// <summary>
	/// Gets player healing value or returns default value if we do not have valid healing stat.
	/// </summary>
	/// <value>The healing.</value>
	public float Healing
	{
        get
        {
            if (null != m_BotStats)
            {
                if (m_BotStats.GetBotStat(WelreLia.BotStatId.Healing) == null)
				{
					m_BotStats = null;
					m_IsPlayer = false;
                    return m_DefaultHealing * m_HealingModifier;
				}
                if (StatRestrictedByTier())
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Healing).StatUnmodifiedBenefit * m_HealingModifier;
                }
                else
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Healing).StatModifiedBenefit * m_HealingModifier;
                }
            }

            if(m_IsPlayer && !m_IsProxy)
			{	Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient Healing m_BotStats is null, using default value"); }

            // Fallback example: the default 15 times HealingModifier; HealingModifier(0.8) gives
            // 12.
            return m_DefaultHealing * m_HealingModifier;
        }
	}

	/// <summary>
	/// Same read-and-fallback pattern as the other stats. Because m_DefaultCritical starts at 0,
	/// Critical reads 0 without a progression source or DefaultBotStats, regardless of
	/// CriticalModifier.
	/// </summary>
	public float Critical{
        get
        {
            if (null != m_BotStats)
            {
                if (m_BotStats.GetBotStat(WelreLia.BotStatId.Critical) == null)
				{
					m_BotStats = null;
					m_IsPlayer = false;
                    return m_DefaultCritical * m_CriticalModifier;
				}
                if (StatRestrictedByTier())
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Critical).StatUnmodifiedBenefit * m_CriticalModifier;
                }
                else
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.Critical).StatModifiedBenefit * m_CriticalModifier;
                }
            }

            if(m_IsPlayer && !m_IsProxy)
			{	Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient Critical m_BotStats is null, using default value"); }

            return m_DefaultCritical * m_CriticalModifier;
        }
	}

    /// <summary>
    /// Uses the same source choice as RobotSpeed but leaves out m_RobotSpeedModifier, so it gives
    /// the halved base speed before the modifier RPC is applied; for example, the default 26 gives
    /// 13 here.
    /// </summary>
    public float DefaultRobotSpeed
    {
        get
        {
            if (null != m_BotStats)
            {
                if (m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed) == null)
                {
                    m_BotStats = null;
                    m_IsPlayer = false;
                    return m_DefaultRobotSpeed * 0.5f;
                }
                if (StatRestrictedByTier())
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed).StatUnmodifiedBenefit * 0.5f;
                }
                else
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed).StatModifiedBenefit * 0.5f;
                }
            }
            
            if (m_IsPlayer && !m_IsProxy)
            { Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient RobotSpeed m_BotStats is null, using default value"); }

            return m_DefaultRobotSpeed * 0.5f;
        }
    }

    /// <summary>
    /// Halves the base speed and then scales it by the value from the modifier RPC. For example, 26
    /// × 0.5 × 0.8 = 10.4 after RobotSpeedModifier(0.8).
    /// </summary>
    public float RobotSpeed
    {
        get
        {
            if (null != m_BotStats)
            {
                if (m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed) == null)
                {
                    m_BotStats = null;
                    m_IsPlayer = false;
                    return m_DefaultRobotSpeed * 0.5f * m_RobotSpeedModifier;
                }
                if (StatRestrictedByTier())
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed).StatUnmodifiedBenefit * m_RobotSpeedModifier * 0.5f;
                }
                else
                {
                    return m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed).StatModifiedBenefit * m_RobotSpeedModifier * 0.5f;
                }
            }
            
            // This branch and the one in DefaultRobotSpeed log the same message text.
            if (m_IsPlayer && !m_IsProxy)
            { Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SimpleBotStatInterfaceClient RobotSpeed m_BotStats is null, using default value"); }

            return m_DefaultRobotSpeed * m_RobotSpeedModifier * 0.5f;
        }
    }

	/// <summary>
	/// This message is sent from the server to the client and sets our default stats to the proper ones.
	/// This is done when we are loading a save file and don't have a ProgressionManager to calculate the
	/// proper default stats.
	/// </summary>
	[RPC]
	private void DefaultBotStats(WelreLia.BotStatBaseCollectionId baseCollectionIdToUse, float Spark, float Charge, float Regeneration, float Resistance, float Electrical, float Physical, float Plasma, float Healing, float robotSpeed, float Critical)
	{
		// Adopt the server's BaseCollectionId while we still use the default one; any other mismatch is reported.
		if (m_BaseCollectionIdToUse != baseCollectionIdToUse)
		{
			// Only a local id that is not Default produces the error. In both cases execution
			// continues and the values below are stored.
			if (m_BaseCollectionIdToUse == WelreLia.BotStatBaseCollectionId.Default)
			{
				m_BaseCollectionIdToUse = baseCollectionIdToUse;
			}
			else
			{
				var msg = string.Format("DefaultBotStats: Server provided baseCollectionIdToUse: '{0}' which doesn't match m_BaseCollectionIdToUse: '{1}'. This isn't good, but we'll use the stats the server gave us anyway.", WelreLia.UidUtils.GetFullUidName(baseCollectionIdToUse), WelreLia.UidUtils.GetFullUidName(m_BaseCollectionIdToUse));
				Logging.Logger.Error(GameLog.GAME_COMPONENTS, msg);
			}
		}

		// These values only replace the fallbacks. While a valid m_BotStats exists, the properties
		// keep reading progression, and a later RefreshAllStats overwrites these fields again.
		// robotSpeed is stored raw and halved on read.
		m_DefaultSpark = Spark;
		m_DefaultCharge = Charge;
		m_DefaultRegeneration = Regeneration;
		m_DefaultResistance = Resistance;
		m_DefaultElectrical = Electrical;
		m_DefaultPhysical = Physical;
		m_DefaultPlasma = Plasma;
		m_DefaultHealing = Healing;
		m_DefaultRobotSpeed = robotSpeed;
		m_DefaultCritical = Critical;
	}

	/// <summary>
	/// Each modifier RPC replaces its multiplier instead of combining with the old one, and the
	/// next property read uses it. For example, ChargeModifier(2) doubles Charge and therefore
	/// CalculateMaxShield.
	/// </summary>
	[RPC]
	private void ChargeModifier(float value)
	{
		m_ChargeModifier = value;
	}
	[RPC]
	private void ElectricalModifier(float value)
	{
		m_ElectricalModifier = value;
	}
	[RPC]
	private void HealingModifier(float value)
	{
		m_HealingModifier = value;
	}
	[RPC]
	private void PhysicalModifier(float value)
	{
		m_PhysicalModifier = value;
	}
	[RPC]
	private void PlasmaModifier(float value)
	{
		m_PlasmaModifier = value;
	}
	[RPC]
	private void RegenerationModifier(float value)
	{
		m_RegenerationModifier = value;
	}
	[RPC]
	private void ResistanceModifier(float value)
	{
		m_ResistanceModifier = value;
	}
	[RPC]
	private void RobotSpeedModifier(float value)
	{
		m_RobotSpeedModifier = value;
	}
	[RPC]
	private void SparkModifier(float value)
	{
		m_SparkModifier = value;
	}
	[RPC]
	private void VehicleBoostModifier(float value)
	{
		// The value is stored before the message is sent, so any receiver that calls
		// GetVehicleBoostModifier from OnVehicleBoostModifier sees the new value.
		m_VehicleBoostModifier = value;
		// because there might be a player vehicle with VehicleConstructStatsClient
		// component which need to know about new vehicle boost modifier's value now.
		this.SendMessage("OnVehicleBoostModifier", SendMessageOptions.DontRequireReceiver);
	}

	[RPC]
	private void CriticalModifier(float value)
	{
		m_CriticalModifier = value;
	}

	/// <summary>
	/// Re-copies progression values into the m_Default fields with the same tier rule as _Start. It
	/// does nothing when there is no source or Spark is missing, and unlike the properties it does
	/// not clear m_BotStats in that case.
	/// </summary>
	[RPC]
	private void RefreshAllStats()
	{
		if(null != m_BotStats && m_BotStats.GetBotStat(WelreLia.BotStatId.Spark) != null)
		{
			if( StatRestrictedByTier() )
			{
				m_DefaultSpark = m_BotStats.GetBotStat(WelreLia.BotStatId.Spark).StatUnmodifiedBenefit;
				m_DefaultCharge = m_BotStats.GetBotStat(WelreLia.BotStatId.Charge).StatUnmodifiedBenefit;
				m_DefaultRegeneration = m_BotStats.GetBotStat(WelreLia.BotStatId.Regeneration).StatUnmodifiedBenefit;
				m_DefaultResistance = m_BotStats.GetBotStat(WelreLia.BotStatId.Resistance).StatUnmodifiedBenefit;
				m_DefaultElectrical = m_BotStats.GetBotStat(WelreLia.BotStatId.Electrical).StatUnmodifiedBenefit;
				m_DefaultPhysical = m_BotStats.GetBotStat(WelreLia.BotStatId.Physical).StatUnmodifiedBenefit;
				m_DefaultPlasma = m_BotStats.GetBotStat(WelreLia.BotStatId.Plasma).StatUnmodifiedBenefit;
				m_DefaultHealing = m_BotStats.GetBotStat(WelreLia.BotStatId.Healing).StatUnmodifiedBenefit;
                m_DefaultRobotSpeed = m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed).StatUnmodifiedBenefit;
                m_DefaultCritical = m_BotStats.GetBotStat(WelreLia.BotStatId.Critical).StatUnmodifiedBenefit;
			}
			else
			{
				m_DefaultSpark = m_BotStats.GetBotStat(WelreLia.BotStatId.Spark).StatModifiedBenefit;
				m_DefaultCharge = m_BotStats.GetBotStat(WelreLia.BotStatId.Charge).StatModifiedBenefit;
				m_DefaultRegeneration = m_BotStats.GetBotStat(WelreLia.BotStatId.Regeneration).StatModifiedBenefit;
				m_DefaultResistance = m_BotStats.GetBotStat(WelreLia.BotStatId.Resistance).StatModifiedBenefit;
				m_DefaultElectrical = m_BotStats.GetBotStat(WelreLia.BotStatId.Electrical).StatModifiedBenefit;
				m_DefaultPhysical = m_BotStats.GetBotStat(WelreLia.BotStatId.Physical).StatModifiedBenefit;
				m_DefaultPlasma = m_BotStats.GetBotStat(WelreLia.BotStatId.Plasma).StatModifiedBenefit;
				m_DefaultHealing = m_BotStats.GetBotStat(WelreLia.BotStatId.Healing).StatModifiedBenefit;
                m_DefaultRobotSpeed = m_BotStats.GetBotStat(WelreLia.BotStatId.RobotSpeed).StatModifiedBenefit;
                m_DefaultCritical = m_BotStats.GetBotStat(WelreLia.BotStatId.Critical).StatModifiedBenefit;
			}
		}
	}

	public bool IsConstantRegen()
	{
		return m_constantRegenRate;
	}

	/// <summary>
	/// Raises the start event.
	/// </summary>
	private void Start () 
	{
		// All setup happens in _Start. Until it runs, m_BotStats is null and m_IsPlayer false, so
		// the properties return defaults without logging.
		_Start();
	}
		
	/// <summary>
	/// Raises the fixed update event.
	/// </summary>
	private void FixedUpdate () 
	{
		_FixedUpdate();
	}

	/// <summary>
	/// Evaluated on each call, so it follows Spark's modifier and tier choice. For example, a
	/// progression Spark of 20 with a modifier of 0.5 gives 20 × 0.5 × 50 = 500.
	/// </summary>
	public float CalculateMaxHealth()
	{
		// Health is linear and directly relates to Spark
		return (Spark * SimpleBotStatInterface.m_SparkToHealth);
	}


	/// <summary>
	/// Uses the live Charge value; a Charge of 30 gives 30 × 39 = 1170.
	/// </summary>
	public float CalculateMaxShield()
	{
		return (Charge * SimpleBotStatInterface.m_ChargeToShield);
	}

	/// <summary>
	/// Always returns 1, so callers that scale acceleration by it see no change.
	/// </summary>
	public float RobotSpeedFactorToApplyToAcceleration()
	{ return 1.0f; }


	//! Queries the component for our robot speed modifier (due to damage, cloaking, etc).
	//! Use this value to limit movement speed of our robots.
	//!
	//! @return our robot speed modifier a value ranging from min RobotConfigConstants.s_ROBOT_SPEED_MULT_DAMAGED to 1 
	//! (value of 1 means we are moving at our full robot speed as DEFAULTED by our robot speed stat).
    public float GetRobotSpeedModifier()
    {
        // Returns the raw multiplier from the RobotSpeedModifier RPC, which starts at 1.
        // RobotSpeed already multiplies by this value, while DefaultRobotSpeed does not.
        return m_RobotSpeedModifier;
    }


	//! Queries the component for our vehicle boost modifier (due to damage, cloaking, etc).
	//! Use this value to limit movement speed of our vehicle.
	//!
	//! @return our vehicle boost modifiervalue ranging from min cClientSimpleBotStatInterface.s__VEHICLE_BOOST_MULT_DAMAGED to 1
	//! (value of 1 means we are moving at our full robot speed as DEFAULTED by our robot speed stat).
	public float GetVehicleBoostModifier()
	{
		// Starts at 1 and changes only through the VehicleBoostModifier RPC.
		return m_VehicleBoostModifier;
	}

	#region Debug
	/// <summary>
	/// Registration is static rather than per instance: each enable registers dump_stats and each
	/// disable unregisters it, whichever instance is involved.
	/// </summary>
	private void OnEnable()
	{ RegisterDebugCommands(); }

	private void OnDisable()
	{ UnregisterDebugCommands(); }

	private static void RegisterDebugCommands()
	{
		DebugCommands.Register(DbgCmd.dump_stats, true, 
			"Usage: 'dump_stats' to see current stats"
			, (s,p) => { 
				// Reports on the SimpleBotStatInterface found under the owner network user rather
				// than on the instance that registered the command. It prints the stored m_Default
				// values first and then the property values with modifiers and the tier choice
				// applied. Those reads have the same logging and source-dropping side effects as
				// any other read.
				var myStats = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.GetComponentInChildren<SimpleBotStatInterface>();
				return "Base Spark: " + myStats.m_DefaultSpark 
				+ "\nBase Charge: " + myStats.m_DefaultCharge 
				+ "\nBase Regeneration: " + myStats.m_DefaultRegeneration  
				+ "\nBase Resistance: " + myStats.m_DefaultResistance  
				+ "\nBase Electrical: " + myStats.m_DefaultElectrical  
				+ "\nBase Physical: " + myStats.m_DefaultPhysical  
				+ "\nBase Plasma: " + myStats.m_DefaultPlasma  
				+ "\nBase Healing: " + myStats.m_DefaultHealing  
				+ "\nBase RobotSpeed: " + myStats.m_DefaultRobotSpeed  
				+ "\nBase Critical: " + myStats.m_DefaultCritical  
				+ "\n----------------------------------------------"
				+ "\nSpark: " + myStats.Spark 
				+ "\nCharge: " + myStats.Charge  
				+ "\nRegeneration: " + myStats.Regeneration  
				+ "\nResistance: " + myStats.Resistance  
				+ "\nElectrical: " + myStats.Electrical  
				+ "\nPhysical: " + myStats.Physical  
				+ "\nPlasma: " + myStats.Plasma  
				+ "\nHealing: " + myStats.Healing  
				+ "\nRobotSpeed: " + myStats.RobotSpeed  
				+ "\nCritical: " + myStats.Critical; 
			}
		);
	}

	private static void UnregisterDebugCommands()
	{
		DebugCommands.Unregister(DbgCmd.dump_stats);
	}
	#endregion
}

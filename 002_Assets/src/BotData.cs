/*
 * Holds the configuration for one bot: identity and faction, localisation and unlock data,
 * movement and camera tuning, weapon and equipment slots, hit effects and passives, and implements
 * IGameItem over those fields. In Awake the bot passes each weapon, equipment and passive field to
 * InternalConfigUtils.InstantiateAsChild. That replaces the field with the object returned by
 * UnityObjectExtensions.InstantiateWithPrefabLink and parents it under this bot. A static helper
 * looks up a bot asset by type string in Resources and returns its localised name.
 */
global using InstantiateUtils = InternalConfigUtils;
using System;
using UnityEngine;

/// <summary>
/// An extension helper that BotData and EquipmentData both call from their Awake.
/// </summary>
internal static class InternalConfigUtils
{
    /// <summary>Make a duplicated copy (if supplied _obj != null) as a child of the supplied MonoBehaviour.</summary>
    internal static void InstantiateAsChild<_gm>( this MonoBehaviour _owner, ref _gm _obj ) where _gm : MonoBehaviour
    {
        // A null field is left untouched, so empty slots in the weapon and equipment arrays stay
        // null.
        if ( _obj != null )
        {
            // The ref parameter lets the caller's field or array element be overwritten with the
            // new object, so later reads see this object and not the serialized reference.
            _obj = UnityObjectExtensions.InstantiateWithPrefabLink( _obj );
            // Assigning transform.parent keeps the world position, so the next line zeroes the
            // local position to put the object at the owner's origin.
            _obj.transform.parent = _owner.transform;
            _obj.transform.localPosition = Vector3.zero;
        }
    }
}

[Serializable]
public class TransformationActionInfo
{
    public float m_InitialUpwardVelocity;
    public float m_ExtraDownwardVelocity;
}

[Serializable]
public class ExtraVFXAttachPoints
{
    public string m_Name;
    public Vector3 m_OffsetFromBotMiddleTop = Vector3.zero;
    public Vector3 m_OffsetFromVehicleMiddleTop = Vector3.zero;
}

public class BotData : AbstractConfigData, IGameItem
{
    /// <summary>
    /// Sets defaults in the constructor; fields that have initializers, such as m_WeaponData and
    /// m_ThreatLevels, are already assigned before this body runs.
    /// </summary>
    public BotData()
    {
        m_NumericName = string.Empty;
        m_FriendlyName = "Friendly name";
        m_AnimForwardSpeed = 7.68f;
        m_AnimBackwardSpeed = 5.12f;
        m_MaxForwardRunSpeed = 11.0f;
        m_MaxBackwardRunSpeed = 7.0f;
        m_AccelerationRate = 12.0f;
        m_Mass = 4000.0f;
        m_JumpVelocity = 20.0f;
        m_Drag = 2.0f;
        m_RobotCameraOffset = new Vector3( 0.0f, 0.0f, -4.0f );
        m_RobotLookAtOffset = new Vector3( 0.7f, 2.25f, 0.0f );
        m_CarCameraOffset = new Vector3( 0.0f, 0.0f, -6.0f );
        m_CarLookAtOffset = new Vector3( 0.0f, 2.59f, 0.0f );
        m_RobotScale = 1.0f;
        m_VehicleScale = 1.0f;
        m_TransformationScale = 1.0f;
        m_IsGuestBot = false;
        m_IsTutorialBot = false;

        // m_ThreatLevels already holds a three-element array from its field initializer, so
        // indices 0 to 2 are valid here; they get the ascending thresholds 10, 20 and 30.
        m_ThreatLevels[0] = 10.0f;
        m_ThreatLevels[1] = 20.0f;
        m_ThreatLevels[2] = 30.0f;
    }

    [talneria.ItemUID]
    public WelreLia.BotClasses m_class;

    public Faction m_BotFaction;
    public String m_NumericName;
    public String m_FriendlyName;
    public bool m_IsTutorialBot;
    public bool m_IsGuestBot;
    public bool m_IsFounderBot;
    public string m_FounderBotIcon;
    public BotRigType m_BotRig;
    public string m_BotDifficultyIcon;
    public string m_BotClassIcon;

    public float m_OS_Score;
    public float m_OA_Score;
    public float m_DS_Score;
    public float m_DA_Score;
    public float m_US_Score;
    public float m_UA_Score;

    /// <summary>This is set to the same uid as corresponding StatBlocks.</summary>
    [talneria.ItemUID]
    public WelreLia.Bot m_uid;

    public TextID _localisedNameTextID;
    public TextID _localisedDescriptionTextID;
    public string _icon;
    public RecipeItem[] _recipe;
    public bool _excludeFromDatabase;
    public ItemUnlockData m_itemUnlockData;

    public float m_AnimForwardSpeed;
    public float m_AnimBackwardSpeed;
    public float m_MaxForwardRunSpeed;
    public float m_MaxBackwardRunSpeed;
    public float m_AccelerationRate;
    public float m_RobotScale;
    public float m_VehicleScale;
    public float m_TransformationScale;

    public BotColours botColours;

    /// <summary>
    /// Defaults to four null slots; Awake walks every element and skips the nulls.
    /// </summary>
    public WeaponData[] m_WeaponData = new WeaponData[4]; // This is not a NULL terminated array. If length > 0 then it is fully defined
    public Vector3 m_RobotCameraOffset;
    public Vector3 m_RobotLookAtOffset;
    public Vector3 m_CarCameraOffset;
    public Vector3 m_CarLookAtOffset;
    public int m_AttackCoreCap = 2;
    public int m_DefenceCoreCap = 2;
    public int m_UtilityCoreCap = 2;
    public EquipmentData[] m_EquipmentData; // This is not a NULL terminated array. If length > 0 then it is fully defined

    public float m_Mass; // kg
    public float m_JumpVelocity; // m/s
    public float m_Drag; // Rate of velocity loss

    public float m_HealingReductionPercentage;
    public string[] m_BuffHighlightsSelf;
    public string[] m_BuffHighlightsAllies;
    public string[] m_BuffHighlightsEnemies;

    // Transformation
    //robot to vehicle
    public float m_IntoVehicleTransformationForwardBoost = 12.0f;
    public float m_IntoVehicleTransformationYVelocity = 15.0f;

    //vehicle to robot
    public float m_FromVehicleTransformationForwardBoost = 2.0f;
    public float m_FromVehicleTransformationYVelocity = 15.0f;
    public float m_FromVehicleTransformationDecelerationRate = 1.5f;
    /// <summary>
    /// Created by the field initializer, so it is not null on a new component.
    /// </summary>
    public TransformationActionInfo m_TransformationActionInfo = new TransformationActionInfo();

    public float[] m_ThreatLevels = new float[3];

    [FileReference( "Sounds/Music", false )]
    public string m_KillStingMusic;
    [FileReference( "Assets/Resources/VO", false )]
    public string m_KillStingVO;
    [FileReference( "Sounds/Effects", false )]
    public string m_KillStingFX;

    [StreamedAsset( 1 )]
    public GameObject m_PlasmaHitEffectPrefab;
    [StreamedAsset( 1 )]
    public GameObject m_PhysicalHitEffectPrefab;
    [StreamedAsset( 1 )]
    public GameObject m_ElectricalHitEffectPrefab;

    [FileReference( "Sounds/Effects", false )]
    public string m_RespawnVO;

    [StreamedAsset( 1 )]
    public GameObject m_VehiclePlasmaHitEffectPrefab;
    [StreamedAsset( 1 )]
    public GameObject m_VehiclePhysicalHitEffectPrefab;
    [StreamedAsset( 1 )]
    public GameObject m_VehicleElectricalHitEffectPrefab;

    public VehicleData m_VehicleData;

    public PassiveData m_RobotPassiveData;
    public PassiveData m_VehiclePassiveData;
    public PassiveData m_SharedPassiveData;

    public ExtraVFXAttachPoints[] m_ExtraVFXAttachPoints;

    /// <summary>
    /// Casts the WelreLia.Bot enum to its integer value; BotUID returns the same id as the enum
    /// itself.
    /// </summary>
    public Int32 GetItemUID()
    {
        return (Int32)m_uid;
    }

    public RecipeItem[] GetRecipe()
    {
        return _recipe;
    }

    public String GetIconName()
    {
        return _icon;
    }

    public TextID GetLocalisedNameTextID()
    {
        return _localisedNameTextID;
    }

    public TextID GetLocalisedDescriptionTextID()
    {
        return _localisedDescriptionTextID;
    }

    public bool GetExcludeFromDatabase()
    {
        return _excludeFromDatabase;
    }

    public ItemUnlockData GetItemUnlockData()
    {
        return m_itemUnlockData;
    }

    /// <summary>
    /// The properties below are read-only views that return the same values as the matching Get
    /// methods or fields.
    /// </summary>
    public WelreLia.Bot BotUID
    {
        get
        {
            return m_uid;
        }
    }
    public TextID LocalisedNameTextID
    {
        get
        {
            return GetLocalisedNameTextID();
        }
    }
    public TextID LocalisedDescriptionTextID
    {
        get
        {
            return GetLocalisedDescriptionTextID();
        }
    }
    public bool ExcludeFromDatabase
    {
        get
        {
            return GetExcludeFromDatabase();
        }
    }
    public ItemUnlockData ItemUnlockData
    {
        get
        {
            return m_itemUnlockData;
        }
    }
    public Faction BotFaction
    {
        get
        {
            return m_BotFaction;
        }
    }

    public String NumericName
    {
        get
        {
            return m_NumericName;
        }
    }

    public String FriendlyName
    {
        get
        {
            return m_FriendlyName;
        }
    }

    /// <summary>
    /// Replaces every non-null entry of both arrays and each non-null passive with an instantiated
    /// child; code that reads these fields after Awake gets those children.
    /// </summary>
    void Awake()
    {
        // PrefabLink instantiation
        if ( m_WeaponData != null )
        {
            // Indexing by i is needed rather than foreach, because the element itself is passed by
            // ref and overwritten.
            for ( int i = 0; i < m_WeaponData.Length; ++i )
                InternalConfigUtils.InstantiateAsChild( this, ref m_WeaponData[ i ] );
        }

        if ( m_EquipmentData != null )
        {
            for ( int i = 0; i < m_EquipmentData.Length; ++i )
                InternalConfigUtils.InstantiateAsChild( this, ref m_EquipmentData[ i ] );
        }

        // Passive instantiation - unfortunatle these can't go in the WeaponData collection with the weapons as each weapon can have a different attach parent and a single value can't achieve that
        InternalConfigUtils.InstantiateAsChild( this, ref m_RobotPassiveData );
        // m_SharedPassiveData is instantiated too, so it no longer refers to the original asset.
        InternalConfigUtils.InstantiateAsChild( this, ref m_SharedPassiveData );
        InternalConfigUtils.InstantiateAsChild( this, ref m_VehiclePassiveData );
    }

    /// <summary>
    /// A negative value derived from mass; with the default 4000 kg it is -4000 divided by
    /// PhysicsExtension.MassToGravity.
    /// </summary>
    public float Gravity
    {
        get
        {
            return -m_Mass / PhysicsExtension.MassToGravity;
        }
    }

    /// <summary>
    /// Bots report no ability category.
    /// </summary>
    public AbilityCategory GetAbilityCategory()
    {
        return AbilityCategory.None;
    }


	// static helper functions

	/// <summary>Get generic bot name string from bot type.
	/// </summary>
	public static string GetBotName( string botType )
	{
		// Null, empty or whitespace input skips the lookup and falls through to the fixed
		// fallback.
		if ( !StringUtils.IsNullOrWhiteSpace( botType ) )
		{
			// Builds a Resources path from the upper-cased type, so "abc" becomes BotData/ABCData.
			string botDataPath = @"BotData/" + botType.ToUpper() + "Data";
			// Resources.Load returns null when no asset is at that path, and the as cast gives
			// null for any other type; both cases lead to the fallback below.
			BotData botData = Resources.Load( botDataPath, typeof( BotData ) ) as BotData;

			if ( botData )
			{
				// Returns the localised name text from TextManager, not the numeric or friendly
				// name fields.
				return TextManager.Text( botData.GetLocalisedNameTextID() );
			}
		}

		return "unknown bot";
	}
}

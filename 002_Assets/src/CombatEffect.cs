/*
 * Holds a networked character's combat restrictions: a bitmask of blocked actions, a name-keyed
 * list of disabled weapons, a rate modifier, and stun and knock-down flags. The mask, the list and
 * the modifier change only through RPC methods. Gameplay code reads them through query methods
 * such as JumpBlocked or IsWeaponDisabled. Changes to the mask and to the stun flag are announced
 * to the object's other components with SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CombatEffect : uLink.MonoBehaviour
{
	/// <summary>
	/// Each value's position is its bit index in the blocked-state mask, so Jump is bit 1,
	/// Transform is bit 4 and Sniping is bit 512. Reordering or inserting values changes which bit
	/// every query reads, and whoever sends SetBlockState must use the same order.
	/// </summary>
	public enum BlockType
	{
		Jump,
		Turn,
		Transform,
		WeaponChange,
		EquipmentUse,
		Passives,
		InSpawnArea,
		EnergonShield,
		CloakInvisibility,
		Sniping,
	};

	private struct WeaponDisable
	{
		public string m_Name;
		public float m_EndTime;
		public ModuleEffect.WeaponType m_WeaponType;
		public string m_Tag;
	}

	[SerializeField]
    private bool m_Stunned = false;
	[SerializeField]
    private bool m_KnockedDown = false;
    
	protected int m_NumBlockTypes;

	private uint m_BlockedState;

	private float m_CurrentRateModifier = 1.0f;
	private List<WeaponDisable> m_DisabledWeapons = new List<WeaponDisable>();
	private void _Start () 
	{
	}
	
	private void _Update() 
	{
	}

	[RPC]
	private void SetRateModifier( float rate )
	{
		m_CurrentRateModifier = rate;
	}

	/// <summary>
	/// Replaces the whole mask rather than merging bits, then notifies receivers; a missing
	/// receiver is not an error.
	/// </summary>
	[RPC]
	private void SetBlockState( uint state )
	{
		m_BlockedState = state;

		SendMessage("OnBlockStateChange", SendMessageOptions.DontRequireReceiver );
	}

	/// <summary>
	/// Entries are keyed by name. A repeat call for the same name updates the type and tag in place
	/// and keeps the end time, so the list never holds two entries with one name.
	/// </summary>
	[RPC]
	private void DisableWeapon( ModuleEffect.WeaponType weaponType, string name, string tag )
	{
		int index = FindDisableWeapon( name );
		if( index == -1 )
		{
			WeaponDisable disableInfo;
			disableInfo.m_WeaponType	= weaponType;
			disableInfo.m_Name			= name;
			disableInfo.m_Tag			= tag;
			disableInfo.m_EndTime		= 0;
			m_DisabledWeapons.Add( disableInfo );
		}
		else
		{
			WeaponDisable disableInfo	= m_DisabledWeapons[index];
			disableInfo.m_WeaponType	= weaponType;
			disableInfo.m_Tag			= tag;
			// The struct is a copy, so it must be written back into the list for the change to
			// stick.
			m_DisabledWeapons[index]	= disableInfo;
		}
	}

	[RPC]
	private void RemoveDisableWeapon( string name )
	{
		int index = FindDisableWeapon( name );
		if( index != -1 )
		{
			m_DisabledWeapons.RemoveAt( index );
		}
	}

    [RPC]
    private void RemoveAllDisableWeapon()
    {
        m_DisabledWeapons.Clear();
    }

    /// <summary>
    /// Current is first resolved to the equipped weapon's type and tag. A Tagged entry disables
    /// only a weapon with the same tag. Any other entry matches its exact type, and an All entry
    /// matches every type, so an All entry blocks a Tagged query too.
    /// </summary>
    public bool IsWeaponDisabled(ModuleEffect.WeaponType weaponType, string tag)
	{
		if (weaponType == ModuleEffect.WeaponType.Current)
		{
			WeaponControlClient weaponController = gameObject.GetComponent<WeaponControlClient>();
			if (weaponController)
			{
				weaponType = weaponController.CurrentWeaponType;
				tag = weaponController.CurrentWeaponTag;
			}
			else
			{
				// Without a weapon controller the check cannot resolve Current, so it reports the
				// weapon as not disabled.
				Logging.Logger.Error( GameLog.GAME_COMPONENTS, "IsWeaponDisabled type is Current, but cannot get WeaponControlClient: " + gameObject.ToString() );
				return false;
			}
		}

		for (int i = 0; i < m_DisabledWeapons.Count; ++i)
		{
			if (m_DisabledWeapons[i].m_WeaponType == ModuleEffect.WeaponType.Tagged)
			{
				if (tag == m_DisabledWeapons[i].m_Tag)
				{
					return true;
				}
				continue;
			}
			if (m_DisabledWeapons[i].m_WeaponType == weaponType || m_DisabledWeapons[i].m_WeaponType == ModuleEffect.WeaponType.All)
			{
				return true;
			}
		}
		return false;
	}

	public bool Stunned()
	{
	    return m_Stunned;
	}

    public void SetStunned(bool state)
    {
        // Messages go out only when the flag actually flips, so repeated calls with the same value
        // are silent.
        if (m_Stunned != state)
        {
            m_Stunned = state;
            if (m_Stunned == true)
            {
                SendMessage("OnStunOn", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                SendMessage("OnStunOff", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public bool KnockedDown()
    {
        return m_KnockedDown;
    }

    public void SetKnockedDown(bool state)
    {
        // Unlike SetStunned, this sends no message on change.
        m_KnockedDown = state;
    }

    private void Start()
	{
		m_CurrentRateModifier = 1.0f;
		// Counts the enum values, ten here, at start-up.
		m_NumBlockTypes = Enum.GetNames(typeof(BlockType)).Length;

        _Start();
	}
	
	private void Update()
	{
        _Update();
	}

    public float CurrentRateModifier
    {
        get { return m_CurrentRateModifier; }
    }

	private uint TestBits( uint testBits )
	{
		// Returns the masked bits, not a bool, so callers compare the result against zero.
		return m_BlockedState & testBits;
	}

	public bool IsSniping()
	{
		return TestBits( (1U << (int)BlockType.Sniping) ) != 0;
	}

	public bool JumpBlocked()
	{
		if (TestBits( (1U << (int)BlockType.Jump) ) == 0)
		{ 
			return false; 
		}
		return true;
	}
	
	public bool TurnBlocked()
	{
		if (TestBits( (1U << (int)BlockType.Turn) ) == 0)
		{ 
			return false; 
		}
		return true;
	}
	
	public bool TransformBlocked()
	{
		if (TestBits( (1U << (int)BlockType.Transform) ) == 0)
		{ 
			return false; 
		}
		return true;
	}

    public bool WeaponChangeBlocked()
    {
        if (TestBits((1U << (int)BlockType.WeaponChange)) == 0)
        {
            return false;
        }
        return true;
    }

    public bool EquipmentUseBlocked()
    {
        if (TestBits((1U << (int)BlockType.EquipmentUse)) == 0)
        {
            return false;
        }
        return true;
    }

    public bool PassivesBlocked()
    {
        if (TestBits((1U << (int)BlockType.Passives)) == 0)
        {
            return false;
        }
        return true;
    }

	public bool EnergonShieldBlocked()
	{
		if (TestBits( (1U << (int)BlockType.EnergonShield ) ) == 0)
		{
			return false;
		}
		return true;
	}

	public bool InSpawnArea()
	{
		if( TestBits( (1U << (int)BlockType.InSpawnArea) ) == 0 )
		{
			return false;
		}
		return true;
	}

	public bool InCloakInvisibilityBlocked()
	{
		if( TestBits( (1U << (int)BlockType.CloakInvisibility ) ) == 0 )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Linear search that returns the index of the first entry with a matching name, or -1 when
	/// none matches.
	/// </summary>
	public int	FindDisableWeapon( string name )
	{
		if( m_DisabledWeapons == null )
			return -1;
		
		for( int i = 0; i < m_DisabledWeapons.Count; ++i )
		{
			if (m_DisabledWeapons[i].m_Name ==  name)
			{
				return i;
			}
		}
		return -1;
	}
}

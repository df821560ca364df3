using UnityEngine;
using PropertySystem;
using Property = PropertySystem.SyncPropertyAttribute;
using Flags = PropertySystem.PropertyFlags;

//-----------------------------------------------
// Normalized direction packed into 30 bits
//
public class PackedDirection 
{
	/// <summary>
	/// Input need not be normalized; Set normalizes it before packing.
	/// </summary>
	public PackedDirection(Vector3 v)
	{
		Set(v);
	}
	public PackedDirection(uint uPacked)
	{
		Set(uPacked);
	}
	public void Set(Vector3 v)
	{
		// Create a normalized vector...
		m_vDirection = v.normalized;
		PackToInt();
	}
	/// <summary>
	/// Only the low 30 bits are read; higher bits are ignored.
	/// </summary>
	public void Set(uint uPacked)
	{
		m_Packed = uPacked;
		UnpackFromInt();
	}
	public uint GetInt()
	{
		return(m_Packed);
	}
	public Vector3 GetDirection()
	{
		return(m_vDirection);
	}
	
	uint m_Packed;
	Vector3 m_vDirection;
	
	// x bits 29:20, y bits 19:10, z bits 9:0
	// within each component, bit 9 is the sign (0=pos 1=neg) and bits 8:0 the magnitude
	
    private void PackToInt()
	{
		// Pack each component of the normalized vector into 10 bits
		uint pos_x=(uint)(256.0f*Mathf.Abs(m_vDirection.x));
		uint pos_y=(uint)(256.0f*Mathf.Abs(m_vDirection.y));
		uint pos_z=(uint)(256.0f*Mathf.Abs(m_vDirection.z));
		// Sign goes in bit 9; for -0.5 the field is 128 | 0x200 = 0x280.
		if(m_vDirection.x<0.0f)pos_x|=0x00000200;
		if(m_vDirection.y<0.0f)pos_y|=0x00000200;
		if(m_vDirection.z<0.0f)pos_z|=0x00000200;
		// Truncation always rounds toward zero, so the decoded vector is slightly shorter than
		// unit length.
		m_Packed=0;
		m_Packed=(pos_x<<20) | (pos_y<<10) | pos_z;
	}
	
    private void UnpackFromInt()
	{
		uint pos_x=(m_Packed>>20) & 0x3ff;
		uint pos_y=(m_Packed>>10) & 0x3ff;
		uint pos_z=(m_Packed>>0) & 0x3ff;
		// Decoding reverses the packing: 0x280 gives 128/256 = 0.5, and bit 9 makes it -0.5.
		float fx=(float)(pos_x & 0x1ff);
		fx/=256.0f;
		if((pos_x & 0x200)==0x200) fx=-fx;
		float fy=(float)(pos_y & 0x1ff);
		fy/=256.0f;
		if((pos_y & 0x200)==0x200) fy=-fy;
		float fz=(float)(pos_z & 0x1ff);
		fz/=256.0f;
		if((pos_z & 0x200)==0x200) fz=-fz;
		m_vDirection=new Vector3(fx,fy,fz);
	}
}

//-----------------------------------------------
// Server Packets
//

[System.Serializable]
public class IKBoneRotations
{
	public IKBoneRotations() 
	{ 
		m_UpperArmOrShoulderMounted = Vector3.zero;
		m_Forearm = Vector3.zero;
		m_Hand = Vector3.zero;
	}
	public IKBoneRotations(IKBoneRotations src) 
	{ 
		Set(src);
	}
	public void Lerp(IKBoneRotations start, IKBoneRotations end, float fraction) 
	{ 
		m_UpperArmOrShoulderMounted = Vector3.Lerp(start.m_UpperArmOrShoulderMounted, end.m_UpperArmOrShoulderMounted, fraction);
		m_Forearm = Vector3.Lerp(start.m_Forearm, end.m_Forearm, fraction);
		m_Hand = Vector3.Lerp(start.m_Hand, end.m_Hand, fraction);
	}
	public void Set(IKBoneRotations src) 
	{ 
		m_UpperArmOrShoulderMounted = src.m_UpperArmOrShoulderMounted;
		m_Forearm = src.m_Forearm;
		m_Hand = src.m_Hand;
	}

	public Vector3				m_UpperArmOrShoulderMounted;
	public Vector3				m_Forearm;
	public Vector3				m_Hand;
}

[System.Serializable]
public class AnimationControlState
{
	/// <summary>
	/// Every layer starts at 0xFF, so a fresh state carries no animation until set.
	/// </summary>
	public AnimationControlState() { for(int i=0; i<AnimationData.NUM_ANIMATION_LAYERS; i++) m_AnimIndex[i] = 0xFF; }	// 0xFF indicates unsetting..
	public AnimationControlState(AnimationControlState src) { Set(src);  }
	public void Set(AnimationControlState src) { for(int i=0; i<AnimationData.NUM_ANIMATION_LAYERS; i++) m_AnimIndex[i] = src.m_AnimIndex[i]; }
	/// <summary>
	/// Writes exactly 8 bits per layer, NUM_ANIMATION_LAYERS bytes in all; ReadFromBitBuffer must
	/// read the same count in the same order.
	/// </summary>
	public void WriteToBitBuffer(BitBuffer bits) { for(int i=0; i<AnimationData.NUM_ANIMATION_LAYERS; i++) bits.WriteBits(m_AnimIndex[i], 8); }
	public void ReadFromBitBuffer(BitBuffer bits) { for(int i=0; i<AnimationData.NUM_ANIMATION_LAYERS; i++) m_AnimIndex[i] = (byte)bits.ReadBits(8);  }

	//
	//	Members
	//
	
	public byte [] m_AnimIndex = new byte[AnimationData.NUM_ANIMATION_LAYERS];
}

[System.Serializable]
public class PlayerControlState
{
	public PlayerControlState() 
	{ 
		m_StateFlags = 0; 
		m_CurrentSpeed = 0.0f;
		m_TracerFrame = 0;
		// Fixed at two entries; codecs and users may expect this length.
		m_TracerDirections = new Vector3[2];
		m_MuzzleFrame = 0;
		m_PlayerState = 0;
	}
	[Cqt][Property(Flags.syncOthers)] public int	m_StateFlags;
	[Cqt][Property(Flags.syncOthers)] public float	m_CurrentSpeed;
	[Cqt][Property(Flags.syncOthers)] public ushort m_TracerFrame;
	[Cqt][Property(Flags.syncOthers)] public Vector3[] m_TracerDirections;
	[Cqt][Property(Flags.syncOthers)] public ushort m_MuzzleFrame;
	[Cqt][Property(Flags.syncOthers)] public uint	m_PlayerState;

	// The bits of m_StateFlags as WeaponControlClient.UpdatePlayerControlState sets them (left weapon 0, right weapon 1).
	public const int ACTIVATE_BEAM_LEFT_MASK = 0x0001;
	public const int ACTIVATE_BEAM_RIGHT_MASK = 0x0002;
	public const int STATE_LEFT_OVERHEAT_CHARGE_FLAG = 0x0004;
	public const int STATE_RIGHT_OVERHEAT_CHARGE_FLAG = 0x0008;
	public const int STATE_LEFT_COOLING_FLAG = 0x0010;
	public const int STATE_RIGHT_COOLING_FLAG = 0x0020;
	public const int MUZZLE_FRAME_WEAPON_FIRING_FRAME_LEFT_OFFSET = 6;
	public const int MUZZLE_FRAME_WEAPON_FIRING_FRAME_RIGHT_OFFSET = 7;
	public const int MELEE_ATTACK_FRAME_LEFT_OFFSET = 8;
	public const int MELEE_ATTACK_FRAME_RIGHT_OFFSET = 9;
	public const int OVERHEAT_FIRING_FLAG = 0x0400;
	public const int STATE_SPECIAL_ATTACK_FLAG = 0x0800;
	public const int BODY_VFX_WEAPON_LEFT_OFFSET = 12;
	public const int BODY_VFX_WEAPON_RIGHT_OFFSET = 13;
	public const int STATE_LEFT_WEAPON_FULLY_CHARGED_FLAG = 0x4000;
	public const int STATE_RIGHT_WEAPON_FULLY_CHARGED_FLAG = 0x8000;

	// Bits the character sets beside the weapon's (the codec sends 19 bits of m_StateFlags).
	public enum StateFlags
	{
		IsStunnedOrKnockedDown = 1 << 16,
	}

	// m_TracerFrame and m_MuzzleFrame: the left weapon's 8-bit frame count in the low byte, the right one's in the high byte.
	public const int TRACER_FRAME_LEFT_MASK = 0xFF;
	public const int TRACER_FRAME_RIGHT_OFFSET = 8;
	public const int TRACER_FRAME_RIGHT_MASK = 0xFF;
	public const int MUZZLE_FRAME_LEFT_MASK = 0xFF;
	public const int MUZZLE_FRAME_RIGHT_OFFSET = 8;
	public const int MUZZLE_FRAME_RIGHT_MASK = 0xFF;
}

[System.Serializable]
public class PlayerStateForServer
{
	public IKBoneRotations		m_LeftArmIKBoneRotations = new IKBoneRotations();
	public IKBoneRotations		m_RightArmIKBoneRotations = new IKBoneRotations();
	public AnimationControlState m_AnimationControlState = new AnimationControlState();
	public float				m_AimSpineXAdjust;
	public float				m_AimSpineYAdjust;
	public float				m_ModuleAimY;
	public Vector3				m_Position;
	public float				m_XVel;
	public float				m_YVel;
	public float				m_ZVel;
	public float				m_YRot;
}

//-----------------------------------------------
// Bit states

public class CloakState
{
	public CloakState() { m_State = 0;  }
	/// <summary>
	/// Takes the raw flag byte as-is, e.g. from a packet.
	/// </summary>
	public CloakState(byte uState) { m_State = uState;  }
	
	enum CloakStateFlags												// Keep these changes in sync with CloakingScript.cs version of CloakStateFlags
	{
		/// <summary>
		/// Bit values must match the other CloakStateFlags definition, since the byte is shared
		/// between them.
		/// </summary>
		Cloaked = 1 << 0,
		UsingTagPlate = 1 << 1,											// otherwise using shorterPlate (RAW specific code)
		CloakBrokenDueToWeaponsFire = 1 << 2,							// cloak broken, due to weapons firing, if true, use CloakingScript.CloakBrokenDelay, else use CloakingScript.CloakDelay
	};
	
	public byte	m_State;												// apply any CloakStateFlags to this member

	/// <summary>
	/// Bit maniulation
	/// </summary>
	private void ToggleCloakStateBit( byte bit) { m_State ^= bit; }
	private void SetCloakStateBits( byte bits) { m_State |= bits;  }
	private void ClearCloakStateBits( byte bits) { m_State &= (byte)~bits; }
	private byte TestCloakStateBits( byte bits) { return (byte)(m_State & bits); }

	/// <summary>
	/// Interface to processing cloak states
	/// </summary>
	public void Clear() { m_State = 0; }
	public void SetCloaked(bool val)
	{
		if(val)
		{
			SetCloakStateBits((byte)CloakStateFlags.Cloaked);
		}
		else
		{
			ClearCloakStateBits((byte)CloakStateFlags.Cloaked);
		}
	}
	/// <summary>
	/// Any nonzero masked value counts as set.
	/// </summary>
	public bool GetCloaked() { return (TestCloakStateBits((byte)CloakStateFlags.Cloaked) == 0) ? false : true; }

	// Specific code for Raw Files; alternate tag of body-plate when using cloak
	public void SetUsingTagPlate(bool val)
	{
		if(val)
		{
			SetCloakStateBits((byte)CloakStateFlags.UsingTagPlate);
		}
		else
		{
			ClearCloakStateBits((byte)CloakStateFlags.UsingTagPlate);
		}
	}
	public bool GetUsingTagPlate() { return (TestCloakStateBits((byte)CloakStateFlags.UsingTagPlate) == 0) ? false : true; }
	
	// Final state indicating that cloak was broken due to weapons firing; if set, then
	// if was set in PlayerStateForServer pkt, use a different cloak delay, should never be
	// set by client, only server
	public void SetCloakBrokenDueToWeaponsFire(bool val)
	{
		if(val)
		{
			SetCloakStateBits((byte)CloakStateFlags.CloakBrokenDueToWeaponsFire);
		}
		else
		{
			ClearCloakStateBits((byte)CloakStateFlags.CloakBrokenDueToWeaponsFire);
		}
	}
	public bool GetCloakBrokenDueToWeaponsFire() { return (TestCloakStateBits((byte)CloakStateFlags.CloakBrokenDueToWeaponsFire) == 0) ? false : true; }
}

//-----------------------------------------------
// Proxy player states sent by the server
//
public class PlayerStateForProxyBot
{
	public PlayerStateForProxyBot() {  }
	
	public IKBoneRotations		m_LeftArmIKBoneRotations = new IKBoneRotations();
	public IKBoneRotations		m_RightArmIKBoneRotations = new IKBoneRotations();
	public AnimationControlState m_AnimationControlState = new AnimationControlState();
	public float				m_AimSpineXAdjust;
	public float				m_AimSpineYAdjust;
	public float				m_ModuleAimY;
	public float				m_YRotation;
	public Vector3				m_Position;
	public uint					m_Flags;
}

public class PlayerStateForProxyVehicle
{
	public PlayerStateForProxyVehicle() {  }
	
	public float				m_ModuleAimY;
	public Vector3				m_Position;
	public Vector3				m_Rotation;
	public Vector3				m_Velocity;
	public uint					m_Flags;
}

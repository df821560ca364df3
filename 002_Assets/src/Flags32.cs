/*
 * Stores 32 bits of flags and lets callers toggle, set, clear, replace or mask them using unsigned
 * bit masks.
 */
using System;

[System.Serializable]
public class Flags32
	{
	private int m_Flags;

	public Flags32()
	{
	}

	public void ToggleBit (uint var)
	{
		this.m_Flags ^= (int)var;
	}

	public void SetBits (uint var, bool value)
	{
		// True ORs the mask in; false clears exactly those bits.
		this.m_Flags = value ? this.m_Flags | (int)var : this.m_Flags & ~(int)var;
	}

	public void Set (uint var)
	{
		this.m_Flags = (int)var;
	}

	public UInt32 TestBits (uint var)
	{
		return ((UInt32)this.m_Flags & var);
	}

	public UInt32 GetValue ()
	{
		return ((UInt32)this.m_Flags);
	}
	}

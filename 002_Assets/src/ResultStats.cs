using System;
using PropertySystem;

[Serializable]
public class ResultStats
{
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_WinCount;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_LossCount;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_DrawCount;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_LongestWinStreak;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_CurrentWinStreak;
}

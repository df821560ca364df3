using System;
using PropertySystem;

[Serializable]
public class ResultStats
{
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_WinCount;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_LossCount;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_DrawCount;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_LongestWinStreak;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_CurrentWinStreak;
}

/*
 * Fifteen XP source kinds with consecutive explicit values from 810418177 to 810418191, so each
 * keeps its number if members are reordered.
 */
using UnityEngine;

namespace WelreLia
{
	public enum ProgressionXPType : int
	{
		XPKill = 810418177,
		XPEnergon = 810418178,
		XPGameCTF = 810418179,
		XPGameKotH = 810418180,
		XPGameTDM = 810418181,
		XPGameDefence = 810418182,
		XPGameEnergonRush = 810418183,
		XPLab = 810418184,
		XPRaid = 810418185,
		XPMission = 810418186,
		XPEnergonQuest = 810418187,
		XPTutorial = 810418188,
		XPDebug = 810418189,
		XPPublicMission = 810418190,
		XPDailyBonus = 810418191
	}
}

/*
 * Raid objective values run consecutively from 813301761 to 813301766.
 */
namespace WelreLia
{
	public enum ObjectiveRaid
	{
		EnergonCubeCarried = 813301761,
		ShowEnergonSiloLocator,
		AutobotBaseRaidActive,
		DecepticonBaseRaidActive,
		EnergonCubeCaptured,
		AttackersInBase
	}
}

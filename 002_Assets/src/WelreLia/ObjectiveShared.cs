/*
 * Shares its victory names with ObjectiveGameMode but uses the values 813039617 and 813039618.
 */
namespace WelreLia
{
	public enum ObjectiveShared
	{
		AutobotVictory = 813039617,
		DecepticonVictory
	}
}

/*
 * Names game-mode objective values, from player counts through victory and failure for each
 * faction, capture point states and a countdown. They are numbered consecutively from 822083585 to
 * 822083603.
 */
namespace WelreLia
{
	public enum ObjectiveGameMode
	{
		AutobotPlayerCount = 822083585,
		DecepticonPlayerCount,
		PlayerCount,
		GameStart,
		AutobotVictory,
		DecepticonVictory,
		AutobotFailure,
		DecepticonFailure,
		LocalFactionLives,
		EnemyFactionLives,
		LocalFactionHalfTickets,
		EnemyFactionHalfTickets,
		CapturePointContested,
		CapturePointLostByYourFaction,
		CapturePointChangingLocation,
		CapturePointOccupiedByYourFaction,
		CapturePointOccupiedByRivalFaction,
		GameActivated,
		SecondsRemaining
	}
}

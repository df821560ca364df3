/// <summary>
/// Values handed to Login's success callback; MockLobbyService passes UNKNOWN, true, 0.
/// </summary>
public struct LoginSuccessData
{
	public Faction forcedFaction;
	public bool admin;
	public int factionBalance;

	public LoginSuccessData(Faction faction, bool isAdmin, int balance)
	{
		forcedFaction = faction;
		admin = isAdmin;
		factionBalance = balance;
	}
}

global using LoginSuccessData = Cdb;
global using LoginResponseData = Cdb;
global using LoginResponse = Cdb;
/// <summary>
/// This is the result of a successful login. The mock returns Faction.UNKNOWN as forcedFaction,
/// with admin set.
/// </summary>
public struct Cdb
{
	public Faction forcedFaction;
	public bool admin;
	public int factionBalance;

	public Cdb(Faction faction, bool isAdmin, int balance)
	{
		forcedFaction = faction;
		admin = isAdmin;
		factionBalance = balance;
	}
}

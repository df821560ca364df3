/// <summary>What a successful lobby login answers: the character's faction and any battle it is in.</summary>
public class LoginResponseData
{
    public readonly Faction faction;
    public readonly bool inBattle;
    public readonly string inBattleWithID;

    public LoginResponseData(Faction faction, bool inBattle, string inBattleWithID)
    {
        this.faction = faction;
        this.inBattle = inBattle;
        this.inBattleWithID = inBattleWithID;
    }
}

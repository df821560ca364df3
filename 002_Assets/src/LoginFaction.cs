/// <summary>The faction a login asks for: none, or one forced.</summary>
public class LoginFaction
{
    public readonly Faction faction;

    public LoginFaction(Faction faction)
    {
        this.faction = faction;
    }
}

/// <summary>The faction side a component belongs to.</summary>
public class FactionTeam
{
    public Faction faction;
}

/// Faction set in the prefab
public class ConfiguredFactionProvider : FactionProvider
{
    public FactionComponent factionComponent;

    /// <summary>
    /// Throws if factionComponent is not assigned in the prefab.
    /// </summary>
    public override Faction GetFaction()
    {
        return factionComponent.GetFactionFromGameplayFaction();
    }
}

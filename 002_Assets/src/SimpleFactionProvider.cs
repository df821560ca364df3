/*
 * Faction provider that returns whatever SetFaction last stored, and the default Faction value
 * until then.
 */
using UnityEngine;

public class SimpleFactionProvider : FactionProvider
{
    Faction faction;

    public override Faction GetFaction()
    {
        return faction;
    }

    public void SetFaction(Faction faction)
    {
        this.faction = faction;
    }
}

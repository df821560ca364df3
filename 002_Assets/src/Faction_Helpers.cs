// SKELETON
public class Faction_Helpers
{
}

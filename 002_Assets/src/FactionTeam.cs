// SKELETON
public class FactionTeam
{
}

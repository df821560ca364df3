// SKELETON
public class CommanderLevellingData
{
}

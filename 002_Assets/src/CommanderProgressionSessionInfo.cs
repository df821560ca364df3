// SKELETON
public class CommanderProgressionSessionInfo
{
}

// SKELETON
public class BotVisAutoLoader
{
}

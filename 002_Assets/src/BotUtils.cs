// SKELETON
public class BotUtils
{
}

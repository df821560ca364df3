// SKELETON
public class BotCache
{
}

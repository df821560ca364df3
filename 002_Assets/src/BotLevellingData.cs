// SKELETON
public class BotLevellingData
{
}

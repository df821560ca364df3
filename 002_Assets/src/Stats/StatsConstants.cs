/*
 * Zero is used as the invalid marker for both the data version and the stat collection id.
 */
namespace Stats
{
  public static class StatsConstants
  {
    public const int InvalidDataVersion = 0;
    public const WelreLia.BotStatCollectionId InvalidBotStatCollectionId = 0;
  }
}

/*
 * Names the zero value of PowerCores and of Bot as the invalid id.
 */
using WelreLia;

namespace Game.Progression
{
    public static class InvalidIds
    {
        public const PowerCores InvalidPowerCore = ( PowerCores )0;
        public const Bot InvalidBotId = ( Bot )0;
    }
}

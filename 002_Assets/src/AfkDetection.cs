/// <summary>Away-from-keyboard handling: how an idle player is sent away.</summary>
public static class AfkDetection
{
    public enum KickType
    {
        KICK_TO_HANGAR,
        LOGOUT,
        SERVER_SHUTDOWN,
    }
}

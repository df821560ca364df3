/// <summary>
/// The lobby's group-to-group invite. Its Request enum names the action in the character's action
/// permissions (matched by the type's full name); the server sets its block bits.
/// </summary>
public static class LobbyGroupedToGroupedInvite
{
    [System.Flags]
    public enum Request
    {
    }
}

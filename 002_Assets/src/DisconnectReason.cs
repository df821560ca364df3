/// <summary>Why the server ended a client's connection.</summary>
public enum DisconnectReason
{
    None,
    InactivityKicked,
}

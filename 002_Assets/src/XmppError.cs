/// <summary>Errors of the chat (XMPP) connection.</summary>
public enum XmppError
{
    None,
}

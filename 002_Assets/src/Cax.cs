/// <summary>
/// One chat command of the chat window (TUUIChat.chatCommandDictionary): the text that explains
/// it, the channel the rest of the line goes to (none: every player, both factions), the word
/// typed after the slash and what follows it.
/// </summary>
public class Cax
{
    public TextID id;
    public ChatFilter filter;
    public string command;
    public string parameters;

    public Cax(TextID id, ChatFilter filter, string command, string parameters)
    {
        this.id = id;
        this.filter = filter;
        this.command = command;
        this.parameters = parameters;
    }
}

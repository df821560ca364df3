/*
 * Immutable record of one text entry (id, section, display text and voice), with TextEntryData as
 * a global alias for it.
 */
global using TextEntryData = TextEntry;
public class TextEntry
{
    public readonly TextID id;
    public readonly string text;
    public readonly TextSectionID section;
    public readonly string voice;

    public TextEntry(TextID id, TextSectionID section, string text, string voice)
    {
        this.id = id;
        this.section = section;
        this.text = text;
        this.voice = voice;
    }
}

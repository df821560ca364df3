global using AudioEvent = Cul;
global using AudioEventName = Cul;
/// <summary>Marks a string field as the name of an audio event (the editor's event picker).</summary>
[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
public class Cul : System.Attribute
{
    public string category;
    public bool allowEmpty;

    public Cul(string category, bool allowEmpty)
    {
        this.category = category;
        this.allowEmpty = allowEmpty;
    }
}

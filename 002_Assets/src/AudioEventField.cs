/// <summary>Marks a string field as the name of an audio event (the editor's event picker).</summary>
[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
public class AudioEventField : System.Attribute
{
    public string category;
    public bool allowEmpty;

    public AudioEventField(string category, bool allowEmpty)
    {
        this.category = category;
        this.allowEmpty = allowEmpty;
    }
}

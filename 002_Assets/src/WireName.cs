/// <summary>The string name an enum member is known by on the wire (e.g. a currency's code).</summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public class WireName : System.Attribute
{
    public readonly string name;

    public WireName(string name)
    {
        this.name = name;
    }
}

/// <summary>The string name an enum member is known by on the wire (e.g. a currency's code).</summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public class Cwi : System.Attribute
{
    public readonly string name;

    public Cwi(string name)
    {
        this.name = name;
    }
}

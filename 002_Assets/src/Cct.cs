/// <summary>Arguments that fill a system message's text.</summary>
public class Cct
{
    public object[] args;
}

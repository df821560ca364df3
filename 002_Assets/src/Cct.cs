using System.Collections;

/// <summary>Arguments that fill a system message's text, in order.</summary>
public class Cct : IEnumerable
{
    public object[] args;

    public IEnumerator GetEnumerator()
    {
        return (args ?? new object[0]).GetEnumerator();
    }
}

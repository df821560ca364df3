/// <summary>How a numeric field shows its number in the inspector (talneria.NumericFieldAttribute).</summary>
public enum NumericFieldStyle
{
    Default,
}

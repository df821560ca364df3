/// <summary>Line style of a text field in the inspector (talneria.TextFieldAttribute).</summary>
public enum Cbk
{
    Default,
    SingleLine,
    Disabled,
}

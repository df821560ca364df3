/// <summary>Line style of a text field in the inspector (talneria.TextFieldAttribute).</summary>
public enum TextFieldLineStyle
{
    Default,
    SingleLine,
    Disabled,
}
